using UnityEngine;

/// <summary>
/// Tuning of the buildings on the battle field: a component of the mandatory data prefab, read through
/// Level.BuildingTuningValues.
/// </summary>
public class BuildingTuningValues : MonoBehaviour
{
	// The damage levels a building shows: one more fire burns for each level its hit points fall through
	public const int DamageLevelCount = 3;

	public Shader BuildingOpaqueShader;
	public Shader BuildingShadowShader;

	// Seconds of scaffolding while a building is put up, and while it is packed up
	public float DeployTime = 5f;
	public float PackupTime = 3f;

	public Transform BuildingExplosionPrefab;
	public Vector3 BuildingExplosionOffset = new Vector3(0f, 0.3f, 0f);

	// One fire per damage level, each burning at its own place on the building
	public Transform[] BuildingFirePrefabs = new Transform[DamageLevelCount];
	public Vector3[] BuildingFireOffsets =
	{
		new Vector3(0f, 0.5f, 0f),
		new Vector3(0.3f, 0.35f, 0.2f),
		new Vector3(-0.3f, 0.4f, -0.2f)
	};

	// The particles over a building that produces a resource
	public Transform GoldParticlesPrefab;
	public Transform WoodParticlesPrefab;
	public Transform IronParticlesPrefab;
	public Transform HonourParticlesPrefab;
	public Vector3 ResourceParticlesOffset = new Vector3(0f, 1f, 0f);

	public static Transform GetBuildingExplosionPrefab(UnitType buildingType, out Vector3 offset)
	{
		BuildingTuningValues tuning = Level.BuildingTuningValues;
		offset = tuning.BuildingExplosionOffset;
		return tuning.BuildingExplosionPrefab;
	}

	public static Transform GetBuildingFire(UnitType buildingType, int damageLevel, out Vector3 offset)
	{
		BuildingTuningValues tuning = Level.BuildingTuningValues;
		offset = tuning.BuildingFireOffsets[damageLevel];
		return tuning.BuildingFirePrefabs[damageLevel];
	}

	public static Transform GetBuildingResourceParticlesPrefab(UnitType buildingType, out Vector3 offset)
	{
		BuildingTuningValues tuning = Level.BuildingTuningValues;
		offset = tuning.ResourceParticlesOffset;
		switch (Level.TheLevel.BuildingUnitTuningParameters[buildingType].ResourceProduced)
		{
		case ResourceType.Gold: return tuning.GoldParticlesPrefab;
		case ResourceType.Wood: return tuning.WoodParticlesPrefab;
		case ResourceType.Iron: return tuning.IronParticlesPrefab;
		case ResourceType.Honour: return tuning.HonourParticlesPrefab;
		default: return null;
		}
	}
}
