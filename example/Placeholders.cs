using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Blank stand-ins for the scene's art: child objects made on demand, animators with named clips, and
/// a pass that gives every still-empty visual reference of the game's components a blank child,
/// as the scene and the serializer would (empty lists, created nested classes, "" for strings).
/// </summary>
public static class Placeholders
{
    static readonly Type[] visualTypes =
    {
        typeof(GameObject), typeof(Transform), typeof(RectTransform), typeof(Animator), typeof(Renderer),
        typeof(SpriteRenderer), typeof(MeshRenderer), typeof(Image), typeof(RawImage), typeof(TMP_Text),
        typeof(TextMeshProUGUI), typeof(Button), typeof(ParticleSystem)
    };

    /// <summary>
    /// A new object under the parent (or a scene root when parent is null), with the given components.
    /// A root is made inactive first, so nothing on it wakes before the scene is wired.
    /// </summary>
    public static GameObject Child(Transform parent, string name, params Type[] components)
    {
        GameObject child = new GameObject(name);
        if (parent != null)
        {
            child.transform.SetParent(parent, false);
        }
        else
        {
            child.SetActive(false);
        }
        for (int i = 0; i < components.Length; i++)
        {
            child.AddComponent(components[i]);
        }
        return child;
    }

    public static T Add<T>(Transform parent, string name) where T : Component
    {
        return Child(parent, name, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// An animator with a controller holding blank clips of the given names and lengths ("Name" or
    /// "Name:seconds", one second by default).
    /// </summary>
    public static Animator Animator(GameObject owner, params string[] clips)
    {
        Animator animator = owner.GetComponent<Animator>();
        if (animator == null)
        {
            animator = owner.AddComponent<Animator>();
        }
        AnimationClip[] animationClips = new AnimationClip[clips.Length];
        for (int i = 0; i < clips.Length; i++)
        {
            string[] parts = clips[i].Split(':');
            float length = parts.Length > 1 ? float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : 1f;
            animationClips[i] = new AnimationClip(parts[0], length);
        }
        animator.runtimeAnimatorController = new RuntimeAnimatorController(animationClips);
        return animator;
    }

    /// <summary>
    /// Fills the empty references of every game component in the hierarchy, inactive parts included.
    /// HideInInspector fields hold runtime state: they only get what the serializer gives (empty
    /// lists, created nested classes), never blank art.
    /// </summary>
    public static void Fill(GameObject root)
    {
        foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (behaviour.GetType().Namespace == null)
            {
                FillObject(behaviour, behaviour.gameObject, "", 0, true);
            }
        }
    }

    static void FillObject(object target, GameObject owner, string prefix, int depth, bool visual)
    {
        for (Type type = target.GetType(); type != null && type.Namespace == null; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    continue;
                }
                bool fieldVisual = visual && !field.IsDefined(typeof(HideInInspector), true);
                object value = field.GetValue(target);
                if (value == null)
                {
                    value = Blank(field.FieldType, prefix + field.Name, owner, depth, fieldVisual);
                    if (value != null)
                    {
                        field.SetValue(target, value);
                    }
                }
                else if (IsSerializableClass(field.FieldType) && depth < 3)
                {
                    GameObject entryOwner = OwnerOf(value, owner);
                    FillObject(value, entryOwner, entryOwner == owner ? prefix + field.Name + "." : "", depth + 1, fieldVisual);
                }
                else if (value is IList)
                {
                    IList list = (IList)value;
                    Type element = ElementType(field.FieldType);
                    if (element == null || !IsSerializableClass(element) || depth >= 3)
                    {
                        continue;
                    }
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == null)
                        {
                            list[i] = Activator.CreateInstance(element);
                        }
                        GameObject entryOwner = OwnerOf(list[i], owner);
                        FillObject(list[i], entryOwner, entryOwner == owner ? prefix + field.Name + i + "." : "", depth + 1, fieldVisual);
                    }
                }
            }
        }
    }

    // A nested entry that names its own root object gets its blanks there.
    static GameObject OwnerOf(object entry, GameObject owner)
    {
        FieldInfo rootField = entry.GetType().GetField("root");
        if (rootField != null && rootField.FieldType == typeof(GameObject))
        {
            GameObject root = rootField.GetValue(entry) as GameObject;
            if (root != null)
            {
                return root;
            }
        }
        return owner;
    }

    static object Blank(Type type, string name, GameObject owner, int depth, bool visual)
    {
        if (type == typeof(string))
        {
            return "";
        }
        if (Array.IndexOf(visualTypes, type) >= 0)
        {
            if (!visual)
            {
                return null;
            }
            GameObject child = Child(owner.transform, name);
            if (type == typeof(GameObject))
            {
                return child;
            }
            if (type == typeof(Animator))
            {
                return Animator(child);
            }
            if (type == typeof(Renderer))
            {
                type = typeof(MeshRenderer);
            }
            if (type == typeof(TMP_Text))
            {
                type = typeof(TextMeshProUGUI);
            }
            return type == typeof(Transform) ? child.transform : child.AddComponent(type);
        }
        if (type.IsArray)
        {
            return Array.CreateInstance(type.GetElementType(), 0);
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            return Activator.CreateInstance(type);
        }
        if (IsSerializableClass(type) && depth < 3)
        {
            object value = Activator.CreateInstance(type);
            FillObject(value, owner, name + ".", depth + 1, visual);
            return value;
        }
        return null;
    }

    static bool IsSerializableClass(Type type)
    {
        return type.IsClass && !type.IsAbstract && type.Namespace == null && type.IsSerializable
            && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null;
    }

    static Type ElementType(Type type)
    {
        if (type.IsArray)
        {
            return type.GetElementType();
        }
        if (type.IsGenericType)
        {
            return type.GetGenericArguments()[0];
        }
        return null;
    }
}
