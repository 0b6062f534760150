// Stand-in for Unity: UnityEngine.Object and ScriptableObject (plain C#, not the real engine).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null
    /// (==, != and the implicit bool), as in Unity.
    /// </summary>
    public class Object
    {
        static int _lastInstanceId;

        int _instanceId;
        string _name = string.Empty;

        /// <summary>Set once the object has really been destroyed.</summary>
        internal bool IsDestroyed;

        /// <summary>Set when Destroy was asked without delay: the object goes at the end of the frame.</summary>
        internal bool IsDestroyPending;

        public Object()
        {
            _instanceId = ++_lastInstanceId;
        }

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;
        internal virtual void SetName(string value) => _name = value;

        internal static bool IsNullOrDestroyed(Object o) => o is null || o.IsDestroyed;

        public static implicit operator bool(Object exists) => !IsNullOrDestroyed(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x);
            bool yNull = IsNullOrDestroyed(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other is null && IsDestroyed;
        }

        public override int GetHashCode() => _instanceId;

        public override string ToString() => IsDestroyed ? "null" : name + " (" + GetType().FullName + ")";

        /// <summary>A field-by-field copy with its own instance id (ScriptableObjects and other plain assets).</summary>
        internal Object CopyShallow()
        {
            var copy = (Object)MemberwiseClone();
            copy._instanceId = ++_lastInstanceId;
            copy.IsDestroyed = false;
            copy.IsDestroyPending = false;
            return copy;
        }

        /// <summary>Destroys the object at the end of the frame, or after <paramref name="t"/> seconds of scaled time.</summary>
        public static void Destroy(Object obj, float t = 0f) => World.Destroy(obj, t);

        /// <summary>Keeps a root GameObject (or the root holding a component) across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target) => World.DontDestroyOnLoad(target);

        /// <summary>Copies a GameObject hierarchy or an asset.</summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original);

        /// <summary>The components (or GameObjects) of type T on active objects of the live world; assets are not included.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object => World.FindObjectsOfType<T>();

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = World.FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }
    }

    /// <summary>A data asset. Instances get no lifecycle messages.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, nonPublic: true);
        }
    }
}
