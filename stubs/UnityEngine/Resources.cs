// Stand-in for Unity: Resources, a registry of assets by path (plain C#, not the real engine).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Assets by path ("icons/coin_icon_512", "Loot/Points"...), registered by the project's asset code.
    /// Several assets may share a path (a Texture and a Sprite); Load&lt;T&gt; returns the first of type T.
    /// </summary>
    public static class Resources
    {
        static readonly List<(string path, Object asset)> Registry = new List<(string path, Object asset)>();

        /// <summary>Makes an asset loadable under a path.</summary>
        public static void Register(string path, Object asset)
        {
            Registry.Add((Normalize(path), asset));
        }

        public static T Load<T>(string path) where T : Object
        {
            path = Normalize(path);
            foreach ((string p, Object asset) in Registry)
            {
                if (p == path && asset is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public static Object Load(string path) => Load<Object>(path);

        /// <summary>Every T registered at the folder path or under it (paths starting with folder + "/").</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = Normalize(path);
            string prefix = path.Length == 0 ? string.Empty : path + "/";
            var result = new List<T>();
            foreach ((string p, Object asset) in Registry)
            {
                if ((p == path || p.StartsWith(prefix)) && asset is T found)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        internal static void Clear() => Registry.Clear();

        static string Normalize(string path) => (path ?? string.Empty).Trim('/');
    }
}
