// Stand-in for Unity's Animator: a parameter store and a current state the host or the code sets with Play.
// No clip plays; the state's normalized time runs with the frames (clip of the state's name, else 1 s long).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        string stateName = "";
        float normalizedTime;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public bool isInitialized { get { return runtimeAnimatorController != null && gameObject.activeInHierarchy; } }

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool value; return bools.TryGetValue(name, out value) && value; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float value; return floats.TryGetValue(name, out value) ? value : 0f; }

        // No transition runs, so a trigger has nothing to start.
        public void SetTrigger(string name) { }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // The layer is ignored and the state switches at once; Unity applies Play at the
            // animator's next update and warns on a state name the controller lacks, while any
            // name is taken here.
            this.stateName = stateName;
            this.normalizedTime = normalizedTime;
        }

        // Hash 0 restarts the current state at the given time.
        public void Play(int stateNameHash, int layer, float normalizedTime) { this.normalizedTime = normalizedTime; }

        public void SetTime(double time) { normalizedTime = (float)time / StateLength(); }

        /// <summary>
        /// Every layer index gives the same state here; Unity keeps a separate current state for
        /// each layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(stateName, normalizedTime); }

        float StateLength()
        {
            if (runtimeAnimatorController != null)
                foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
                    if (clip.name == stateName && clip.length > 0) return clip.length;
            return 1f;
        }

        internal static void AdvanceAll(float deltaTime)
        {
            foreach (Animator a in FindObjectsOfType<Animator>())
                if (a.enabled && a.runtimeAnimatorController != null)
                    a.normalizedTime += deltaTime * a.speed / a.StateLength();
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;

        public AnimatorStateInfo(string name, float normalizedTime)
        {
            this.name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        public bool IsName(string name) { return this.name == name; }
    }

    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController(params AnimationClip[] clips) { animationClips = clips; }

        public AnimationClip[] animationClips { get; }
    }

    public sealed class AnimationClip : Object
    {
        public AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }
}
