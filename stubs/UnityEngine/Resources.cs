// Stand-in for Unity: Resources. Loads the asset that the host registered under that path, else null.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) => assets.TryGetValue(path, out var asset) && asset ? asset : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        internal static void Add(string path, Object asset) => assets[path] = asset;
    }

    public static partial class EngineHost
    {
        /// <summary>Puts an asset where Resources.Load finds it (a Unity project's Resources folder).</summary>
        public static void AddResource(string path, Object asset) => Resources.Add(path, asset);
    }
}
