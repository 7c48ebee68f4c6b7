using UnityEngine;

/// <summary>
/// The tuning of the AI's actions. A level may put this component beside its AIDirector; the director adds one
/// with these defaults otherwise. Scores are compared with each other: the director picks among the highest.
/// </summary>
public class AITuningValues : MonoBehaviour
{
	//Patterns
	public float NumSecondsToKeepPatternOnBar = 90.0f;  // an unused pattern leaves the bar after this time
	public float CreateAttackingPatternScore = 40.0f;  // when the bar holds no attacking pattern
	public float CreateDefensivePatternScore = 30.0f;  // when the bar holds no defensive pattern

	//Economy
	public float SpawnBuildingScore = 60.0f;  // while a building slot is free
	public float BuildWardrumScore = 30.0f;
	public float RespawnBodyguardScore = 45.0f;
	public float RespawnBodyguardGeneralUnderAttackFactor = 2.0f;

	//Attack
	public float AttackScore = 50.0f;  // when the bar holds a full attack wave
	public float AttackRecentlyDefendedTime = 30.0f;  // seconds after a reactive defence during which attacking is held back
	public float AttackRecentlyDefendedFactor = 0.5f;
	public int SpawnSearchDepth = 4;  // how many cells back from a target cell to look for spawn cells

	//Defence
	public float DefendOverTimeScore = 45.0f;  // when a defence point holds no defender
	public int DefendersWantedPerPoint = 2;
	public int DefencePointRadius = 2;  // cells around a defence point in which a unit counts as its defender
	public float ReactiveDefenceScore = 35.0f;  // per enemy unit at the defence point
	public int ReactiveDefenceRange = 4;  // cells in front of a defence point in which an enemy counts as a threat
	public float ReactiveDefenceScoreThreshold = 0.8f;  // fraction of the chosen defence's score other defences need to join in
	public float BuildingDefenceScore = 30.0f;  // per unit attacking the building

	//Powers
	public float CastPowerScore = 15.0f;  // per unit lost recently
	public float CastPowerGeneralUnderAttackScore = 40.0f;
	public float CastPowerRecentlyLostUnitsTime = 20.0f;  // seconds a lost unit counts as lost recently
	public float CastPowerMinimumTime = 30.0f;  // seconds between two powers
}
