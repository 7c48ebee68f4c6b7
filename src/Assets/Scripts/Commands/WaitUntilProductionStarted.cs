/// <summary>
/// Holds the flow until the player has started producing a unit or power of the given type (it appears,
/// unfinished, in their units bar).
/// </summary>
public class WaitUntilProductionStarted : Command
{
    /// <summary>
    /// Each constructor sets only one of the two types, and the other stays None. Execute checks
    /// the unit type first, so a power is watched only when no unit type was given.
    /// </summary>
    private readonly UnitType m_unitType = UnitType.None;
    private readonly PowerType m_powerType = PowerType.None;
    private bool m_started;
    private bool m_unitInBarBefore;

    public WaitUntilProductionStarted(UnitType unitType)
    {
        m_unitType = unitType;
    }

    public WaitUntilProductionStarted(PowerType powerType)
    {
        m_powerType = powerType;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        Level level = Level.TheLevel;
        bool productionStarted;
        if (m_unitType != UnitType.None)
        {
            bool unitInBar = level.UnitsBarContainsUnitType(m_unitType, false);
            // On the first update, remember whether a unit of the type was already in the bar,
            // built or not, so a unit that was already there does not count.
            if (!m_started)
            {
                m_started = true;
                m_unitInBarBefore = unitInBar;
            }
            // Either a unit of the type has appeared since the first update, or one is pending in
            // the bar. If the bar already held one, a pending build still ends the wait.
            productionStarted = (unitInBar && !m_unitInBarBefore)
                             || (level.GetFirstPendingUnitBuildInUnitsBar(new UnitType[] { m_unitType }) != null);
        }
        else
        {
            UnitPowerButton pendingPower = level.GetFirstPendingPowerBuildInUnitsBar();
            productionStarted = (pendingPower != null) && (pendingPower.PowerType == m_powerType);
        }

        if (productionStarted)
        {
            // Clearing the flag lets the next run take a fresh snapshot.
            m_started = false;
        }
        return productionStarted;
    }
}
