/// <summary>
/// UI group masks (see UIManager.EnableUIGroup). The level's HUD uses 1, the building menu 16 and the game flow's texts 32.
/// </summary>
public static class UIGroups
{
    /// <summary>
    /// Elements shown while the game is paused, such as the level summary.
    /// </summary>
    public const uint GamePaused = 2;
}
