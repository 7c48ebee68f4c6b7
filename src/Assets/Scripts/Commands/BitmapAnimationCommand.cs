using System;
using UnityEngine;

/// <summary>
/// Shows an animated bitmap (a tutorial arrow bobbing back and forth) until a ClearUICommand. The arrow either
/// stays at a fixed position, or points each frame at a position worked out by a function (e.g. an upgrades screen
/// button), or at a UI element found by its id (e.g. a button of the campaign map's HUD).
/// </summary>
public class BitmapAnimationCommand : UICommand
{
    private readonly ManagedTextureID m_textureID;
    private readonly OriginType m_origin;
    private readonly int m_x;
    private readonly int m_y;
    private readonly Vector2 m_amplitude;
    private readonly float m_period;
    private readonly Func<object[], Vector2> m_targetPosition;
    private readonly object[] m_targetParameters;
    private readonly Func<string, UIElement> m_findTarget;
    private readonly string m_targetID;

    private float m_time;
    private Vector2 m_fixedPosition;

    /// <summary>
    /// Arrow at a fixed position, moving by up to the given amplitude once every period (in seconds).
    /// </summary>
    public BitmapAnimationCommand(ManagedTextureID textureID, OriginType origin, int x, int y, float amplitudeX, int amplitudeY, float period)
        : this(textureID, origin, amplitudeX, amplitudeY, period)
    {
        m_x = x;
        m_y = y;
    }

    /// <summary>
    /// Arrow pointing at the position returned by targetPosition(targetParameters), in UI units from the origin.
    /// </summary>
    public BitmapAnimationCommand(ManagedTextureID textureID, OriginType origin, float amplitudeX, float amplitudeY, float period,
                                  Func<object[], Vector2> targetPosition, object[] targetParameters)
        : this(textureID, origin, amplitudeX, amplitudeY, period)
    {
        m_targetPosition = targetPosition;
        m_targetParameters = targetParameters;
    }

    /// <summary>
    /// Arrow pointing at the UI element that findTarget(targetID) returns; hidden while there is none.
    /// </summary>
    public BitmapAnimationCommand(ManagedTextureID textureID, float amplitudeX, float amplitudeY, float period,
                                  Func<string, UIElement> findTarget, string targetID)
        : this(textureID, OriginType.TopLeft, amplitudeX, amplitudeY, period)
    {
        m_findTarget = findTarget;
        m_targetID = targetID;
    }

    private BitmapAnimationCommand(ManagedTextureID textureID, OriginType origin, float amplitudeX, float amplitudeY, float period)
    {
        m_textureID = textureID;
        m_origin = origin;
        m_amplitude = new Vector2(amplitudeX, amplitudeY);
        m_period = period;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        m_time = 0;
        gameFlowController.ShowBitmap(m_textureID, m_origin, m_x, m_y, OnFrameStep, this, true);
        return true;
    }

    private void OnFrameStep(float deltaTime, UIElement bitmap, Command command)
    {
        if (m_time == 0)
        {
            m_fixedPosition = new Vector2(bitmap.X, bitmap.Y);
        }
        m_time += deltaTime;

        // Bob away from the target and back once per period
        float phase = m_period > 0 ? Mathf.Abs(Mathf.Sin(Mathf.PI * m_time / m_period)) : 0;
        Vector2 bob = new Vector2(Mathf.Abs(m_amplitude.x), Mathf.Abs(m_amplitude.y)) * phase;

        if (m_findTarget != null)
        {
            UIElement target = m_findTarget(m_targetID);
            bitmap.Enabled = (target != null) && target.Enabled;
            if (bitmap.Enabled)
            {
                bitmap.Origin = target.Origin;
                PlacePointer(bitmap, m_textureID, EdgePoint(target, m_textureID), bob);
            }
        }
        else if (m_targetPosition != null)
        {
            PlacePointer(bitmap, m_textureID, m_targetPosition(m_targetParameters), bob);
        }
        else
        {
            bitmap.X = m_fixedPosition.x + RightSign(bitmap.Origin) * bob.x;
            bitmap.Y = m_fixedPosition.y + DownSign(bitmap.Origin) * bob.y;
        }
    }

    /// <summary>
    /// Places an arrow so that its tip is at the target (given from the arrow's origin), moved away from the
    /// target by the bob offset.
    /// </summary>
    protected static void PlacePointer(UIElement pointer, ManagedTextureID textureID, Vector2 target, Vector2 bob)
    {
        float right = RightSign(pointer.Origin);
        float down = DownSign(pointer.Origin);
        bool originAtRight = right < 0;
        bool originAtTop = down > 0;
        switch (textureID)
        {
            case ManagedTextureID.TutorialArrowIndicatorUp: // below the target, pointing up
                pointer.X = target.x - 0.5f * pointer.Width;
                pointer.Y = (originAtTop ? target.y : target.y - pointer.Height) + down * bob.y;
                break;
            case ManagedTextureID.TutorialArrowIndicatorDown: // above the target, pointing down
                pointer.X = target.x - 0.5f * pointer.Width;
                pointer.Y = (originAtTop ? target.y - pointer.Height : target.y) - down * bob.y;
                break;
            case ManagedTextureID.TutorialArrowIndicatorLeft: // right of the target, pointing left
                pointer.X = (originAtRight ? target.x - pointer.Width : target.x) + right * bob.x;
                pointer.Y = target.y - 0.5f * pointer.Height;
                break;
            default:
                pointer.X = target.x + right * bob.x;
                pointer.Y = target.y + down * bob.y;
                break;
        }
    }

    /// <summary>
    /// The point of an element an arrow points at: the middle of the edge facing the arrow.
    /// </summary>
    private static Vector2 EdgePoint(UIElement element, ManagedTextureID textureID)
    {
        bool originAtRight = RightSign(element.Origin) < 0;
        bool originAtTop = DownSign(element.Origin) > 0;
        float centreX = element.X + 0.5f * element.Width;
        float centreY = element.Y + 0.5f * element.Height;
        switch (textureID)
        {
            case ManagedTextureID.TutorialArrowIndicatorUp:
                return new Vector2(centreX, originAtTop ? element.Y + element.Height : element.Y);
            case ManagedTextureID.TutorialArrowIndicatorDown:
                return new Vector2(centreX, originAtTop ? element.Y : element.Y + element.Height);
            case ManagedTextureID.TutorialArrowIndicatorLeft:
                return new Vector2(originAtRight ? element.X : element.X + element.Width, centreY);
            default:
                return new Vector2(centreX, centreY);
        }
    }

    // +1 if X grows to the right of the screen from this origin, -1 if it grows to the left
    private static float RightSign(OriginType origin)
    {
        return (origin == OriginType.TopRight || origin == OriginType.BottomRight) ? -1 : 1;
    }

    // +1 if Y grows down the screen from this origin, -1 if it grows up
    private static float DownSign(OriginType origin)
    {
        return (origin == OriginType.TopLeft || origin == OriginType.TopRight) ? 1 : -1;
    }
}
