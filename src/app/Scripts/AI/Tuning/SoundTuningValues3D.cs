/*
 * Holds editor-set tuning numbers for positional sounds: three audio-source counts, then one group
 * of eight fields for each sound event, then two distance thresholds. The events cover footsteps,
 * body falls, human vocals, weapon sounds, projectile firing, horses and drums. Every group
 * follows the same order: load priority, priority, Unity priority, volume, minimum and maximum
 * distance, and minimum and maximum pitch. The class has no methods, so these values only matter
 * when other code reads them. Because the fields are public on a MonoBehaviour, Unity serializes
 * them and shows them in the Inspector, and values saved on the component replace the initializers
 * written here.
 */
using UnityEngine;

public class SoundTuningValues3D : MonoBehaviour
{
	/// <summary>
	/// Audio-source counts for three quality tiers, with defaults 2, 5 and 8. They are plain ints,
	/// and this class checks no bounds, so a zero or negative value typed in the Inspector is
	/// stored as it is.
	/// </summary>
	public int NumAudioSourcesLowQuality =			2;
	public int NumAudioSourcesNormalQuality =		5;
	public int NumAudioSourcesHighQuality =			8;

	/// <summary>
	/// First sound group. Each group holds three separate integer priorities, and nothing here
	/// relates them to each other, so each one must be set on its own. Unity stores serialized
	/// values by field name, so renaming a field here drops the value saved under the old name
	/// unless that value is migrated.
	/// </summary>
	public int FootstepEarthLoadPriority;
	public int FootstepEarthPriority;
	/// <summary>
	/// 128 is also the default of Unity's AudioSource.priority, whose range runs from 0 (most
	/// important) to 256 (least). Every group in this class starts at this same value.
	/// </summary>
	public int FootstepEarthUnityPriority =			128;
	/// <summary>
	/// The volume, distance and pitch fields have no initializer, so they are 0 in code until
	/// values saved on the component fill them.
	/// </summary>
	public float FootstepEarthVolume;
	/// <summary>
	/// The minimum and maximum distances form a pair. Keep the minimum at or below the maximum,
	/// because nothing in this class enforces that order.
	/// </summary>
	public float FootstepEarthMinDistance;
	public float FootstepEarthMaxDistance;
	/// <summary>
	/// Pitch is also a minimum and maximum pair holding a range, not a single value. Equal bounds
	/// collapse the range to one point.
	/// </summary>
	public float FootstepEarthMinPitch;
	public float FootstepEarthMaxPitch;
	/// <summary>
	/// An empty string field that holds no tuning number. Each of these separators has a different
	/// number of underscores because two fields in one class cannot share a name, which is why the
	/// counts vary from group to group.
	/// </summary>
	public string _=		"";

	public int BodyfallEarthLoadPriority;
	public int BodyfallEarthPriority;
	public int BodyfallEarthUnityPriority =			128;
	public float BodyfallEarthVolume;
	public float BodyfallEarthMinDistance;
	public float BodyfallEarthMaxDistance;
	public float BodyfallEarthMinPitch;
	public float BodyfallEarthMaxPitch;
	public string __=		"";
	
	/// <summary>
	/// Three human vocal groups follow (death, exertion and injured), each with the same eight
	/// fields and tuned independently.
	/// </summary>
	public int AnimHumanDeathVocalLoadPriority;
	public int AnimHumanDeathVocalPriority;
	public int AnimHumanDeathVocalUnityPriority =	128;
	public float AnimHumanDeathVocalVolume;
	public float AnimHumanDeathVocalMinDistance;
	public float AnimHumanDeathVocalMaxDistance;
	public float AnimHumanDeathVocalMinPitch;
	public float AnimHumanDeathVocalMaxPitch;
	public string ___=		"";
	
	public int AnimHumanExertionVocalLoadPriority;
	public int AnimHumanExertionVocalPriority;
	public int AnimHumanExertionVocalUnityPriority =128;
	public float AnimHumanExertionVocalVolume;
	public float AnimHumanExertionVocalMinDistance;
	public float AnimHumanExertionVocalMaxDistance;
	public float AnimHumanExertionVocalMinPitch;
	public float AnimHumanExertionVocalMaxPitch;
	public string ____=		"";
	
