/*
 * Resolves, for one building UnitType, the Transforms used to show it: the finished model, the
 * scaffold shown while it is being built, and a shadow picked for the current level's type. The
 * model and scaffold come from fixed Resources paths. The shadow comes from LevelTypeHelper, so
 * Level.TheLevel must already be set when this object is built. All three fields are readonly and
 * are set only by the constructor.
 */
using UnityEngine;
public class BuildingUnitDefinition
{
	public readonly Transform BuildingPrefab;
	public readonly Transform ScaffoldPrefab;
	public readonly Transform ShadowPrefab;
	public BuildingUnitDefinition(UnitType buildingType)
	{
		// Any UnitType without a case here leaves all three fields null, so a caller must handle
		// null for non-building types.
		switch (buildingType)
		{
		case UnitType.Barracks:
			// Each Resources.Load result is cast to GameObject before its transform is read, so
			// every path must name a GameObject prefab inside a Resources folder.
			BuildingPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/barracks/barracks", typeof(GameObject))).transform;
			ScaffoldPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/barracks/barracks_scaffold", typeof(GameObject))).transform;
			ShadowPrefab = LevelTypeHelper.BarracksShadow(Level.TheLevel.LevelType);
			break;
		case UnitType.Dojo:
			BuildingPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/dojo/dojo", typeof(GameObject))).transform;
			ScaffoldPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/dojo/dojo_scaffold", typeof(GameObject))).transform;
			ShadowPrefab = LevelTypeHelper.DojoShadow(Level.TheLevel.LevelType);
			break;
		case UnitType.Monastery:
			BuildingPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/monastery/monastery", typeof(GameObject))).transform;
			ScaffoldPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/monastery/monastery_scaffold", typeof(GameObject))).transform;
			ShadowPrefab = LevelTypeHelper.MonasteryShadow(Level.TheLevel.LevelType);
			break;
		case UnitType.HQ:
			// The HQ scaffold asset is named with "_scaffolding" rather than "_scaffold", and the
			// HQ uses the tent shadow.
			BuildingPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/HQ/HQ", typeof(GameObject))).transform;
			ScaffoldPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/HQ/HQ_scaffolding", typeof(GameObject))).transform;
			ShadowPrefab = LevelTypeHelper.TentShadow(Level.TheLevel.LevelType);
			break;
		case UnitType.Blacksmith:
			BuildingPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/blacksmith/blacksmith", typeof(GameObject))).transform;
			ScaffoldPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/blacksmith/blacksmith_scaffold", typeof(GameObject))).transform;
			ShadowPrefab = LevelTypeHelper.BlacksmithShadow(Level.TheLevel.LevelType);
			break;
		case UnitType.LumberCamp:
			BuildingPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/lumber/lumber_yard", typeof(GameObject))).transform;
			ScaffoldPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/lumber/lumber_yard_scaffold", typeof(GameObject))).transform;
			ShadowPrefab = LevelTypeHelper.LumbercampShadow(Level.TheLevel.LevelType);
			break;
		case UnitType.Market:
			BuildingPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/market/market", typeof(GameObject))).transform;
			ScaffoldPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/market/market_scaffold", typeof(GameObject))).transform;
			ShadowPrefab = LevelTypeHelper.MarketShadow(Level.TheLevel.LevelType);
			break;
		case UnitType.Shrine:
			BuildingPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/shrine/shrine", typeof(GameObject))).transform;
			ScaffoldPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/shrine/shrine_scaffold", typeof(GameObject))).transform;
			ShadowPrefab = LevelTypeHelper.ShrineShadow(Level.TheLevel.LevelType);
			break;
		case UnitType.WatchtowerBuilding:
			// The watchtower loads only its right-facing model and has no scaffold, so
			// ScaffoldPrefab stays null for it.
			BuildingPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/watchtower/watchtower_right", typeof(GameObject))).transform;
			ShadowPrefab = LevelTypeHelper.WatchtowerShadow(Level.TheLevel.LevelType);
			break;
		case UnitType.GeneralBuilding:
			// The general's building sets only BuildingPrefab, so ScaffoldPrefab and ShadowPrefab
			// both stay null.
			BuildingPrefab = ((GameObject)Resources.Load("Prefabs/Units/Buildings/general's_windbreaker/general's_windbreaker", typeof(GameObject))).transform;
			break;
		}
	}
}
