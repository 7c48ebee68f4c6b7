/*
 * Holds editor-set tuning numbers for projectile impact sounds, one group per outcome. The
 * outcomes are arrows missing into earth, hitting armour or killing; bullets hitting armour or
 * killing; cannonballs missing into earth, killing or hitting a building; and fire arrows and
 * torches hitting a building. Each group has a load priority, a Unity priority defaulting to 128,
 * minimum and maximum distance, volume, and minimum and maximum pitch. Unlike the groups in
 * SoundTuningValues3D, there is no plain priority field.
 */
using UnityEngine;

public class SoundTuningValuesProjectiles : MonoBehaviour
{
	public int ArrowMissEarthImpactLoadPriority;
	/// <summary>
	/// 128 matches the default of Unity's AudioSource.priority, and every group here starts at that
	/// value.
	/// </summary>
	public int ArrowMissEarthImpactUnityPriority =		128;
	public float ArrowMissEarthImpactMinDistance;
	public float ArrowMissEarthImpactMaxDistance;
	/// <summary>
	/// Volume sits after the two distances here, the reverse of the other tuning classes, so
	/// copying values across classes by field order would mix them up.
	/// </summary>
	public float ArrowMissEarthImpactVolume;
	public float ArrowMissEarthImpactMinPitch;
	public float ArrowMissEarthImpactMaxPitch;

	public int ArrowHitArmourImpactLoadPriority;
	public int ArrowHitArmourImpactUnityPriority =		128;
	public float ArrowHitArmourImpactMinDistance;
	public float ArrowHitArmourImpactMaxDistance;
	public float ArrowHitArmourImpactVolume;
	public float ArrowHitArmourImpactMinPitch;
	public float ArrowHitArmourImpactMaxPitch;
	
	public int ArrowKillImpactLoadPriority;
	public int ArrowKillImpactUnityPriority =			128;
	public float ArrowKillImpactMinDistance;
	public float ArrowKillImpactMaxDistance;
	public float ArrowKillImpactVolume;
	public float ArrowKillImpactMinPitch;
	public float ArrowKillImpactMaxPitch;
	
	public int BulletHitArmourImpactLoadPriority;
	public int BulletHitArmourImpactUnityPriority =		128;
	public float BulletHitArmourImpactMinDistance;
	public float BulletHitArmourImpactMaxDistance;
	public float BulletHitArmourImpactVolume;
	public float BulletHitArmourImpactMinPitch;
	public float BulletHitArmourImpactMaxPitch;
	
	public int BulletKillImpactLoadPriority;
	public int BulletKillImpactUnityPriority =			128;
	public float BulletKillImpactMinDistance;
	public float BulletKillImpactMaxDistance;
	public float BulletKillImpactVolume;
	public float BulletKillImpactMinPitch;
	public float BulletKillImpactMaxPitch;
	
	public int CannonballMissEarthImpactLoadPriority;
	public int CannonballMissEarthImpactUnityPriority =	128;
	public float CannonballMissEarthImpactMinDistance;
	public float CannonballMissEarthImpactMaxDistance;
	public float CannonballMissEarthImpactVolume;
	public float CannonballMissEarthImpactMinPitch;
	public float CannonballMissEarthImpactMaxPitch;
	
	public int CannonballKillImpactLoadPriority;
	public int CannonballKillImpactUnityPriority =		128;
	public float CannonballKillImpactMinDistance;
	public float CannonballKillImpactMaxDistance;
	public float CannonballKillImpactVolume;
	public float CannonballKillImpactMinPitch;
	public float CannonballKillImpactMaxPitch;
	
	/// <summary>
	/// Only cannonballs, fire arrows and torches have a hit-building group; arrows and bullets have
	/// none in this class.
	/// </summary>
	public int CannonballHitBuildingImpactLoadPriority;
	public int CannonballHitBuildingImpactUnityPriority =128;
	public float CannonballHitBuildingImpactMinDistance;
	public float CannonballHitBuildingImpactMaxDistance;
	public float CannonballHitBuildingImpactVolume;
	public float CannonballHitBuildingImpactMinPitch;
	public float CannonballHitBuildingImpactMaxPitch;
	
	public int FireArrowHitBuildingImpactLoadPriority;
	public int FireArrowHitBuildingImpactUnityPriority =128;
	public float FireArrowHitBuildingImpactMinDistance;
	public float FireArrowHitBuildingImpactMaxDistance;
	public float FireArrowHitBuildingImpactVolume;
	public float FireArrowHitBuildingImpactMinPitch;
	public float FireArrowHitBuildingImpactMaxPitch;
	
	public int TorchHitBuildingImpactLoadPriority;
	public int TorchHitBuildingImpactUnityPriority =	128;
	public float TorchHitBuildingImpactMinDistance;
	public float TorchHitBuildingImpactMaxDistance;
	public float TorchHitBuildingImpactVolume;
	public float TorchHitBuildingImpactMinPitch;
	public float TorchHitBuildingImpactMaxPitch;
	
	/// <summary>
	/// Nine empty string fields that hold no tuning data. Their underscore counts differ only
	/// because field names in one class must be unique.
	/// </summary>
	public string _=		"";
	public string ____=		"";
	public string _____=	"";
	public string __________=	"";
	public string ___________=	"";
	public string _______________=	"";
	public string _________________=	"";
	public string _______________________=	"";
	public string _____________________________=	"";
}
