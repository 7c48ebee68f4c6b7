/*
 * Holds game-wide tuning values and asset references set in the inspector and has no behavior of
 * its own. Fauna reads the bird models through the level and Flora reads TreeWindShader the same
 * way; the defaults here apply wherever the inspector sets nothing else.
 */
using UnityEngine;

public class GameTuningValues : MonoBehaviour
{
    // Forces running in a different mode than the one the device
    // says to, for debug and/or capture purposes.
    public RunMode ForceRunModeTo;

    // Fallback Shaders for older devices
    public Shader NoLightingTransparentTreeShader;
    public Shader RealtimeShadowsTerrainShader;
	
	// Forces running with a different quality level to that selected
	// by the RunMode.
    public QualityLevel ForceQualityLevelTo = QualityLevel.None;

    public string _;

    public string __ = "";

    // USER INTERFACE.
    public int SleepMilliseconds = 15;
    public float ReadTimePerCharacter = 0.1f;

    // BATTLEFIELD.
    public float ContactFightAnimationSpeedFactor = 1f;
    public float UnitUpDownRechargeDuration = 5f;

    // Base Unit Attack Distanes per weapon combination.
    public float SwordSwordFightingDistance = 0.8f;
    public float SwordSpearFightingDistance = 1f;
    public float DualSwordSpearFightingDistance = 1f;
    public float SwordCavalryFightingDistance = 1f;
    public float SpearSpearFightingDistance = 1.2f;
    public float SpearCavalryFightingDistance = 1f;
    public float CavalryCavalryFightingDistance = 1f;

    public Vector3 BattleUnitScale = new Vector3(1.3f, 1.3f, 1.3f);
    public Vector3 CavalryUnitScale = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 WarbannerUnitScale = new Vector3(0.6f, 1f, 0.75f);
    public float CameraDragScale = 0.4f;
    public float BuildingToGridSnapRadius = 10f;

    // WEAPONS.
    public float CannonWalkSpeed = 0.5f;
    public float SwordWalkSpeed = 1f;
    public float CavalryWalkSpeed = 1.5f;

    public int BowAimCyclesMin = 2;
    public int BowAimCycleMax = 2;

    public int CannonReloadCyclesMin = 9;
    public int CannonReloadCyclesMax = 11;
    public int GunReloadCyclesMin = 3;
    public int GunReloadCyclesMax = 3;

    public float ArrowSpeed = 5f;
    public float CannonballSpeed = 5f;
    public float BulletSpeed = 5f;
    public float ShurikenSpeed = 5f;
    public float TorchThrowSpeed = 2f;

    // CAMERAS.
    public float CameraNearPlaneDistance = 5f;

    public float CameraZoomScaleFactor = 15f;
    public float CameraZoomTargetZOffset = 25f;

    public float CameraZoomRotationFactor = 10f;
    public float CameraZoomMoveBackFactor1 = 5f;
    public float CameraZoomMoveBackFactor2 = 1.5f;

    public GameObject PCAssetValues;

    public TextAsset TuningParametersTextAsset;
    public TextAsset LocalizedStringsMobile;
    public TextAsset LocalizedStringsPCMac;
    public TextAsset LocalizedStoryStrings;
    public TextAsset LevelsList;
    public TextAsset UpgradesExport;
    public TextAsset AudioVariations;

    /// <summary>
    /// Fauna.Start picks one of these three by its FormationType and clones it for every bird in a
    /// flock.
    /// </summary>
    public GameObject CraneModel;
    public GameObject CrowModel;
    public GameObject SeagullModel;

    /// <summary>
    /// When this is null, Flora leaves tree materials on their own shaders but still sets their
    /// wind parameters.
    /// </summary>
    public Shader TreeWindShader;
	
	public float CameraListenerFollowFactor;

    public bool FrozenAtomIdle;
}