	public int AnimHumanInjuredVocalLoadPriority;
	public int AnimHumanInjuredVocalPriority;
	public int AnimHumanInjuredVocalUnityPriority =	128;
	public float AnimHumanInjuredVocalVolume;
	public float AnimHumanInjuredVocalMinDistance;
	public float AnimHumanInjuredVocalMaxDistance;
	public float AnimHumanInjuredVocalMinPitch;
	public float AnimHumanInjuredVocalMaxPitch;
	public string _____=		"";
	
	public int AnimSmokeBombLoadPriority;
	public int AnimSmokeBombPriority;
	public int AnimSmokeBombUnityPriority =			128;
	public float AnimSmokeBombVolume;
	public float AnimSmokeBombMinDistance;
	public float AnimSmokeBombMaxDistance;
	public float AnimSmokeBombMinPitch;
	public float AnimSmokeBombMaxPitch;
	public string ________________________________________=		"";
	
	/// <summary>
	/// Weapon groups begin here: spear hits on flesh and on sword, katana impacts and swoosh, bow
	/// pull-back, then gun misfire and hand grab further down.
	/// </summary>
	public int AnimWeaponSpearHitFleshLoadPriority;
	public int AnimWeaponSpearHitFleshPriority;
	public int AnimWeaponSpearHitFleshUnityPriority =128;
	public float AnimWeaponSpearHitFleshVolume;
	public float AnimWeaponSpearHitFleshMinDistance;
	public float AnimWeaponSpearHitFleshMaxDistance;
	public float AnimWeaponSpearHitFleshMinPitch;
	public float AnimWeaponSpearHitFleshMaxPitch;
	public string ______=		"";
	
	public int AnimWeaponSpearHitSwordLoadPriority;
	public int AnimWeaponSpearHitSwordPriority;
	public int AnimWeaponSpearHitSwordUnityPriority =128;
	public float AnimWeaponSpearHitSwordVolume;
	public float AnimWeaponSpearHitSwordMinDistance;
	public float AnimWeaponSpearHitSwordMaxDistance;
	public float AnimWeaponSpearHitSwordMinPitch;
	public float AnimWeaponSpearHitSwordMaxPitch;
	public string _______=		"";
	
	public int AnimWeaponKatanaImpactSwordLoadPriority;
	public int AnimWeaponKatanaImpactSwordPriority;
	public int AnimWeaponKatanaImpactSwordUnityPriority =128;
	public float AnimWeaponKatanaImpactSwordVolume;
	public float AnimWeaponKatanaImpactSwordMinDistance;
	public float AnimWeaponKatanaImpactSwordMaxDistance;
	public float AnimWeaponKatanaImpactSwordMinPitch;
	public float AnimWeaponKatanaImpactSwordMaxPitch;
	public string _________=		"";
	
	public int AnimWeaponKatanaSwooshLoadPriority;
	public int AnimWeaponKatanaSwooshPriority;
	public int AnimWeaponKatanaSwooshUnityPriority =128;
	public float AnimWeaponKatanaSwooshVolume;
	public float AnimWeaponKatanaSwooshMinDistance;
	public float AnimWeaponKatanaSwooshMaxDistance;
	public float AnimWeaponKatanaSwooshMinPitch;
	public float AnimWeaponKatanaSwooshMaxPitch;
	public string ___________=		"";
	
	public int AnimWeaponArrowBowPullBackLoadPriority;
	public int AnimWeaponArrowBowPullBackPriority;
	public int AnimWeaponArrowBowPullBackUnityPriority =128;
	public float AnimWeaponArrowBowPullBackVolume;
	public float AnimWeaponArrowBowPullBackMinDistance;
	public float AnimWeaponArrowBowPullBackMaxDistance;
	public float AnimWeaponArrowBowPullBackMinPitch;
	public float AnimWeaponArrowBowPullBackMaxPitch;
	public string _________________=		"";
	
