// Stand-in for Unity's UnityEngine.Object: names, destroyed objects equal to null, deferred Destroy,
// Instantiate (a hierarchy clone with references into it re-pointed) and FindObjectOfType(s).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        /// <summary>
        /// Uses the short type name, giving "Door (GameObject)", where Unity writes the full name,
        /// "Door (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj)
        {
            if (obj) Engine.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = GameObjectOf(target);
            // The root of the hierarchy is marked even when target sits below it, while Unity
            // warns that DontDestroyOnLoad only works for root GameObjects.
            if (go) go.transform.root.gameObject.keepOnLoad = true;
        }

        // A GameObject itself, or a component's object; null for any other object.
        internal static GameObject GameObjectOf(Object obj)
        {
            GameObject go = obj as GameObject;
            if ((object)go == null && obj is Component) go = ((Component)obj).gameObject;
            return go;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T) found.Add(go as T);
                foreach (Component c in go.components)
                    if (c is T) found.Add(c as T);
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original) { return Clone(original, null, false, Vector3.zero, Quaternion.identity); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, Vector3.zero, Quaternion.identity); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }

        static Object Clone(Object original, Transform parent, bool atPose, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = GameObjectOf(original);
            if ((object)source == null)
            {
                // This is a shallow copy, so lists, arrays and nested class instances stay shared
                // with the original, while Unity copies the serialized contents of such an object.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            root.name = source.name + "(Clone)";
            // Unity keeps the source's active state, so an inactive original gives an inactive
            // clone; here the root is forced active whenever source.isAsset is set.
            if (source.isAsset) root.activeSelfValue = true;
            Transform t = root.transform, s = source.transform;
            if (parent != null)
            {
                t.Attach(parent);
            }
            else
            {
                t.localPosition = atPose ? position : s.position;
                t.localRotation = atPose ? rotation : s.rotation;
            }
            Engine.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelf;
            Transform s = source.transform;
            if (s is RectTransform) go.ReplaceTransform(new RectTransform());
            Transform t = go.transform;
            t.localPosition = s.localPosition;
            t.localRotation = s.localRotation;
            t.localScale = s.localScale;
            map[source] = go;
            map[s] = t;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in s.children)
                CloneTree(child.gameObject, map).transform.Attach(t);
            return go;
        }

        // Stand-in types keep all their fields; the game's own types copy what Unity serializes
        // (public fields that are not readonly, delegates or [NonSerialized]).
        static void CopyFields(object source, object copy, Dictionary<object, object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(Object) && type != typeof(Component)
                && type != typeof(Behaviour) && type != typeof(MonoBehaviour) && type != typeof(Transform); type = type.BaseType)
            {
                bool stand_in = type.Namespace != null;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields marked [SerializeField] are skipped here, though Unity copies
                    // them.
                    if (!stand_in && (!f.IsPublic || f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))) continue;
                    f.SetValue(copy, CopyValue(f.GetValue(source), map));
                }
            }
            if (source is Behaviour) ((Behaviour)copy).enabledValue = ((Behaviour)source).enabledValue;
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate || value is Type) return value;
            object known;
            if (map.TryGetValue(value, out known)) return known;
            if (value is Object) return value;
            Type type = value.GetType();
            if (value is Array)
            {
                Array array = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IDictionary)
            {
                // Dictionaries are deep-copied here although Unity does not serialize them, so in
                // Unity such a field on the clone is not taken from the original.
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (DictionaryEntry e in (IDictionary)value) copy[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                return copy;
            }
            if (value is IList && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.Namespace == null ? !type.IsSerializable : type.Namespace.StartsWith("System")) return value;
            object clone = RuntimeHelpers.GetUninitializedObject(type);
            map[value] = clone;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(clone, CopyValue(f.GetValue(value), map));
            return clone;
        }
    }
}
