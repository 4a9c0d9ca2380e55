// Stand-in for Unity's Resources: serves what the host registered under a path; an unregistered path
// gives a blank placeholder of the asked type (missing art).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Func<Object>> factories = new Dictionary<string, Func<Object>>();

        /// <summary>
        /// What Load(path) returns. A GameObject the factory gives becomes a prefab: it leaves the scene
        /// (never ticks) and Instantiate makes active clones of it.
        /// </summary>
        public static void Register(string path, Func<Object> factory) { factories[path] = factory; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Func<Object> factory;
            Object asset;
            if (factories.TryGetValue(path, out factory)) asset = factory();
            else if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                asset = new GameObject(path);
                ((GameObject)asset).activeSelfValue = false;
            }
            else if (systemTypeInstance == typeof(Object)) return null;
            else
            {
                asset = (Object)(systemTypeInstance.GetConstructor(Type.EmptyTypes) != null
                    ? Activator.CreateInstance(systemTypeInstance) : RuntimeHelpers.GetUninitializedObject(systemTypeInstance));
                asset.name = path;
                return asset;
            }
            GameObject go = Object.GameObjectOf(asset);
            if ((object)go == null) return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
            MakeAsset(go);
            if (typeof(Component).IsAssignableFrom(systemTypeInstance))
                return go.GetComponent(systemTypeInstance) ?? (factory == null ? go.AddComponent(systemTypeInstance) : null);
            return systemTypeInstance.IsInstanceOfType(go) ? go : null;
        }

        // As in Unity, an asynchronous load is never done in the frame that asks for it.
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            ResourceRequest request = new ResourceRequest { asset = Load(path, typeof(T)) };
            Engine.nextFrame.Add(() => request.isDone = true);
            return request;
        }

        static void MakeAsset(GameObject go)
        {
            if (go.isAsset) return;
            go.isAsset = true;
            Engine.objects.Remove(go);
            Engine.Refresh(go);
            foreach (Transform child in go.transform.children) MakeAsset(child.gameObject);
        }

        internal static void Clear() { factories.Clear(); }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
