/// <summary>
/// After waits of 4 and 50, spawns seven right-side Cavalry with ids 501 to 507, separated by
/// shrinking waits of 45, 40, 35, 30, 30 and 30. That puts the spawns at 54, 99, 139, 174, 204, 234
/// and 264. After a wait of 25, at 289, eighteen elite spawns follow with no waits between them.
/// They alternate EliteCavalry ids 203 to 211 with EliteNaginataCavalry ids 303 to 311. From 204
/// and 304 on, each passes as its last argument the previous id of the same type: for example, 205
/// passes 204 and 305 passes 304. The first pair, 203 and 303, passes none.
/// </summary>
public class Gameflow_Skirmish_Xu_05 : GameFlowDescription
{
	public override Command[] Commands
	{
		get
		{
			return new Command[]
			{
				new WaitCommand(4f),
				new WaitCommand(50f),
				new SpawnBattleUnitCommand(UnitType.Cavalry, Side.Right, 501, "SpawnPoint1", true, 4),
				new WaitCommand(45f),
				new SpawnBattleUnitCommand(UnitType.Cavalry, Side.Right, 502, "SpawnPoint6", true, 4),
				new WaitCommand(40f),
				new SpawnBattleUnitCommand(UnitType.Cavalry, Side.Right, 503, "SpawnPoint7", true, 4),
				new WaitCommand(35f),
				new SpawnBattleUnitCommand(UnitType.Cavalry, Side.Right, 504, "SpawnPoint7", true, 4),
				new WaitCommand(30f),
				new SpawnBattleUnitCommand(UnitType.Cavalry, Side.Right, 505, "SpawnPoint7", true, 4),
				new WaitCommand(30f),
				new SpawnBattleUnitCommand(UnitType.Cavalry, Side.Right, 506, "SpawnPoint7", true, 4),
				new WaitCommand(30f),
				new SpawnBattleUnitCommand(UnitType.Cavalry, Side.Right, 507, "SpawnPoint7", true, 4),
				new WaitCommand(25f),
				new SpawnBattleUnitCommand(UnitType.EliteCavalry, Side.Right, 203, "SpawnPoint1", true, 4),
				new SpawnBattleUnitCommand(UnitType.EliteNaginataCavalry, Side.Right, 303, "SpawnPoint2", true, 4),
				new SpawnBattleUnitCommand(UnitType.EliteCavalry, Side.Right, 204, "SpawnPoint2", true, 4, 203),
				new SpawnBattleUnitCommand(UnitType.EliteNaginataCavalry, Side.Right, 304, "SpawnPoint2", true, 4, 303),
				new SpawnBattleUnitCommand(UnitType.EliteCavalry, Side.Right, 205, "SpawnPoint5", true, 4, 204),
				new SpawnBattleUnitCommand(UnitType.EliteNaginataCavalry, Side.Right, 305, "SpawnPoint4", true, 4, 304),
				new SpawnBattleUnitCommand(UnitType.EliteCavalry, Side.Right, 206, "SpawnPoint3", true, 4, 205),
				new SpawnBattleUnitCommand(UnitType.EliteNaginataCavalry, Side.Right, 306, "SpawnPoint4", true, 4, 305),
				new SpawnBattleUnitCommand(UnitType.EliteCavalry, Side.Right, 207, "SpawnPoint1", true, 4, 206),
				new SpawnBattleUnitCommand(UnitType.EliteNaginataCavalry, Side.Right, 307, "SpawnPoint4", true, 4, 306),
				new SpawnBattleUnitCommand(UnitType.EliteCavalry, Side.Right, 208, "SpawnPoint5", true, 4, 207),
				new SpawnBattleUnitCommand(UnitType.EliteNaginataCavalry, Side.Right, 308, "SpawnPoint2", true, 4, 307),
				new SpawnBattleUnitCommand(UnitType.EliteCavalry, Side.Right, 209, "SpawnPoint3", true, 4, 208),
				new SpawnBattleUnitCommand(UnitType.EliteNaginataCavalry, Side.Right, 309, "SpawnPoint2", true, 4, 308),
				new SpawnBattleUnitCommand(UnitType.EliteCavalry, Side.Right, 210, "SpawnPoint5", true, 4, 209),
				new SpawnBattleUnitCommand(UnitType.EliteNaginataCavalry, Side.Right, 310, "SpawnPoint4", true, 4, 309),
				new SpawnBattleUnitCommand(UnitType.EliteCavalry, Side.Right, 211, "SpawnPoint1", true, 4, 210),
				new SpawnBattleUnitCommand(UnitType.EliteNaginataCavalry, Side.Right, 311, "SpawnPoint2", true, 4, 310)
			};
		}
	}
}
