// The outcome of one round of a contact fight, as the attacker and the defender both play it.
public enum BattleAction
{
    /// <summary>
    /// None is 0, the value of a BattleAction never assigned.
    /// </summary>
    None,
    Miss,
    Parry,
    Armour,
    Kill
}
