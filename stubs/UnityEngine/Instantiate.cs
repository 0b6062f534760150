// Stand-in for Unity: Object.Instantiate, copying hierarchies the way Unity serializes them (plain C#, not the real engine).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject hierarchy: names, activity, tags, layers, local placement, sibling order, and each
    /// component's serialized fields (public ones and [SerializeField] private ones, of value types, strings and
    /// Objects). References into the copied hierarchy point to the copies. Other fields keep the values the
    /// constructor gives them.
    /// </summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original)
        {
            switch (original)
            {
                case GameObject go:
                    return CopyHierarchy(go);
                default:
                    Object copy = original.CopyShallow();
                    copy.name = original.name + "(Clone)";
                    return copy;
            }
        }

        static GameObject CopyHierarchy(GameObject source)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component source, Component copy)>();

            GameObject root = CopyObject(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            root.transform.position = source.transform.position;

            foreach ((Component from, Component to) in pairs)
            {
                CopySerializedFields(from, to, map);
            }

            World.UpdateActivation(root);
            return root;
        }

        /// <summary>Makes the copy of one object (and, depth first, of its children) without any lifecycle message yet.</summary>
        static GameObject CopyObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name);
            copy.SetActiveSilently(source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (source.transform is RectTransform)
            {
                copy.ReplaceTransform(new RectTransform());
            }
            copy.transform.CopyPlacementFrom(source.transform);
            if (parent is not null)
            {
                World.Reparent(copy.transform, parent);
            }

            map[source] = copy;
            map[source.transform] = copy.transform;

            foreach (Component component in source.Components)
            {
                if (component is Transform || component.IsDestroyed)
                {
                    continue;
                }
                var componentCopy = (Component)Activator.CreateInstance(component.GetType(), nonPublic: true);
                World.AttachComponent(copy, componentCopy, wake: false);
                map[component] = componentCopy;
                pairs.Add((component, componentCopy));
            }

            foreach (Transform child in source.transform.Children.ToArray())
            {
                CopyObject(child.GameObjectRef, copy.transform, map, pairs);
            }
            return copy;
        }

        /// <summary>Copies the serialized fields declared below Component in the type hierarchy.</summary>
        static void CopySerializedFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
                    }
                }
            }
        }

        static bool IsSerialized(FieldInfo field)
        {
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), inherit: false))
            {
                return false;
            }
            return IsSerializableType(field.FieldType);
        }

        static bool IsSerializableType(Type type) =>
            type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type);

        /// <summary>A reference to an object of the copied hierarchy becomes a reference to its copy.</summary>
        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object reference && map.TryGetValue(reference, out Object copy))
            {
                return copy;
            }
            return value;
        }
    }
}
