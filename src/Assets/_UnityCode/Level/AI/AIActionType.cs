/// <summary>
/// Identifies an AI action, so that an action can hand over to another one (AIAction.NextActionType).
/// </summary>
public enum AIActionType
{
	None,
	CreateDefensivePattern,
	CreateAttackingPattern,
	SpawnBuilding,
	RespawnBodyguard,
	Attack,
	DefendOverTime,
	CastPower,
	BuildingDefence,
	ReactivePointDefence,
	BuildWardrum,
	DisbandUnit
}
