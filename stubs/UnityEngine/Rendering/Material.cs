// Stand-in for UnityEngine's Material (a shader plus the properties and keywords set on it, read back; nothing drawn): written from the callers in src/.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Dictionary<int, float> floats = new Dictionary<int, float>();
        private Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        private Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        private HashSet<string> keywords = new HashSet<string>();

        // The renderer that made this material as its own copy, if one did.
        internal Renderer ownerRenderer;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<int, float>(source.floats);
            vectors = new Dictionary<int, Vector4>(source.vectors);
            textures = new Dictionary<int, Texture>(source.textures);
            keywords = new HashSet<string>(source.keywords);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));

        /// <summary>
        /// Only properties that were set on this material count here, unlike Unity, which also
        /// reports every property its shader declares.
        /// </summary>
        public bool HasProperty(int nameID) => floats.ContainsKey(nameID) || vectors.ContainsKey(nameID) || textures.ContainsKey(nameID);

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value) => floats[nameID] = value;

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        /// <summary>
        /// An unset property gives zero here, as it does in GetVector and GetTexture (which gives
        /// null), unlike Unity, where a material starts with its shader's default values.
        /// </summary>
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out float value) ? value : 0f;

        // Integer properties are stored as floats, as Unity does.
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);

        public int GetInt(string name) => (int)GetFloat(name);

        public int GetInt(int nameID) => (int)GetFloat(nameID);

        // Colors and vectors share one store, as in Unity.
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public void SetColor(int nameID, Color value) => vectors[nameID] = new Vector4(value.r, value.g, value.b, value.a);

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        public Color GetColor(int nameID)
        {
            Vector4 v = GetVector(nameID);
            return new Color(v.x, v.y, v.z, v.w);
        }

        public void SetVector(int nameID, Vector4 value) => vectors[nameID] = value;

        public Vector4 GetVector(int nameID) => vectors.TryGetValue(nameID, out Vector4 value) ? value : new Vector4(0f, 0f, 0f, 0f);

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);

        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;

        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));

        public Texture GetTexture(int nameID) => textures.TryGetValue(nameID, out Texture value) ? value : null;

        // The offset lives in the zw of the texture's "_ST" vector (xy is the scale), as in Unity.
        public void SetTextureOffset(string name, Vector2 value)
        {
            int id = Shader.PropertyToID(name + "_ST");
            Vector4 st = vectors.TryGetValue(id, out Vector4 old) ? old : new Vector4(1f, 1f, 0f, 0f);
            st.z = value.x;
            st.w = value.y;
            vectors[id] = st;
        }

        public void EnableKeyword(string keyword) => keywords.Add(keyword);

        public void DisableKeyword(string keyword) => keywords.Remove(keyword);

        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }
}
