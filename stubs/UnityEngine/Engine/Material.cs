// Stand-in for Unity's Material and Shader: keep shader, colours, textures, scales/offsets and numbers by property name; draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each property is stored under its name prefixed by a one-letter kind, so a colour and a
    /// texture of the same name stay apart. Reading an entry that is unset or of another type gives
    /// the fallback passed to Get.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (KeyValuePair<string, object> kv in source.m_Values)
            {
                m_Values[kv.Key] = kv.Value;
            }
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string name, Color value)
        {
            m_Values["c:" + name] = value;
        }

        public Color GetColor(string name)
        {
            return Get("c:" + name, Color.white);
        }

        public void SetTexture(string name, Texture value)
        {
            m_Values["t:" + name] = value;
        }

        public Texture GetTexture(string name)
        {
            return Get<Texture>("t:" + name, null);
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            m_Values["s:" + name] = value;
        }

        public Vector2 GetTextureScale(string name)
        {
            return Get("s:" + name, Vector2.one);
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_Values["o:" + name] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            return Get("o:" + name, Vector2.zero);
        }

        public void SetFloat(string name, float value)
        {
            m_Values["f:" + name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Values["v:" + name] = value;
        }

        T Get<T>(string key, T fallback)
        {
            object value;
            return m_Values.TryGetValue(key, out value) && value is T ? (T)value : fallback;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Shader shader;
            // Any non-null name gets a shader, created on first request, whereas Unity's
            // Shader.Find returns null for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }
}
