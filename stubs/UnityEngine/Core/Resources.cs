// Stand-in for UnityEngine.Resources (files under the Resources folder beside the build output): written from the callers in src/.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        private static readonly Dictionary<string, Object> handedIn = new Dictionary<string, Object>();

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Reset()
        {
            loaded.Clear();
            handedIn.Clear();
        }

        internal static void HandIn(string path, Object asset)
        {
            handedIn[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (handedIn.TryGetValue(path, out Object asset))
            {
                return asset as T;
            }
            return LoadCached(path, typeof(T)) as T;
        }

        private static Object LoadCached(string path, Type systemTypeInstance)
        {
            if (loaded.TryGetValue((path, systemTypeInstance), out Object cached) && cached)
            {
                return cached;
            }
            Object result = LoadFromDisk(path, systemTypeInstance);
            if (result != null)
            {
                loaded[(path, systemTypeInstance)] = result;
            }
            return result;
        }

        private static Object LoadFromDisk(string path, Type type)
        {
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string directory = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (string.IsNullOrEmpty(stem) || !Directory.Exists(directory))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(directory))
            {
                if (Path.GetFileNameWithoutExtension(file) != stem || file.EndsWith(".meta", StringComparison.Ordinal))
                {
                    continue;
                }
                bool isAsset = file.EndsWith(".asset", StringComparison.Ordinal);
                if (isAsset && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    // A .asset file gives a fresh instance holding only serialized defaults and
                    // named after the file; the values saved in the file are not read, unlike
                    // Unity, which loads them.
                    ScriptableObject so = ScriptableObject.CreateInstance(type);
                    so.name = stem;
                    return so;
                }
                if (!isAsset && type.IsAssignableFrom(typeof(TextAsset)))
                {
                    TextAsset text = new TextAsset(File.ReadAllBytes(file));
                    text.name = stem;
                    return text;
                }
            }
            return null;
        }

        // The stand-in holds no native memory: .NET's collector frees what nothing references.
        public static void UnloadUnusedAssets()
        {
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T), true, true))
            {
                result.Add((T)o);
            }
            return result.ToArray();
        }
    }
}
