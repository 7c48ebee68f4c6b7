// Stand-in for Unity: UnityEngine.Event, the GUI event that OnGUI handles (positions in GUI pixels, origin top-left).
namespace UnityEngine
{
    public sealed class Event
    {
        private static Event ms_current;

        private EventType m_type = EventType.Ignore;
        private KeyCode m_keyCode;
        private Vector2 m_mousePosition;
        private char m_character;
        private int m_button;

        public Event()
        {
        }

        public static Event current
        {
            get { return ms_current; }
            set { ms_current = value; }
        }

        public EventType type { get { return m_type; } set { m_type = value; } }
        public KeyCode keyCode { get { return m_keyCode; } set { m_keyCode = value; } }
        public Vector2 mousePosition { get { return m_mousePosition; } set { m_mousePosition = value; } }
        public char character { get { return m_character; } set { m_character = value; } }
        public int button { get { return m_button; } set { m_button = value; } }

        // Marks the event as handled; later controls ignore it.
        public void Use()
        {
            m_type = EventType.Used;
        }

        public override string ToString()
        {
            return "Event:" + m_type;
        }
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8,
        Ignore = 11,
        Used = 12
    }
}
