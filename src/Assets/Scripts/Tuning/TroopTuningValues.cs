/*
 * A MonoBehaviour that only holds Inspector-assigned shaders, prefab transforms and one
 * deploy-time value for troop visuals; it has no logic, so other code has to read these public
 * fields from an instance in the scene, and any reference left unassigned stays null.
 */
using UnityEngine;

public class TroopTuningValues : MonoBehaviour
{
    public Shader CharacterShadowShader;
    public Shader ProjectedShadowShader;

    // Canned prefab arrows.
	public Transform GeneralStoolPrefabLeft;
	public Transform ArrowPrefab;
	public Transform BulletPrefab;
	public Transform CannonballPrefab;
	public Transform CannonballImpactEffectPrefab;
	public Transform CannonFireEffectPrefab;
    public Transform CannonFireGrapeShotEffectPrefab;
    public Transform CavalryShadowPrefab;
	public Transform CharacterShadowPrefab;
	public Transform FireArrowPrefab;
    public Transform CrimsonFeathersFireArrowPrefab;
    public Transform HitArmourPrefab;
	public Transform HitKillPrefab;
	public Transform MatchlockFireEffectPrefabLeft;
    public Transform MatchlockFireEffectPrefabRight;
	public Transform MatchlockMisfireEffectPrefab;
	public Transform NinjaCloakEffectPrefab;
	public Transform ShurikenPrefab;
	public Transform SwordClashPrefab;
	public Transform TorchPrefab;
	/// <summary>
	/// The initialiser is only the starting value; once the component is serialised, the value
	/// stored in the Inspector replaces it.
	/// </summary>
	public float WarbannerMaxDeployTime = 20.0f;
	public string _ = string.Empty;
	public string __ = string.Empty;
}
