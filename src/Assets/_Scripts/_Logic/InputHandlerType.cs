/// <summary>
/// The priorities at which the input handlers are added to an InputCollector (a higher value is called sooner).
/// </summary>
/// <remarks>
/// The level's own handlers use 0 and the handler that swallows all input while a level is being left uses 10.
/// </remarks>
public enum InputHandlerType
{
    UIManager = 5
}
