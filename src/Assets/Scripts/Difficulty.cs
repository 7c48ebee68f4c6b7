/// <summary>
/// Difficulty of a skirmish level; None for campaign levels. Its value indexes a victory condition's per-difficulty targets
/// and the skirmish presentation's difficulty buttons (Normal first), so None is below them.
/// </summary>
public enum Difficulty
{
    None = -1,
    Normal,
    Hard,
    Shogun
}
