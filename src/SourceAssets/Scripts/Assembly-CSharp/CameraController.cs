using System.IO;
using UnityEngine;

/// <summary>
/// Moves a level's camera sideways (drag with momentum, forced scrolls) and zooms it towards the scene
/// (forced zooms), keeping it inside the level's scroll limits.
/// </summary>
public class CameraController
{
    /// <summary>
    /// How the camera scrolls: its limits on the x axis, how a drag moves it and how its momentum dies away.
    /// </summary>
    public class ScrollDetails
    {
        public readonly float MinimumX;
        public readonly float MaximumX;
        public readonly float DragScale;        // World units moved per pixel dragged (at a UI scale of 1)
        public readonly float VelocityScalar;   // Share of the drag speed kept as momentum when the drag stops
        public readonly float MaxVelocity;
        public readonly float Friction;         // Seconds the momentum takes to die away
        public readonly float FrictionDelay;    // A drag held still for longer than this stops without momentum

        // The camera is not kept: the CameraController moves the one it is given
        public ScrollDetails(float minimumX, float maximumX, float dragScale, float velocityScalar, float maxVelocity, float friction, float frictionDelay, Camera camera)
        {
            MinimumX = minimumX;
            MaximumX = maximumX;
            DragScale = dragScale;
            VelocityScalar = velocityScalar;
            MaxVelocity = maxVelocity;
            Friction = friction;
            FrictionDelay = frictionDelay;
        }
    }

    /// <summary>
    /// How the camera zooms: at full zoom it has moved ScaleFactor towards the point TargetZOffset ahead of it,
    /// pitched up by RotationFactor degrees and pulled back a little so that the point stays framed.
    /// </summary>
    public class ZoomDetails
    {
        public readonly float ScaleFactor;
        public readonly float TargetZOffset;
        public readonly float RotationFactor;
        public readonly float MoveBackFactor1;
        public readonly float MoveBackFactor2;

        public ZoomDetails(float scaleFactor, float targetZOffset, float rotationFactor, float moveBackFactor1, float moveBackFactor2)
        {
            ScaleFactor = scaleFactor;
            TargetZOffset = targetZOffset;
            RotationFactor = rotationFactor;
            MoveBackFactor1 = moveBackFactor1;
            MoveBackFactor2 = moveBackFactor2;
        }
    }

    private readonly Camera m_camera;
    private readonly ScrollDetails m_scroll;
    private readonly ZoomDetails m_zoom;

    // The camera's pose when unzoomed, taken when the controller is made
    private readonly Vector3 m_basePosition;
    private readonly Quaternion m_baseRotation;
    private readonly Vector3 m_baseForward;

    private float m_positionX;
    private float m_velocity;
    private float m_normalizedZoom;

    private float m_dragDelta;              // Drag movement since the last update
    private float m_lastDragMoveTime;

    private bool m_forcedScroll;
    private float m_forcedScrollStartX;
    private float m_forcedScrollTargetX;
    private float m_forcedScrollDuration;
    private float m_forcedScrollTime;

    private bool m_forcedZoom;
    private float m_forcedZoomStart;
    private float m_forcedZoomTarget;
    private float m_forcedZoomDuration;
    private float m_forcedZoomTime;

    public CameraController(Camera camera, ScrollDetails scrollDetails, ZoomDetails zoomDetails)
    {
        m_camera = camera;
        m_scroll = scrollDetails;
        m_zoom = zoomDetails;
        m_basePosition = camera.transform.position;
        m_baseRotation = camera.transform.rotation;
        m_baseForward = camera.transform.TransformDirection(new Vector3(0.0f, 0.0f, 1.0f));
        m_positionX = ClampToLimits(m_basePosition.x);
        ApplyToCamera();
    }

    public bool LeftScrollAllowed { get; set; }
    public bool RightScrollAllowed { get; set; }
    public bool CameraDragging { get; private set; }

    /// <summary>
    /// Zoom between 0 (the level's overview) and 1 (closest).
    /// </summary>
    public float NormalizedZoom { get { return m_normalizedZoom; } }

    /// <summary>
    /// The camera's x position, independent of the zoom.
    /// </summary>
    public float UnzoomedPositionX
    {
        get { return m_positionX; }
        set
        {
            m_positionX = ClampToLimits(value);
            m_velocity = 0.0f;
            ApplyToCamera();
        }
    }

    public void BeginDrag()
    {
        CameraDragging = true;
        m_forcedScroll = false;
        m_velocity = 0.0f;
        m_dragDelta = 0.0f;
    }

    public void UpdateDrag(Vector2 fingerPosition, Vector2 previousFingerPosition, float uiScale)
    {
        if (!CameraDragging)
        {
            return;
        }
        m_dragDelta += (previousFingerPosition.x - fingerPosition.x) * m_scroll.DragScale / uiScale;
    }

    public void StopDrag(float realTime)
    {
        CameraDragging = false;
        if (realTime - m_lastDragMoveTime > m_scroll.FrictionDelay)
        {
            m_velocity = 0.0f; // The finger was held still before it lifted: no momentum
        }
        else
        {
            m_velocity = Mathf.Clamp(m_velocity * m_scroll.VelocityScalar, -m_scroll.MaxVelocity, m_scroll.MaxVelocity);
        }
    }

    public void ForceScroll(float duration, float targetPositionX)
    {
        m_forcedScroll = true;
        m_forcedScrollStartX = m_positionX;
        m_forcedScrollTargetX = ClampToLimits(targetPositionX);
        m_forcedScrollDuration = duration;
        m_forcedScrollTime = 0.0f;
        m_velocity = 0.0f;
        CameraDragging = false;
    }

