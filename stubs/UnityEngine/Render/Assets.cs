// Stand-in for the Unity engine (UnityEngine.Material, Shader, Texture, Texture2D, Sprite, Mesh): plain holders, written for this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();

        public Shader() { }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (_found)
            {
                Shader s;
                // Any name gives a shader here, cached by name, unlike Unity, which returns null
                // when no shader of that name can be found.
                if (!_found.TryGetValue(name, out s))
                {
                    s = new Shader();
                    s.name = name;
                    _found[name] = s;
                }
                return s;
            }
        }

        // ids are stable for the life of the process, as in Unity
        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                int id;
                if (!_ids.TryGetValue(name ?? string.Empty, out id))
                {
                    id = _ids.Count + 1;
                    _ids[name ?? string.Empty] = id;
                }
                return id;
            }
        }
    }

    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color");
        static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        // shader values by (kind << 32 | property id); kind 0 value, 1 texture offset, 2 texture scale
        Dictionary<long, object> _values = new Dictionary<long, object>();
        int _valuesOf;

        // a clone made by Instantiate shares the dictionary at first: it takes its own copy on first use
        Dictionary<long, object> Values
        {
            get
            {
                if (_valuesOf != GetInstanceID())
                {
                    _values = _values == null ? new Dictionary<long, object>() : new Dictionary<long, object>(_values);
                    _valuesOf = GetInstanceID();
                }
                return _values;
            }
        }

        public Material() { _valuesOf = GetInstanceID(); }
        public Material(Shader shader) : this() { this.shader = shader; }
        public Material(Material source) : this()
        {
            if (source == null) return;
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            foreach (var kv in source.Values) _values[kv.Key] = kv.Value;
        }

        // the renderer this material is the own copy of (see Renderer.material)
        internal Renderer owner;

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }
        public Texture mainTexture { get { return GetTexture(MainTexId); } set { SetTexture(MainTexId, value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset(MainTexId); } set { SetTextureOffset(MainTexId, value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale(MainTexId); } set { SetTextureScale(MainTexId, value); } }

        static long Key(int kind, int id) => ((long)kind << 32) | (uint)id;
        T Get<T>(int kind, int id, T fallback) => Values.TryGetValue(Key(kind, id), out object v) && v is T t ? t : fallback;
        void Set(int kind, int id, object value) { Values[Key(kind, id)] = value; }

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        /// <summary>
        /// This is true only once a value, colour, vector, matrix or texture has been set under
        /// this id, unlike Unity, which answers from the properties the material's shader declares.
        /// </summary>
        public bool HasProperty(int nameID) => Values.ContainsKey(Key(0, nameID));

        public void SetFloat(string name, float value) { Set(0, Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { Set(0, nameID, value); }
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Get(0, nameID, 0f);
        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);

        // an unset colour reads white, as most shaders' colour defaults are
        public void SetColor(string name, Color value) { Set(0, Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { Set(0, nameID, value); }
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Get(0, nameID, Color.white);

        public void SetVector(string name, Vector4 value) { Set(0, Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { Set(0, nameID, value); }
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => Get(0, nameID, Vector4.zero);

        public void SetMatrix(string name, Matrix4x4 value) { Set(0, Shader.PropertyToID(name), value); }
        public void SetMatrix(int nameID, Matrix4x4 value) { Set(0, nameID, value); }
        public Matrix4x4 GetMatrix(string name) => GetMatrix(Shader.PropertyToID(name));
        public Matrix4x4 GetMatrix(int nameID) => Get(0, nameID, Matrix4x4.identity);

        public void SetTexture(string name, Texture value) { Set(0, Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { Set(0, nameID, value); }
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => Get<Texture>(0, nameID, null);

        public void SetTextureOffset(string name, Vector2 value) { Set(1, Shader.PropertyToID(name), value); }
        public void SetTextureOffset(int nameID, Vector2 value) { Set(1, nameID, value); }
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID) => Get(1, nameID, Vector2.zero);

        public void SetTextureScale(string name, Vector2 value) { Set(2, Shader.PropertyToID(name), value); }
        public void SetTextureScale(int nameID, Vector2 value) { Set(2, nameID, value); }
        public Vector2 GetTextureScale(string name) => GetTextureScale(Shader.PropertyToID(name));
        public Vector2 GetTextureScale(int nameID) => Get(2, nameID, Vector2.one);
    }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width;
        [SerializeField] protected int m_Height;

        public Texture() { }

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;

        public Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot argument is dropped and never stored, unlike Unity, where a sprite keeps
            // its pivot.
            return new Sprite { m_Texture = texture, m_Rect = rect };
        }

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
    }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];

        public Mesh() { }

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set
            {
                _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            var b = new Bounds(_vertices[0], Vector3.zero);
            for (int i = 1; i < _vertices.Length; i++) b.Encapsulate(_vertices[i]);
            bounds = b;
        }
    }
}
