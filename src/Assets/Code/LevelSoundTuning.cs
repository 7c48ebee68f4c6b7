/*
 * These are inspector settings for tuning sounds: two cell numbers, each with a unit type, which
 * side's sounds play, the projectile type and the left unit's action.
 */
using UnityEngine;

public class LevelSoundTuning : MonoBehaviour
{
	public int SoundTuningLeftCell = 2;
	public int SoundTuningRightCell = 3;
	public UnitType SoundTuningLeftUnitType;
	public UnitType SoundTuningRightUnitType;
	
	public bool SoundTuningPlayLeftSounds = true;
	public bool SoundTuningPlayRightSounds = true;

	public ProjectileType SoundTuningProjectileType = ProjectileType.Arrow;
	public BattleAction SoundTuningLeftUnitAction;

	public bool SoundTuningRefreshTagsOnPlay;
}
