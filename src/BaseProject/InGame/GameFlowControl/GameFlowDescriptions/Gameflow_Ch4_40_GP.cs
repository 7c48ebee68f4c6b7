/// <summary>
/// After an initial wait of 5, spawns eleven EliteCannon units on the right side at "SpawnPoint1",
/// all with id -1 and the same flags. A wait of 50 separates each spawn from the next, so spawns
/// fall at 5, 55, 105 and so on, with the eleventh at 5 + 10 × 50 = 505. There is no wait after the
/// last spawn, so the list ends right there. Every spawn is built anew each time Commands is read,
/// because the getter returns a fresh array on each access.
/// </summary>
public class Gameflow_Ch4_40_GP : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new WaitCommand(5f),
				new SpawnBattleUnitCommand(UnitType.EliteCannon, Side.Right, -1, "SpawnPoint1", true, false),
				new WaitCommand(50f),
				new SpawnBattleUnitCommand(UnitType.EliteCannon, Side.Right, -1, "SpawnPoint1", true, false),
				new WaitCommand(50f),
				new SpawnBattleUnitCommand(UnitType.EliteCannon, Side.Right, -1, "SpawnPoint1", true, false),
				new WaitCommand(50f),
				new SpawnBattleUnitCommand(UnitType.EliteCannon, Side.Right, -1, "SpawnPoint1", true, false),
				new WaitCommand(50f),
				new SpawnBattleUnitCommand(UnitType.EliteCannon, Side.Right, -1, "SpawnPoint1", true, false),
				new WaitCommand(50f),
				new SpawnBattleUnitCommand(UnitType.EliteCannon, Side.Right, -1, "SpawnPoint1", true, false),
				new WaitCommand(50f),
				new SpawnBattleUnitCommand(UnitType.EliteCannon, Side.Right, -1, "SpawnPoint1", true, false),
				new WaitCommand(50f),
				new SpawnBattleUnitCommand(UnitType.EliteCannon, Side.Right, -1, "SpawnPoint1", true, false),
				new WaitCommand(50f),
				new SpawnBattleUnitCommand(UnitType.EliteCannon, Side.Right, -1, "SpawnPoint1", true, false),
				new WaitCommand(50f),
				new SpawnBattleUnitCommand(UnitType.EliteCannon, Side.Right, -1, "SpawnPoint1", true, false),
				new WaitCommand(50f),
				new SpawnBattleUnitCommand(UnitType.EliteCannon, Side.Right, -1, "SpawnPoint1", true, false)
			};
		}
	}
}
