/// <summary>
/// Base class for commands whose UI stays on screen until a ClearUICommand. The controller remembers which of
/// them are active so that a saved game state can show their UI again.
/// </summary>
public abstract class UICommand : Command
{
}
