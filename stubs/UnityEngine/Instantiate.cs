// Stand-in for Unity: Object.Instantiate, copying hierarchies the way Unity serializes them (plain C#, not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject hierarchy: names, activity, tags, layers, local placement, sibling order, and each
    /// component's serialized fields (public ones and [SerializeField] private ones; not static, readonly,
    /// [NonSerialized], delegates or events). References into the copied hierarchy point to the copies;
    /// arrays and lists are new copies. Other fields keep the values the constructor gives them.
    /// </summary>
    internal static class Cloner
    {
        const int MaxDepth = 10;

        internal static Object Instantiate(Object original)
        {
            if (original is null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            switch (original)
            {
                case GameObject go:
                    return CopyHierarchy(go, out _);
                case Component component:
                    CopyHierarchy(component.GameObjectRef, out Dictionary<Object, Object> map);
                    return map[component];
                default:
                    Object copy = original.CopyShallow();
                    copy.name = original.name + "(Clone)";
                    return copy;
            }
        }

        static GameObject CopyHierarchy(GameObject source, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component source, Component copy)>();

            GameObject root = CopyObject(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            root.transform.position = source.transform.position;

            foreach ((Component from, Component to) in pairs)
            {
                CopySerializedFields(from, to, typeof(Component), map);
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

        /// <summary>Copies the serialized fields declared below <paramref name="stopAt"/> in the type hierarchy.</summary>
        static void CopySerializedFields(object from, object to, Type stopAt, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = from.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), map, depth));
                    }
                }
            }
        }

        static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), inherit: false))
            {
                return false;
            }
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), inherit: false))
            {
                return false;
            }
            return IsSerializableType(field.FieldType);
        }

        static bool IsSerializableType(Type type)
        {
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType)
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type) || typeof(UnityEventBase).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsElementType(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsElementType(type.GetGenericArguments()[0]);
            }
            return IsPlainSerializableClass(type);
        }

        static bool IsElementType(Type type) =>
            !type.IsArray && !(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(type);

        /// <summary>A [Serializable] class of the project (or of the stand-in), copied by value.</summary>
        static bool IsPlainSerializableClass(Type type) =>
            type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), inherit: false)
            && type.Assembly != typeof(object).Assembly && !typeof(IEnumerable).IsAssignableFrom(type);

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object reference:
                    return map.TryGetValue(reference, out Object copy) ? copy : reference;
                case string _:
                    return value;
                case UnityEventBase unityEvent:
                    return unityEvent.CopyWith(listener => Remap(listener, map));
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                    }
                    return newArray;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map, depth));
                    }
                    return newList;
            }

            Type type = value.GetType();
            if (type.IsValueType)
            {
                return value;
            }
            if (depth >= MaxDepth || !IsPlainSerializableClass(type))
            {
                return null;
            }
            object newObject = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, nonPublic: true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopySerializedFields(value, newObject, typeof(object), map, depth + 1);
            return newObject;
        }

        /// <summary>A listener bound to an object of the copied hierarchy is bound to its copy.</summary>
        static Delegate Remap(Delegate listener, Dictionary<Object, Object> map)
        {
            if (listener.Target is Object target && map.TryGetValue(target, out Object copy))
            {
                try
                {
                    return Delegate.CreateDelegate(listener.GetType(), copy, listener.Method);
                }
                catch (ArgumentException)
                {
                    return listener;
                }
            }
            return listener;
        }
    }
}
