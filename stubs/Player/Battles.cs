// The battle scenes. Every battle level gets one plain layout: a 24 x 5 hex grid centred on the world's origin,
// each side's camp at its end of the grid (headquarters and general; a barracks on the right), the camp limits,
// the AI's attack and defence points, and the spawn points and hex tags the game flows name. What differs by
// level is derived from the level's description and name: its game flow ("Chap2_30_GP" runs Gameflow_Ch2_30_GP,
// "Sk_01_Village" Gameflow_Sk_01), and who plays the right side (the AI, or a second player in a multiplayer level).
using System;
using UnityEngine;

namespace Player
{
    public static class Battles
    {
        private const int LeftCampLimitX = 6;
        private const int RightCampLimitX = 17;
        private const int StrategyPointWeight = 50;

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

            Type gameFlow = GameFlowType(description.FileName);
            if (gameFlow != null)
            {
                levelObject.AddComponent(gameFlow);
            }
            if (description.IsMultiplayer)
            {
                levelObject.AddComponent<MultiplayerGameMode1>();
                levelObject.AddComponent<MultiplayerGameMode2>();
                levelObject.AddComponent<MultiplayerGameMode3>();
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
            // Spawn points 1 to 5 on the right edge, 6 to 10 in front of the right camp, 11 and 12 on the left edge
            for (int i = 0; i < 5; ++i)
            {
                Marker(grid, "SpawnPoint" + (i + 1), grid.CellCountX - 1, i);
                Marker(grid, "SpawnPoint" + (i + 6), RightCampLimitX + 1, i);
                Marker(grid, "HexTag" + (i + 1), 10, i);
                Marker(grid, "HexTag" + (i + 6), 13, i);
            }
            Marker(grid, "SpawnPoint11", 0, 0);
            Marker(grid, "SpawnPoint12", 0, 4);
        }

        // The game flow class of a level: Chap<c>_<n> runs Gameflow_Ch<c>_<n>, Sk_<nn>_<place> Gameflow_Sk_<nn>.
        private static Type GameFlowType(string levelName)
        {
            string name = levelName;
            if (name.StartsWith("Chap"))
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
