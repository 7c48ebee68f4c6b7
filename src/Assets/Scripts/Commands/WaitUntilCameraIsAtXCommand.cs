using UnityEngine;

/// <summary>
/// Holds the flow until the camera has reached the given x position (e.g. at the end of a scroll), or as near to
/// it as the camera's scroll limits let it go.
/// </summary>
public class WaitUntilCameraIsAtXCommand : Command
{
    private const float Tolerance = 0.05f;

    private readonly float m_positionX;

    public WaitUntilCameraIsAtXCommand(float positionX)
    {
        m_positionX = positionX;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        LevelBase levelBase = LevelBase.TheLevelBase;
        float cameraX = levelBase.Camera.transform.position.x;
        float reachableX = levelBase.ConstrainedCameraPosition(new Vector2(m_positionX, 0), 0).x;
        return (Mathf.Abs(cameraX - m_positionX) <= Tolerance) || (Mathf.Abs(cameraX - reachableX) <= Tolerance);
    }
}
