// Stand-in for Unity: MonoBehaviour (plain C#, not the real engine).
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// A script. The engine finds its messages by name (Awake, OnEnable, Start, Update, OnDisable, OnDestroy;
    /// private, protected or public, declared on the type or a base type) and sends them as Unity does.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Awake has been sent.</summary>
        internal bool Awoken;

        /// <summary>OnEnable has been sent and OnDisable not since.</summary>
        internal bool EnableSent;

        /// <summary>Start has been sent.</summary>
        internal bool Started;

        /// <summary>Added while a scene was being built: Awake waits until the whole scene exists.</summary>
        internal bool WaitsForBuild;

        /// <summary>
        /// Runs the routine's first step at once, then on later frames as its yields ask.
        /// Returns null (and logs an error) when the object is inactive.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public static void print(object message) => Debug.Log(message);
    }
}
