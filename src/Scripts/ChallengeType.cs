/// <summary>
/// The extra challenge of a level, that the player may complete besides winning it.
/// </summary>
public enum ChallengeType
{
    None,
    Kill2Samurais,
    NoBuildingsDestroyed,
    DestroyEnemyBase,
    UseLessThan15Buildings,
    LessThan5BattleUnitsKilled,
    DestroyAll4Watchtowers,
    NoBattleUnitsKilled,
    KillCannon,
    DestroyAll5Watchtowers,
    NoHeadquartersDestroyed
}
