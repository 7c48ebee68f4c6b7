/// <summary>
/// Priorities of the input handlers the game flow adds to the level (a higher value is called sooner).
/// </summary>
public static class InputHandlerOrder
{
    /// <summary>
    /// The cutscene handler takes the input before the level's own handlers (0) but after the UI (InputHandlerType.UIManager),
    /// so the game flow's text buttons can still be clicked.
    /// </summary>
    public const int CutsceneOrder = 4;
}
