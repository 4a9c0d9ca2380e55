// Stand-in only (Unity has no such class): the frame loop the host drives, the lifecycle calls found by
// reflection, coroutines, deferred destroys and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static bool quitRequested;
        // Where Application.persistentDataPath points when set (tests use a temp folder).
        public static string dataFolder;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Action> nextFrame = new List<Action>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>
        /// Runs one frame of the given length: fixed steps with their contact checks, Start, Update,
        /// coroutines, animators, LateUpdate, then the destroys of the frame.
        /// </summary>
        public static void Step(float seconds)
        {
            Time.frameCount++;
            Time.frameDelta = seconds;
            Time.now += seconds;
            Action[] pending = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (Action action in pending) action();
            CallStart();
            // No limit applies to the catch-up: a long frame runs every fixed step it covers,
            // whereas Unity caps the time a frame can count at Time.maximumDeltaTime.
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Call("FixedUpdate");
                Physics2D.Simulate();
                Time.inFixedStep = false;
                CallStart();
            }
            Call("Update");
            ResumeCoroutines();
            Animator.AdvanceAll(seconds);
            Call("LateUpdate");
            FlushDestroys();
            Input.EndFrame();
        }

        /// <summary>
        /// Steps frames of 1/30 s until the given time has passed or Application.Quit was called.
        /// </summary>
        public static void Run(float seconds)
        {
            const float frame = 1f / 30f;
            while (seconds > 1e-5f && !quitRequested)
            {
                float step = Math.Min(frame, seconds);
                Step(step);
                seconds -= step;
            }
        }

        /// <summary>
        /// Destroys every object at once and clears registrations, input, time, the quit flag and the
        /// texts of the language, as a quit ends the launch.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            nextFrame.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            Resources.Clear();
            SceneManagement.SceneManager.Clear();
            Physics2D.Clear();
            Input.Clear();
            Time.Clear();
            Language.Forget();
            quitRequested = false;
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour) yield return (MonoBehaviour)c;
            }
        }

        // The host's end of the game: every live behaviour gets OnApplicationQuit, as in Unity.
        public static void Quit()
        {
            Call("OnApplicationQuit");
        }

        static void CallStart()
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.live && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
        }

        static void Call(string method)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.live && mb.started && !mb.destroyed) Call(mb, method);
        }

        // Brings a behaviour in line with its object's active state: Awake on first activation, then
        // OnEnable/OnDisable when activeInHierarchy && enabled changes; coroutines stop when inactive.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (mb.owner.activeInHierarchy && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            bool on = !mb.destroyed && mb.owner.activeInHierarchy && mb.enabled;
            if (on != mb.live)
            {
                mb.live = on;
                Call(mb, on ? "OnEnable" : "OnDisable");
            }
            if (!mb.owner.activeInHierarchy) StopCoroutines(mb);
        }

        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour) Refresh((MonoBehaviour)c);
                else if (c is ParticleSystem) ((ParticleSystem)c).Refresh();
            foreach (Transform child in go.transform.children.ToArray())
                Refresh(child.gameObject);
        }

        static MethodInfo Find(Type type, string name, int arguments)
        {
            (Type, string, int) key = (type, name, arguments);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == arguments) { found = m; break; }
            methods[key] = found;
            return found;
        }

        // Calls a method by name, as Unity does; an exception is logged and the frame goes on.
        internal static bool Call(MonoBehaviour mb, string name, bool hasArgument = false, object argument = null)
        {
            MethodInfo m = hasArgument ? Find(mb.GetType(), name, 1) : null;
            object[] arguments = m != null ? new object[] { argument } : null;
            if (m == null) m = Find(mb.GetType(), name, 0);
            if (m == null) return false;
            try
            {
                m.Invoke(mb, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static void SendMessage(GameObject go, string name, bool hasArgument, object argument, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) received |= Call((MonoBehaviour)c, name, hasArgument, argument);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void BroadcastMessage(GameObject go, string name, bool hasArgument, object argument, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
                if (!mb.destroyed) received |= Call(mb, name, hasArgument, argument);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + name + " has no receiver!");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        // Runs a coroutine to its next yield; a yielded IEnumerator becomes a nested coroutine.
        static void Advance(Coroutine c)
        {
            c.frame = Time.frameCount;
            c.waitFor = null;
            try
            {
                if (!c.routine.MoveNext()) { Finish(c); return; }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Finish(c);
                return;
            }
            object yielded = c.routine.Current;
            c.waitFor = yielded is IEnumerator ? StartCoroutine(c.owner, (IEnumerator)yielded) : yielded;
        }

        // A coroutine waiting for the finished one goes on in the same frame.
        static void Finish(Coroutine c)
        {
            c.done = true;
            foreach (Coroutine waiting in coroutines.ToArray())
                if (ReferenceEquals(waiting.waitFor, c) && !waiting.done && waiting.frame != Time.frameCount) Advance(waiting);
        }

        static void ResumeCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || c.frame == Time.frameCount) continue;
                if (c.waitFor is Coroutine && !((Coroutine)c.waitFor).done) continue;
                if (c.waitFor is AsyncOperation && !((AsyncOperation)c.waitFor).isDone) continue;
                // Any other yielded value, null included, lets the coroutine go on next frame;
                // Unity gives its yield instructions, such as WaitForSeconds, their own timing.
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines)
                if (ReferenceEquals(c.owner, mb)) c.done = true;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] queued = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in queued) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject)
            {
                GameObject go = (GameObject)obj;
                Disable(go);
                DestroyTree(go);
                go.transform.Attach(null);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component)
            {
                Component c = (Component)obj;
                c.owner.components.Remove(c);
                if (c is MonoBehaviour)
                {
                    DisableBehaviour((MonoBehaviour)c);
                    DestroyBehaviour((MonoBehaviour)c);
                }
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void Disable(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour) DisableBehaviour((MonoBehaviour)c);
            foreach (Transform child in go.transform.children.ToArray()) Disable(child.gameObject);
        }

        static void DisableBehaviour(MonoBehaviour mb)
        {
            if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
        }

        static void DestroyBehaviour(MonoBehaviour mb)
        {
            StopCoroutines(mb);
            if (mb.awoken) Call(mb, "OnDestroy");
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour) DestroyBehaviour((MonoBehaviour)c);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            objects.Remove(go);
        }

        // Loading a scene removes the root objects not kept by DontDestroyOnLoad.
        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
        }
    }
}
