/// <summary>
/// Gives the player a finished unit or power in the first free slot of their units bar, free of charge.
/// </summary>
public class AddUnitsBarEntryCommand : Command
{
    private readonly UnitType m_unitType = UnitType.None;
    private readonly PowerType m_powerType = PowerType.None;

    public AddUnitsBarEntryCommand(UnitType unitType)
    {
        m_unitType = unitType;
    }

    public AddUnitsBarEntryCommand(PowerType powerType)
    {
        m_powerType = powerType;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        UnitsMenuBar unitsMenuBar = Level.TheLevel.UnitsMenuBarForSide(Side.Left);
        if (m_unitType != UnitType.None)
        {
            unitsMenuBar.AddUnit(m_unitType, UnitCost.Zero);
        }
        else
        {
            unitsMenuBar.AddPower(m_powerType, 1.0f);
        }
        return true;
    }
}