    public void ForceZoom(float duration, float normalizedTargetZoom)
    {
        m_forcedZoom = true;
        m_forcedZoomStart = m_normalizedZoom;
        m_forcedZoomTarget = Mathf.Clamp(normalizedTargetZoom, 0.0f, 1.0f);
        m_forcedZoomDuration = duration;
        m_forcedZoomTime = 0.0f;
    }

    /// <summary>
    /// The nearest camera position to <paramref name="position"/> that the camera may take at the given zoom.
    /// </summary>
    public Vector2 ConstrainedCameraPosition(Vector2 position, float normalizedZoom)
    {
        return new Vector2(ClampToLimits(position.x), position.y);
    }

    /// <summary>
    /// Moves the camera for this frame. Scrolling and zooming run in real time, so that they also work while the game is paused.
    /// </summary>
    public void Update(float realTime, float deltaGameTime, float frameTime)
    {
        float newPositionX = m_positionX;

        if (m_forcedScroll)
        {
            m_forcedScrollTime += frameTime;
            float progress = m_forcedScrollDuration > 0.0f ? Mathf.Min(1.0f, m_forcedScrollTime / m_forcedScrollDuration) : 1.0f;
            float smoothProgress = 0.5f - 0.5f * Mathf.Cos(Mathf.PI * progress);
            m_positionX = Mathf.Lerp(m_forcedScrollStartX, m_forcedScrollTargetX, smoothProgress);
            m_forcedScroll = progress < 1.0f;
        }
        else
        {
            if (CameraDragging)
            {
                newPositionX += m_dragDelta;
                if (m_dragDelta != 0.0f)
                {
                    m_lastDragMoveTime = realTime;
                    if (frameTime > 0.0f)
                    {
                        m_velocity = m_dragDelta / frameTime;
                    }
                }
                m_dragDelta = 0.0f;
            }
            else if (m_velocity != 0.0f)
            {
                newPositionX += m_velocity * frameTime;
                m_velocity *= m_scroll.Friction > 0.0f ? Mathf.Max(0.0f, 1.0f - frameTime / m_scroll.Friction) : 0.0f;
                if (Mathf.Abs(m_velocity) < 0.01f)
                {
                    m_velocity = 0.0f;
                }
            }

            if ((!LeftScrollAllowed && newPositionX < m_positionX) || (!RightScrollAllowed && newPositionX > m_positionX))
            {
                newPositionX = m_positionX;
                m_velocity = 0.0f;
            }
            m_positionX = ClampToLimits(newPositionX);
        }

        if (m_forcedZoom)
        {
            m_forcedZoomTime += frameTime;
            float progress = m_forcedZoomDuration > 0.0f ? Mathf.Min(1.0f, m_forcedZoomTime / m_forcedZoomDuration) : 1.0f;
            m_normalizedZoom = Mathf.Lerp(m_forcedZoomStart, m_forcedZoomTarget, 0.5f - 0.5f * Mathf.Cos(Mathf.PI * progress));
            m_forcedZoom = progress < 1.0f;
        }

        ApplyToCamera();
    }

    /// <summary>
    /// Keeps an x position within the scroll limits: the level's own, or those its game flow has set (CameraLimitsCommand).
    /// </summary>
    private float ClampToLimits(float positionX)
    {
        float minimumX;
        float maximumX;
        if (!CameraLimitsCommand.GetLimits(out minimumX, out maximumX))
        {
            minimumX = m_scroll.MinimumX;
            maximumX = m_scroll.MaximumX;
        }
        return Mathf.Clamp(positionX, minimumX, maximumX);
    }

    private void ApplyToCamera()
    {
        if (m_camera == null)
        {
            return;
        }

        float zoom = m_normalizedZoom;
        float dolly = zoom * Mathf.Min(m_zoom.ScaleFactor, m_zoom.TargetZOffset);
        float moveBack = m_zoom.MoveBackFactor2 > 0.0f ? zoom * zoom * m_zoom.MoveBackFactor1 / m_zoom.MoveBackFactor2 : 0.0f;

        Vector3 position = new Vector3(m_positionX, m_basePosition.y, m_basePosition.z);
        position = position + dolly * m_baseForward;
        position.z -= moveBack;
        m_camera.transform.position = position;
        m_camera.transform.rotation = Quaternion.Euler(-zoom * m_zoom.RotationFactor, 0.0f, 0.0f) * m_baseRotation;
    }

    public void SaveState(StreamWriter writer)
    {
        writer.WriteLine("cameracontroller start");
        writer.WriteLine(string.Format("{0} {1} {2} {3} {4}", "state", m_positionX, m_normalizedZoom, LeftScrollAllowed, RightScrollAllowed));
        writer.WriteLine("cameracontroller end");
    }

    public void LoadState(TextReader reader)
    {
        reader.ReadLine(); // header
        bool done = false;
        while (!done)
        {
            string[] words = reader.ReadWords(' ');
            switch (words[0])
            {
                case "state":
                    m_positionX = float.Parse(words[1]);
                    m_normalizedZoom = float.Parse(words[2]);
                    LeftScrollAllowed = bool.Parse(words[3]);
                    RightScrollAllowed = bool.Parse(words[4]);
                    m_velocity = 0.0f;
                    m_forcedScroll = m_forcedZoom = CameraDragging = false;
                    ApplyToCamera();
                    break;
                default:
                    done = true;
                    break;
            }
        }
    }
}
