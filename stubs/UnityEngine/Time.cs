// Stand-in for Unity's Time: advanced by Engine.Step; inside a fixed step deltaTime and time are the fixed ones.
namespace UnityEngine
{
    public static class Time
    {
        internal static double now, fixedNow;
        internal static float frameDelta;
        internal static bool inFixedStep;

        public static float time { get { return (float)(inFixedStep ? fixedNow : now); } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float fixedTime { get { return (float)fixedNow; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get { return (float)now; } }
        public static int frameCount { get; internal set; }

        internal static void Clear()
        {
            now = fixedNow = 0;
            frameDelta = 0;
            inFixedStep = false;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