	public int AnimWeaponKatanaImpactFleshLoadPriority;
	public int AnimWeaponKatanaImpactFleshPriority;
	public int AnimWeaponKatanaImpactFleshUnityPriority =128;
	public float AnimWeaponKatanaImpactFleshVolume;
	public float AnimWeaponKatanaImpactFleshMinDistance;
	public float AnimWeaponKatanaImpactFleshMaxDistance;
	public float AnimWeaponKatanaImpactFleshMinPitch;
	public float AnimWeaponKatanaImpactFleshMaxPitch;
	public string __________________=		"";
	
	public int AnimWeaponKatanaImpactArmorLoadPriority;
	public int AnimWeaponKatanaImpactArmorPriority;
	public int AnimWeaponKatanaImpactArmorUnityPriority =128;
	public float AnimWeaponKatanaImpactArmorVolume;
	public float AnimWeaponKatanaImpactArmorMinDistance;
	public float AnimWeaponKatanaImpactArmorMaxDistance;
	public float AnimWeaponKatanaImpactArmorMinPitch;
	public float AnimWeaponKatanaImpactArmorMaxPitch;
	public string ___________________=		"";
	
	public int AnimWeaponGunMisfireLoadPriority;
	public int AnimWeaponGunMisfirePriority;
	public int AnimWeaponGunMisfireUnityPriority =128;
	public float AnimWeaponGunMisfireVolume;
	public float AnimWeaponGunMisfireMinDistance;
	public float AnimWeaponGunMisfireMaxDistance;
	public float AnimWeaponGunMisfireMinPitch;
	public float AnimWeaponGunMisfireMaxPitch;
	public string ___________________________________=		"";
	
	public int AnimHumanHandGrabLoadPriority;
	public int AnimHumanHandGrabPriority;
	public int AnimHumanHandGrabUnityPriority =		128;
	public float AnimHumanHandGrabVolume;
	public float AnimHumanHandGrabMinDistance;
	public float AnimHumanHandGrabMaxDistance;
	public float AnimHumanHandGrabMinPitch;
	public float AnimHumanHandGrabMaxPitch;
	public string ____________________=		"";
	
	/// <summary>
	/// Projectile firing groups begin here: arrow first, then near, medium and far variants of
	/// bullet and cannonball, then fire arrow, torch and shuriken.
	/// </summary>
	public int FireProjectileArrowLoadPriority;
	public int FireProjectileArrowPriority;
	public int FireProjectileArrowUnityPriority =	128;
	public float FireProjectileArrowVolume;
	public float FireProjectileArrowMinDistance;
	public float FireProjectileArrowMaxDistance;
	public float FireProjectileArrowMinPitch;
	public float FireProjectileArrowMaxPitch;
	public string _____________________=		"";
	
	/// <summary>
	/// Near, medium and far are separate groups, each with its own priorities, volume, distances
	/// and pitch, so the three variants of one shot can be tuned apart. The two thresholds at the
	/// end of the class are the only near, medium and far split defined here.
	/// </summary>
	public int FireProjectileNearBulletLoadPriority;
	public int FireProjectileNearBulletPriority;
	public int FireProjectileNearBulletUnityPriority =128;
	public float FireProjectileNearBulletVolume;
	public float FireProjectileNearBulletMinDistance;
	public float FireProjectileNearBulletMaxDistance;
	public float FireProjectileNearBulletMinPitch;
	public float FireProjectileNearBulletMaxPitch;
	public string _______________________________________=		"";
	
	public int FireProjectileMediumBulletLoadPriority;
	public int FireProjectileMediumBulletPriority;
	public int FireProjectileMediumBulletUnityPriority =128;
	public float FireProjectileMediumBulletVolume;
	public float FireProjectileMediumBulletMinDistance;
	public float FireProjectileMediumBulletMaxDistance;
	public float FireProjectileMediumBulletMinPitch;
	public float FireProjectileMediumBulletMaxPitch;
	public string ______________________________________=		"";
	
