/// <summary>
/// Depths of the UI layers (a lower depth is drawn in front and gets the input first).
/// </summary>
public static class UISortDepth
{
    /// <summary>
    /// Menus shown over the level's HUD (which uses depths 60 to 72), behind the dialogs (10 and less).
    /// </summary>
    public const float MenuFront = 20f;
}
