// Stand-in for Unity: the frame loop that the console player and the tests drive (the stand-in's own API, not Unity's).
using System;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs the world one frame at a time. A frame: the clocks advance by FrameStep (the scaled one times
    /// Time.timeScale), a pending scene load runs, then Start of behaviours that have not started, Update
    /// (in creation order), the coroutines, and last the deferred destroys that are due.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Every frame lasts exactly this long, unlike Unity, where frame time varies.
        /// </summary>
        public const float FrameStep = 1f / 60f;

        internal enum Phase
        {
            None,
            SceneLoad,
            Start,
            Update,
            Coroutines,
            Destroy,
        }

        internal static Phase CurrentPhase { get; private set; }

        /// <summary>Frames run since the last Reset.</summary>
        public static int FrameCount { get; private set; }

        public static void Frame()
        {
            try
            {
                FrameCount++;
                Time.Advance(FrameStep);

                CurrentPhase = Phase.SceneLoad;
                SceneManager.RunPendingLoad();

                CurrentPhase = Phase.Start;
                World.RunStarts();

                CurrentPhase = Phase.Update;
                World.RunUpdates();

                CurrentPhase = Phase.Coroutines;
                Coroutines.RunPhase();

                CurrentPhase = Phase.Destroy;
                World.RunDueDestroys();
            }
            finally
            {
                CurrentPhase = Phase.None;
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until that much unscaled time has passed.</summary>
        public static void RunSeconds(float seconds)
        {
            double end = Time.UnscaledTime + seconds;
            while (Time.UnscaledTime < end - 1e-9)
            {
                Frame();
            }
        }

        /// <summary>
        /// An empty world: every live object (scene and DontDestroyOnLoad) dropped without messages; pending
        /// loads, coroutines and destroys dropped; Time back to 0 with timeScale 1; the scene build list and the
        /// Resources registry cleared; PlayerPrefs read again from the current persistentDataPath.
        /// </summary>
        public static void Reset()
        {
            World.Reset();
            Coroutines.Reset();
            SceneManager.Reset();
            EventSystem.Reset();
            Resources.Clear();
            Time.Reset();
            PlayerPrefs.Reload();
            FrameCount = 0;
            CurrentPhase = Phase.None;
        }

        /// <summary>
        /// While the returned scope is open, new GameObjects (and the components added to them) are assets:
        /// prefabs in no scene, without lifecycle, not found by Find or FindObjectsOfType, untouched by scene
        /// loads and Reset. Instantiate makes live copies of them.
        /// </summary>
        public static IDisposable AssetScope()
        {
            World.AssetScopeDepth++;
            return new Scope();
        }

        sealed class Scope : IDisposable
        {
            public void Dispose() => World.AssetScopeDepth--;
        }
    }
}
