// Stand-in for Unity: the immediate-mode GUI. Nothing is drawn: what a Repaint event draws is recorded for the
// host's screen dump (rectangles in screen pixels, origin top-left, after GUI.matrix and groups). Buttons and
// text fields answer the current Event as Unity's do: a button is clicked when the mouse goes down and up
// inside it; a text field takes keyboard focus on a click and then the typed characters.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        private static Matrix4x4 ms_matrix = Matrix4x4.identity;
        private static GUISkin ms_skin;
        private static readonly Stack<Vector2> ms_groups = new Stack<Vector2>();
        private static string ms_nextControlName;
        private static readonly Dictionary<int, string> ms_controlNames = new Dictionary<int, string>();
        private static int ms_lastControlID;
        private static int ms_hotControl;
        private static int ms_keyboardControl;

        public static Matrix4x4 matrix
        {
            get { return ms_matrix; }
            set { ms_matrix = value; }
        }

        public static GUISkin skin
        {
            get
            {
                if (ms_skin == null)
                {
                    ms_skin = new GUISkin();
                    ms_skin.name = "GameSkin";
                }
                return ms_skin;
            }
            set { ms_skin = value; }
        }

        public static void Label(Rect position, string text)
        {
            NextControlID();
            if (IsRepaint)
            {
                Host.RecordDraw("Label", ToScreen(position), text, null);
            }
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            // A null image is skipped silently here, whereas Unity logs a warning about a null
            // texture before returning.
            if (IsRepaint && image != null)
            {
                Host.RecordDraw("Texture", ToScreen(position), null, image.name);
            }
        }

        public static bool Button(Rect position, string text)
        {
            int id = NextControlID();
            Event e = Event.current;
            if (e == null)
            {
                return false;
            }
            bool inside = position.Contains(ToLocal(e.mousePosition));
            switch (e.type)
            {
                case EventType.MouseDown:
                    if (inside)
                    {
                        ms_hotControl = id;
                        e.Use();
                    }
                    break;
                case EventType.MouseUp:
                    if (ms_hotControl == id)
                    {
                        ms_hotControl = 0;
                        e.Use();
                        return inside;
                    }
                    break;
                case EventType.Repaint:
                    Host.RecordDraw("Button", ToScreen(position), text, null);
                    break;
            }
            return false;
        }

        public static string TextField(Rect position, string text, int maxLength)
        {
            int id = NextControlID();
            text = text ?? string.Empty;
            if (maxLength >= 0 && text.Length > maxLength)
            {
                text = text.Substring(0, maxLength);
            }
            Event e = Event.current;
            if (e == null)
            {
                return text;
            }
            switch (e.type)
            {
                case EventType.MouseDown:
                    if (position.Contains(ToLocal(e.mousePosition)))
                    {
                        ms_keyboardControl = id;
                        e.Use();
                    }
                    break;
                case EventType.KeyDown:
                    // Editing happens only at the end of the text: there is no cursor or
                    // selection, and only Backspace and printable characters are handled, unlike
                    // Unity's field, which edits at a movable cursor and also handles the arrow
                    // and Delete keys.
                    if (ms_keyboardControl == id)
                    {
                        if (e.keyCode == KeyCode.Backspace)
                        {
                            if (text.Length > 0)
                            {
                                text = text.Substring(0, text.Length - 1);
                            }
                            e.Use();
                        }
                        else if (e.character != '\0' && !char.IsControl(e.character))
                        {
                            if (maxLength < 0 || text.Length < maxLength)
                            {
                                text += e.character;
                            }
                            e.Use();
                        }
                    }
                    break;
                case EventType.Repaint:
                    Host.RecordDraw("TextField", ToScreen(position), text, null);
                    break;
            }
            return text;
        }

        public static void BeginGroup(Rect position)
        {
            Vector2 offset = ms_groups.Count > 0 ? ms_groups.Peek() : Vector2.zero;
            // Only the offset is kept, so unlike Unity nothing drawn inside the group is clipped
            // to the group's rectangle.
            ms_groups.Push(offset + new Vector2(position.x, position.y));
        }

        public static void EndGroup()
        {
            if (ms_groups.Count > 0)
            {
                ms_groups.Pop();
            }
            else
            {
                Debug.LogError("GUI Error: You are popping more GUIClips than you are pushing. Make sure they are balanced.");
            }
        }

        public static void SetNextControlName(string name)
        {
            ms_nextControlName = name;
        }

        public static string GetNameOfFocusedControl()
        {
            string name;
            return ms_controlNames.TryGetValue(ms_keyboardControl, out name) ? name : string.Empty;
        }

        private static bool IsRepaint
        {
            get { return Event.current != null && Event.current.type == EventType.Repaint; }
        }

        private static int NextControlID()
        {
            int id = ++ms_lastControlID;
            if (ms_nextControlName != null)
            {
                ms_controlNames[id] = ms_nextControlName;
                ms_nextControlName = null;
            }
            return id;
        }

        internal static Vector2 GroupOffset
        {
            get { return ms_groups.Count > 0 ? ms_groups.Peek() : Vector2.zero; }
        }

        // From GUI coordinates (inside the current group, before the matrix) to the screen.
        internal static Rect ToScreen(Rect position)
        {
            Vector2 offset = GroupOffset;
            Vector3 a = ms_matrix.MultiplyPoint3x4(new Vector3(position.x + offset.x, position.y + offset.y, 0f));
            Vector3 b = ms_matrix.MultiplyPoint3x4(new Vector3(position.xMax + offset.x, position.yMax + offset.y, 0f));
            float x = Mathf.Min(a.x, b.x);
            float y = Mathf.Min(a.y, b.y);
            return new Rect(x, y, Mathf.Max(a.x, b.x) - x, Mathf.Max(a.y, b.y) - y);
        }

        // From the screen (an event's mouse position) into the current group's coordinates.
        private static Vector2 ToLocal(Vector2 screenPoint)
        {
            Vector3 p = ms_matrix.inverse.MultiplyPoint3x4(new Vector3(screenPoint.x, screenPoint.y, 0f));
            Vector2 offset = GroupOffset;
            return new Vector2(p.x - offset.x, p.y - offset.y);
        }

        // Before each event goes to the scripts' OnGUI: Unity resets the matrix, the groups and the control ids.
        internal static void BeginEvent()
        {
            ms_matrix = Matrix4x4.identity;
            ms_groups.Clear();
            ms_lastControlID = 0;
            ms_nextControlName = null;
            ms_controlNames.Clear();
        }

        internal static void Reset()
        {
            BeginEvent();
            ms_skin = null;
            ms_hotControl = 0;
            ms_keyboardControl = 0;
        }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 pivot = new Vector3(pivotPoint.x + GUI.GroupOffset.x, pivotPoint.y + GUI.GroupOffset.y, 0f);
            GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.Euler(0f, 0f, angle), Vector3.one)
                * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
        }

        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector3 pivot = new Vector3(pivotPoint.x + GUI.GroupOffset.x, pivotPoint.y + GUI.GroupOffset.y, 0f);
            GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
                * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }

    public static class Graphics
    {
        // Drawn in screen pixels (origin top-left) like GUI.DrawTexture; recorded the same way.
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color, Material mat)
        {
            if (texture == null || (Event.current != null && Event.current.type != EventType.Repaint))
            {
                return;
            }
            // sourceRect, the four borders, color and mat are ignored and only the rectangle and
            // texture name are recorded, while Unity uses them all when it draws.
            Host.RecordDraw("Texture", GUI.ToScreen(screenRect), null, texture.name);
        }
    }
}