	public int FireProjectileFarBulletLoadPriority;
	public int FireProjectileFarBulletPriority;
	public int FireProjectileFarBulletUnityPriority =128;
	public float FireProjectileFarBulletVolume;
	public float FireProjectileFarBulletMinDistance;
	public float FireProjectileFarBulletMaxDistance;
	public float FireProjectileFarBulletMinPitch;
	public float FireProjectileFarBulletMaxPitch;
	public string ______________________=		"";
	
	/// <summary>
	/// Cannonball repeats the same three-band layout as bullet, so a change to one band usually
	/// needs checking against the other two.
	/// </summary>
	public int FireProjectileNearCannonballLoadPriority;
	public int FireProjectileNearCannonballPriority;
	public int FireProjectileNearCannonballUnityPriority =128;
	public float FireProjectileNearCannonballVolume;
	public float FireProjectileNearCannonballMinDistance;
	public float FireProjectileNearCannonballMaxDistance;
	public float FireProjectileNearCannonballMinPitch;
	public float FireProjectileNearCannonballMaxPitch;
	public string ____________________________________=		"";
	
	public int FireProjectileMediumCannonballLoadPriority;
	public int FireProjectileMediumCannonballPriority;
	public int FireProjectileMediumCannonballUnityPriority =128;
	public float FireProjectileMediumCannonballVolume;
	public float FireProjectileMediumCannonballMinDistance;
	public float FireProjectileMediumCannonballMaxDistance;
	public float FireProjectileMediumCannonballMinPitch;
	public float FireProjectileMediumCannonballMaxPitch;
	public string _____________________________________=		"";
	
	public int FireProjectileFarCannonballLoadPriority;
	public int FireProjectileFarCannonballPriority;
	public int FireProjectileFarCannonballUnityPriority =128;
	public float FireProjectileFarCannonballVolume;
	public float FireProjectileFarCannonballMinDistance;
	public float FireProjectileFarCannonballMaxDistance;
	public float FireProjectileFarCannonballMinPitch;
	public float FireProjectileFarCannonballMaxPitch;
	public string _______________________=		"";
	
	public int FireProjectileFireArrowLoadPriority;
	public int FireProjectileFireArrowPriority;
	public int FireProjectileFireArrowUnityPriority =128;
	public float FireProjectileFireArrowVolume;
	public float FireProjectileFireArrowMinDistance;
	public float FireProjectileFireArrowMaxDistance;
	public float FireProjectileFireArrowMinPitch;
	public float FireProjectileFireArrowMaxPitch;
	public string ________________________=		"";
	
	public int FireProjectileTorchLoadPriority;
	public int FireProjectileTorchPriority;
	public int FireProjectileTorchUnityPriority =	128;
	public float FireProjectileTorchVolume;
	public float FireProjectileTorchMinDistance;
	public float FireProjectileTorchMaxDistance;
	public float FireProjectileTorchMinPitch;
	public float FireProjectileTorchMaxPitch;
	public string _________________________=		"";
	
	public int FireProjectileShurikenLoadPriority;
	public int FireProjectileShurikenPriority;
	public int FireProjectileShurikenUnityPriority =128;
	public float FireProjectileShurikenVolume;
	public float FireProjectileShurikenMinDistance;
	public float FireProjectileShurikenMaxDistance;
	public float FireProjectileShurikenMinPitch;
	public float FireProjectileShurikenMaxPitch;
	public string __________________________=		"";
	
	public int AnimHumanCheerVocalLoadPriority;
	public int AnimHumanCheerVocalPriority;
	public int AnimHumanCheerVocalUnityPriority =	128;
	public float AnimHumanCheerVocalVolume;
	public float AnimHumanCheerVocalMinDistance;
	public float AnimHumanCheerVocalMaxDistance;
	public float AnimHumanCheerVocalMinPitch;
	public float AnimHumanCheerVocalMaxPitch;
	public string ___________________________=		"";
	
