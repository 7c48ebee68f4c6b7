/// <summary>
/// Receives an input event from an InputCollector.
/// </summary>
/// <returns>True if the event is used up and the handlers of lower priority must not get it.</returns>
public delegate bool InputHandler(InputEvent inputEvent, FingerID finger);
