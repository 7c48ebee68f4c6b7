/// <summary>
/// The player's general is dying: he stays in his camp, no longer joins fights and cannot be killed, for the
/// rest of the level.
/// </summary>
public class DyingGeneralCommand : Command
{
    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        Level.TheLevel.GeneralCanFight = false;
        foreach (Unit unit in gameFlowController.BattleField.Units)
        {
            if ((unit is GeneralBattleUnit) && (unit.Side == Side.Left))
            {
                unit.IsInvulnerable = true;
            }
        }
        return true;
    }
}