	/// <summary>
	/// The horse groups mirror the human body fall and footstep groups. This name spells BodyFall
	/// with a capital F, unlike BodyfallEarth above, so search for both spellings when looking for
	/// uses.
	/// </summary>
	public int HorseBodyFallEarthLoadPriority;
	public int HorseBodyFallEarthPriority;
	public int HorseBodyFallEarthUnityPriority =	128;
	public float HorseBodyFallEarthVolume;
	public float HorseBodyFallEarthMinDistance;
	public float HorseBodyFallEarthMaxDistance;
	public float HorseBodyFallEarthMinPitch;
	public float HorseBodyFallEarthMaxPitch;
	public string ____________________________=		"";
	
	public int HorseFootstepEarthLoadPriority;
	public int HorseFootstepEarthPriority;
	public int HorseFootstepEarthUnityPriority =	128;
	public float HorseFootstepEarthVolume;
	public float HorseFootstepEarthMinDistance;
	public float HorseFootstepEarthMaxDistance;
	public float HorseFootstepEarthMinPitch;
	public float HorseFootstepEarthMaxPitch;
	public string _____________________________=		"";
	
	/// <summary>
	/// Three drum groups (one, two and rim shot), each with its own priorities, volume, distances
	/// and pitch.
	/// </summary>
	public int AnimTaikoDrumOneLoadPriority;
	public int AnimTaikoDrumOnePriority;
	public int AnimTaikoDrumOneUnityPriority =		128;
	public float AnimTaikoDrumOneVolume;
	public float AnimTaikoDrumOneMinDistance;
	public float AnimTaikoDrumOneMaxDistance;
	public float AnimTaikoDrumOneMinPitch;
	public float AnimTaikoDrumOneMaxPitch;
	public string ______________________________=		"";
	
	public int AnimTaikoDrumTwoLoadPriority;
	public int AnimTaikoDrumTwoPriority;
	public int AnimTaikoDrumTwoUnityPriority =		128;
	public float AnimTaikoDrumTwoVolume;
	public float AnimTaikoDrumTwoMinDistance;
	public float AnimTaikoDrumTwoMaxDistance;
	public float AnimTaikoDrumTwoMinPitch;
	public float AnimTaikoDrumTwoMaxPitch;
	public string _______________________________=		"";
	
	public int AnimTaikoDrumRimShotLoadPriority;
	public int AnimTaikoDrumRimShotPriority;
	public int AnimTaikoDrumRimShotUnityPriority =	128;
	public float AnimTaikoDrumRimShotVolume;
	public float AnimTaikoDrumRimShotMinDistance;
	public float AnimTaikoDrumRimShotMaxDistance;
	public float AnimTaikoDrumRimShotMinPitch;
	public float AnimTaikoDrumRimShotMaxPitch;
	public string ________________________________=		"";
	
	public int AnimHorseSnortLoadPriority;
	public int AnimHorseSnortPriority;
	public int AnimHorseSnortUnityPriority =		128;
	public float AnimHorseSnortVolume;
	public float AnimHorseSnortMinDistance;
	public float AnimHorseSnortMaxDistance;
	public float AnimHorseSnortMinPitch;
	public float AnimHorseSnortMaxPitch;
	public string _________________________________=		"";
	
	/// <summary>
	/// Last sound group. Unlike the others, no separator string follows it directly; the two
	/// thresholds come next.
	/// </summary>
	public int AnimHorseDeathLoadPriority;
	public int AnimHorseDeathPriority;
	public int AnimHorseDeathUnityPriority =		128;
	public float AnimHorseDeathVolume;
	public float AnimHorseDeathMinDistance;
	public float AnimHorseDeathMaxDistance;
	public float AnimHorseDeathMinPitch;
	public float AnimHorseDeathMaxPitch;
	
	/// <summary>
	/// Two distance thresholds, 8 and 16 by default, that sit alongside the near, medium and far
	/// bullet and cannonball groups above. Keep the medium start below the far start so the two
	/// bounds stay in order; nothing here checks it.
	/// </summary>
	public float ProjectileMediumDistanceStart = 8.0f;
	public float ProjectileFarDistanceStart = 16.0f;
	
	/// <summary>
	/// Final separator string, placed after the thresholds instead of after the last group.
	/// </summary>
	public string __________________________________=		"";
} // end of class SoundTuningValues3D
