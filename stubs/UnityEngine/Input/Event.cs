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

        public Event()
        {
        }

        public static Event current
        {
            get { return ms_current; }
            internal set { ms_current = value; }
        }

        public EventType type { get { return m_type; } set { m_type = value; } }
        public KeyCode keyCode { get { return m_keyCode; } set { m_keyCode = value; } }
        public Vector2 mousePosition { get { return m_mousePosition; } set { m_mousePosition = value; } }
        internal char character { get { return m_character; } set { m_character = value; } }

        // Marks the event as handled; later controls ignore it.
        internal void Use()
        {
            m_type = EventType.Used;
        }
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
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
