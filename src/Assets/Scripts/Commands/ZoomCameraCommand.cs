/// <summary>
/// Zooms the camera to the given normalized zoom (0: not zoomed in) over the given time.
/// </summary>
public class ZoomCameraCommand : Command
{
    private readonly float m_normalizedZoom;
    private readonly float m_duration;

    public ZoomCameraCommand(float normalizedZoom, float duration)
    {
        m_normalizedZoom = normalizedZoom;
        m_duration = duration;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        LevelBase.TheLevelBase.StartForcedZoomAction(m_normalizedZoom, m_duration);
        return true;
    }
}
