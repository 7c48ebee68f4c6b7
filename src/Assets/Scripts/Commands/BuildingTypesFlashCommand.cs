/// <summary>
/// Makes the player's buildings of a type flash (to draw attention to them), or stop flashing.
/// </summary>
public class BuildingTypesFlashCommand : Command
{
    private readonly UnitType m_buildingType;
    private readonly bool m_flash;

    public BuildingTypesFlashCommand(UnitType buildingType, bool flash)
    {
        m_buildingType = buildingType;
        m_flash = flash;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        foreach (BuildingUnit building in gameFlowController.BattleField.GetBuildings(m_buildingType, Side.Left))
        {
            building.Flashing = m_flash;
        }
        return true;
    }
}
