/*
 * Holds the state of one battle on a hex grid and drives it each step: the units, buildings,
 * projectiles, particle effects, clutter, dying atoms and the paths drawn between linked
 * buildings. The constructor reads tagged scene marker objects to set up camp limits, clutter,
 * attack and defence points, spawn points and hex tags, and destroys most of those markers as it
 * goes. After that, the level creates initial buildings, generals and battle units through the
 * public creation methods. Every unit passes through CreateUnit and DestroyUnit, which keep the
 * master unit list, the per-kind lists, the grid cells and the level's notifications in step.
 * FrameStepUpdate and TimeStepUpdate advance everything each frame, and the build tables in the
 * static constructor answer which building produces what.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BattleField
{
	private const int SpawnLimitFlagOffset = 2;

	/// <summary>
	/// Per producer type, a table of rows of the form [extra building needed, type produced]. None
	/// in the first column means the product needs no other building. Each produced type appears in
	/// the second column of exactly one table.
	/// </summary>
	private static readonly Dictionary<UnitType, UnitType[,]> m_unitsBuiltByUnit;

	private readonly List<Unit> m_units = new List<Unit>();

	private readonly List<BattleUnit> m_battleUnits = new List<BattleUnit>();

	/// <summary>
	/// The subset of m_battleUnits whose CanBuff was true when they were created. IsBuffed scans
	/// only this list.
	/// </summary>
	private readonly List<BattleUnit> m_buffingBattleUnits = new List<BattleUnit>();

	private readonly List<BuildingUnit> m_buildingUnits = new List<BuildingUnit>();

	/// <summary>
	/// Atoms that have died but still need updates. TimeStepUpdate keeps them until their own
	/// update asks to be destroyed.
	/// </summary>
	private readonly List<Atom> m_deadAtoms = new List<Atom>();

	private readonly List<ParticleEffect> m_particleEffects = new List<ParticleEffect>();

	/// <summary>
	/// The drawn links between a building and the adjacent building it needs. There is at most one
	/// per pair, in either orientation.
	/// </summary>
	private readonly List<NeedsPath> m_interBuildingPaths = new List<NeedsPath>();

	private readonly List<Projectile> m_projectiles = new List<Projectile>();

	/// <summary>
	/// Projectiles already taken out of m_projectiles that still receive PostDestroyTimeStepUpdate
	/// calls until those report DestroyMe.
	/// </summary>
	private readonly List<Projectile> m_destroyedNoisyProjectiles = new List<Projectile>();

	private readonly List<SpawnPoint> m_spawnPoints = new List<SpawnPoint>();

	private readonly List<HexTag> m_hexTags = new List<HexTag>();

	/// <summary>
	/// Parallel to m_indicatedGridCellModels: IndicateGridCell and ClearIndicatedGridCells always
	/// add to or clear both lists together.
	/// </summary>
	private readonly List<GridCell> m_indicatedGridCells = new List<GridCell>();

	private readonly List<Transform> m_indicatedGridCellModels = new List<Transform>();

	private readonly List<AtomFight> m_atomFights = new List<AtomFight>();

	private readonly List<Clutter> m_clutters = new List<Clutter>();

	/// <summary>
	/// Cells from DefencePoint markers, split by side at construction. An AI reads them through
	/// GetDefencePoints.
	/// </summary>
	private readonly List<GridCell> m_leftDefencePoints = new List<GridCell>();

	private readonly List<GridCell> m_rightDefencePoints = new List<GridCell>();

	private readonly List<GridCell> m_leftAttackPoints = new List<GridCell>();

	private readonly List<GridCell> m_rightAttackPoints = new List<GridCell>();

	private readonly List<GeneralBattleUnit> m_leftGenerals = new List<GeneralBattleUnit>();

	private readonly List<GeneralBattleUnit> m_rightGenerals = new List<GeneralBattleUnit>();

	private readonly List<Unit> m_leftGeneralBuildings = new List<Unit>();

	private readonly List<Unit> m_rightGeneralBuildings = new List<Unit>();

	/// <summary>
	/// Source of unit IDs when CreateUnit gets a negative id. SaveState writes it and LoadState
	/// restores it, so IDs continue after a reload.
	/// </summary>
	private int m_nextFreeUnitID = 1;

	private readonly HexGrid m_hexGrid;

	private readonly Level m_level;

	/// <summary>
	/// One X column per grid row, five rows. Left buildings must sit below this column in their
	/// row, and left units may spawn up to two columns past it.
	/// </summary>
	private readonly int[] m_leftCampLimits;

	private readonly int[] m_rightCampLimits;

	private readonly GameObject m_aliveAtomsGroup;

	private readonly GameObject m_buildingsGroup;

	private readonly GameObject m_projectilesGroup;

	/// <summary>
	/// Phase of the glow pulse on indicated cells. It stays in [0, 1) and wraps every second.
	/// </summary>
	private float m_indicatedGridCellGlowTime;

	private Atom m_predicateAtom;

	/// <summary>
	/// Set only for a Warbanner on the left side. DestroyUnit clears it. It drives the resource
	/// boost and the flag neighbour checks.
	/// </summary>
	private WarbannerBattleUnit m_deployedFlag;

	static BattleField()
	{
		// Builds the producer tables. For example, the HQ row {LumberCamp, Shrine} means the HQ
		// produces a Shrine, and GetProductionDependency(Shrine) returns LumberCamp.
		Dictionary<UnitType, UnitType[,]> unitsBuiltByUnit = new Dictionary<UnitType, UnitType[,]>();
		unitsBuiltByUnit.Add(UnitType.HQ, new UnitType[,]
		{
			{
				UnitType.LumberCamp,
				UnitType.Shrine
			},
			{
				UnitType.Blacksmith,
				UnitType.LumberCamp
			},
			{
				UnitType.Market,
				UnitType.Blacksmith
			},
			{
				UnitType.None,
				UnitType.Market
			}
		});
		unitsBuiltByUnit.Add(UnitType.Market, new UnitType[,]
		{
			{
				UnitType.None,
				UnitType.Ronin
			},
			{
				UnitType.None,
				UnitType.Heimin
			}
		});
		unitsBuiltByUnit.Add(UnitType.Blacksmith, new UnitType[,]
		{
			{
				UnitType.Barracks,
				UnitType.Cannon
			},
			{
				UnitType.None,
				UnitType.Matchlock
			}
		});
		unitsBuiltByUnit.Add(UnitType.LumberCamp, new UnitType[,]
		{
			{
				UnitType.LumberCamp,
				UnitType.Barracks
			},
			{
				UnitType.Barracks,
				UnitType.Wardrum
			}
		});
		unitsBuiltByUnit.Add(UnitType.Shrine, new UnitType[,]
		{
			{
				UnitType.Shrine,
				UnitType.Dojo
			},
			{
				UnitType.None,
				UnitType.Warbanner
			},
			{
				UnitType.None,
				UnitType.NaginataMonk
			},
			{
				UnitType.None,
				UnitType.StoneTempleMonks
			}
		});
		unitsBuiltByUnit.Add(UnitType.Dojo, new UnitType[,]
		{
			{
				UnitType.Dojo,
				UnitType.Monastery
			},
			{
				UnitType.None,
				UnitType.Cavalry
			},
			{
				UnitType.None,
				UnitType.Samurai
			},
			{
				UnitType.None,
				UnitType.BlackDevils
			}
		});
		unitsBuiltByUnit.Add(UnitType.Monastery, new UnitType[,]
		{
			{
				UnitType.None,
				UnitType.MatchlockMonk
			},
			{
				UnitType.None,
				UnitType.ArcherMonk
			},
			{
				UnitType.None,
				UnitType.NaginataCavalry
			}
		});
		unitsBuiltByUnit.Add(UnitType.Barracks, new UnitType[,]
		{
			{
				UnitType.None,
				UnitType.Ninja
			},
			{
				UnitType.None,
				UnitType.Yari
			},
			{
				UnitType.None,
				UnitType.Archer
			},
			{
				UnitType.None,
				UnitType.CrimsonFeathers
			}
		});
		BattleField.m_unitsBuiltByUnit = unitsBuiltByUnit;
	}

	public BattleField(HexGrid hexGrid, Level level)
	{
		// Camp limits are processed before attack and defence points, because those points are
		// sorted by spawn limits, and spawn limits are camp limits plus or minus two.
		this.m_hexGrid = hexGrid;
		this.m_level = level;
		this.m_aliveAtomsGroup = new GameObject("Atoms");
		this.m_buildingsGroup = new GameObject("Buildings");
		this.m_projectilesGroup = new GameObject("Projectiles");
		this.ProcessCampLimits("LeftCampLimit", "LeftCampLimitDoNotRender", 0, out this.m_leftCampLimits);
		// The right camp starts at 999 in every row, so a row with no right marker puts nothing in
		// the right camp. The left default of 0 leaves only column 0 in the left camp.
		this.ProcessCampLimits("RightCampLimit", "RightCampLimitDoNotRender", 999, out this.m_rightCampLimits);
		// Clutter marker objects are destroyed when the level does not display clutter. Otherwise
		// they stay in the scene as the visible models.
		this.CreateInitialClutter(!level.DisplayClutter);
		this.ProcessAttackPoints();
		this.ProcessDefencePoints();
		this.ProcessSpawnPoints();
		this.ProcessHexTags();
	}

	public GameObject BuildingsGroup
	{
		get
		{
			return this.m_buildingsGroup;
		}
	}

	public HexGrid HexGrid
	{
		get
		{
			return this.m_hexGrid;
		}
	}

	public int CellCountX
	{
		get
		{
			return this.m_hexGrid.CellCountX;
		}
	}

	public float CellWidth
	{
		get
		{
			return this.m_hexGrid.CellWidth;
		}
	}

	public float CellRadius
	{
		get
		{
			return this.m_hexGrid.CellRadius;
		}
	}

	public IEnumerable<Unit> Units
	{
		get
		{
			return this.m_units;
		}
	}

	public IEnumerable<BuildingUnit> BuildingUnits
	{
		get
		{
			return this.m_buildingUnits;
		}
	}

	public Unit SelectedUnit { get; set; }

	public BattleState BattleState
	{
		get
		{
			bool victory;
			// A finished level overrides everything else: a victory flag gives Victory, and
			// anything else gives Defeat.
			if (this.m_level.LevelEnded(out victory))
			{
				return (!victory) ? global::BattleState.Defeat : global::BattleState.Victory;
			}
			// Any building under attack, on either side, puts the battle straight into Battle.
			foreach (BuildingUnit buildingUnit in this.m_buildingUnits)
			{
				if (buildingUnit.IsUnderAttack)
				{
					return global::BattleState.Battle;
				}
			}
			global::BattleState result = global::BattleState.Tension;
			// Only left units count from here on. A moving unit raises Tension to Mobilize but
			// never lowers Battle. For example, if one unit is moving and a later one is fighting,
			// the result is Battle, and a third moving unit leaves it at Battle.
			foreach (BattleUnit battleUnit in this.m_battleUnits)
			{
				if (battleUnit.Side == Side.Left)
				{
					if (battleUnit.IsMoving && result != global::BattleState.Battle)
					{
						result = global::BattleState.Mobilize;
					}
					else if (battleUnit.CurrentState == BattleUnit.State.Battle || battleUnit.CurrentState == BattleUnit.State.ContactBuildingAttack)
					{
						result = global::BattleState.Battle;
					}
				}
			}
			return result;
		}
	}

	public bool AllUnitsHaveUniqueIDs
	{
		get
		{
			// A linear list lookup, so the check is quadratic in the unit count. It returns false
			// at the first repeated ID.
			List<int> seenIDs = new List<int>();
			foreach (Unit unit in this.Units)
			{
				if (seenIDs.Contains(unit.ID))
				{
					return false;
				}
				seenIDs.Add(unit.ID);
			}
			return true;
		}
	}

	public GridCell HighlightedCellForWarbannerFlag { private get; set; }

	/// <summary>
	/// The atom stays in m_deadAtoms and keeps receiving updates until its TimeStepUpdate reports
	/// DestroyMe.
	/// </summary>
	public void AtomDead(Atom atom)
	{
		this.m_deadAtoms.Add(atom);
		this.m_level.AtomDead(atom);
	}

	public bool BuildingIsPlaceable(UnitType buildingType, Side side)
	{
		// A building type that needs nothing can always be placed. Otherwise it needs a building
		// of the required type on the same side that is not being packed up.
		UnitType needsRelation = BuildingUnit.GetNeedsRelation(buildingType);
		if (needsRelation == UnitType.None)
		{
			return true;
		}
		foreach (BuildingUnit buildingUnit in this.m_buildingUnits)
		{
			if (buildingUnit.Type == needsRelation && buildingUnit.Side == side && !buildingUnit.IsBeingPackedUp)
			{
				return true;
			}
		}
		return false;
	}

	public void PauseUnitAudio(bool paused)
	{
		foreach (BattleUnit battleUnit in this.m_battleUnits)
		{
			battleUnit.PauseAudio(paused);
		}
		foreach (BuildingUnit buildingUnit in this.m_buildingUnits)
		{
			buildingUnit.PauseAudio(paused);
		}
		foreach (Projectile projectile in this.m_projectiles)
		{
			projectile.PauseAudio(paused);
		}
	}

	/// <summary>
	/// Repeats passes because orphaning or reconnecting one building can change whether the
	/// buildings next to it still find their needed building. Passes stop once a full pass changes
	/// nothing, or after 10001 passes. The count is read once, since ChangeBuildingDisruption does
	/// not add or remove buildings.
	/// </summary>
	public void CalculateBuildingDisruptions(Side side)
	{
		int count = this.m_buildingUnits.Count;
		bool anyChanged;
		int passCount = 0;
		do
		{
			passCount++;
			anyChanged = false;
			for (int i = 0; i < count; i++)
			{
				anyChanged |= this.ChangeBuildingDisruption(this.m_buildingUnits[i], side);
			}
		}
		while (anyChanged && passCount <= 10000);
	}

	/// <summary>
	/// Only left buildings are searched, whatever side the caller has in mind. It returns null when
	/// no building of the needed type exists.
	/// </summary>
	public BuildingUnit GetClosestDependency(UnitType buildingType, Vector3 position)
	{
		UnitType needType;
		UnitType hateType;
		BuildingUnit.GetRelations(buildingType, out needType, out hateType);
		// Starts at a huge distance so that the first matching building always wins the
		// comparison.
		float closestDistance = 1E+09f;
		BuildingUnit result = null;
		foreach (BuildingUnit buildingUnit in this.m_buildingUnits)
		{
			if (buildingUnit.Side == Side.Left && buildingUnit.Type == needType)
			{
				float magnitude = (buildingUnit.Position - position).magnitude;
				if (magnitude < closestDistance)
				{
					closestDistance = magnitude;
					result = buildingUnit;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Runs the checks in a fixed order and returns the first failure, so the earlier checks decide
	/// the result when several fail. The order is grid bounds of the anchor, general cells,
	/// per-component camp, space and overlap checks, then needs adjacency and hates adjacency.
	/// </summary>
	public PlaceBuildingResultType PlaceBuildingUnitQuery(BuildingShape shape, bool checkAdjacentNeeds, bool checkAdjacentHates, bool checkBuildingOverlaps, bool checkGridBounds, bool checkClutters, bool checkUnits, bool checkGeneralBattleCell, Side checkInsideCamp)
	{
		UnitType needType;
		UnitType hateType;
		BuildingUnit.GetRelations(shape.BuildingType, out needType, out hateType);
		GridCell cell = this.m_hexGrid.GetContainingCell(shape.Position);
		if (checkGridBounds && cell == null)
		{
			return PlaceBuildingResultType.OutsideGrid;
		}
		// Off the grid, with the bounds check turned off, a temporary cell is made at the computed
		// coordinates so that the component walk and the adjacency tests still have an anchor.
		if (cell == null)
		{
			int x;
			int y;
			this.m_hexGrid.GetContainingCellPosition(shape.Position, out x, out y);
			cell = new GridCell(this.m_hexGrid, x, y);
		}
		if (checkGeneralBattleCell)
		{
			if (this.IsGeneralBattleCell(cell, Side.Left) || this.IsGeneralBattleCell(cell, Side.Right))
			{
				return PlaceBuildingResultType.NoSpace;
			}
		}
		if (checkBuildingOverlaps || checkGridBounds || checkClutters || checkUnits || checkInsideCamp != Side.None)
		{
			// Each component of the shape is reached by walking its list of directions from the
			// anchor cell.
			foreach (GridCell.Direction[] path in shape.ComponentsDirections)
			{
				int componentX = cell.X;
				int componentY = cell.Y;
				foreach (GridCell.Direction direction in path)
				{
					HexGrid.MoveInDirection(direction, ref componentX, ref componentY);
				}
				GridCell componentCell = this.m_hexGrid.GetCell(componentX, componentY);
				if (componentCell == null)
				{
					// For the left side, a column at or past the row's limit is outside the camp.
					// With limit 6, column 5 passes and column 6 fails. For the right side, a
					// column at or before the limit fails.
					if (checkInsideCamp == Side.Left)
					{
						if (componentX >= this.GetLeftCampLimit(componentY))
						{
							return PlaceBuildingResultType.OutsideCamp;
						}
					}
					else if (checkInsideCamp == Side.Right && componentX <= this.GetRightCampLimit(componentY))
					{
						return PlaceBuildingResultType.OutsideCamp;
					}
					if (checkGridBounds)
					{
						return PlaceBuildingResultType.OutsideGrid;
					}
					// A component off the grid with no bounds check ends the component scan, so
					// the components after it are not examined.
					break;
				}
				else
				{
					if (checkInsideCamp == Side.Left)
					{
						if (componentCell.X >= this.GetLeftCampLimit(componentCell.Y))
						{
							return PlaceBuildingResultType.OutsideCamp;
						}
					}
					else if (checkInsideCamp == Side.Right && componentCell.X <= this.GetRightCampLimit(componentCell.Y))
					{
						return PlaceBuildingResultType.OutsideCamp;
					}
					// CanPlaceBuildingShape is always required. Clutter, units and the main
					// building flag are required only when their check flags are set, and a
					// visible unit blocks only the anchor cell.
					if ((checkUnits && !componentCell.CanPlaceUnit) || !componentCell.CanPlaceBuildingShape || (checkGeneralBattleCell && componentCell == cell && !componentCell.CanPlaceMainBuilding) || (checkClutters && componentCell.Clutter != null) || (checkUnits && componentCell == cell && componentCell.VisibleBattleUnit != null))
					{
						return PlaceBuildingResultType.NoSpace;
					}
					if (checkBuildingOverlaps && componentCell.BuildingUnit != null)
					{
						return PlaceBuildingResultType.NoSpace;
					}
				}
			}
		}
		// The adjacency tests use the anchor cell, so they also work for shapes that reach past
		// the grid edge.
		if (checkAdjacentNeeds && needType != UnitType.None && !this.m_hexGrid.IsShapeAdjacentToEvenIfOutsideGrid(cell, shape, needType, true, false, -1))
		{
			return PlaceBuildingResultType.Unconnected;
		}
		if (checkAdjacentHates && hateType != UnitType.None && this.m_hexGrid.IsShapeAdjacentToEvenIfOutsideGrid(cell, shape, hateType, true, false, -1))
		{
			return PlaceBuildingResultType.AdjacentToHate;
		}
		return PlaceBuildingResultType.OK;
	}

	public bool CanPlaceBuildingUnit(BuildingShape shape, bool checkAdjacentNeeds, bool checkAdjacentHates, bool checkBuildingOverlaps, bool checkGridBounds, bool checkClutters, bool checkUnits, bool checkGeneralBattleCell, Side checkInsideCamp)
	{
		return this.PlaceBuildingUnitQuery(shape, checkAdjacentNeeds, checkAdjacentHates, checkBuildingOverlaps, checkGridBounds, checkClutters, checkUnits, checkGeneralBattleCell, checkInsideCamp) == PlaceBuildingResultType.OK;
	}

	/// <summary>
	/// The same cell tests as CanPlaceBattleUnit, without the unique unit rule or the unit
	/// definition checks. On a cell holding the general's building, it always allows placement.
	/// </summary>
	public bool CellOpenToUnitPlacement(GridCell cell, Side side, bool checkEnemyCamp)
	{
		if (cell == null || !cell.CanPlaceUnit || !cell.CanPlaceBattleUnit || cell.Clutter != null)
		{
			return false;
		}
		// Main buildings of either side block the cell, except the general's building, which units
		// may stand behind.
		if (cell.ContainsMainBuilding(Side.None) && cell.BuildingUnit.Type != UnitType.GeneralBuilding)
		{
			return false;
		}
		// A visible unit of either side blocks the cell while it is anchored there, or while it is
		// still less than half a cell width along its move. An invisible unit blocks only its own
		// side.
		if (cell.VisibleBattleUnit != null && (cell.VisibleBattleUnit.Cell == cell || cell.VisibleBattleUnit.CellOffset < 0.5f * this.m_hexGrid.CellWidth))
		{
			return false;
		}
		if (cell.InvisibleBattleUnit != null && cell.InvisibleBattleUnit.Side == side && (cell.InvisibleBattleUnit.Cell == cell || cell.InvisibleBattleUnit.CellOffset < 0.5f * this.m_hexGrid.CellWidth))
		{
			return false;
		}
		// With the camp check on, a left unit may not go past the spawn limit column. For example,
		// a left camp limit of 4 gives a spawn limit of 6, so column 7 fails and column 6 passes.
		// For the right side the test is mirrored.
		if (checkEnemyCamp && ((side == Side.Left && cell.X > this.GetSpawnLimitCellIndex(side, cell.Y)) || (side == Side.Right && cell.X < this.GetSpawnLimitCellIndex(side, cell.Y))))
		{
			return false;
		}
		return true;
	}

	public bool CanPlaceBattleUnit(UnitType unitType, GridCell cell, Side side, bool checkEnemyCamp)
	{
		bool multiplayer = this.m_level.Multiplayer;
		// A unique type that its side already has fails at once. The info bar message is shown
		// only to the left player in single player.
		if (this.m_level.UnitIsUnique(unitType))
		{
			foreach (BattleUnit battleUnit in this.m_battleUnits)
			{
				if (battleUnit.Type == unitType && battleUnit.Side == side)
				{
					if (!multiplayer && side == Side.Left)
					{
						this.m_level.SetInfoBarMessage(side, LocalizedStringID.UnitIsUnique);
					}
					return false;
				}
			}
		}
		if (cell == null || !cell.CanPlaceUnit || !cell.CanPlaceBattleUnit || cell.Clutter != null)
		{
			return false;
		}
		if (cell.ContainsMainBuilding(Side.None))
		{
			if (cell.BuildingUnit.Type != UnitType.GeneralBuilding)
			{
				return false;
			}
			// On the general's building cell, the unit type must be allowed behind the general and
			// must be able to move.
			BattleUnitDefinition battleUnitDefinition = this.m_level.GetBattleUnitDefinition(unitType);
			if (!battleUnitDefinition.CanBePlacedBehindGeneral || !battleUnitDefinition.CanMove)
			{
				return false;
			}
		}
		if (cell.VisibleBattleUnit != null && (cell.VisibleBattleUnit.Cell == cell || cell.VisibleBattleUnit.CellOffset < 0.5f * this.m_hexGrid.CellWidth))
		{
			return false;
		}
		if (cell.InvisibleBattleUnit != null && cell.InvisibleBattleUnit.Side == side && (cell.InvisibleBattleUnit.Cell == cell || cell.InvisibleBattleUnit.CellOffset < 0.5f * this.m_hexGrid.CellWidth))
		{
			return false;
		}
		if (checkEnemyCamp && ((side == Side.Left && cell.X > this.GetSpawnLimitCellIndex(side, cell.Y)) || (side == Side.Right && cell.X < this.GetSpawnLimitCellIndex(side, cell.Y))))
		{
			return false;
		}
		return true;
	}

	public bool IsInCamp(GridCell cell, Side side)
	{
		// A cell is in the left camp when its column is at or before the row's limit, and in the
		// right camp when it is at or after the right limit. Any other side is never in camp.
		return (side == Side.Left && cell.X <= this.GetLeftCampLimit(cell.Y)) || (side == Side.Right && cell.X >= this.GetRightCampLimit(cell.Y));
	}

	public bool CanProduceUnit(UnitType unitType, Side side)
	{
		if (this.m_level.UnitIsUnique(unitType))
		{
			// A unique type is blocked both while it is queued in the units bar and while a unit
			// of that type already exists on the field for this side.
			if (this.m_level.UnitsBarContainsUnitType(unitType, false))
			{
				return false;
			}
			foreach (BattleUnit battleUnit in this.m_battleUnits)
			{
				if (battleUnit.Type == unitType && battleUnit.Side == side)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Finds the friendly unit to edit at a touched cell. Start with a live, non-general unit of
	/// the given side on that cell. If there is one, replace it with any nearer live friendly
	/// visible unit on an adjacent cell, skipping ninjas. With no eligible unit on the cell itself,
	/// neighbours are not searched and the result is null.
	/// </summary>
	public static Unit GetMultiplayerEditApplicant(GridCell cell, Vector3 worldPosition, Side side)
	{
		if (cell == null)
		{
			return null;
		}
		BattleUnit battleUnit = cell.VisibleBattleUnit ?? cell.InvisibleBattleUnit;
		if (battleUnit != null && (battleUnit.Side != side || !battleUnit.IsAlive || battleUnit.Type == UnitType.General))
		{
			battleUnit = null;
		}
		if (battleUnit != null)
		{
			List<GridCell> adjacentCells = cell.GetAdjacentCells();
			foreach (GridCell gridCell in adjacentCells)
			{
				if (gridCell != null)
				{
					BattleUnit visibleBattleUnit = gridCell.VisibleBattleUnit;
					if (visibleBattleUnit != null && (visibleBattleUnit.Side != side || !visibleBattleUnit.IsAlive || visibleBattleUnit.Type == UnitType.Ninja || visibleBattleUnit.Type == UnitType.EliteNinja))
					{
						visibleBattleUnit = null;
					}
					if (visibleBattleUnit != null && (visibleBattleUnit.Position - worldPosition).magnitude < (battleUnit.Position - worldPosition).magnitude)
					{
						battleUnit = visibleBattleUnit;
					}
				}
			}
		}
		return battleUnit;
	}

	public void CreateFight(Atom atom, Atom enemyAtom)
	{
		this.m_atomFights.Add(new AtomFight(atom, enemyAtom));
	}

	public Fire CreateFire(Transform prefab, Vector3 position)
	{
		Fire fire = new Fire(prefab, position);
		this.m_particleEffects.Add(fire);
		return fire;
	}

	public void CreateInitialBattleUnits()
	{
		GameObject[] templateObjects = GameObject.FindGameObjectsWithTag("InitialBattleUnit");
		// Sorting by object name gives a fixed creation order, whatever order the scene search
		// returns.
		Array.Sort<GameObject>(templateObjects, new Comparison<GameObject>(BattleField.GameObjectComparer));
		foreach (GameObject templateObject in templateObjects)
		{
			InitialUnitTemplate unitTemplate = templateObject.GetComponent<InitialUnitTemplate>();
			if (unitTemplate != null)
			{
				Transform transform = templateObject.transform;
				Vector3 position = transform.position;
				GridCell containingCell = this.m_hexGrid.GetContainingCell(position);
				if (containingCell == null)
				{
					// A template whose position is off the grid is skipped and is not destroyed
					// here.
					continue;
				}
				if (unitTemplate.UnitType != UnitType.None)
				{
					BattleUnit battleUnit = this.m_level.CreateInitialBattleUnit(unitTemplate.UnitType, containingCell.X, containingCell.Y, unitTemplate.Side, unitTemplate.ID, unitTemplate.Visible);
					if (battleUnit != null)
					{
						battleUnit.SetAtomCount(unitTemplate.AtomCount);
						battleUnit.IsInvulnerable = unitTemplate.Invulnerable;
						battleUnit.CanBeDisbanded = unitTemplate.CanBeDisbanded;
						// A unit set to start moving but unable to move gets neither Go nor Stop,
						// so it keeps its state from creation.
						if (unitTemplate.StartMoving && battleUnit.Definition.CanMove)
						{
							battleUnit.Go();
						}
						else if (!unitTemplate.StartMoving)
						{
							battleUnit.Stop();
						}
					}
				}
			}
			// Every tagged object on the grid is destroyed, including any without an
			// InitialUnitTemplate component.
			UnityEngine.Object.Destroy(templateObject);
		}
	}

	/// <summary>
	/// Each building type has its own template tag, and an offset from the model's pivot to the
	/// anchor cell, given in the model's own frame. Disruptions are worked out after all types are
	/// placed, so buildings placed early can find needed buildings placed later. Only the left side
	/// is recalculated.
	/// </summary>
	public void CreateInitialBuildings()
	{
		this.CreateInitialBuildings(UnitType.HQ, "Tent", new Vector3(-0.5f, 0f, -0.5f));
		this.CreateInitialBuildings(UnitType.Market, "Market", Vector3.zero);
		this.CreateInitialBuildings(UnitType.Blacksmith, "Blacksmith", Vector3.zero);
		this.CreateInitialBuildings(UnitType.LumberCamp, "Lumberyard", new Vector3(-0.5f, 0f, -0.5f));
		this.CreateInitialBuildings(UnitType.Shrine, "Shrine", new Vector3(-0.3f, 0f, -0.5f));
		this.CreateInitialBuildings(UnitType.Dojo, "Dojo", new Vector3(-0.5f, 0f, -0.5f));
		this.CreateInitialBuildings(UnitType.Monastery, "Monastery", new Vector3(-0.5f, 0f, -0.5f));
		this.CreateInitialBuildings(UnitType.Barracks, "Barracks", new Vector3(-0.3f, 0f, -0.3f));
		this.CreateInitialBuildings(UnitType.WatchtowerBuilding, "Watchtower", new Vector3(-0.3f, 0f, -0.3f));
		this.CreateInitialBuildings(UnitType.GeneralBuilding, "GeneralBuilding", new Vector3(-0.5f, 0f, 0.5f));
		this.CalculateBuildingDisruptions(Side.Left);
	}

	public void DestroyUnitTemplates()
	{
		this.DestroyUnitTemplates("InitialBattleUnit");
		this.DestroyUnitTemplates("Tent");
		this.DestroyUnitTemplates("Market");
		this.DestroyUnitTemplates("Blacksmith");
		this.DestroyUnitTemplates("Lumberyard");
		this.DestroyUnitTemplates("Shrine");
		this.DestroyUnitTemplates("Dojo");
		this.DestroyUnitTemplates("Monastery");
		this.DestroyUnitTemplates("Barracks");
		this.DestroyUnitTemplates("Watchtower");
		this.DestroyUnitTemplates("GeneralBuilding");
	}

	private void DestroyUnitTemplates(string tagName)
	{
		GameObject[] templateObjects = GameObject.FindGameObjectsWithTag(tagName);
		foreach (GameObject templateObject in templateObjects)
		{
			// DestroyImmediate removes the objects at once rather than at the end of the frame, so
			// a later tag search in the same frame no longer finds them.
			UnityEngine.Object.DestroyImmediate(templateObject);
		}
	}

	public OneShotParticleEffect CreateOneShotParticleEffect(Side side, Vector3 position, Transform particleSystem, float duration, bool rotateForRightSide)
	{
		OneShotParticleEffect oneShotParticleEffect = new OneShotParticleEffect(side, position, particleSystem, duration, true, rotateForRightSide);
		this.m_particleEffects.Add(oneShotParticleEffect);
		return oneShotParticleEffect;
	}

	public OneShotParticleEffect CreateOneShotParticleEffect(Side side, Vector3 position, Transform particleSystem, bool zread)
	{
		OneShotParticleEffect oneShotParticleEffect = new OneShotParticleEffect(side, position, particleSystem, zread);
		this.m_particleEffects.Add(oneShotParticleEffect);
		return oneShotParticleEffect;
	}

	public ConstantParticleEffect CreateConstantParticleEffect(Side side, Vector3 position, Transform particleSystem)
	{
		ConstantParticleEffect constantParticleEffect = new ConstantParticleEffect(side, position, particleSystem, true);
		this.m_particleEffects.Add(constantParticleEffect);
		return constantParticleEffect;
	}

	/// <summary>
	/// A negative id takes the next free ID. Buildings first sell any invisible battle unit
	/// anchored on their origin cell, except for watchtowers. Battle units do the same when they
	/// deploy invisible or have the Alert skill. The unit goes into m_units before the per-kind
	/// lists, and the level is told about new buildings last.
	/// </summary>
	public Unit CreateUnit(UnitType type, int id, GridCell originCell, Side side, BuildingShape shape, float initialHealthAmount, UnitCost buildCost, bool visible, bool isInitialBuild, bool cheer)
	{
		if (id < 0)
		{
			id = this.m_nextFreeUnitID++;
		}
		Unit unit;
		if (Unit.IsBuildingUnit(type))
		{
			if (!Unit.IsWatchtower(type) && originCell.InvisibleBattleUnit != null && originCell.InvisibleBattleUnit.Cell == originCell)
			{
				this.m_level.SellUnit(originCell.InvisibleBattleUnit);
			}
			unit = this.CreateBuildingUnit(id, type, this, originCell, side, shape, initialHealthAmount, buildCost, isInitialBuild);
			// Marks every cell of the building's shape with the building. All shape cells must
			// exist on the grid.
			this.AddUnitToGrid(unit);
		}
		else
		{
			if (!visible || BattleUnit.HasSkill(type, SkillType.Alert))
			{
				if (originCell.InvisibleBattleUnit != null && originCell.InvisibleBattleUnit.Cell == originCell)
				{
					this.m_level.SellUnit(originCell.InvisibleBattleUnit);
				}
			}
			unit = this.CreateBattleUnit(id, type, originCell, side, buildCost, cheer, visible);
		}
		this.m_units.Add(unit);
		if (unit is BattleUnit)
		{
			BattleUnit battleUnit = unit as BattleUnit;
			this.m_battleUnits.Add(battleUnit);
			originCell.SetBattleUnit(battleUnit);
			if (battleUnit.CanBuff)
			{
				this.m_buffingBattleUnits.Add(battleUnit);
			}
			if (battleUnit.Type == UnitType.Warbanner)
			{
				if (side == Side.Left)
				{
					this.m_deployedFlag = (battleUnit as WarbannerBattleUnit);
				}
				// The removal timer runs for Warbanners of both sides, though only a left
				// Warbanner is kept as the deployed flag.
				this.m_level.AddDelayedCallback(new Action<object>(this.RemoveWarbanner), unit, Level.TroopTuningValues.WarbannerMaxDeployTime);
			}
		}
		else if (unit is BuildingUnit)
		{
			if (type == UnitType.WatchtowerBuilding)
			{
				// A watchtower building also gets a visible Watchtower battle unit on the same
				// cell, created through this method with a fresh ID and zero cost, and linked back
				// to the building.
				WatchtowerBattleUnit watchtowerBattleUnit = (WatchtowerBattleUnit)this.CreateUnit(UnitType.Watchtower, -1, originCell, side, null, 1f, UnitCost.Zero, true, false, cheer);
				watchtowerBattleUnit.Building = (unit as WatchtowerBuildingUnit);
			}
			BuildingUnit buildingUnit = unit as BuildingUnit;
			this.m_buildingUnits.Add(buildingUnit);
			this.m_level.BuildingUnitDeployed(buildingUnit);
		}
		return unit;
	}

	public void DestroyUnit(Unit unit)
	{
		// Makes repeat calls harmless: a unit already destroyed is left alone.
		if (unit.Destroyed)
		{
			return;
		}
		// The unit leaves the grid and every list, and the level is notified, before unit.Destroy
		// runs last.
		unit.RemoveFromGrid();
		this.m_units.Remove(unit);
		if (this.m_level.PlayerDeployedUnits.Contains(unit))
		{
			this.m_level.PlayerDeployedUnits.Remove(unit);
		}
		if (unit is BattleUnit)
		{
			BattleUnit battleUnit = unit as BattleUnit;
			this.m_battleUnits.Remove(battleUnit);
			this.m_buffingBattleUnits.Remove(battleUnit);
			this.m_level.BattleUnitDestroyed(battleUnit);
			if (unit.Type == UnitType.Warbanner)
			{
				this.m_deployedFlag = null;
			}
		}
		else if (unit is BuildingUnit)
		{
			BuildingUnit buildingUnit = unit as BuildingUnit;
			this.m_buildingUnits.Remove(buildingUnit);
			this.m_level.BuildingUnitDestroyed(buildingUnit);
		}
		unit.Destroy();
	}

	public GridCell FindPath(Side side, int fromX, int fromY, int toX, int toY, bool preferGoingUp, bool moveAroundEnemyBuildings)
	{
		return this.m_hexGrid.FindPath(side, fromX, fromY, toX, toY, preferGoingUp, moveAroundEnemyBuildings);
	}

	/// <summary>
	/// Per-frame visual update, separate from the time-step simulation. It runs even when
	/// TimeStepUpdate is skipped for a zero delta.
	/// </summary>
	public void FrameStepUpdate(float deltaTime)
	{
		this.UpdateHilitedGridCells(deltaTime);
		foreach (Projectile projectile in this.m_projectiles)
		{
			projectile.FrameStepUpdate();
		}
		foreach (Unit unit in this.Units)
		{
			unit.FrameStepUpdate();
		}
		foreach (Atom atom in this.m_deadAtoms)
		{
			atom.FrameStepUpdate();
		}
		foreach (Clutter clutter in this.m_clutters)
		{
			clutter.FrameStepUpdate();
		}
	}

	public List<GridCell> GetDefencePoints(Side side)
	{
		return (side != Side.Left) ? this.m_rightDefencePoints : this.m_leftDefencePoints;
	}

	public List<GridCell> GetAttackPoints(Side side)
	{
		return (side != Side.Left) ? this.m_rightAttackPoints : this.m_leftAttackPoints;
	}

	/// <summary>
	/// Line index is matched against each unit's destination row, not its current row. Generals and
	/// units standing on a general's cell are left out.
	/// </summary>
	public IEnumerable<BattleUnit> GetVisibleBattleUnitsSpawnedInLine(Side side, int lineIndex)
	{
		List<BattleUnit> spawnedUnits = new List<BattleUnit>();
		foreach (BattleUnit battleUnit in this.m_battleUnits)
		{
			if (battleUnit.Side == side && battleUnit.IsVisible)
			{
				if (!this.IsGeneralUnitOrInGeneralCell(side, battleUnit))
				{
					if (battleUnit.DestinationCellY == lineIndex)
					{
						spawnedUnits.Add(battleUnit);
					}
				}
			}
		}
		return spawnedUnits;
	}

	public GridCell GetGridCell(int cellX, int cellY)
	{
		return this.m_hexGrid.GetCell(cellX, cellY);
	}

	public Vector3 GetCellCentreInWorldSpace(int screenX, int screenY)
	{
		return this.m_hexGrid.GetCellCentreInWorldSpace(screenX, screenY);
	}

	/// <summary>
	/// The neighbour set also holds cells of the shape itself, so a hated building overlapping the
	/// shape is counted too. Each building appears once, however many cells it touches.
	/// </summary>
	public BuildingUnit[] GetAdjacentConflicts(BuildingShape shape, UnitType hatesType)
	{
		IEnumerable<GridCell> adjacentCells = this.GetAdjacentCells(shape);
		List<BuildingUnit> conflicts = new List<BuildingUnit>();
		foreach (GridCell gridCell in adjacentCells)
		{
			if (gridCell.BuildingUnit != null && gridCell.BuildingUnit.Type == hatesType && !conflicts.Contains(gridCell.BuildingUnit))
			{
				conflicts.Add(gridCell.BuildingUnit);
			}
		}
		return conflicts.ToArray();
	}

	public BuildingUnit[] GetOverlappingBuildings(BuildingShape shape)
	{
		List<BuildingUnit> overlappingBuildings = new List<BuildingUnit>();
		foreach (GridCell gridCell in this.m_hexGrid.GetCells(shape))
		{
			if (gridCell.BuildingUnit != null && !overlappingBuildings.Contains(gridCell.BuildingUnit))
			{
				overlappingBuildings.Add(gridCell.BuildingUnit);
			}
		}
		return overlappingBuildings.ToArray();
	}

	/// <summary>
	/// Collects the cells that stop a left reticule shape being placed, for display. The anchor
	/// cell conflicts if a visible unit or the left general stands there. Each shape cell conflicts
	/// if it is off the grid, holds clutter, is at or past the left camp limit, or lies inside
	/// another left building.
	/// </summary>
	public List<GridCell> ShapeCellsAtConflictingPositions(BuildingShape reticuleShape)
	{
		List<GridCell> conflictingCells = new List<GridCell>();
		GridCell containingCell = this.GetContainingCell(reticuleShape.Position);
		if (containingCell != null)
		{
			if (containingCell.VisibleBattleUnit != null || this.IsGeneralBattleCell(containingCell, Side.Left))
			{
				conflictingCells.Add(containingCell);
			}
		}
		// The extra argument asks for the shape's cells even where they fall off the grid, which
		// is why each one is checked against the grid again.
		List<GridCell> shapeCells = this.m_hexGrid.GetCells(reticuleShape, true);
		foreach (GridCell gridCell in shapeCells)
		{
			if (!conflictingCells.Contains(gridCell))
			{
				bool outsideGrid = this.m_hexGrid.GetCell(gridCell.X, gridCell.Y) == null;
				if (outsideGrid || this.GetClutter(gridCell.ScreenPosition) != null || gridCell.X >= this.GetLeftCampLimit(gridCell.Y))
				{
					conflictingCells.Add(gridCell);
				}
				else
				{
					foreach (BuildingUnit buildingUnit in this.m_buildingUnits)
					{
						if (buildingUnit.Side == Side.Left && buildingUnit.Shape != null && buildingUnit.Shape != reticuleShape)
						{
							List<GridCell> buildingCells = this.m_hexGrid.GetCells(buildingUnit.Shape);
							if (buildingCells.Contains(gridCell))
							{
								conflictingCells.Add(gridCell);
								break;
							}
						}
					}
				}
			}
		}
		return conflictingCells;
	}

	/// <summary>
	/// For each left building in the list, pairs it with the shape. For every shape cell without
	/// clutter, the first cell of that building that is next to it, not part of the shape and not
	/// already listed is recorded. The shape cell goes into partnerCells at the same time, so the
	/// two lists stay index-aligned. The caller supplies partnerCells, and the method only appends
	/// to it.
	/// </summary>
	public List<GridCell> ShapeCellsAtAdjacentConflictingPositions(BuildingShape shape, BuildingUnit[] adjacentBuildings, ref List<GridCell> partnerCells)
	{
		List<GridCell> conflictingCells = new List<GridCell>();
		List<GridCell> shapeCells = this.m_hexGrid.GetCells(shape);
		foreach (BuildingUnit buildingUnit in adjacentBuildings)
		{
			if (buildingUnit.Side == Side.Left && buildingUnit.Shape != null)
			{
				List<GridCell> buildingCells = this.m_hexGrid.GetCells(buildingUnit.Shape);
				foreach (GridCell shapeCell in shapeCells)
				{
					if (this.GetClutter(shapeCell.ScreenPosition) == null)
					{
						List<GridCell> adjacentCells = shapeCell.GetAdjacentCells();
						foreach (GridCell buildingCell in buildingCells)
						{
							if (!conflictingCells.Contains(buildingCell) && !shapeCells.Contains(buildingCell) && adjacentCells.Contains(buildingCell))
							{
								conflictingCells.Add(buildingCell);
								partnerCells.Add(shapeCell);
								break;
							}
						}
					}
				}
			}
		}
		return conflictingCells;
	}

	public Clutter[] GetInfluencingClutter(BuildingShape shape, ClutterType clutterType)
	{
		List<Clutter> clutters = new List<Clutter>();
		foreach (GridCell gridCell in this.m_hexGrid.GetCells(shape))
		{
			foreach (Clutter clutter in gridCell.InfluencingClutters)
			{
				if (clutter.Type == clutterType && !clutters.Contains(clutter))
				{
					clutters.Add(clutter);
				}
			}
		}
		return clutters.ToArray();
	}

	/// <summary>
	/// Walks along the start object's row, one column at a time: +1 for East, and -1 for any other
	/// direction. It stops at the grid edge with null. In each cell, an anchored visible unit comes
	/// before an anchored non-general building, which comes before clutter.
	/// </summary>
	public BattleFieldObject GetClosestVisibleObject(BattleFieldObject startObject, GridCell.Direction direction)
	{
		int x = startObject.Cell.X;
		for (;;)
		{
			x += ((direction != GridCell.Direction.E) ? -1 : 1);
			GridCell cell = this.m_hexGrid.GetCell(x, startObject.Cell.Y);
			if (cell == null)
			{
				break;
			}
			BattleFieldObject battleFieldObject = null;
			if (cell.VisibleBattleUnit != null && cell.VisibleBattleUnit.Cell == cell)
			{
				battleFieldObject = cell.VisibleBattleUnit;
			}
			else if (cell.BuildingUnit != null && cell.BuildingUnit.Cell == cell && cell.BuildingUnit.Type != UnitType.GeneralBuilding)
			{
				battleFieldObject = cell.BuildingUnit;
			}
			else if (cell.Clutter != null)
			{
				battleFieldObject = cell.Clutter;
			}
			if (battleFieldObject != null && battleFieldObject != startObject)
			{
				return battleFieldObject;
			}
		}
		return null;
	}

	public GridCell GetContainingCell(Vector2 fingerPosition)
	{
		return this.m_hexGrid.GetContainingCell(fingerPosition);
	}

	public GridCell GetContainingCell(Vector3 worldPosition)
	{
		return this.m_hexGrid.GetContainingCell(worldPosition);
	}

	public BuildingUnit[] GetBuildings(UnitType buildingType, Side side)
	{
		List<BuildingUnit> buildings = new List<BuildingUnit>();
		foreach (BuildingUnit buildingUnit in this.m_buildingUnits)
		{
			if (buildingUnit.Type == buildingType && buildingUnit.Side == side)
			{
				buildings.Add(buildingUnit);
			}
		}
		return buildings.ToArray();
	}

	/// <summary>
	/// Finds clutter by the cell coordinates of a screen position. This works even for clutter
	/// outside the grid, which has no cell.
	/// </summary>
	public Clutter GetClutter(Vector2 screenPosition)
	{
		int x;
		int y;
		this.m_hexGrid.GetContainingCellPosition(screenPosition, out x, out y);
		foreach (Clutter clutter in this.m_clutters)
		{
			if (clutter.CellX == x && clutter.CellY == y)
			{
				return clutter;
			}
		}
		return null;
	}

	public bool HasGeneral(Side side)
	{
		List<GeneralBattleUnit> generals = (side != Side.Left) ? this.m_rightGenerals : this.m_leftGenerals;
		return generals.Count > 0;
	}

	/// <summary>
	/// True when at least one of the side's generals is alive. With no generals it is false.
	/// </summary>
	public bool IsGeneralAlive(Side side)
	{
		bool anyAlive = false;
		List<GeneralBattleUnit> generals = (side != Side.Left) ? this.m_rightGenerals : this.m_leftGenerals;
		if (generals.Count > 0)
		{
			foreach (GeneralBattleUnit generalBattleUnit in generals)
			{
				anyAlive |= generalBattleUnit.IsAlive;
			}
		}
		return anyAlive;
	}

	public bool IsGeneralUnderAttack(Side side, bool includeBodyGuards)
	{
		List<GeneralBattleUnit> generals = (side != Side.Left) ? this.m_rightGenerals : this.m_leftGenerals;
		if (generals.Count > 0)
		{
			foreach (GeneralBattleUnit generalBattleUnit in generals)
			{
				if (this.IsTarget(generalBattleUnit) || generalBattleUnit.IsInFights)
				{
					return true;
				}
				// Bodyguards count only when the caller asks for them: the visible unit on the
				// general's battle cell must be alive and targeted.
				BattleUnit visibleBattleUnit = generalBattleUnit.BattleCell.VisibleBattleUnit;
				if (includeBodyGuards && visibleBattleUnit != null && visibleBattleUnit.IsAlive && this.IsTarget(visibleBattleUnit))
				{
					return true;
				}
			}
		}
		return false;
	}

	public Vector3 GetGeneralPosition(Side side)
	{
		List<GeneralBattleUnit> generals = (side != Side.Left) ? this.m_rightGenerals : this.m_leftGenerals;
		// With several generals, only the first one's position is returned. With none, it is the
		// origin.
		return (generals.Count <= 0) ? Vector3.zero : generals[0].Position;
	}

	private bool IsGeneralUnitOrInGeneralCell(Side side, BattleUnit unit)
	{
		bool result = false;
		List<GeneralBattleUnit> generals = (side != Side.Left) ? this.m_rightGenerals : this.m_leftGenerals;
		if (generals.Count > 0)
		{
			foreach (GeneralBattleUnit generalBattleUnit in generals)
			{
				result |= (unit == generalBattleUnit || unit.Cell == generalBattleUnit.BattleCell);
			}
		}
		return result;
	}

	/// <summary>
	/// Takes candidates from the general building list for that type, with no selectability filter,
	/// or from the selectable buildings of the type. It prefers the first candidate that is not
	/// orphaned and falls back to the first one.
	/// </summary>
	public Unit GetSelectableBuilding(UnitType buildingType, Side side)
	{
		List<Unit> candidates;
		if (buildingType == UnitType.GeneralBuilding)
		{
			candidates = ((side != Side.Left) ? this.m_rightGeneralBuildings : this.m_leftGeneralBuildings);
		}
		else
		{
			candidates = new List<Unit>();
			foreach (BuildingUnit buildingUnit in this.m_buildingUnits)
			{
				if (buildingUnit.Type == buildingType && buildingUnit.Side == side && buildingUnit.IsSelectable)
				{
					candidates.Add(buildingUnit);
				}
			}
		}
		if (candidates.Count > 0)
		{
			foreach (Unit unit in candidates)
			{
				if (!(unit as BuildingUnit).IsOrphaned)
				{
					return unit;
				}
			}
			return candidates[0];
		}
		return null;
	}

	public List<Unit> GetSelectableBuildings(Side side)
	{
		List<Unit> selectableBuildings = new List<Unit>();
		foreach (BuildingUnit buildingUnit in this.m_buildingUnits)
		{
			if (buildingUnit.Side == side && buildingUnit.IsSelectable)
			{
				selectableBuildings.Add(buildingUnit);
			}
		}
		return selectableBuildings;
	}

	public bool IsGeneralBuildingCell(Side side, GridCell cell)
	{
		List<Unit> generalBuildings = (side != Side.Left) ? this.m_rightGeneralBuildings : this.m_leftGeneralBuildings;
		if (generalBuildings.Count > 0)
		{
			foreach (Unit unit in generalBuildings)
			{
				if (unit.Cell == cell)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool CanProducePowers(Side side)
	{
		List<Unit> generalBuildings = (side != Side.Left) ? this.m_rightGeneralBuildings : this.m_leftGeneralBuildings;
		if (generalBuildings.Count > 0)
		{
			foreach (GeneralBuildingUnit generalBuildingUnit in generalBuildings)
			{
				if (generalBuildingUnit.CanProducePowers)
				{
					return true;
				}
			}
		}
		return false;
	}

	public int GetLeftCampLimit(int rowIndex)
	{
		// The row index is clamped to the five stored rows, so row -1 reads row 0 and row 7 reads
		// row 4.
		return this.m_leftCampLimits[Mathf.Clamp(rowIndex, 0, this.m_leftCampLimits.Length - 1)];
	}

	public int GetSpawnLimitCellIndex(Side side, int lineIndex)
	{
		if (side == Side.Left)
		{
			// The spawn limit is two columns past the camp limit, toward the enemy. A left limit
			// of 4 gives 6, and a right limit of 10 gives 8.
			return this.GetLeftCampLimit(lineIndex) + 2;
		}
		return this.GetRightCampLimit(lineIndex) - 2;
	}

	public bool IsGeneralBattleCell(GridCell cell, Side side)
	{
		bool result = false;
		List<GeneralBattleUnit> generals = (side != Side.Left) ? this.m_rightGenerals : this.m_leftGenerals;
		if (generals.Count > 0)
		{
			foreach (GeneralBattleUnit generalBattleUnit in generals)
			{
				result |= (generalBattleUnit.BattleCell == cell);
			}
		}
		return result;
	}

	/// <summary>
	/// Removes every needs path that has this building at either end, lifting its visuals first. It
	/// then refreshes path elements on the cells of this building and each former partner, and
	/// regenerates their path ends. The index advances only when nothing was removed, because
	/// RemoveAt shifts the later paths down.
	/// </summary>
	public void LiftPathsToNeedsRelatedBuildings(BuildingUnit unit)
	{
		List<BuildingUnit> affectedBuildings = new List<BuildingUnit>
		{
			unit
		};
		int pathIndex = 0;
		while (pathIndex < this.m_interBuildingPaths.Count)
		{
			NeedsPath needsPath = this.m_interBuildingPaths[pathIndex];
			if (needsPath.ChildBuilding == unit || needsPath.ParentBuilding == unit)
			{
				needsPath.Lift();
				// Records the other end of the path, whichever role this building had in it.
				affectedBuildings.Add((needsPath.ChildBuilding != unit) ? needsPath.ChildBuilding : needsPath.ParentBuilding);
				this.m_interBuildingPaths.RemoveAt(pathIndex);
			}
			else
			{
				pathIndex++;
			}
		}
		foreach (BuildingUnit building in affectedBuildings)
		{
			foreach (GridCell gridCell in this.m_hexGrid.GetCells(building.Shape))
			{
				gridCell.UpdatePathElement(this.m_buildingsGroup.transform);
			}
			building.Cell.RegeneratePathEnds(this.m_buildingsGroup.transform);
		}
	}

	/// <summary>
	/// Adds a path to each adjacent, non-orphaned building this one needs, and to each adjacent
	/// building that needs this one. Paths always run from child to parent. A pair that already has
	/// a path in either orientation is skipped, so repeat calls add no duplicates. Afterwards the
	/// visuals of every building that gained a path are refreshed, along with this building's own.
	/// </summary>
	public void PlacePathsToNeedsRelatedBuildings(BuildingUnit unit)
	{
		List<BuildingUnit> affectedBuildings = new List<BuildingUnit>();
		IEnumerable<BuildingUnit> adjacentNonOrphanedParents = this.GetAdjacentNonOrphanedParents(unit);
		IEnumerable<BuildingUnit> adjacentNonOrphanedChildren = this.GetAdjacentNonOrphanedChildren(unit);
		foreach (BuildingUnit parent in adjacentNonOrphanedParents)
		{
			bool pathMissing = true;
			foreach (NeedsPath needsPath in this.m_interBuildingPaths)
			{
				if ((needsPath.ChildBuilding == unit && needsPath.ParentBuilding == parent) || (needsPath.ChildBuilding == parent && needsPath.ParentBuilding == unit))
				{
					pathMissing = false;
					break;
				}
			}
			if (pathMissing)
			{
				GridCell[] path = this.CalculatePathToParent(unit, parent);
				NeedsPath newPath = new NeedsPath(unit, parent, path);
				this.m_interBuildingPaths.Add(newPath);
				newPath.Place();
				affectedBuildings.Add(parent);
			}
		}
		foreach (BuildingUnit child in adjacentNonOrphanedChildren)
		{
			bool pathMissing = true;
			foreach (NeedsPath needsPath in this.m_interBuildingPaths)
			{
				if ((needsPath.ChildBuilding == child && needsPath.ParentBuilding == unit) || (needsPath.ChildBuilding == unit && needsPath.ParentBuilding == child))
				{
					pathMissing = false;
					break;
				}
			}
			if (pathMissing)
			{
				GridCell[] path = this.CalculatePathToParent(child, unit);
				NeedsPath newPath = new NeedsPath(child, unit, path);
				this.m_interBuildingPaths.Add(newPath);
				newPath.Place();
				affectedBuildings.Add(child);
			}
		}
		affectedBuildings.Add(unit);
		foreach (BuildingUnit building in affectedBuildings)
		{
			foreach (GridCell gridCell in this.m_hexGrid.GetCells(building.Shape))
			{
				gridCell.UpdatePathElement(this.m_buildingsGroup.transform);
			}
			building.Cell.RegeneratePathEnds(this.m_buildingsGroup.transform);
		}
	}

	/// <summary>
	/// Turns each general building into a general battle unit on its cell. The new general takes
	/// the building's ID, and the building is then given a fresh ID so both stay unique. An
	/// optional bodyguard is placed one column in front of the general, at X+1 for the left side
	/// and X-1 for the right, and that cell is closed to main buildings.
	/// </summary>
	public void ProcessGenerals(BodyguardType leftBodyguard, BodyguardType rightBodyguard)
	{
		foreach (BuildingUnit buildingUnit in this.m_buildingUnits)
		{
			if (buildingUnit.Type == UnitType.GeneralBuilding)
			{
				GeneralBattleUnit generalBattleUnit = (GeneralBattleUnit)this.m_level.CreateInitialBattleUnit(UnitType.General, buildingUnit.Cell.X, buildingUnit.Cell.Y, buildingUnit.Side, buildingUnit.ID, true);
				if (buildingUnit.Side == Side.Left)
				{
					this.m_leftGenerals.Add(generalBattleUnit);
					this.m_leftGeneralBuildings.Add(buildingUnit);
					if (leftBodyguard != BodyguardType.None)
					{
						this.m_level.CreateInitialBattleUnit(Unit.GetType(leftBodyguard), generalBattleUnit.Cell.X + 1, generalBattleUnit.Cell.Y, Side.Left, -1, true);
						this.GetGridCell(generalBattleUnit.Cell.X + 1, generalBattleUnit.Cell.Y).CanPlaceMainBuilding = false;
					}
				}
				else
				{
					this.m_rightGenerals.Add(generalBattleUnit);
					this.m_rightGeneralBuildings.Add(buildingUnit);
					if (rightBodyguard != BodyguardType.None)
					{
						this.m_level.CreateInitialBattleUnit(Unit.GetType(rightBodyguard), generalBattleUnit.Cell.X - 1, generalBattleUnit.Cell.Y, Side.Right, -1, true);
						this.GetGridCell(generalBattleUnit.Cell.X - 1, generalBattleUnit.Cell.Y).CanPlaceMainBuilding = false;
					}
				}
				GeneralBuildingUnit generalBuildingUnit = buildingUnit as GeneralBuildingUnit;
				generalBuildingUnit.General = generalBattleUnit;
				buildingUnit.ID = this.m_nextFreeUnitID++;
			}
		}
	}

	/// <summary>
	/// With no target, targetOffset is the world point where the projectile lands. A landing cell
	/// holding lake clutter lowers that point by 0.2. A cannonball with no target that does not
	/// land in a lake is flagged fake. Arrow types are flagged noisy unless they land in a lake.
	/// The speed is the caller's normalized speed times the type's tuned speed.
	/// </summary>
	public Projectile ShootProjectile(BattleUnit firedByUnit, ProjectileType type, Vector3 start, object target, Vector3 targetOffset, float normalizedSpeed, float buildingHitDamage, ProjectileOutcome outcome, float curvatureScale)
	{
		bool landsInLake = false;
		if (target == null)
		{
			GridCell containingCell = this.m_hexGrid.GetContainingCell(targetOffset);
			if (containingCell != null && containingCell.Clutter != null && containingCell.Clutter.Type == ClutterType.Lake)
			{
				landsInLake = true;
				targetOffset.y -= 0.2f;
			}
		}
		bool fake = type == ProjectileType.Cannonball && target == null && !landsInLake;
		bool noisy = (type == ProjectileType.Arrow || type == ProjectileType.FireArrow || type == ProjectileType.CrimsonFeathersArrow) && !landsInLake;
		float trajectoryCurvature = curvatureScale * BattleField.GetProjectileCurve(type);
		Transform transform = (Transform)UnityEngine.Object.Instantiate(BattleField.GetProjectilePrefab(type));
		transform.parent = this.m_projectilesGroup.transform;
		Projectile projectile = new Projectile(firedByUnit, type, this, transform, start, target, targetOffset, normalizedSpeed * BattleField.GetProjectileSpeed(type), trajectoryCurvature, fake, noisy, buildingHitDamage, outcome);
		this.m_projectiles.Add(projectile);
		// A zero-length update sets the new projectile's starting state before it is returned.
		projectile.TimeStepUpdate(0f);
		if (target is Atom)
		{
			Atom atom = target as Atom;
			// A targeted atom records the projectile heading for it and drops its ranged attacker
			// link.
			atom.IncomingProjectile = projectile;
			atom.RangeAttacker = null;
		}
		return projectile;
	}

	/// <summary>
	/// Shows or hides the placement border on the spawn limit cell of each of the five rows. A row
	/// whose limit column is off the grid is skipped.
	/// </summary>
	public void ShowHideSpawnBoundary(Side side, bool show)
	{
		int lineCount = 5;
		for (int i = 0; i < lineCount; i++)
		{
			int spawnLimitCellIndex = this.GetSpawnLimitCellIndex(side, i);
			GridCell cell = this.m_hexGrid.GetCell(spawnLimitCellIndex, i);
			if (cell != null)
			{
				cell.ShowHideUnitPlacementBorder(side, show);
			}
		}
	}

	public bool SideHasBuildingProductionDependency(Side side, UnitType producerType)
	{
		foreach (BuildingUnit buildingUnit in this.m_buildingUnits)
		{
			if (buildingUnit.Type == producerType && buildingUnit.Side == side && !buildingUnit.Destroyed)
			{
				return true;
			}
		}
		// With no standing building of the type, a producer of that type queued in the units bar
		// still counts.
		return this.m_level.UnitsBarContainsUnitType(producerType, true);
	}

	public bool SideHasUnitProductionDependency(Side side, UnitType producerType)
	{
		if (producerType == UnitType.None)
		{
			return true; // no dependency (as BuildingUnitMenuBar reads it)
		}
		foreach (BuildingUnit buildingUnit in this.m_buildingUnits)
		{
			if (buildingUnit.Type == producerType && buildingUnit.Side == side && !buildingUnit.IsOrphaned)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Looks up the producer of the given type's base type, searching the second column of every
	/// table. Cannon gives Blacksmith, Barracks gives LumberCamp, and any type not listed gives
	/// None.
	/// </summary>
	public static UnitType GetUnitTypeThatBuildsThisUnitType(UnitType unitTypeToBuild)
	{
		UnitType baseType = Unit.GetBaseType(unitTypeToBuild);
		foreach (KeyValuePair<UnitType, UnitType[,]> keyValuePair in BattleField.m_unitsBuiltByUnit)
		{
			for (int i = 0; i <= keyValuePair.Value.GetUpperBound(0); i++)
			{
				if (keyValuePair.Value[i, 1] == baseType)
				{
					return keyValuePair.Key;
				}
			}
		}
		return UnitType.None;
	}

	/// <summary>
	/// Unlike the lookup above, this matches the type as given, without reducing it to its base
	/// type. It returns the first column of the matching row: Cannon gives Barracks, and Matchlock
	/// gives None.
	/// </summary>
	public static UnitType GetProductionDependency(UnitType buildType)
	{
		foreach (KeyValuePair<UnitType, UnitType[,]> keyValuePair in BattleField.m_unitsBuiltByUnit)
		{
			for (int i = 0; i <= keyValuePair.Value.GetUpperBound(0); i++)
			{
				if (keyValuePair.Value[i, 1] == buildType)
				{
					return keyValuePair.Value[i, 0];
				}
			}
		}
		return UnitType.None;
	}

	public void TimeStepUpdate(float deltaTime)
	{
		// A zero or negative step changes nothing, so time stands still.
		if (deltaTime <= 0f)
		{
			return;
		}
		// Effects are cleaned up first, then projectiles, then fights and units, then clutter,
		// then dying atoms.
		this.UpdateParticleEffects();
		this.TimeStepUpdateProjectiles(deltaTime);
		this.TimeStepUpdateUnits(deltaTime);
		this.TimeStepUpdateClutters(deltaTime);
		int i = 0;
		while (i < this.m_deadAtoms.Count)
		{
			Atom atom = this.m_deadAtoms[i];
			if (atom.TimeStepUpdate(deltaTime) == UpdateResult.DestroyMe)
			{
				this.m_deadAtoms.RemoveAt(i);
				atom.Destroy();
			}
			else
			{
				i++;
			}
		}
	}

	public BattleUnit TryPlaceBattleUnit(UnitType unitType, int id, GridCell cell, Side side, UnitCost buildCost, bool checkCell, bool checkEnemyCamp, bool cheer)
	{
		if (checkCell && !this.CanPlaceBattleUnit(unitType, cell, side, checkEnemyCamp))
		{
			return null;
		}
		// No shape and zero starting health are passed for battle units. The type's own deploy
		// rule decides whether the unit is visible.
		return this.CreateUnit(unitType, id, cell, side, null, 0f, buildCost, Unit.DeploysVisible(unitType), false, cheer) as BattleUnit;
	}

	public bool UnitProductionCanBeCompleted(UnitType unitType)
	{
		foreach (BuildingUnit buildingUnit in this.m_buildingUnits)
		{
			if (buildingUnit != null && !buildingUnit.IsOrphaned && buildingUnit.CurrentlyProduceableUnits.Contains(unitType))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when any live battle unit lists the unit among its enemies. This scans every unit each
	/// call.
	/// </summary>
	public bool IsTarget(Unit targetUnit)
	{
		foreach (BattleUnit battleUnit in this.m_battleUnits)
		{
			if (battleUnit.IsAlive)
			{
				foreach (Unit unit in battleUnit.Enemies)
				{
					if (targetUnit == unit)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public void RemoveParticleEffect(ParticleEffect effect)
	{
		// Unknown effects are ignored, so removing an effect twice is harmless.
		if (this.m_particleEffects.Contains(effect))
		{
			this.m_particleEffects.Remove(effect);
		}
	}

	public void IsBuffed(BattleUnit unit, out bool offense, out bool defense)
	{
		// A hidden unit is reported as having no offense and no defense buffs, whatever stands
		// near it.
		if (!unit.IsVisible)
		{
			offense = false;
			defense = false;
		}
		else
		{
			offense = (this.IsBuffed(unit, SkillType.ContactAttackBuff) || this.IsBuffed(unit, SkillType.Taiko) || this.IsBuffed(unit, SkillType.RangeAttackBuff));
			defense = (this.IsBuffed(unit, SkillType.ContactDefendBuff) || this.IsBuffed(unit, SkillType.RangeDefendBuff));
		}
	}

	private bool IsBuffed(BattleUnit unit, SkillType skillType)
	{
		bool buffingUnitHasFocusSkill;
		return this.IsBuffed(unit, skillType, out buffingUnitHasFocusSkill);
	}

	/// <summary>
	/// True when another same-side buffing unit with this skill is in range. The focus output ORs
	/// the Focus skill over every buffer in range. Nothing applies when the unit cannot use this
	/// buff type.
	/// </summary>
	public bool IsBuffed(BattleUnit unit, SkillType skillType, out bool buffingUnitHasFocusSkill)
	{
		bool isBuffed = false;
		buffingUnitHasFocusSkill = false;
		if (!unit.CanUseBuff(skillType))
		{
			return false;
		}
		foreach (BattleUnit battleUnit in this.m_buffingBattleUnits)
		{
			if (battleUnit != unit)
			{
				if (battleUnit.Side == unit.Side)
				{
					if (battleUnit.HasSkill(skillType))
					{
						if (skillType == SkillType.Taiko)
						{
							if (battleUnit.Cell.Y == unit.Cell.Y)
							{
								// For Taiko, the buffer must be on the same row, and the gap in
								// columns, signed by the side's integer value, must be between 0
								// and TaikoRangeMax. So the buffer must stand behind the unit or
								// level with it, relative to the side's facing.
								int cellDistance = (unit.Cell.X - battleUnit.Cell.X) * (int)unit.Side;
								if (cellDistance >= 0 && cellDistance <= Level.SkillTuningParameters.TaikoRangeMax)
								{
									isBuffed = true;
									buffingUnitHasFocusSkill |= battleUnit.HasSkill(SkillType.Focus);
								}
							}
						}
						else
						{
							float magnitude = (battleUnit.Position - unit.Position).magnitude;
							// Other buffs reach 1.6 cell widths, or 2.4 from StoneTempleMonks.
							// With a cell width of 2, that is under 3.2 or 4.8 world units between
							// unit centres.
							float buffRangeInCells = (battleUnit.Type != UnitType.StoneTempleMonks) ? 1.6f : 2.4f;
							if (magnitude < buffRangeInCells * this.m_hexGrid.CellWidth)
							{
								isBuffed = true;
								buffingUnitHasFocusSkill |= battleUnit.HasSkill(SkillType.Focus);
							}
						}
					}
				}
			}
		}
		return isBuffed;
	}

	public bool[] AreLeftSideResourcesBoosted()
	{
		// Indexed by the resource a building produces, with five slots. It is all false while no
		// left flag is deployed.
		bool[] boostedResources = new bool[5];
		if (this.m_deployedFlag == null)
		{
			return boostedResources;
		}
		for (GridCell.Direction direction = GridCell.Direction.E; direction < GridCell.Direction.Count; direction++)
		{
			// Only the six cells around the flag count, not the flag's own cell. Each non-orphaned
			// left main building there boosts its resource.
			GridCell cell = this.m_deployedFlag.Cell.GetCell(direction);
			if (cell != null)
			{
				BuildingUnit mainBuilding = cell.MainBuilding;
				if (mainBuilding != null && mainBuilding.Side == Side.Left && !mainBuilding.IsOrphaned)
				{
					boostedResources[(int)mainBuilding.ResourceProduced] = true;
				}
			}
		}
		return boostedResources;
	}

	/// <summary>
	/// Uses the deployed left flag when there is one. Otherwise it uses the highlighted preview
	/// cell, unless onlyActiveFlag is set or no preview exists. Only the six neighbours of that
	/// cell match, never the cell itself.
	/// </summary>
	public bool HasFlagNeighbour(GridCell cell, bool onlyActiveFlag)
	{
		if (this.m_deployedFlag == null)
		{
			if (this.HighlightedCellForWarbannerFlag == null || onlyActiveFlag)
			{
				return false;
			}
		}
		for (GridCell.Direction direction = GridCell.Direction.E; direction < GridCell.Direction.Count; direction++)
		{
			GridCell flagCell = (this.m_deployedFlag != null) ? this.m_deployedFlag.Cell : this.HighlightedCellForWarbannerFlag;
			if (flagCell.GetCell(direction) == cell)
			{
				return true;
			}
		}
		return false;
	}

	public Atom GetAtom(int atomID)
	{
		foreach (BattleUnit battleUnit in this.m_battleUnits)
		{
			Atom atom = battleUnit.GetAtom(atomID);
			if (atom != null)
			{
				return atom;
			}
		}
		return null;
	}

	/// <summary>
	/// A linear search by ID that returns the first match, or null.
	/// </summary>
	public Unit GetUnit(int unitID)
	{
		foreach (Unit unit in this.m_units)
		{
			if (unit.ID == unitID)
			{
				return unit;
			}
		}
		return null;
	}

	public void IndicateGridCell(GridCell cell)
	{
		Transform transform = (Transform)UnityEngine.Object.Instantiate(Level.TheLevel.UITuningValues.TutorialCellIndicator);
		transform.position = cell.WorldPosition;
		// A fixed render queue places the indicator in a set spot in the draw order. Its colour is
		// pulsed each frame by UpdateHilitedGridCells.
		transform.renderer.material.renderQueue = 1905;
		this.m_indicatedGridCellModels.Add(transform);
		this.m_indicatedGridCells.Add(cell);
	}

	/// <summary>
	/// Hex tags are searched before spawn points, so a name used by both resolves to the hex tag's
	/// cell.
	/// </summary>
	public GridCell GetGridCell(string tagName)
	{
		foreach (HexTag hexTag in this.m_hexTags)
		{
			if (hexTag.Name == tagName)
			{
				return this.m_hexGrid.GetCell(hexTag.CellX, hexTag.CellY);
			}
		}
		foreach (SpawnPoint spawnPoint in this.m_spawnPoints)
		{
			if (spawnPoint.Name == tagName)
			{
				return this.m_hexGrid.GetCell(spawnPoint.Cell.X, spawnPoint.Cell.Y);
			}
		}
		return null;
	}

	public void ClearIndicatedGridCells()
	{
		foreach (Transform transform in this.m_indicatedGridCellModels)
		{
			UnityEngine.Object.Destroy(transform.gameObject);
		}
		this.m_indicatedGridCellModels.Clear();
		this.m_indicatedGridCells.Clear();
	}

	public void SetAllowUnitPlacementOnGrid(bool allow)
	{
		this.m_hexGrid.SetAllowUnitPlacement(allow);
	}

	public void AddNoisyDestroyedProjectile(Projectile projectile)
	{
		this.m_destroyedNoisyProjectiles.Add(projectile);
	}

	public bool IsIndicatedGridCell(GridCell gridCellToTest)
	{
		foreach (GridCell gridCell in this.m_indicatedGridCells)
		{
			if (gridCellToTest == gridCell)
			{
				return true;
			}
		}
		return false;
	}

	public void EnableCharacterShadows(bool enable)
	{
		foreach (BattleUnit battleUnit in this.m_battleUnits)
		{
			battleUnit.EnableCharacterShadows(enable);
		}
	}

	/// <summary>
	/// Picks the selectable unit whose bounds the screen ray hits and whose bounds centre lies
	/// closest to the ray line, not closest to the camera. Outside testing mode, only units of the
	/// given side count. The cross product of the ray direction with the offset to the centre gives
	/// that perpendicular distance, because Unity rays keep a normalized direction.
	/// </summary>
	public Unit GetClosestUnit(Vector2 screenPosition, Side side, Unit unitToIgnore = null)
	{
		Unit result = null;
		float closestDistance = 1E+08f;
		Ray ray = this.m_level.Camera.ScreenPointToRay(screenPosition);
		foreach (Unit unit in this.m_units)
		{
			if (unit.Side != side && !Level.TheLevel.EnableTestingFeatures)
			{
				continue;
			}
			if (!unit.IsSelectable || unit == unitToIgnore)
			{
				continue;
			}
			Bounds bounds = unit.Bounds;
			if (bounds.IntersectRay(ray))
			{
				float magnitude = Vector3.Cross(ray.direction, bounds.center - ray.origin).magnitude;
				if (magnitude < closestDistance)
				{
					closestDistance = magnitude;
					result = unit;
				}
			}
		}
		return result;
	}

	public bool ContainsUnit(UnitType unitType)
	{
		foreach (Unit unit in this.Units)
		{
			if (unit.Type == unitType)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The alive atom count and type are read before DestroyUnit, and Clone rebuilds the unit as
	/// its veteran type with that many atoms. Achievements are only updated for the left player in
	/// single player.
	/// </summary>
	public void VeteraniseBattleUnit(BattleUnit battleUnit)
	{
		UnitType veteranType = Unit.GetVeteranType(battleUnit.Type);
		int aliveAtomCount = battleUnit.AliveAtomCount;
		this.DestroyUnit(battleUnit);
		bool hasBeenPromoted = battleUnit.HasBeenPromoted;
		battleUnit.Clone(veteranType, aliveAtomCount, true);
		if (!this.m_level.Multiplayer && battleUnit.Side == Side.Left)
		{
			if (Unit.IsEliteBattleUnit(veteranType))
			{
				ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Living_For_Battle, 100);
			}
			if (hasBeenPromoted)
			{
				ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Exceptional_Warriors, 100);
			}
		}
	}

	/// <summary>
	/// Fires at the centre cell and then at each of its six neighbours on the grid. The shared list
	/// keeps a unit that shows up in several of these cells from being shot at more than once.
	/// </summary>
	public void StartRainOfSteel(GridCell centreCell, Side side, bool useFireArrows)
	{
		List<BattleUnit> targetedUnits = new List<BattleUnit>();
		this.ShootRainOfSteelArrows(centreCell, side, useFireArrows, targetedUnits);
		for (GridCell.Direction direction = GridCell.Direction.E; direction < GridCell.Direction.Count; direction++)
		{
			GridCell cell = centreCell.GetCell(direction);
			if (cell != null)
			{
				this.ShootRainOfSteelArrows(cell, side, useFireArrows, targetedUnits);
			}
		}
	}

	public List<BattleUnit> GetRangedAttackers(Unit targetUnit)
	{
		List<BattleUnit> rangedAttackers = new List<BattleUnit>();
		foreach (BattleUnit battleUnit in this.m_battleUnits)
		{
			if (battleUnit.IsAlive && battleUnit.CurrentState == BattleUnit.State.RangedAttack)
			{
				foreach (Unit unit in battleUnit.Enemies)
				{
					if (targetUnit == unit)
					{
						rangedAttackers.Add(battleUnit);
					}
				}
			}
		}
		return rangedAttackers;
	}

	/// <summary>
	/// Writes a block of text lines: the start marker, the next free unit ID, the indicated cells
	/// as X Y pairs on one line, and the end marker.
	/// </summary>
	public virtual void SaveState(StreamWriter writer)
	{
		writer.WriteLine("battlefield start");
		writer.WriteLine(string.Format("{0} {1}", "state", this.m_nextFreeUnitID));
		writer.Write("indicatedcells");
		foreach (GridCell gridCell in this.m_indicatedGridCells)
		{
			writer.Write(string.Format(" {0} {1}", gridCell.X, gridCell.Y));
		}
		writer.WriteLine(string.Empty);
		writer.WriteLine("battlefield end");
	}

	/// <summary>
	/// The first line read is the start marker and is skipped. Lines are then handled by their
	/// first word until an unknown word, which is normally the end marker line and is consumed.
	/// Indicated cells are rebuilt through IndicateGridCell, which also recreates their models.
	/// </summary>
	public void LoadState(TextReader reader)
	{
		reader.ReadLine();
		bool done = false;
		while (!done)
		{
			string[] words = TextReaderExtensions.ReadWords(reader, ' ');
			switch (words[0])
			{
			case "indicatedcells":
				for (int i = 1; i < words.Length; i += 2)
				{
					int x = int.Parse(words[i]);
					int y = int.Parse(words[i + 1]);
					this.IndicateGridCell(this.GetGridCell(x, y));
				}
				break;
			case "state":
				this.m_nextFreeUnitID = int.Parse(words[1]);
				break;
			default:
				done = true;
				break;
			}
		}
	}

	public void ActivateShadowRendering(bool activate)
	{
		foreach (BattleUnit battleUnit in this.m_battleUnits)
		{
			battleUnit.ActivateShadowRendering(activate);
		}
	}

	/// <summary>
	/// Shoots six arrows at one cell, all launched from 20 units along X from the cell, toward the
	/// firing side. Each of the first arrows, one per alive atom of the cell's unit, may kill that
	/// atom. The rest, and every arrow at an empty or already targeted cell, miss at a random point
	/// within 0.9 of the cell centre. A general hit in single player also gets a sustain power for
	/// 5 seconds.
	/// </summary>
	private void ShootRainOfSteelArrows(GridCell targetCell, Side side, bool useFireArrows, List<BattleUnit> targetedUnits)
	{
		BattleUnit battleUnit = targetCell.VisibleBattleUnit;
		if (targetedUnits.Contains(battleUnit))
		{
			battleUnit = null;
		}
		else
		{
			targetedUnits.Add(battleUnit);
		}
		Vector3 worldPosition = targetCell.WorldPosition;
		worldPosition.x -= (float)((int)side * 20);
		int atomIndex = 0;
		int aliveAtomCount = 0;
		if (battleUnit != null)
		{
			aliveAtomCount = battleUnit.AliveAtomCount;
			if (!Level.TheLevel.Multiplayer && battleUnit is GeneralBattleUnit)
			{
				battleUnit.ApplyPower(PowerType.GeneralSustain, true, 5f);
			}
		}
		for (int i = 0; i < 6; i++)
		{
			ProjectileOutcome projectileOutcome = ProjectileOutcome.Miss;
			Atom atom = null;
			Vector3 targetOffset = targetCell.WorldPosition + new Vector3(Level.GameStateRandom(-0.9f, 0.9f), 0.01f, Level.GameStateRandom(-0.9f, 0.9f));
			if (battleUnit != null && atomIndex < aliveAtomCount)
			{
				// The kill chance is the tuned power value, at full strength against enemies.
				// Against friendly units it is a third for plain arrows and zero for fire arrows.
				// A value of 0.6 gives 0.6 against enemies and 0.198 against friends.
				float friendlyFireScale = (!useFireArrows) ? 0.33f : 0f;
				float killChance = Level.TheLevel.PowerTuningParameters[PowerType.RainOfSteel].Value * ((battleUnit.Side != side) ? 1f : friendlyFireScale);
				if (Level.GameStateRandom() < killChance)
				{
					projectileOutcome = ProjectileOutcome.Kill;
					// On a kill, the offset becomes a point 0.2 above the target atom, since the
					// atom itself is now the target.
					targetOffset = new Vector3(0f, 0.2f, 0f);
					atom = battleUnit.Atoms[atomIndex];
				}
				atomIndex++;
			}
			Projectile projectile = this.ShootProjectile(null, (!useFireArrows) ? ProjectileType.Arrow : ProjectileType.FireArrow, worldPosition, atom, targetOffset, Level.GameStateRandom(0.9f, 1.2f), 0f, projectileOutcome, 2f);
			if (projectileOutcome == ProjectileOutcome.Kill)
			{
				if (atom is GeneralAtom)
				{
					// When the arrow arrives, a general's atom takes an armour hit, and any other
					// atom is killed.
					projectile.OnDestroy += Atom.RangedArmourHitCallback;
				}
				else
				{
					projectile.OnDestroy += Atom.RangedKillCallback;
				}
			}
		}
	}

	/// <summary>
	/// The unit must be a building with a shape, and every component cell reached from its anchor
	/// must exist on the grid.
	/// </summary>
	private void AddUnitToGrid(Unit unit)
	{
		BuildingUnit buildingUnit = unit as BuildingUnit;
		foreach (GridCell.Direction[] path in buildingUnit.Shape.ComponentsDirections)
		{
			int x = buildingUnit.Cell.X;
			int y = buildingUnit.Cell.Y;
			foreach (GridCell.Direction direction in path)
			{
				HexGrid.MoveInDirection(direction, ref x, ref y);
			}
			GridCell cell = this.m_hexGrid.GetCell(x, y);
			cell.BuildingUnit = buildingUnit;
		}
	}

	private GridCell[] CalculatePathToParent(BuildingUnit startUnit, BuildingUnit parentUnit)
	{
		GridCell startCell = this.m_hexGrid.GetContainingCell(startUnit.Shape.Position);
		GridCell parentCell = this.m_hexGrid.GetContainingCell(parentUnit.Shape.Position);
		return this.m_hexGrid.GetBestPathInShapes(startCell, parentCell, startUnit.Shape, parentUnit.Shape);
	}

	/// <summary>
	/// Returns true only when the building's orphan state flips. Losing every adjacent needed
	/// building orphans it and lifts its paths. Regaining one reparents it and places paths.
	/// Buildings of the other side, and types that need nothing, never become orphaned here.
	/// </summary>
	private bool ChangeBuildingDisruption(BuildingUnit building, Side side)
	{
		if (building.Side != side)
		{
			return false;
		}
		UnitType needsRelation = building.GetNeedsRelation();
		if (needsRelation != UnitType.None && !this.m_hexGrid.IsShapeAdjacentTo(building.Shape, needsRelation, false, false, building.ID))
		{
			if (!building.IsOrphaned)
			{
				building.MakeOrphan();
				this.m_level.BuildingOrphaned(building);
				this.LiftPathsToNeedsRelatedBuildings(building);
				return true;
			}
			return false;
		}
		else
		{
			if (building.IsOrphaned)
			{
				building.ReParent();
				this.m_level.BuildingReconnected(building);
				this.PlacePathsToNeedsRelatedBuildings(building);
				return true;
			}
			return false;
		}
	}

	private BuildingUnit CreateBuildingUnit(int id, UnitType type, global::BattleField battleField, GridCell originCell, Side side, global::BuildingShape shape, float initialHealthAmount, UnitCost buildCost, bool isInitialBuild)
	{
		if (shape != null)
		{
			// The shape is marked as belonging to a real building rather than a placement
			// reticule.
			shape.ForReticule = false;
		}
		BuildingUnitDefinition buildingUnitDefinition = this.m_level.GetBuildingUnitDefinition(type);
		Vector3 position = shape.Position;
		BuildingUnit.TuningParameters tuningParameters = this.m_level.BuildingUnitTuningParameters[type];
		// Types missing from the producer tables get an empty table, so they produce nothing.
		UnitType[,] unitsBuilt = new UnitType[0, 0];
		if (BattleField.m_unitsBuiltByUnit.ContainsKey(type))
		{
			unitsBuilt = BattleField.m_unitsBuiltByUnit[type];
		}
		if (type == UnitType.GeneralBuilding)
		{
			return new GeneralBuildingUnit(id, type, battleField, tuningParameters, originCell, side, buildingUnitDefinition.BuildingPrefab, buildingUnitDefinition.ShadowPrefab, buildingUnitDefinition.ScaffoldPrefab, position, shape, unitsBuilt, buildCost, initialHealthAmount, isInitialBuild, true, this.m_level);
		}
		if (type == UnitType.WatchtowerBuilding)
		{
			return new WatchtowerBuildingUnit(id, type, battleField, tuningParameters, originCell, side, buildingUnitDefinition.BuildingPrefab, buildingUnitDefinition.ShadowPrefab, buildingUnitDefinition.ScaffoldPrefab, position, shape, unitsBuilt, buildCost, initialHealthAmount, isInitialBuild, false, this.m_level);
		}
		return new BuildingUnit(id, type, battleField, tuningParameters, originCell, side, buildingUnitDefinition.BuildingPrefab, buildingUnitDefinition.ShadowPrefab, buildingUnitDefinition.ScaffoldPrefab, position, shape, unitsBuilt, buildCost, initialHealthAmount, isInitialBuild, false, true, this.m_level);
	}

	private Unit CreateBattleUnit(int id, UnitType type, GridCell originCell, Side side, UnitCost buildCost, bool cheer, bool visible)
	{
		BattleUnit battleUnit = null;
		BattleUnitDefinition battleUnitDefinition = this.m_level.GetBattleUnitDefinition(type);
		switch (type)
		{
		case UnitType.Cavalry:
		case UnitType.NaginataCavalry:
		case UnitType.EliteCavalry:
		case UnitType.EliteNaginataCavalry:
			battleUnit = new CavalryBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		case UnitType.Matchlock:
		case UnitType.MatchlockMonk:
		case UnitType.SamuraiBodyguard:
		case UnitType.EliteMatchlock:
		case UnitType.EliteMatchlockMonk:
			battleUnit = new MatchlockBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		case UnitType.BlackDevils:
			battleUnit = new BlackDevilsBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		case UnitType.General:
		{
			// The left stool prefab serves both sides. It is turned 90 degrees times the side's
			// integer value.
			Transform stoolPrefab = (Transform)UnityEngine.Object.Instantiate(Level.TroopTuningValues.GeneralStoolPrefabLeft, Vector3.zero, Quaternion.Euler(0f, (float)(90 * (int)side), 0f));
			battleUnit = new GeneralBattleUnit(id, battleUnitDefinition, this, side, buildCost, stoolPrefab);
			break;
		}
		case UnitType.Samurai:
		case UnitType.EliteSamurai:
			battleUnit = new SamuraiBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		case UnitType.Ronin:
			battleUnit = new SamuraiRetainersBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		case UnitType.Archer:
		case UnitType.ArcherMonk:
		case UnitType.EliteArcher:
		case UnitType.EliteArcherMonk:
		case UnitType.CrimsonFeathers:
			battleUnit = new ArcherBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		case UnitType.Cannon:
		case UnitType.EliteCannon:
			battleUnit = new CannonBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		case UnitType.Yari:
		case UnitType.NaginataMonk:
		case UnitType.EliteYari:
		case UnitType.EliteNaginataMonk:
		case UnitType.StoneTempleMonks:
			battleUnit = new YariBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		case UnitType.Heimin:
			battleUnit = new HeiminsBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		case UnitType.Musashi:
			battleUnit = new MusashiBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		case UnitType.Ninja:
		case UnitType.EliteNinja:
			battleUnit = new NinjaBattleUnit(id, battleUnitDefinition, this, side, buildCost, visible);
			break;
		case UnitType.Warbanner:
			battleUnit = new WarbannerBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		case UnitType.Wardrum:
			battleUnit = new WardrumBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		case UnitType.Watchtower:
			battleUnit = new WatchtowerBattleUnit(id, battleUnitDefinition, this, side, buildCost);
			break;
		}
		// Every created battle unit is placed on its origin cell and parented under the shared
		// Atoms group.
		battleUnit.Initialize(originCell, this.m_aliveAtomsGroup.transform, cheer);
		return battleUnit;
	}

	private void CreateInitialClutter(bool destroyClutterObjects)
	{
		this.CreateInitialClutter(ClutterType.Forest, destroyClutterObjects);
		this.CreateInitialClutter(ClutterType.Lake, destroyClutterObjects);
		this.CreateInitialClutter(ClutterType.PrayerTree, destroyClutterObjects);
		this.CreateInitialClutter(ClutterType.Rock, destroyClutterObjects);
		this.CreateInitialClutter(ClutterType.HoleInTheGround, destroyClutterObjects);
	}

	/// <summary>
	/// Looks up objects by a tag made from the type name plus "Clutter", for example ForestClutter.
	/// Each one is snapped to its cell centre at ground height. Clutter off the grid is still
	/// listed and can be found by GetClutter, but has no cell. Each existing neighbour cell records
	/// the clutter's influence, which GetInfluencingClutter reads later.
	/// </summary>
	private void CreateInitialClutter(ClutterType clutterType, bool destroy)
	{
		GameObject[] clutterObjects = GameObject.FindGameObjectsWithTag(clutterType + "Clutter");
		foreach (GameObject clutterObject in clutterObjects)
		{
			Vector3 position = clutterObject.transform.position;
			position.y = 0f;
			int x;
			int y;
			this.m_hexGrid.GetContainingCellPosition(position, out x, out y);
			clutterObject.transform.position = this.m_hexGrid.GetCellCentreInWorldSpace(x, y);
			Clutter clutter = new Clutter(clutterType, x, y, clutterObject.transform.position, this.m_level);
			this.DebugCheckForMultipleCluttersInCell(clutter);
			this.m_clutters.Add(clutter);
			GridCell cell = this.m_hexGrid.GetCell(x, y);
			if (cell != null)
			{
				clutter.Cell = cell;
				cell.Clutter = clutter;
			}
			for (GridCell.Direction direction = GridCell.Direction.E; direction < GridCell.Direction.Count; direction++)
			{
				int neighbourX = x;
				int neighbourY = y;
				HexGrid.MoveInDirection(direction, ref neighbourX, ref neighbourY);
				cell = this.m_hexGrid.GetCell(neighbourX, neighbourY);
				if (cell != null)
				{
					cell.AddClutterInfluence(clutter);
				}
			}
			if (destroy)
			{
				UnityEngine.Object.Destroy(clutterObject);
			}
		}
	}

	private void DebugCheckForMultipleCluttersInCell(Clutter newClutter)
	{
	}

	private void CreateInitialBuildings(UnitType type, string tagName, Vector3 localOriginOffset)
	{
		GameObject[] templateObjects = GameObject.FindGameObjectsWithTag(tagName);
		foreach (GameObject templateObject in templateObjects)
		{
			BuildingTemplate buildingTemplate = templateObject.GetComponent<BuildingTemplate>();
			if (buildingTemplate != null)
			{
				Transform transform = templateObject.transform;
				float y = transform.localRotation.eulerAngles.y;
				// Turns the model's yaw into one of six hex facings. A yaw of 180 gives 0, a yaw
				// of 0 gives floor(210/60) = 3, and a yaw of 300 gives floor(-1.5) = -2, which
				// wraps to 4.
				int rotation = (int)Mathf.Floor((180f - y + 30f) / 60f);
				if (rotation < 0)
				{
					rotation += 6;
				}
				else if (rotation > 5)
				{
					rotation -= 6;
				}
				// The local offset is rotated by the model's yaw minus 180 degrees, then added to
				// the pivot, so the offset lands on the right cell for any facing.
				Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, y - 180f, 0f), Vector3.one);
				Vector3 position = transform.position + rotationMatrix.MultiplyVector(localOriginOffset);
				position.y = 0f;
				GridCell containingCell = this.m_hexGrid.GetContainingCell(position);
				if (containingCell == null)
				{
					continue;
				}
				// The side comes from the map position: past the left camp limit is Right,
				// anything else is Left.
				Side side = (containingCell.X > this.GetLeftCampLimit(containingCell.Y)) ? Side.Right : Side.Left;
				if (type != UnitType.GeneralBuilding)
				{
					// Every building template except the general's building becomes an AI rebuild
					// slot, marked occupied when the building starts deployed.
					AIBuildingSlot aibuildingSlot = this.m_level.AddBuildingTemplateSlot(buildingTemplate.RebuildOrder, buildingTemplate.InitialHealthPercent, type, buildingTemplate.DefendedByAI, buildingTemplate.ID, containingCell.X, containingCell.Y, side, rotation);
					if (buildingTemplate.IsInitiallyDeployed)
					{
						aibuildingSlot.Occupied = true;
					}
				}
				if (buildingTemplate.IsInitiallyDeployed)
				{
					BuildingUnit buildingUnit = this.m_level.CreateBuildingUnit(type, buildingTemplate.ID, buildingTemplate.InitialHealthPercent / 100f, containingCell.X, containingCell.Y, side, rotation, true);
					buildingUnit.IsInvulnerable = buildingTemplate.Invulnerable;
					// General buildings can never be packed up, whatever the template says.
					buildingUnit.CanBePackedEver = (type != UnitType.GeneralBuilding && buildingTemplate.CanBePackedUp);
				}
				UnityEngine.Object.Destroy(templateObject);
			}
		}
	}

	/// <summary>
	/// Returns every grid neighbour of every shape cell without duplicates, including neighbours
	/// that are themselves part of the shape.
	/// </summary>
	private IEnumerable<GridCell> GetAdjacentCells(global::BuildingShape buildingShape)
	{
		List<GridCell> shapeCells = this.m_hexGrid.GetCells(buildingShape);
		HashSet<GridCell> adjacentCells = new HashSet<GridCell>();
		if (shapeCells.Count == 0)
		{
			return adjacentCells;
		}
		foreach (GridCell shapeCell in shapeCells)
		{
			for (GridCell.Direction direction = GridCell.Direction.E; direction < GridCell.Direction.Count; direction++)
			{
				GridCell adjacentCell = shapeCell.GetCell(direction);
				if (adjacentCell != null)
				{
					adjacentCells.Add(adjacentCell);
				}
			}
		}
		return adjacentCells;
	}

	private static float GetProjectileCurve(ProjectileType type)
	{
		switch (type)
		{
		case ProjectileType.Bullet:
		case ProjectileType.Shuriken:
			return 0f;
		case ProjectileType.Torch:
			return 2f;
		default:
			return 0.85f;
		}
	}

	private static Transform GetProjectilePrefab(ProjectileType type)
	{
		switch (type)
		{
		case ProjectileType.Arrow:
			return Level.TroopTuningValues.ArrowPrefab;
		case ProjectileType.Bullet:
			return Level.TroopTuningValues.BulletPrefab;
		case ProjectileType.Cannonball:
			return Level.TroopTuningValues.CannonballPrefab;
		case ProjectileType.FireArrow:
			return Level.TroopTuningValues.FireArrowPrefab;
		case ProjectileType.CrimsonFeathersArrow:
			return Level.TroopTuningValues.CrimsonFeathersFireArrowPrefab;
		case ProjectileType.Shuriken:
			return Level.TroopTuningValues.ShurikenPrefab;
		case ProjectileType.Torch:
			return Level.TroopTuningValues.TorchPrefab;
		default:
			return null;
		}
	}

	private static float GetProjectileSpeed(ProjectileType type)
	{
		switch (type)
		{
		case ProjectileType.Arrow:
			return Level.TheLevel.GameTuningValues.ArrowSpeed;
		case ProjectileType.Bullet:
			return Level.TheLevel.GameTuningValues.BulletSpeed;
		case ProjectileType.Cannonball:
			return Level.TheLevel.GameTuningValues.CannonballSpeed;
		case ProjectileType.FireArrow:
			return Level.TheLevel.GameTuningValues.ArrowSpeed;
		case ProjectileType.CrimsonFeathersArrow:
			return Level.TheLevel.GameTuningValues.ArrowSpeed;
		case ProjectileType.Shuriken:
			return Level.TheLevel.GameTuningValues.ShurikenSpeed;
		case ProjectileType.Torch:
			return Level.TheLevel.GameTuningValues.TorchThrowSpeed;
		default:
			return 0f;
		}
	}

	private void UpdateHilitedGridCells(float deltaTime)
	{
		this.m_indicatedGridCellGlowTime += deltaTime;
		if (this.m_indicatedGridCellGlowTime >= 1f)
		{
			// Subtracting one keeps the phase continuous, while resetting it to zero would drop
			// the leftover time.
			this.m_indicatedGridCellGlowTime -= 1f;
		}
		// The alpha follows a one-second sine between 0.2 and 1.0. A phase of 0 gives 0.6, 0.25
		// gives 1.0 and 0.75 gives 0.2.
		float alpha = 0.6f + 0.4f * Mathf.Sin(6.28318548f * this.m_indicatedGridCellGlowTime);
		Color color = new Color(1f, 1f, 1f, alpha);
		foreach (Transform transform in this.m_indicatedGridCellModels)
		{
			transform.renderer.material.color = color;
		}
	}

	/// <summary>
	/// The neighbours of the same side that this unit needs by type and that are not orphaned.
	/// </summary>
	private IEnumerable<BuildingUnit> GetAdjacentNonOrphanedParents(BuildingUnit unit)
	{
		HashSet<BuildingUnit> parents = new HashSet<BuildingUnit>();
		UnitType needsRelation = unit.GetNeedsRelation();
		IEnumerable<GridCell> adjacentCells = this.GetAdjacentCells(unit.Shape);
		foreach (GridCell gridCell in adjacentCells)
		{
			if (gridCell != null && gridCell.BuildingUnit != null && gridCell.BuildingUnit.Side == unit.Side)
			{
				if (gridCell.BuildingUnit != unit && gridCell.BuildingUnit.Type == needsRelation && !gridCell.BuildingUnit.IsOrphaned)
				{
					parents.Add(gridCell.BuildingUnit);
				}
			}
		}
		return parents;
	}

	private IEnumerable<BuildingUnit> GetAdjacentNonOrphanedChildren(BuildingUnit unit)
	{
		HashSet<BuildingUnit> children = new HashSet<BuildingUnit>();
		IEnumerable<GridCell> adjacentCells = this.GetAdjacentCells(unit.Shape);
		foreach (GridCell gridCell in adjacentCells)
		{
			if (gridCell != null && gridCell.BuildingUnit != null && gridCell.BuildingUnit.Side == unit.Side)
			{
				UnitType needsRelation = gridCell.BuildingUnit.GetNeedsRelation();
				// Children are the same-side neighbours that need this unit's type. They are
				// returned only while this unit itself is not orphaned, and the child's own orphan
				// state is not tested.
				if (gridCell.BuildingUnit != unit && unit.Type == needsRelation && !unit.IsOrphaned)
				{
					children.Add(gridCell.BuildingUnit);
				}
			}
		}
		return children;
	}

	private int GetRightCampLimit(int rowIndex)
	{
		return this.m_rightCampLimits[Mathf.Clamp(rowIndex, 0, this.m_rightCampLimits.Length - 1)];
	}

	private static int GameObjectComparer(GameObject left, GameObject right)
	{
		return left.name.CompareTo(right.name);
	}

	public IEnumerable<BattleUnit> GetAttackers(Unit targetUnit)
	{
		List<BattleUnit> attackers = new List<BattleUnit>();
		foreach (BattleUnit battleUnit in this.m_battleUnits)
		{
			if (battleUnit.IsAlive)
			{
				foreach (Unit unit in battleUnit.Enemies)
				{
					if (targetUnit == unit)
					{
						attackers.Add(battleUnit);
					}
				}
			}
		}
		return attackers;
	}

	/// <summary>
	/// Fills all five rows with the default, then applies the rendered markers and then the hidden
	/// ones. Only the hidden ones are destroyed afterwards. A later marker in the same row
	/// overwrites an earlier one.
	/// </summary>
	private void ProcessCampLimits(string tagName, string tagNameDestroy, int defaultLimit, out int[] campLimits)
	{
		campLimits = new int[5];
		for (int i = 0; i < campLimits.Length; i++)
		{
			campLimits[i] = defaultLimit;
		}
		this.ProcessCampLimits(tagName, campLimits, false);
		this.ProcessCampLimits(tagNameDestroy, campLimits, true);
	}

	private void ProcessCampLimits(string tagName, int[] campLimits, bool destroyObjects)
	{
		GameObject[] limitMarkers = GameObject.FindGameObjectsWithTag(tagName);
		foreach (GameObject limitMarker in limitMarkers)
		{
			Vector3 position = limitMarker.transform.position;
			GridCell containingCell = this.m_hexGrid.GetContainingCell(position);
			if (containingCell != null)
			{
				// The marker's row is used directly as the array index, and its column becomes
				// that row's limit.
				campLimits[containingCell.Y] = containingCell.X;
			}
			if (destroyObjects)
			{
				UnityEngine.Object.Destroy(limitMarker);
			}
		}
	}

	private void ProcessSpawnPoints()
	{
		// Looks for SpawnPoint1 to SpawnPoint12. Only the first object with each tag sets the
		// cell, but every object with that tag is destroyed.
		for (int i = 1; i <= 12; i++)
		{
			string tagName = "SpawnPoint" + i;
			GameObject[] spawnPointObjects = GameObject.FindGameObjectsWithTag(tagName);
			if (spawnPointObjects.Length != 0)
			{
				Vector3 position = spawnPointObjects[0].transform.position;
				position.y = 0f;
				GridCell containingCell = this.m_hexGrid.GetContainingCell(position);
				SpawnPoint spawnPoint = new SpawnPoint
				{
					Name = tagName,
					Cell = containingCell
				};
				this.m_spawnPoints.Add(spawnPoint);
				foreach (GameObject spawnPointObject in spawnPointObjects)
				{
					UnityEngine.Object.Destroy(spawnPointObject);
				}
			}
		}
	}

	private void ProcessHexTags()
	{
		// The same scheme for HexTag1 to HexTag10. The cell's coordinates are copied into the tag.
		for (int i = 1; i <= 10; i++)
		{
			string tagName = "HexTag" + i;
			GameObject[] hexTagObjects = GameObject.FindGameObjectsWithTag(tagName);
			if (hexTagObjects.Length != 0)
			{
				Vector3 position = hexTagObjects[0].transform.position;
				position.y = 0f;
				GridCell containingCell = this.m_hexGrid.GetContainingCell(position);
				HexTag hexTag = new HexTag(containingCell.X, containingCell.Y, tagName);
				this.m_hexTags.Add(hexTag);
				foreach (GameObject hexTagObject in hexTagObjects)
				{
					UnityEngine.Object.Destroy(hexTagObject);
				}
			}
		}
	}

	private void ProcessDefencePoints()
	{
		GameObject[] pointObjects = GameObject.FindGameObjectsWithTag("DefencePoint");
		foreach (GameObject pointObject in pointObjects)
		{
			StrategyPoint strategyPoint = pointObject.GetComponent<StrategyPoint>();
			if (!(strategyPoint == null))
			{
				Vector3 position = pointObject.transform.position;
				position.y = 0f;
				GridCell containingCell = this.m_hexGrid.GetContainingCell(position);
				if (containingCell != null)
				{
					// A point at or before the left spawn limit goes to the left list, otherwise
					// one at or after the right limit goes to the right list. A point between the
					// two limits is in neither list but still sets the cell's defence weight.
					if (containingCell.X <= this.GetSpawnLimitCellIndex(Side.Left, containingCell.Y))
					{
						this.m_leftDefencePoints.Add(containingCell);
					}
					else if (containingCell.X >= this.GetSpawnLimitCellIndex(Side.Right, containingCell.Y))
					{
						this.m_rightDefencePoints.Add(containingCell);
					}
					containingCell.DefenceWeight = strategyPoint.Weight;
				}
				UnityEngine.Object.Destroy(pointObject);
			}
		}
	}

	private void ProcessAttackPoints()
	{
		GameObject[] pointObjects = GameObject.FindGameObjectsWithTag("AttackPoint");
		foreach (GameObject pointObject in pointObjects)
		{
			StrategyPoint strategyPoint = pointObject.GetComponent<StrategyPoint>();
			if (!(strategyPoint == null))
			{
				Vector3 position = pointObject.transform.position;
				position.y = 0f;
				GridCell containingCell = this.m_hexGrid.GetContainingCell(position);
				if (containingCell != null)
				{
					// Unlike defence points, the two tests are independent, so a cell within both
					// spawn limits is added to both sides' attack lists.
					if (containingCell.X <= this.GetSpawnLimitCellIndex(Side.Left, containingCell.Y))
					{
						this.m_leftAttackPoints.Add(containingCell);
					}
					if (containingCell.X >= this.GetSpawnLimitCellIndex(Side.Right, containingCell.Y))
					{
						this.m_rightAttackPoints.Add(containingCell);
					}
					containingCell.AttackWeight = strategyPoint.Weight;
				}
				UnityEngine.Object.Destroy(pointObject);
			}
		}
	}

	private void RemoveWarbanner(object param)
	{
		// Runs when the deploy timer expires. A Warbanner already destroyed, for example one sold
		// earlier, is left alone.
		WarbannerBattleUnit warbannerBattleUnit = param as WarbannerBattleUnit;
		if (warbannerBattleUnit != null && !warbannerBattleUnit.Destroyed)
		{
			this.m_level.SellUnit(warbannerBattleUnit);
		}
	}

	private void TimeStepUpdateProjectiles(float deltaTime)
	{
		// Index-based loops remove finished items in place, advancing only when nothing was
		// removed.
		int i = 0;
		while (i < this.m_projectiles.Count)
		{
			Projectile projectile = this.m_projectiles[i];
			if (projectile.TimeStepUpdate(deltaTime) == UpdateResult.DestroyMe)
			{
				this.m_projectiles.RemoveAt(i);
				projectile.Destroy();
			}
			else
			{
				i++;
			}
		}
		i = 0;
		while (i < this.m_destroyedNoisyProjectiles.Count)
		{
			Projectile noisyProjectile = this.m_destroyedNoisyProjectiles[i];
			// Finished entries are only dropped from the list here. Projectile.Destroy was already
			// called when they left m_projectiles.
			if (noisyProjectile.PostDestroyTimeStepUpdate() == UpdateResult.DestroyMe)
			{
				this.m_destroyedNoisyProjectiles.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
	}

	private void TimeStepUpdateUnits(float deltaTime)
	{
		int i = 0;
		// Fights are resolved before units update, so unit updates see this step's fight results.
		while (i < this.m_atomFights.Count)
		{
			AtomFight atomFight = this.m_atomFights[i];
			if (atomFight.Update() == UpdateResult.DestroyMe)
			{
				this.m_atomFights.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
		i = 0;
		while (i < this.m_units.Count)
		{
			Unit unit = this.m_units[i];
			if (unit.TimeStepUpdate(deltaTime) == UpdateResult.DestroyMe)
			{
				// DestroyUnit removes the unit from m_units, so the same index now holds the next
				// unit and is not advanced.
				this.DestroyUnit(unit);
			}
			else
			{
				i++;
			}
		}
	}

	private void TimeStepUpdateClutters(float deltaTime)
	{
		foreach (Clutter clutter in this.m_clutters)
		{
			clutter.TimestepUpdate(deltaTime);
		}
	}

	private void UpdateParticleEffects()
	{
		for (int i = 0; i < this.m_particleEffects.Count;)
		{
			ParticleEffect particleEffect = this.m_particleEffects[i];
			// Effects report themselves out. They are only dropped from the list here, and nothing
			// else is cleaned up.
			if (particleEffect.IsOut)
			{
				this.m_particleEffects.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
	}
}
