// The player's battle scenes. Every battle level gets one plain layout: a 24 x 5 hex grid centred on the world's
// origin, each side's camp at its end of the grid (headquarters and general; a barracks on the right), the camp
// limits, the AI's attack and defence points, and the spawn points and hex tags the game flows name. What differs
// by level is derived from the level's description and name: its game flow ("Chap2_30_GP" runs Gameflow_Ch2_30_GP,
// "Sk_01_Village" Gameflow_Sk_01), and who plays the right side (the AI, or a second player in a multiplayer
// level).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static class Battles
    {
        private const int LeftCampLimitX = 6;
        private const int RightCampLimitX = 17;
        private const int StrategyPointWeight = 50;
        private const int ExperienceLevelReward = 100;

        // BattleField.CreateInitialBuildings moves a building template by these offsets (turned with it) before
        // taking the cell under it.
        private static readonly Vector3 ms_tentOriginOffset = new Vector3(-0.5f, 0f, -0.5f);
        private static readonly Vector3 ms_generalOriginOffset = new Vector3(-0.5f, 0f, 0.5f);
        private static readonly Vector3 ms_barracksOriginOffset = new Vector3(-0.3f, 0f, -0.3f);

        private static int ms_nextRebuildOrder;

        public static void Build(LevelBase.LevelDescription description)
        {
            ms_nextRebuildOrder = 0;
            Level level = Scenes.Script<Level>("Level", new Vector3(0f, 9f, -12f), 40f);
            GameObject levelObject = level.gameObject;
            Scenes.AudioPlayers();

            // The scoring and what the player may build are set in each level's scene; here every level offers the same
            GPSetup setup = levelObject.AddComponent<GPSetup>();
            setup.CompletionBonus = 1000;
            setup.MaxCompletionSeconds = 600;
            setup.MaxCompletionDeaths = 10;
            setup.TwoStarThreshold = 500;
            setup.ThreeStarThreshold = 800;
            setup.BuildingsAvailableToPlayer = new[] { UnitType.Market, UnitType.Blacksmith, UnitType.LumberCamp, UnitType.Shrine, UnitType.Dojo, UnitType.Monastery, UnitType.Barracks };
            setup.UnitsAvailableToPlayer = new[] { UnitType.Archer, UnitType.Samurai, UnitType.Yari, UnitType.Cavalry, UnitType.Heimin, UnitType.Ronin, UnitType.Matchlock, UnitType.Cannon, UnitType.Ninja, UnitType.Warbanner, UnitType.Wardrum, UnitType.ArcherMonk, UnitType.MatchlockMonk, UnitType.NaginataMonk, UnitType.NaginataCavalry };
            setup.PowersAvailableToPlayer = new[] { PowerType.Reinforce, PowerType.SlayThemAll, PowerType.Sustain, PowerType.RainOfSteel };

            // An experience level (a side level, "_SD") gives experience for its first victory: the price of a first upgrade
            if (description.FileName.Contains("_SD"))
            {
                level.UnlockedExperience = ExperienceLevelReward;
            }

            Type gameFlow = GameFlowType(description.FileName);
            if (gameFlow != null)
            {
                levelObject.AddComponent(gameFlow);
            }
            if (description.IsMultiplayer)
            {
                // Each mode brings the units that the multiplayer menu shows for it: its bar starts with as many of
                // them as the mode's own list holds, from the front, and its spawn pool is the whole list
                UnitType[][] unitsForModes = (UnitType[][])typeof(MultiplayerMenu).GetField("ms_unitsForModes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Type[] modes = { typeof(MultiplayerGameMode1), typeof(MultiplayerGameMode2), typeof(MultiplayerGameMode3) };
                for (int mode = 0; mode < modes.Length; ++mode)
                {
                    Component component = levelObject.AddComponent(modes[mode]);
                    FieldInfo initialUnits = modes[mode].GetField("InitialUnitsInUnitsBar");
                    List<UnitType> units = new List<UnitType>(unitsForModes[mode]);
                    initialUnits.SetValue(component, units.GetRange(0, ((List<UnitType>)initialUnits.GetValue(component)).Count));
                    modes[mode].GetField("UnitSpawnPool").SetValue(component, units);
                }
                levelObject.AddComponent<MultiplayerGameFlow>();
            }
            else
            {
                // The AI may use every pattern of the tuning parameters
                AIDirector ai = levelObject.AddComponent<AIDirector>();
                ai.Side = Side.Right;
                ai.AttackingPatternNames = Array.FindAll(Enum.GetNames(typeof(AttackingPatternType)), name => name != "None");
                ai.DefensivePatternNames = Array.FindAll(Enum.GetNames(typeof(DefensivePatternType)), name => name != "None");
            }

            HexGrid grid = new GameObject("HexGrid").AddComponent<HexGrid>();
            grid.transform.position = new Vector3(-0.5f * (grid.CellCountX - 1) * grid.CellWidth, 0f, -grid.CellRadius * 2f);
            for (int y = 0; y < 5; ++y)
            {
                Marker(grid, "LeftCampLimitDoNotRender", LeftCampLimitX, y);
                Marker(grid, "RightCampLimitDoNotRender", RightCampLimitX, y);
            }
            Building(grid, "Tent", 1, 1, 180f, ms_tentOriginOffset);
            Building(grid, "GeneralBuilding", 3, 2, 180f, ms_generalOriginOffset);
            Building(grid, "Tent", 22, 3, 0f, ms_tentOriginOffset);
            Building(grid, "GeneralBuilding", 20, 2, 0f, ms_generalOriginOffset);
            Building(grid, "Barracks", 22, 0, 0f, ms_barracksOriginOffset);
            foreach (int y in new[] { 1, 3 })
            {
                Marker(grid, "DefencePoint", 4, y).AddComponent<StrategyPoint>().Weight = StrategyPointWeight;
                Marker(grid, "AttackPoint", 7, y).AddComponent<StrategyPoint>().Weight = StrategyPointWeight;
                Marker(grid, "AttackPoint", 16, y).AddComponent<StrategyPoint>().Weight = StrategyPointWeight;
                Marker(grid, "DefencePoint", 19, y).AddComponent<StrategyPoint>().Weight = StrategyPointWeight;
            }
            // Spawn points 1 to 5 (the front row, as the AI's ninja assault reads them) at the right camp's limit, 6 to 10
            // (the back row) on the right edge, 11 and 12 on the left edge;
            // hex tags 1 to 5 in the left camp, in front of its buildings (where the tutorials have the player deploy
            // units and buildings), 6 to 10 past the middle of the field (the targets they point at)
            for (int i = 0; i < 5; ++i)
            {
                Marker(grid, "SpawnPoint" + (i + 1), RightCampLimitX, i);
                Marker(grid, "SpawnPoint" + (i + 6), grid.CellCountX - 1, i);
                Marker(grid, "HexTag" + (i + 1), LeftCampLimitX - 1, i);
                Marker(grid, "HexTag" + (i + 6), 13, i);
            }
            Marker(grid, "SpawnPoint11", 0, 0);
            Marker(grid, "SpawnPoint12", 0, 4);
            Scenery();
        }

        // The living scenery around the field: trees that Flora sways in the wind (leaves and trunk), Fauna's
        // flocks, a windmill, a boat on the water (drawn in its own render queue), butterflies, a river heard from
        // its spot, and the particle systems prewarmed at the start.
        private static void Scenery()
        {
            new GameObject("Flora").AddComponent<Flora>().WindType = Flora.Wind.Mild;
            foreach (float x in new[] { -14f, 14f })
            {
                Transform tree = Scenes.Model("tree", new Vector3(x, 0f, 7f));
                tree.tag = "AnimatedFlora";
                tree.renderer.materials = new[] { (Material)Resources.Load("tree_leaves", typeof(Material)), (Material)Resources.Load("tree_trunk", typeof(Material)) };
            }
            new GameObject("Fauna").AddComponent<Fauna>().FormationType = Fauna.Formation.Crane;

            Transform windmill = Scenes.Model("windmill", new Vector3(-8f, 0f, 9f));
            Scenes.Model("windmill_blades", windmill.position + new Vector3(0f, 3f, -0.5f)).parent = windmill;
            windmill.gameObject.AddComponent<WindMill>();
            Scenes.Model("water", new Vector3(0f, -0.2f, -9f)).gameObject.AddComponent<CustomRenderQueue>().RenderQueue = 2001;
            Scenes.Model("boat", new Vector3(6f, 0f, -9f)).gameObject.AddComponent<BoatBobbing>();

            GameObject butterflies = new GameObject("butterflies");
            butterflies.transform.position = new Vector3(-4f, 0.5f, 5f);
            butterflies.AddComponent<ParticleEmitter>();
            butterflies.AddComponent<butterfly_emit>();

            GameObject river = new GameObject("SpotSource");
            river.tag = "SpotSource";
            river.transform.position = new Vector3(0f, 0f, -9f);
            river.AddComponent<AudioSource>().loop = true;
            river.AddComponent<SpotSource>().AudioClipName = "River";

            new GameObject("PrewarmParticleSystems").AddComponent<PrewarmParticleSystems>();
        }

        // The game flow class of a level: Chap<c>_<n> runs Gameflow_Ch<c>_<n>, Sk_<nn>_<place> Gameflow_Sk_<nn>;
        // Chap3_50_GP runs Gameflow_Swamps_Main (the flow that shows its objectives).
        private static Type GameFlowType(string levelName)
        {
            string name = levelName;
            if (name == "Chap3_50_GP")
            {
                name = "Swamps_Main";
            }
            else if (name.StartsWith("Chap"))
            {
                name = "Ch" + name.Substring("Chap".Length);
            }
            else if (name.StartsWith("Sk_"))
            {
                name = name.Substring(0, "Sk_00".Length);
            }
            Type type = typeof(GameFlowDescription).Assembly.GetType("Gameflow_" + name);
            return type != null && type.IsSubclassOf(typeof(GameFlowDescription)) ? type : null;
        }

        // An empty object tagged `tag` at the centre of cell (x, y).
        private static GameObject Marker(HexGrid grid, string tag, int x, int y)
        {
            GameObject marker = new GameObject(tag);
            marker.tag = tag;
            marker.transform.position = grid.GetCellCentreInWorldSpace(x, y);
            return marker;
        }

        // A building template whose origin cell is (x, y), turned by `yRotation` degrees. The AI rebuilds the
        // buildings in the order they are placed (each has its own rebuild order).
        private static void Building(HexGrid grid, string tag, int x, int y, float yRotation, Vector3 originOffset)
        {
            GameObject building = Marker(grid, tag, x, y);
            building.transform.rotation = Quaternion.Euler(0f, yRotation, 0f);
            building.transform.position -= Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, yRotation - 180f, 0f), Vector3.one).MultiplyVector(originOffset);
            building.AddComponent<BuildingTemplate>().RebuildOrder = ms_nextRebuildOrder++;
        }
    }
}
