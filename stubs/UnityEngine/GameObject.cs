// Stand-in for Unity: GameObject (plain C#, not the real engine).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// An object of the world: a name, a tag, a layer, an active flag, a Transform and components.
    /// A new GameObject is a root of the active scene (or an asset while Engine.AssetScope is open).
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        Transform _transform;
        bool _activeSelf = true;
        string _tag = "Untagged";

        /// <summary>Prefab or other asset: in no scene, no lifecycle messages.</summary>
        internal bool IsAsset;

        /// <summary>The scene the object belongs to (null for assets).</summary>
        internal SceneRecord OwnerScene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform.GameObjectRef = this;
            Components.Add(_transform);
            World.RegisterObject(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        public string tag
        {
            get => _tag;
            set => _tag = value;
        }

        public int layer { get; set; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf || IsDestroyed)
                {
                    return false;
                }
                Transform parent = _transform.ParentRef;
                return parent is null || parent.GameObjectRef.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            World.UpdateActivation(this);
        }

        /// <summary>Sets the flag without any lifecycle message (used while copying a hierarchy).</summary>
        internal void SetActiveSilently(bool value) => _activeSelf = value;

        public bool CompareTag(string tag) => _tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                ReplaceTransform(new RectTransform());
                return _transform;
            }

            var component = (Component)Activator.CreateInstance(componentType, nonPublic: true);
            World.AttachComponent(this, component, wake: true);
            return component;
        }

        /// <summary>Puts a RectTransform in place of the Transform, keeping parent, sibling place, children and position.</summary>
        internal void ReplaceTransform(RectTransform replacement)
        {
            Transform old = _transform;
            replacement.GameObjectRef = this;
            replacement.TakeOver(old);
            Components[World.IndexOfReference(Components, old)] = replacement;
            _transform = replacement;
            old.IsDestroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in Components)
            {
                if (c is T found && !c.IsDestroyed)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            AddComponentsOf(this, result);
            return result.ToArray();
        }

        /// <summary>The first T on this object or its descendants (depth first); only active objects unless includeInactive.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (GameObject o in World.Subtree(this, includeInactive))
            {
                T found = o.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            foreach (GameObject o in World.Subtree(this, includeInactive))
            {
                AddComponentsOf(o, result);
            }
            return result.ToArray();
        }

        /// <summary>The first T on this object or its ancestors, looking at active objects only.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t is not null; t = t.ParentRef)
            {
                if (!t.GameObjectRef.activeInHierarchy)
                {
                    continue;
                }
                T found = t.GameObjectRef.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        static void AddComponentsOf<T>(GameObject o, List<T> result)
        {
            foreach (Component c in o.Components)
            {
                if (c is T found && !c.IsDestroyed)
                {
                    result.Add(found);
                }
            }
        }

        /// <summary>
        /// An active object by name, at any depth. A name containing '/' is a path from a root:
        /// "Root/Child/Grandchild".
        /// </summary>
        public static GameObject Find(string name) => World.Find(name);
    }
}
