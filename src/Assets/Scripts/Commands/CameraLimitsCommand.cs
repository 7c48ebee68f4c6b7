/// <summary>
/// Sets how far left and right the camera may scroll for the rest of the level. The camera of the current level
/// reads the limits through GetLimits.
/// </summary>
public class CameraLimitsCommand : Command
{
    private static LevelBase ms_limitsLevel;
    private static float ms_minimumX;
    private static float ms_maximumX;

    private readonly float m_minimumX;
    private readonly float m_maximumX;

    public CameraLimitsCommand(float minimumX, float maximumX)
    {
        m_minimumX = minimumX;
        m_maximumX = maximumX;
    }

    /// <summary>
    /// The scroll limits the current level's game flow has set; false if it has set none.
    /// </summary>
    public static bool GetLimits(out float minimumX, out float maximumX)
    {
        minimumX = ms_minimumX;
        maximumX = ms_maximumX;
        return (ms_limitsLevel != null) && (ms_limitsLevel == LevelBase.TheLevelBase);
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        ms_limitsLevel = LevelBase.TheLevelBase;
        ms_minimumX = m_minimumX;
        ms_maximumX = m_maximumX;
        return true;
    }
}
