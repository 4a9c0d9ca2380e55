// Stand-in for Unity's SceneManagement: a scene is a builder the host registered under its name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        public static void Register(string sceneName, Action build) { builders[sceneName] = build; }

        /// <summary>
        /// On the next frame the current scene's objects go (DontDestroyOnLoad roots stay), the builder
        /// runs and the operation is done.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation();
            Engine.nextFrame.Add(() =>
            {
                Action build;
                if (builders.TryGetValue(sceneName, out build))
                {
                    Engine.UnloadScene();
                    build();
                }
                else
                {
                    Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                }
                operation.isDone = true;
            });
            return operation;
        }

        internal static void Clear() { builders.Clear(); }
    }
}
