// Stand-in for Unity: textures. No pixels are held; the size is known.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;
        private FilterMode m_filterMode = FilterMode.Bilinear;

        public virtual int width { get { return m_width; } }
        public virtual int height { get { return m_height; } }

        public FilterMode filterMode
        {
            get { return m_filterMode; }
            set { m_filterMode = value; }
        }
    }

    public sealed class Texture2D : Texture
    {
        private readonly TextureFormat m_format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32)
        {
        }

        /// <summary>
        /// Unlike Unity's, this format-taking constructor is internal, so callers outside the
        /// engine get RGBA32.
        /// </summary>
        internal Texture2D(int width, int height, TextureFormat format)
        {
            m_width = width;
            m_height = height;
            m_format = format;
        }

        public TextureFormat format { get { return m_format; } }
    }
}
