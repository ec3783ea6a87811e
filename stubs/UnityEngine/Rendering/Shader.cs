// Stand-in for UnityEngine's Shader (a named shader and the property-id table, nothing compiled): written from the callers in src/.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly object gate = new object();
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> shadersByName = new Dictionary<string, Shader>();
        private static readonly Dictionary<int, float> globalFloats = new Dictionary<int, float>();
        private static readonly Dictionary<int, Vector4> globalVectors = new Dictionary<int, Vector4>();

        private Shader()
        {
        }

        // Every shader name stands for one shader here: the first lookup of a name makes it.
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            lock (gate)
            {
                if (!shadersByName.TryGetValue(name, out Shader shader))
                {
                    // Unity's Shader.Find gives null for a name that matches no shader; this stub
                    // never does for a name that is not null.
                    shader = new Shader();
                    shader.name = name;
                    shadersByName[name] = shader;
                }
                return shader;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (gate)
            {
                if (!propertyIds.TryGetValue(name, out int id))
                {
                    id = propertyIds.Count + 1;
                    propertyIds[name] = id;
                }
                return id;
            }
        }

        /// <summary>
        /// Global values are only stored here; no material or shader reads them.
        /// </summary>
        public static void SetGlobalFloat(string name, float value)
        {
            int id = PropertyToID(name);
            lock (gate)
            {
                globalFloats[id] = value;
            }
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            int id = PropertyToID(name);
            lock (gate)
            {
                globalVectors[id] = value;
            }
        }

        public static void SetGlobalColor(string name, Color value) => SetGlobalVector(name, new Vector4(value.r, value.g, value.b, value.a));
    }
}
