// Stand-in for Unity: coroutines and yield instructions (plain C#, not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the objects a coroutine can yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Waits the given seconds of scaled time (Time.time).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    /// <summary>Waits the given seconds of unscaled time (Time.realtimeSinceStartup).</summary>
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSecondsRealtime(float time)
        {
            Seconds = time;
        }
    }

    /// <summary>An operation that completes later (a scene loaded with LoadSceneAsync).</summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    /// <summary>A running coroutine. Yielding it waits until it ends (or is stopped).</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;

        /// <summary>Ended, by itself or stopped.</summary>
        internal bool Done;

        /// <summary>The coroutine runs a yielded IEnumerator as this child; stopping this one stops the child.</summary>
        internal Coroutine NestedChild;

        internal WaitKind Wait;
        internal int ResumeFrame;
        internal double ResumeTime;
        internal Coroutine WaitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
        }

        internal enum WaitKind
        {
            Frame,
            ScaledTime,
            UnscaledTime,
            OtherCoroutine,
        }
    }

    /// <summary>The coroutine scheduler: steps the coroutines once per frame, after Update.</summary>
    internal static class Coroutines
    {
        static readonly List<Coroutine> Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null (on '" + owner.name + "').");
                return null;
            }
            if (owner.IsDestroyed || owner.GameObjectRef is null || owner.GameObjectRef.IsAsset || !owner.GameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object is inactive ('" + owner.name + "').");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            Running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            while (coroutine != null && !coroutine.Done)
            {
                coroutine.Done = true;
                coroutine = coroutine.NestedChild;
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in Running.ToArray())
            {
                if (!c.Done && ReferenceEquals(c.Owner, owner))
                {
                    Stop(c);
                }
            }
        }

        internal static void Reset() => Running.Clear();

        /// <summary>The frame's coroutine phase: resumes every coroutine whose wait is over.</summary>
        internal static void RunPhase()
        {
            foreach (Coroutine c in Running.ToArray())
            {
                if (c.Done)
                {
                    continue;
                }
                if (c.Owner.IsDestroyed || !c.Owner.GameObjectRef.activeInHierarchy)
                {
                    Stop(c);
                    continue;
                }
                if (Engine.FrameCount < c.ResumeFrame || !IsWaitOver(c))
                {
                    continue;
                }
                Step(c);
            }
            Running.RemoveAll(c => c.Done);
        }

        static bool IsWaitOver(Coroutine c)
        {
            switch (c.Wait)
            {
                case Coroutine.WaitKind.ScaledTime:
                    return Time.ScaledTime >= c.ResumeTime;
                case Coroutine.WaitKind.UnscaledTime:
                    return Time.UnscaledTime >= c.ResumeTime;
                case Coroutine.WaitKind.OtherCoroutine:
                    return c.WaitingFor.Done;
                default:
                    return true;
            }
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        static void Step(Coroutine c)
        {
            c.WaitingFor = null;
            c.NestedChild = null;

            while (true)
            {
                bool more;
                try
                {
                    more = c.Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.Owner);
                    Finish(c);
                    return;
                }

                if (c.Done)
                {
                    return; // stopped during its own step
                }
                if (!more)
                {
                    Finish(c);
                    return;
                }

                object yielded = c.Routine.Current;
                switch (yielded)
                {
                    case Coroutine other:
                        if (other.Done)
                        {
                            continue;
                        }
                        WaitFor(c, Coroutine.WaitKind.OtherCoroutine);
                        c.WaitingFor = other;
                        return;

                    case IEnumerator nested:
                        var child = new Coroutine(c.Owner, nested);
                        Running.Add(child);
                        c.NestedChild = child;
                        Step(child);
                        if (c.Done)
                        {
                            return;
                        }
                        if (child.Done)
                        {
                            c.NestedChild = null;
                            continue;
                        }
                        WaitFor(c, Coroutine.WaitKind.OtherCoroutine);
                        c.WaitingFor = child;
                        return;

                    case WaitForSeconds wait:
                        WaitFor(c, Coroutine.WaitKind.ScaledTime);
                        c.ResumeTime = Time.ScaledTime + wait.Seconds;
                        return;

                    case WaitForSecondsRealtime wait:
                        WaitFor(c, Coroutine.WaitKind.UnscaledTime);
                        c.ResumeTime = Time.UnscaledTime + wait.Seconds;
                        return;

                    default:
                        WaitFor(c, Coroutine.WaitKind.Frame);
                        return;
                }
            }
        }

        /// <summary>
        /// A yield made during the Update or coroutine phase is looked at again on the next frame;
        /// one made earlier in a frame (scene load, Start) or between frames, in the coming coroutine phase.
        /// </summary>
        static void WaitFor(Coroutine c, Coroutine.WaitKind kind)
        {
            c.Wait = kind;
            bool lateInFrame = Engine.CurrentPhase == Engine.Phase.Update || Engine.CurrentPhase == Engine.Phase.Coroutines;
            c.ResumeFrame = lateInFrame ? Engine.FrameCount + 1 : Engine.FrameCount;
        }

        /// <summary>Ends a coroutine that ran to its end; those waiting for it resume at once, as in Unity.</summary>
        static void Finish(Coroutine c)
        {
            c.Done = true;
            foreach (Coroutine waiter in Running.ToArray())
            {
                if (!waiter.Done && ReferenceEquals(waiter.WaitingFor, c) && Engine.CurrentPhase == Engine.Phase.Coroutines)
                {
                    Step(waiter);
                }
            }
        }
    }
}
