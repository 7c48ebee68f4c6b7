/// <summary>
/// The state of the battle, as the music follows it.
/// </summary>
public enum BattleState
{
    Tension,
    Mobilize,
    Battle,
    Victory,
    Defeat
}
