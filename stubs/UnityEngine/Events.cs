// Stand-in for Unity: UnityEngine.Events (plain C#, not the real engine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A list of listeners. Instantiate copies it with the listeners (rebound to the copied objects).</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> Listeners = new List<Delegate>();

        public void RemoveAllListeners() => Listeners.Clear();

        internal void Add(Delegate call)
        {
            if (call != null)
            {
                Listeners.Add(call);
            }
        }

        internal void Remove(Delegate call) => Listeners.RemoveAll(listener => listener.Equals(call));

        /// <summary>A new event of the same type whose listeners are passed through <paramref name="remap"/>.</summary>
        internal UnityEventBase CopyWith(Func<Delegate, Delegate> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), nonPublic: true);
            foreach (Delegate listener in Listeners)
            {
                copy.Listeners.Add(remap(listener));
            }
            return copy;
        }
    }

    /// <summary>An event without argument; Invoke calls the listeners in the order they were added.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);

        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (Delegate listener in Listeners.ToArray())
            {
                ((UnityAction)listener)();
            }
        }
    }

    /// <summary>An event with one argument; Invoke calls the listeners in the order they were added.</summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);

        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (Delegate listener in Listeners.ToArray())
            {
                ((UnityAction<T0>)listener)(arg0);
            }
        }
    }
}
