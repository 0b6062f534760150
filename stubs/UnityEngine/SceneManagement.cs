// Stand-in for Unity: UnityEngine.SceneManagement, with scenes built in code (plain C#, not the real engine).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
    }

    /// <summary>A loaded scene: its build index and name.</summary>
    public struct Scene
    {
        readonly SceneRecord _record;

        internal Scene(SceneRecord record)
        {
            _record = record;
        }

        public int buildIndex => _record?.BuildIndex ?? -1;

        public string name => _record?.Name ?? string.Empty;
    }

    /// <summary>One loaded instance of a scene; its objects point to it.</summary>
    internal sealed class SceneRecord
    {
        internal readonly int BuildIndex;
        internal readonly string Name;

        internal SceneRecord(int buildIndex, string name)
        {
            BuildIndex = buildIndex;
            Name = name;
        }
    }

    /// <summary>
    /// Scenes of a build list that the player (or a test) registers with a builder each. A load waits for the
    /// next Engine.Frame: then every root not kept by DontDestroyOnLoad is destroyed, the scene becomes the
    /// active one, its builder runs, and the Awake/OnEnable of what it made run in the order the components
    /// were added.
    /// </summary>
    public static class SceneManager
    {
        sealed class Entry
        {
            internal int BuildIndex;
            internal string Name;
            internal Action Build;
        }

        static readonly Dictionary<int, Entry> BuildList = new Dictionary<int, Entry>();

        static Entry _pending;

        /// <summary>The scene new objects go to (an unnamed one, build index -1, before any load).</summary>
        internal static SceneRecord ActiveRecord { get; private set; } = new SceneRecord(-1, string.Empty);

        /// <summary>Puts a scene in the build list: its index, its name and the code that builds its objects.</summary>
        public static void Register(int buildIndex, string name, Action build)
        {
            BuildList[buildIndex] = new Entry { BuildIndex = buildIndex, Name = name, Build = build };
        }

        public static Scene GetActiveScene() => new Scene(ActiveRecord);

        public static void LoadScene(int sceneBuildIndex) => Request(ByIndex(sceneBuildIndex));

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Request(ByIndex(sceneBuildIndex));

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Request(ByIndex(sceneBuildIndex));

        static Entry ByIndex(int buildIndex)
        {
            if (BuildList.TryGetValue(buildIndex, out Entry entry))
            {
                return entry;
            }
            Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build list.");
            return null;
        }

        static AsyncOperation Request(Entry entry)
        {
            if (entry == null)
            {
                return null;
            }
            _pending = entry;
            return new AsyncOperation();
        }

        /// <summary>The frame's scene phase: runs the load asked for (the last one asked, if several).</summary>
        internal static void RunPendingLoad()
        {
            if (_pending == null)
            {
                return;
            }
            Entry entry = _pending;
            _pending = null;

            var scene = new SceneRecord(entry.BuildIndex, entry.Name);
            World.UnloadSceneObjects();
            ActiveRecord = scene;
            World.BuildScene(scene, entry.Build);
        }

        internal static void Reset()
        {
            BuildList.Clear();
            _pending = null;
            ActiveRecord = new SceneRecord(-1, string.Empty);
        }
    }
}
