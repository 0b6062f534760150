// Stand-in for Unity: the live world (hierarchy, lifecycle messages, destruction, Find) behind the public API (plain C#, not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The state of the live world: its objects and behaviours in creation order, the scene roots,
    /// the deferred destroys, and the sending of lifecycle messages.
    /// </summary>
    internal static class World
    {
        /// <summary>Live GameObjects (not assets), in creation order.</summary>
        static readonly List<GameObject> Live = new List<GameObject>();

        /// <summary>Live root GameObjects of every scene (DontDestroyOnLoad included).</summary>
        static readonly List<GameObject> Roots = new List<GameObject>();

        /// <summary>Live MonoBehaviours, in the order they were added (the Update order).</summary>
        static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();

        static readonly List<(Object target, double due)> DestroyQueue = new List<(Object target, double due)>();

        /// <summary>Behaviours added while a scene was being built, waiting for their Awake.</summary>
        static readonly List<MonoBehaviour> WaitingForBuild = new List<MonoBehaviour>();

        static readonly Dictionary<(Type type, string message), MethodInfo> MessageCache =
            new Dictionary<(Type type, string message), MethodInfo>();

        static SceneRecord _buildingScene;

        internal static SceneRecord DontDestroyScene = new SceneRecord(-1, "DontDestroyOnLoad");

        internal static bool Building => _buildingScene != null;

        internal static int AssetScopeDepth;

        // ---- objects and components -------------------------------------------------------------

        internal static void RegisterObject(GameObject go)
        {
            if (AssetScopeDepth > 0)
            {
                go.IsAsset = true;
                return;
            }
            go.OwnerScene = _buildingScene ?? SceneManager.ActiveRecord;
            Live.Add(go);
            Roots.Add(go);
        }

        /// <summary>Attaches a new component; a MonoBehaviour on a live object joins the lifecycle.</summary>
        internal static void AttachComponent(GameObject go, Component component, bool wake)
        {
            component.GameObjectRef = go;
            go.Components.Add(component);
            if (component is MonoBehaviour behaviour && !go.IsAsset && !go.IsDestroyed)
            {
                Behaviours.Add(behaviour);
                if (Building)
                {
                    behaviour.WaitsForBuild = true;
                    WaitingForBuild.Add(behaviour);
                }
                else if (wake)
                {
                    Sync(behaviour);
                }
            }
        }

        /// <summary>Moves a transform under a new parent (null: a root of its scene) and updates activity.</summary>
        internal static void Reparent(Transform t, Transform newParent)
        {
            GameObject go = t.GameObjectRef;
            bool wasActive = go.activeInHierarchy;

            if (t.ParentRef is not null)
            {
                RemoveReference(t.ParentRef.Children, t);
            }
            else if (!go.IsAsset)
            {
                RemoveReference(Roots, go);
            }

            t.ParentRef = newParent;
            if (newParent is not null)
            {
                newParent.Children.Add(t);
                if (!go.IsAsset)
                {
                    SetScene(go, newParent.GameObjectRef.OwnerScene);
                }
            }
            else if (!go.IsAsset)
            {
                Roots.Add(go);
            }

            if (go.activeInHierarchy != wasActive)
            {
                UpdateActivation(go);
            }
        }

        /// <summary>Root transforms of the same scene as the given root, in order (a copy).</summary>
        internal static List<Transform> RootTransformsLike(Transform t)
        {
            var result = new List<Transform>();
            foreach (GameObject root in Roots)
            {
                if (ReferenceEquals(root.OwnerScene, t.GameObjectRef.OwnerScene))
                {
                    result.Add(root.transform);
                }
            }
            return result;
        }

        /// <summary>Applies a new order of siblings; children lists are reordered in place already.</summary>
        internal static void SetSiblings(Transform t, List<Transform> ordered)
        {
            if (t.ParentRef is not null || t.GameObjectRef.IsAsset)
            {
                return;
            }
            int next = 0;
            for (int i = 0; i < Roots.Count; i++)
            {
                if (ReferenceEquals(Roots[i].OwnerScene, t.GameObjectRef.OwnerScene))
                {
                    Roots[i] = ordered[next++].GameObjectRef;
                }
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.GameObjectRef;
            if (go is null || go.IsAsset || go.IsDestroyed)
            {
                return;
            }
            if (go.transform.ParentRef is not null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects ('" + go.name + "').");
                return;
            }
            SetScene(go, DontDestroyScene);
        }

        static void SetScene(GameObject go, SceneRecord scene)
        {
            foreach (GameObject o in Subtree(go, includeInactive: true))
            {
                o.OwnerScene = scene;
            }
        }

        /// <summary>The object and its descendants, depth first; inactive ones (and what is under them) left out unless asked.</summary>
        internal static List<GameObject> Subtree(GameObject go, bool includeInactive)
        {
            var result = new List<GameObject>();
            if (includeInactive || go.activeInHierarchy)
            {
                Collect(go.transform, includeInactive, result);
            }
            return result;
        }

        static void Collect(Transform t, bool includeInactive, List<GameObject> result)
        {
            result.Add(t.GameObjectRef);
            foreach (Transform child in t.Children)
            {
                if (includeInactive || child.GameObjectRef.activeSelf)
                {
                    Collect(child, includeInactive, result);
                }
            }
        }

        // ---- lifecycle --------------------------------------------------------------------------

        /// <summary>Brings the behaviours of a hierarchy in line with its activity (Awake, OnEnable, OnDisable).</summary>
        internal static void UpdateActivation(GameObject go)
        {
            if (go.IsAsset || go.IsDestroyed)
            {
                return;
            }
            foreach (GameObject o in Subtree(go, includeInactive: true))
            {
                foreach (Component c in o.Components.ToArray())
                {
                    if (c is MonoBehaviour behaviour)
                    {
                        Sync(behaviour);
                    }
                }
            }
        }

        /// <summary>
        /// Sends what a behaviour is owed: Awake once its object is active in the hierarchy (unless it waits
        /// for its scene to be built), OnEnable when it is active and enabled, OnDisable when it stops being so.
        /// An inactive object's coroutines stop.
        /// </summary>
        internal static void Sync(MonoBehaviour behaviour)
        {
            GameObject go = behaviour.GameObjectRef;
            if (behaviour.IsDestroyed || go is null || go.IsAsset || go.IsDestroyed)
            {
                return;
            }

            if (go.activeInHierarchy)
            {
                if (!behaviour.Awoken)
                {
                    if (Building && behaviour.WaitsForBuild)
                    {
                        return;
                    }
                    behaviour.Awoken = true;
                    Send(behaviour, "Awake");
                    if (behaviour.IsDestroyed || !go.activeInHierarchy)
                    {
                        return;
                    }
                }

                if (behaviour.enabled && !behaviour.EnableSent)
                {
                    behaviour.EnableSent = true;
                    Send(behaviour, "OnEnable");
                }
                else if (!behaviour.enabled && behaviour.EnableSent)
                {
                    behaviour.EnableSent = false;
                    Send(behaviour, "OnDisable");
                }
            }
            else
            {
                if (behaviour.EnableSent)
                {
                    behaviour.EnableSent = false;
                    Send(behaviour, "OnDisable");
                }
                Coroutines.StopAll(behaviour);
            }
        }

        /// <summary>
        /// Calls a message by name: the most derived parameterless method of that name, whatever its access.
        /// An exception is logged and the engine carries on. A Start that returns IEnumerator runs as a coroutine.
        /// </summary>
        internal static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (result is IEnumerator routine)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e, behaviour);
            }
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (MessageCache.TryGetValue((type, message), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(message,
                    BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            MessageCache[(type, message)] = found;
            return found;
        }

        /// <summary>The frame's Start phase: Start for awake, active and enabled behaviours that have not started.</summary>
        internal static void RunStarts()
        {
            for (int i = 0; i < Behaviours.Count; i++)
            {
                MonoBehaviour behaviour = Behaviours[i];
                if (behaviour.Started || !behaviour.Awoken || !behaviour.isActiveAndEnabled || IsGoing(behaviour))
                {
                    continue;
                }
                behaviour.Started = true;
                Send(behaviour, "Start");
            }
        }

        /// <summary>The frame's Update phase, in creation order, for started, active and enabled behaviours.</summary>
        internal static void RunUpdates()
        {
            // Update runs for behaviours in the order they joined the list, and behaviours added
            // during this pass wait for the next frame. Unity gives no set order between scripts
            // except through its script execution order settings.
            int count = Behaviours.Count;
            for (int i = 0; i < count && i < Behaviours.Count; i++)
            {
                MonoBehaviour behaviour = Behaviours[i];
                if (behaviour.Started && behaviour.isActiveAndEnabled && !IsGoing(behaviour))
                {
                    Send(behaviour, "Update");
                }
            }
        }

        /// <summary>Marked for destruction at the end of this frame (itself or an object above it).</summary>
        static bool IsGoing(MonoBehaviour behaviour)
        {
            if (behaviour.IsDestroyPending)
            {
                return true;
            }
            for (Transform t = behaviour.GameObjectRef.transform; t is not null; t = t.ParentRef)
            {
                if (t.GameObjectRef.IsDestroyPending)
                {
                    return true;
                }
            }
            return false;
        }

        // ---- scenes -----------------------------------------------------------------------------

        /// <summary>Destroys every root that DontDestroyOnLoad does not keep (OnDisable and OnDestroy are sent).</summary>
        internal static void UnloadSceneObjects()
        {
            foreach (GameObject root in Roots.ToArray())
            {
                if (!root.IsDestroyed && !ReferenceEquals(root.OwnerScene, DontDestroyScene))
                {
                    DestroyHierarchy(root);
                }
            }
        }

        /// <summary>
        /// Runs a scene's builder. Objects it creates belong to the scene; the Awake/OnEnable of the
        /// behaviours added meanwhile wait until it is done, then run in the order they were added.
        /// </summary>
        internal static void BuildScene(SceneRecord scene, Action build)
        {
            _buildingScene = scene;
            try
            {
                build?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                _buildingScene = null;
            }

            MonoBehaviour[] waiting = WaitingForBuild.ToArray();
            WaitingForBuild.Clear();
            foreach (MonoBehaviour behaviour in waiting)
            {
                behaviour.WaitsForBuild = false;
            }
            foreach (MonoBehaviour behaviour in waiting)
            {
                if (!behaviour.IsDestroyed && behaviour.GameObjectRef.activeInHierarchy)
                {
                    Sync(behaviour);
                }
            }
        }

        // ---- destruction ------------------------------------------------------------------------

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null || obj.IsDestroyed)
            {
                return;
            }
            if (t <= 0f)
            {
                obj.IsDestroyPending = true;
            }
            DestroyQueue.Add((obj, Time.ScaledTime + Math.Max(0f, t)));
        }

        /// <summary>The frame's last phase: destroys what is due (by scaled time).</summary>
        internal static void RunDueDestroys()
        {
            while (true)
            {
                int index = DestroyQueue.FindIndex(entry => entry.due <= Time.ScaledTime);
                if (index < 0)
                {
                    return;
                }
                Object target = DestroyQueue[index].target;
                DestroyQueue.RemoveAt(index);
                DestroyNow(target);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyHierarchy(go);
                    break;
                case Transform t:
                    t.IsDestroyPending = false;
                    Debug.LogError("Can't destroy the Transform of '" + t.name + "'; destroy the GameObject instead.");
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                default:
                    // Any Object that is neither a GameObject nor a Component is only flagged as
                    // destroyed here, and no message is sent. Unity sends OnDisable and OnDestroy
                    // to a ScriptableObject it destroys.
                    obj.IsDestroyed = true;
                    break;
            }
        }

        static void DestroyHierarchy(GameObject go)
        {
            List<GameObject> objects = Subtree(go, includeInactive: true);
            if (!go.IsAsset)
            {
                foreach (GameObject o in objects)
                {
                    foreach (Component c in o.Components.ToArray())
                    {
                        if (c is MonoBehaviour behaviour && behaviour.EnableSent)
                        {
                            behaviour.EnableSent = false;
                            Send(behaviour, "OnDisable");
                        }
                    }
                }
                foreach (GameObject o in objects)
                {
                    foreach (Component c in o.Components.ToArray())
                    {
                        if (c is MonoBehaviour behaviour)
                        {
                            Coroutines.StopAll(behaviour);
                            if (behaviour.Awoken)
                            {
                                Send(behaviour, "OnDestroy");
                            }
                        }
                    }
                }
            }

            Transform t = go.transform;
            if (t.ParentRef is not null)
            {
                RemoveReference(t.ParentRef.Children, t);
                t.ParentRef = null;
            }

            foreach (GameObject o in objects)
            {
                o.IsDestroyed = true;
                foreach (Component c in o.Components)
                {
                    c.IsDestroyed = true;
                }
            }
            Live.RemoveAll(o => o.IsDestroyed);
            Roots.RemoveAll(o => o.IsDestroyed);
            Behaviours.RemoveAll(b => b.IsDestroyed);
        }

        static void DestroyComponent(Component component)
        {
            GameObject go = component.GameObjectRef;
            if (component is MonoBehaviour behaviour && !go.IsAsset)
            {
                if (behaviour.EnableSent)
                {
                    behaviour.EnableSent = false;
                    Send(behaviour, "OnDisable");
                }
                Coroutines.StopAll(behaviour);
                if (behaviour.Awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
                RemoveReference(Behaviours, behaviour);
            }
            RemoveReference(go.Components, component);
            component.IsDestroyed = true;
        }

        // ---- queries ----------------------------------------------------------------------------

        internal static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (name.Contains('/'))
            {
                string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    return null;
                }
                foreach (GameObject root in Roots.ToArray())
                {
                    if (root.name == parts[0] && root.activeInHierarchy)
                    {
                        GameObject found = FindPath(root.transform, parts, 1);
                        if (found is not null)
                        {
                            return found;
                        }
                    }
                }
                return null;
            }

            foreach (GameObject root in Roots.ToArray())
            {
                foreach (GameObject o in Subtree(root, includeInactive: false))
                {
                    if (o.name == name)
                    {
                        return o;
                    }
                }
            }
            return null;
        }

        static GameObject FindPath(Transform t, string[] parts, int index)
        {
            if (index == parts.Length)
            {
                return t.GameObjectRef;
            }
            foreach (Transform child in t.Children)
            {
                if (child.GameObjectRef.name == parts[index] && child.GameObjectRef.activeSelf)
                {
                    GameObject found = FindPath(child, parts, index + 1);
                    if (found is not null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        internal static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject root in Roots.ToArray())
            {
                foreach (GameObject o in Subtree(root, includeInactive: false))
                {
                    if (o is T asT)
                    {
                        result.Add(asT);
                    }
                    foreach (Component c in o.Components)
                    {
                        if (c is T found && !c.IsDestroyed)
                        {
                            result.Add(found);
                        }
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>The first active GameObject with this tag holding an enabled T (Camera.main).</summary>
        internal static T FindEnabledWithTag<T>(string tag) where T : Behaviour
        {
            foreach (GameObject o in Live)
            {
                if (o.CompareTag(tag) && o.activeInHierarchy)
                {
                    foreach (Component c in o.Components)
                    {
                        if (c is T found && found.enabled && !c.IsDestroyed)
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }

        // ---- reset ------------------------------------------------------------------------------

        /// <summary>Drops every live object without any message; assets stay.</summary>
        internal static void Reset()
        {
            foreach (GameObject go in Live)
            {
                go.IsDestroyed = true;
                foreach (Component c in go.Components)
                {
                    c.IsDestroyed = true;
                }
            }
            Live.Clear();
            Roots.Clear();
            Behaviours.Clear();
            DestroyQueue.Clear();
            WaitingForBuild.Clear();
            _buildingScene = null;
            AssetScopeDepth = 0;
            DontDestroyScene = new SceneRecord(-1, "DontDestroyOnLoad");
        }

        /// <summary>List.Remove by reference (Object.Equals treats every destroyed object as null).</summary>
        internal static void RemoveReference<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    list.RemoveAt(i);
                    return;
                }
            }
        }

        internal static int IndexOfReference<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
