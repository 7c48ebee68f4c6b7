/// <summary>
/// Holds the flow until the player has selected a unit or building of the given type.
/// </summary>
public class WaitUntilUnitSelectedCommand : Command
{
    private readonly UnitType m_unitType;

    public WaitUntilUnitSelectedCommand(UnitType unitType)
    {
        m_unitType = unitType;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        Unit selectedUnit = gameFlowController.BattleField.SelectedUnit;
        return (selectedUnit != null) && (selectedUnit.Type == m_unitType);
    }
}
