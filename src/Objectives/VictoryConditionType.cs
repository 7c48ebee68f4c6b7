/// <summary>
/// None is 0, the default; eight victory conditions follow as 1 to 8.
/// </summary>
public enum VictoryConditionType
{
	None,
	TimedSurvival,
	CommandNumberOfTroops,
	HaveNumberOfBuildings,
	KillNumberOfUnits,
	KillNumberOfAnyBuildings,
	KillNumberOfAnyTroops,
	BattleUnitOccupiesCell,
	HaveAmountOfResource
}
