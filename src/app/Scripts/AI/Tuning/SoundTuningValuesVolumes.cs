/*
 * Holds editor-set volume levels, each defaulting to 1.0, in groups headed by empty string fields,
 * plus level fade-in and fade-out durations of 4 and 2 seconds by default.
 */
using UnityEngine;

public class SoundTuningValuesVolumes : MonoBehaviour
{
	public string ___Override___="";
	public float UIVolume = 1.0f;
	public float MusicVolume = 1.0f;
	public float AmbientVolume = 1.0f;
	public float VoiceOverVolume = 1.0f;
	public float SpotSourceVolume = 1.0f;
	public string ___Multiply___="";
	public float UnitVolume = 1.0f;
	public float BuildingVolume = 1.0f;
	public float ProjectileVolume = 1.0f;
	public float BattleLoopVolume = 1.0f;
	public float LightningVolume = 1.0f;
	public string ___Fadeinout___="";
	public float LevelVolumeFadeinDuration = 4.0f;
	public float LevelVolumeFadeoutDuration = 2.0f;
}
