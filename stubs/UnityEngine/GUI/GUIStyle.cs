// Stand-in for Unity: GUI skins and styles. Text is measured with a fixed-pitch metric (see CalcSize).
namespace UnityEngine
{
    public sealed class GUISkin : ScriptableObject
    {
        private GUIStyle m_label = new GUIStyle();

        public GUIStyle label { get { return m_label; } set { m_label = value; } }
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
        private int m_fontSize;

        public TextAnchor alignment { get { return m_alignment; } set { m_alignment = value; } }
        public GUIStyleState normal { get { return m_normal; } set { m_normal = value; } }

        // 0 means the font's own size (16 pixels here).
        internal int fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

        // Each character is half the font size wide and each line 1.25 times the font size high.
        public Vector2 CalcSize(GUIContent content)
        {
            float size = m_fontSize > 0 ? m_fontSize : 16f;
            string[] lines = (content.text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = Mathf.Max(longest, line.Length);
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

        public string text { get { return m_text; } set { m_text = value; } }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        DXT5 = 12,
        PVRTC_RGBA2 = 31,
        PVRTC_RGBA4 = 33,
        ATC_RGBA8 = 36
    }
}
