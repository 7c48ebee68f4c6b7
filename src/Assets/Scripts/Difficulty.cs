/// <summary>
/// Difficulty of a skirmish level; None for campaign levels. Its value indexes a victory condition's per-difficulty targets.
/// </summary>
public enum Difficulty
{
    None,
    Normal,
    Hard,
    Shogun
}
