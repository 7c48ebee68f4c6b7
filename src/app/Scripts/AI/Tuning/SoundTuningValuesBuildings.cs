/*
 * Holds editor-set sound settings for buildings. These are fade times for the burning sound, one
 * destruction sound, and one ambient and one fire sound for each of nine building kinds. Each
 * sound is an AudioClip plus volume, minimum and maximum distance, and minimum and maximum pitch.
 * The class has no methods, so it only shapes behaviour through code that reads its fields. Unity
 * serializes the public fields, and values saved on the component replace the initializers here.
 */
using UnityEngine;

public class SoundTuningValuesBuildings : MonoBehaviour
{
	public float FadeoutTime = 1.5f;	// Time in seconds to fadeout the burning sound
	public float FadeinTime = 1.5f;		// Time in seconds to fadein the burning sound

	/// <summary>
	/// AudioClip fields stay null until a clip is assigned on the component, so a kind left without
	/// a clip holds null here.
	/// </summary>
	public AudioClip DestructionSound;
	public float DestructionVolume;
	public float DestructionMinDistance;
	public float DestructionMaxDistance;
	/// <summary>
	/// Only the destruction pitch pair starts at 1.0. Every ambient and fire pitch field has no
	/// initializer and is 0 until set on the component.
	/// </summary>
	public float DestructionMinPitch = 1.0f;
	public float DestructionMaxPitch = 1.0f;

	/// <summary>
	/// Ambient groups for nine building kinds start here: HQ, market, blacksmith, lumber camp,
	/// shrine, dojo, monastery, barracks and watchtower building.
	/// </summary>
	public AudioClip HQAmbSound;
	public float HQAmbVolume;
	public float HQAmbMinDistance;
	public float HQAmbMaxDistance;
	public float HQAmbMinPitch;
	public float HQAmbMaxPitch;

	public AudioClip MarketAmbSound;
	public float MarketAmbVolume;
	public float MarketAmbMinDistance;
	public float MarketAmbMaxDistance;
	public float MarketAmbMinPitch;
	public float MarketAmbMaxPitch;

	public AudioClip BlacksmithAmbSound;
	public float BlacksmithAmbVolume;
	public float BlacksmithAmbMinDistance;
	public float BlacksmithAmbMaxDistance;
	public float BlacksmithAmbMinPitch;
	public float BlacksmithAmbMaxPitch;

	public AudioClip LumberCampAmbSound;
	public float LumberCampAmbVolume;
	public float LumberCampAmbMinDistance;
	public float LumberCampAmbMaxDistance;
	public float LumberCampAmbMinPitch;
	public float LumberCampAmbMaxPitch;

	public AudioClip ShrineAmbSound;
	public float ShrineAmbVolume;
	public float ShrineAmbMinDistance;
	public float ShrineAmbMaxDistance;
	public float ShrineAmbMinPitch;
	public float ShrineAmbMaxPitch;

	public AudioClip DojoAmbSound;
	public float DojoAmbVolume;
	public float DojoAmbMinDistance;
	public float DojoAmbMaxDistance;
	public float DojoAmbMinPitch;
	public float DojoAmbMaxPitch;

	public AudioClip MonasteryAmbSound;
	public float MonasteryAmbVolume;
	public float MonasteryAmbMinDistance;
	public float MonasteryAmbMaxDistance;
	public float MonasteryAmbMinPitch;
	public float MonasteryAmbMaxPitch;

	public AudioClip BarracksAmbSound;
	public float BarracksAmbVolume;
	public float BarracksAmbMinDistance;
	public float BarracksAmbMaxDistance;
	public float BarracksAmbMinPitch;
	public float BarracksAmbMaxPitch;

	public AudioClip WatchtowerBuildingAmbSound;
	public float WatchtowerBuildingAmbVolume;
	public float WatchtowerBuildingAmbMinDistance;
	public float WatchtowerBuildingAmbMaxDistance;
	public float WatchtowerBuildingAmbMinPitch;
	public float WatchtowerBuildingAmbMaxPitch;

	/// <summary>
	/// The fire groups repeat the same nine kinds in the same order with the same six fields, so
	/// each ambient group and its fire counterpart can be compared field for field.
	/// </summary>
	public AudioClip HQFireSound;
	public float HQFireVolume;
	public float HQFireMinDistance;
	public float HQFireMaxDistance;
	public float HQFireMinPitch;
	public float HQFireMaxPitch;

	public AudioClip MarketFireSound;
	public float MarketFireVolume;
	public float MarketFireMinDistance;
	public float MarketFireMaxDistance;
	public float MarketFireMinPitch;
	public float MarketFireMaxPitch;
	
	public AudioClip BlacksmithFireSound;
	public float BlacksmithFireVolume;
	public float BlacksmithFireMinDistance;
	public float BlacksmithFireMaxDistance;
	public float BlacksmithFireMinPitch;
	public float BlacksmithFireMaxPitch;
	
	public AudioClip LumberCampFireSound;
	public float LumberCampFireVolume;
	public float LumberCampFireMinDistance;
	public float LumberCampFireMaxDistance;
	public float LumberCampFireMinPitch;
	public float LumberCampFireMaxPitch;
	
	public AudioClip ShrineFireSound;
	public float ShrineFireVolume;
	public float ShrineFireMinDistance;
	public float ShrineFireMaxDistance;
	public float ShrineFireMinPitch;
	public float ShrineFireMaxPitch;
	
	public AudioClip DojoFireSound;
	public float DojoFireVolume;
	public float DojoFireMinDistance;
	public float DojoFireMaxDistance;
	public float DojoFireMinPitch;
	public float DojoFireMaxPitch;
	
	public AudioClip MonasteryFireSound;
	public float MonasteryFireVolume;
	public float MonasteryFireMinDistance;
	public float MonasteryFireMaxDistance;
	public float MonasteryFireMinPitch;
	public float MonasteryFireMaxPitch;
	
	public AudioClip BarracksFireSound;
	public float BarracksFireVolume;
	public float BarracksFireMinDistance;
	public float BarracksFireMaxDistance;
	public float BarracksFireMinPitch;
	public float BarracksFireMaxPitch;
	
	public AudioClip WatchtowerBuildingFireSound;
	public float WatchtowerBuildingFireVolume;
	public float WatchtowerBuildingFireMinDistance;
	public float WatchtowerBuildingFireMaxDistance;
	public float WatchtowerBuildingFireMinPitch;
	public float WatchtowerBuildingFireMaxPitch;
	
	/// <summary>
	/// Eighteen empty string fields that hold no tuning data. Their underscore counts run from one
	/// to eighteen only because field names in one class must be unique.
	/// </summary>
	public string _="";
	public string __="";
	public string ___="";
	public string ____="";
	public string _____="";
	public string ______="";
	public string _______="";
	public string ________="";
	public string _________="";
	public string __________="";
	public string ___________="";
	public string ____________="";
	public string _____________="";
	public string ______________="";
	public string _______________="";
	public string ________________="";
	public string _________________="";
	public string __________________="";
}
