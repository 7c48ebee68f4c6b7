/// <summary>
/// Switches an ability of a battle unit, by id, on or off.
/// </summary>
public class SetUnitEnabledCommand : Command
{
    /// <summary>
    /// The abilities the command can switch; Execute acts only on values its switch has a case for.
    /// </summary>
    public enum OptionType
    {
        RangeAttack
    }

    private readonly int m_unitID;
    private readonly OptionType m_option;
    private readonly bool m_enabled;

    public SetUnitEnabledCommand(int unitID, OptionType option, bool enabled)
    {
        m_unitID = unitID;
        m_option = option;
        m_enabled = enabled;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        // GetBattleUnit gives null for a missing unit, which is skipped; the command still
        // finishes at once.
        BattleUnit battleUnit = GetBattleUnit(gameFlowController, m_unitID);
        if (battleUnit != null)
        {
            switch (m_option)
            {
                case OptionType.RangeAttack:
                    // Enabling depends on the definition: for a unit that cannot range attack,
                    // true still leaves the flag false, while false always clears it.
                    battleUnit.RangeAttackEnabled = m_enabled && battleUnit.Definition.CanRangeAttack;
                    break;
            }
        }
        return true;
    }
}
