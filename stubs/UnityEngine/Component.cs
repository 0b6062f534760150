// Stand-in for Unity: Component and Behaviour (plain C#, not the real engine).
namespace UnityEngine
{
    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject GameObjectRef;

        public GameObject gameObject => GameObjectRef;

        public Transform transform => GameObjectRef?.transform;

        /// <summary>
        /// Read-only in this stub, unlike Unity, where Component.tag can also be set to change the
        /// GameObject's tag.
        /// </summary>
        public string tag => GameObjectRef.tag;

        internal override string GetName() => GameObjectRef is not null ? GameObjectRef.name : base.GetName();

        internal override void SetName(string value)
        {
            if (GameObjectRef is not null)
            {
                GameObjectRef.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public T GetComponent<T>() => GameObjectRef.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GameObjectRef.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GameObjectRef.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => GameObjectRef.GetComponentInParent<T>();
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        [SerializeField]
        bool _enabled = true;

        /// <summary>Toggling it on an active object sends OnEnable / OnDisable (to MonoBehaviours).</summary>
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour behaviour)
                {
                    World.Sync(behaviour);
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && !IsDestroyed && GameObjectRef is not null && GameObjectRef.activeInHierarchy;
    }
}
