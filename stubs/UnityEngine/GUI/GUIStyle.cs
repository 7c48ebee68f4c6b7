// Stand-in for Unity: GUI skins and styles. Text is measured with a fixed-pitch metric (see CalcSize).
namespace UnityEngine
{
    public sealed class GUISkin : Object
    {
        private GUIStyle m_label = new GUIStyle();

        public GUIStyle label { get { return m_label; } }
    }

    public sealed class GUIStyleState
    {
        private Color m_textColor = Color.black;

        public Color textColor { get { return m_textColor; } set { m_textColor = value; } }
    }

    public sealed class GUIStyle
    {
        private TextAnchor m_alignment = TextAnchor.UpperLeft;
        private GUIStyleState m_normal = new GUIStyleState();

        public TextAnchor alignment { get { return m_alignment; } set { m_alignment = value; } }
        public GUIStyleState normal { get { return m_normal; } }

        // The font is 16 pixels: each character is half that wide and each line 1.25 times that high; the spaces that
        // end a line take no width.
        public Vector2 CalcSize(GUIContent content)
        {
            const float size = 16f;
            string[] lines = (content.text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Mathf.Max(longest, line.TrimEnd(' ').Length);
            }
            return new Vector2(longest * size * 0.5f, lines.Length * size * 1.25f);
        }
    }

    public sealed class GUIContent
    {
        private string m_text;

        public GUIContent(string text)
        {
            m_text = text;
        }

        internal string text { get { return m_text; } }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5
    }

    public enum FilterMode
    {
        Bilinear = 1
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGBA32 = 4,
        ARGB32 = 5,
        DXT5 = 12,
        PVRTC_RGBA2 = 31,
        PVRTC_RGBA4 = 33,
        ATC_RGBA8 = 36
    }
}
