// Stand-in for Unity's GameObject: components, active state (SetActive fires the lifecycle), tags, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        Transform ownTransform;

        /// <summary>
        /// Layer takes any int here; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            ownTransform = new Transform();
            Attach(ownTransform);
            Engine.objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components) AddComponent(type);
        }

        public Transform transform { get { return ownTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && !isAsset && activeSelfValue && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed) return;
            activeSelfValue = value;
            Engine.Refresh(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        /// <summary>
        /// Only an exact name on an active object matches; unlike Unity, a name containing '/' is
        /// not read as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(required.requiredComponent) == null) AddComponent(required.requiredComponent);
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(ownTransform)) ReplaceTransform((Transform)Activator.CreateInstance(componentType, true));
                return ownTransform;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (c is MonoBehaviour) Engine.Refresh((MonoBehaviour)c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        // Adding a RectTransform replaces the plain Transform, keeping its place in the hierarchy.
        internal void ReplaceTransform(Transform t)
        {
            Transform old = ownTransform;
            t.owner = this;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            if (old.parent != null) old.parent.children[old.parent.children.IndexOf(old)] = t;
            t.parentTransform = old.parent;
            foreach (Transform child in old.children) { child.parentTransform = t; t.children.Add(child); }
            components[components.IndexOf(old)] = t;
            old.destroyed = true;
            ownTransform = t;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found, true);
            return found.ToArray();
        }

        // The object asked is always searched, as src/ asks objects that UIManager or ResourceManager
        // hold inactive; below it, a child that is itself inactive is left out with its children.
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found, bool asked = false)
        {
            if (!includeInactive && !asked && !go.activeSelf) return;
            foreach (Component c in go.components)
                if (c is T) found.Add((T)(object)c);
            foreach (Transform child in go.ownTransform.children)
                Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too; Unity's GetComponentInParent without
            // includeInactive skips components on inactive objects.
            for (Transform t = ownTransform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, false, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, false, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Engine.SendMessage(this, methodName, true, value, options); }

        public void BroadcastMessage(string methodName) { Engine.BroadcastMessage(this, methodName, false, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { Engine.BroadcastMessage(this, methodName, false, null, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Engine.BroadcastMessage(this, methodName, true, value, options); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
