// Stand-in for Unity: UnityEngine.Material and UnityEngine.Shader. Properties are kept by name; a property
// exists once it is set or when the shader declares it.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        internal readonly HashSet<string> m_properties = new HashSet<string>();

        internal Shader(string name, params string[] properties)
        {
            this.name = name;
            m_properties.UnionWith(properties);
        }
    }

    public class Material : Object
    {
        private Shader m_shader;
        private int m_renderQueue = -1;
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            m_shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        /// <summary>
        /// Unity's copy constructor for Material is public; this one is internal.
        /// </summary>
        internal Material(Material source)
        {
            m_shader = source.m_shader;
            m_renderQueue = source.m_renderQueue;
            m_properties = new Dictionary<string, object>(source.m_properties);
            name = source.name;
        }

        public Shader shader
        {
            get { return m_shader; }
            set { m_shader = value; }
        }

        // -1 means "the shader's queue" (2000, geometry, for the placeholder shaders).
        public int renderQueue
        {
            get { return m_renderQueue < 0 ? 2000 : m_renderQueue; }
            set { m_renderQueue = value; }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { m_properties["_MainTex"] = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public bool HasProperty(string propertyName)
        {
            return m_properties.ContainsKey(propertyName) || (m_shader != null && m_shader.m_properties.Contains(propertyName));
        }

        public void SetFloat(string propertyName, float value) { m_properties[propertyName] = value; }
        public void SetColor(string propertyName, Color color) { m_properties[propertyName] = color; }
        public void SetVector(string propertyName, Vector4 vector) { m_properties[propertyName] = vector; }

        public float GetFloat(string propertyName)
        {
            object value;
            return m_properties.TryGetValue(propertyName, out value) && value is float ? (float)value : 0f;
        }

        /// <summary>
        /// GetColor and GetTexture are private in this stub, while Unity makes both public.
        /// </summary>
        private Color GetColor(string propertyName)
        {
            object value;
            return m_properties.TryGetValue(propertyName, out value) && value is Color ? (Color)value : Color.white;
        }

        private Texture GetTexture(string propertyName)
        {
            object value;
            return m_properties.TryGetValue(propertyName, out value) ? value as Texture : null;
        }
    }
}
