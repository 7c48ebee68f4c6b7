/// <summary>
/// Identifies a finger (the mouse is the first finger). Finger0 and Finger1 index the collector's finger positions.
/// </summary>
public enum FingerID
{
    None = -1,
    Finger0 = 0,
    Finger1 = 1,

    /// <summary>
    /// The finger that operates the UI.
    /// </summary>
    First = Finger0,
    Primary = Finger0
}
