using UnityEngine;

/// <summary>
/// A button that can also be dragged with the finger that clicked it down.
/// </summary>
/// <remarks>
/// Once the finger has moved far enough from where it went down the element counts as dragged: OnDragStarted is called
/// with the position where the finger went down, the moved callback with each new finger position and OnDragFinished
/// with the position where the finger is lifted. A dragged element is not clicked.
/// </remarks>
public class UIDraggable : UIButton
{
    public delegate void DragStarted(UIElement element, Vector2 position);
    public delegate void Moved(UIElement element, Vector2 position);
    public delegate void DragFinished(UIElement element, Vector2 position);

    // Distance in pixels the finger has to move before a click becomes a drag
    private const float DragThreshold = 10f;

    public event DragStarted OnDragStarted;
    public event DragFinished OnDragFinished;

    private readonly Moved m_onMoved;
    private Vector2 m_fingerDownPosition;

    public UIDraggable(float x, float y, float depth, ManagedTextureID backgroundTextureID, UIManager manager, Moved onMoved)
        : base(x, y, depth, backgroundTextureID, manager)
    {
        m_onMoved = onMoved;
    }

    public override bool HandleInputEvent(InputEvent inputEvent, FingerID finger)
    {
        Vector2 position = new Vector2(inputEvent.FingerX, inputEvent.FingerY);

        switch (inputEvent.Type)
        {
            case InputEvent.EventType.FingerDown:
                m_fingerDownPosition = position;
                break;

            case InputEvent.EventType.FingerMove:
                if (!Dragged && (position - m_fingerDownPosition).magnitude >= DragThreshold)
                {
                    Dragged = true;
                    if (OnDragStarted != null)
                    {
                        OnDragStarted(this, m_fingerDownPosition);
                    }
                }
                if (Dragged && (m_onMoved != null))
                {
                    m_onMoved(this, position);
                }
                break;

            case InputEvent.EventType.FingerUp:
                if (Dragged)
                {
                    if (OnDragFinished != null)
                    {
                        OnDragFinished(this, position);
                    }
                    UpdateDisplayState();
                    return !InputEventsFallThrough;
                }
                break;
        }

        return base.HandleInputEvent(inputEvent, finger);
    }
}
