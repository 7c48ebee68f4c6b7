using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One hexagonal cell of the battle field's grid and what stands in it.
/// </summary>
public class GridCell
{
	/// <summary>
	/// The six neighbours of a cell, counter-clockwise from the right as seen from above (see HexGrid).
	/// </summary>
	public enum Direction
	{
		E,
		NE,
		NW,
		W,
		SW,
		SE,
		Count,
		Self,
		None,
		Left = W,
		Right = E
	}

	private readonly HexGrid m_hexGrid;
	private readonly List<Clutter> m_influencingClutters = new List<Clutter>();
	private Transform m_pathElement;
	private readonly List<Transform> m_pathEnds = new List<Transform>();
	private Transform m_placementBorder;

	public GridCell(HexGrid hexGrid, int x, int y)
	{
		m_hexGrid = hexGrid;
		X = x;
		Y = y;
		WorldPosition = hexGrid.GetCellCentreInWorldSpace(x, y);
		CanPlaceUnit = true;
		CanPlaceMainBuilding = true;
		IncomingPathCounts = new int[(int)Direction.Count];
		IncomingPathEnds = new int[(int)Direction.Count];
	}

	public int X { get; private set; }

	public int Y { get; private set; }

	public Vector3 WorldPosition { get; private set; }

	public Vector2 ScreenPosition
	{
		get { return Level.TheLevel.Camera.WorldToScreenPoint(WorldPosition); }
	}

	public BattleUnit VisibleBattleUnit { get; private set; }

	public BattleUnit InvisibleBattleUnit { get; private set; }

	/// <summary>
	/// The building whose shape covers this cell.
	/// </summary>
	public BuildingUnit BuildingUnit { get; set; }

	/// <summary>
	/// The building that stands in this cell: the building whose shape has its origin here. The other cells
	/// of a shape are its grounds, where battle units may stand and walk.
	/// </summary>
	public BuildingUnit MainBuilding
	{
		get { return (BuildingUnit != null && BuildingUnit.Cell == this) ? BuildingUnit : null; }
	}

	public Clutter Clutter { get; set; }

	public IEnumerable<Clutter> InfluencingClutters
	{
		get { return m_influencingClutters; }
	}

	/// <summary>
	/// The unit a tooltip describes when the player holds a finger on this cell.
	/// </summary>
	public Unit TooltipUnit
	{
		get { return (Unit)VisibleBattleUnit ?? BuildingUnit; }
	}

	/// <summary>
	/// Whether units may be placed here: a general closes the cells he does not stand in, tutorials close the cells
	/// they do not indicate.
	/// </summary>
	public bool CanPlaceUnit { get; set; }

	/// <summary>
	/// Whether a building's origin may be placed here (not in front of a general, where his bodyguard stands).
	/// </summary>
	public bool CanPlaceMainBuilding { get; set; }

	/// <summary>
	/// A new battle unit may not be placed in a cell that a general has claimed.
	/// </summary>
	public bool CanPlaceBattleUnit
	{
		get { return !Claimed; }
	}

	/// <summary>
	/// A building's shape may not reach over a claimed cell nor over the general's building.
	/// </summary>
	public bool CanPlaceBuildingShape
	{
		get { return !Claimed && (MainBuilding == null || MainBuilding.Type != UnitType.GeneralBuilding); }
	}

	/// <summary>
	/// A general's battle cell is claimed while he fights in it: no other unit may step in.
	/// </summary>
	public bool Claimed { get; set; }

	public int AttackWeight { get; set; }

	public int DefenceWeight { get; set; }

	/// <summary>
	/// Per direction, the number of paths between buildings that cross this cell's side in that direction.
	/// </summary>
	public int[] IncomingPathCounts { get; private set; }

	/// <summary>
	/// Per direction, the number of paths between buildings that end in this cell coming from that direction.
	/// </summary>
	public int[] IncomingPathEnds { get; private set; }

	public GridCell GetCell(Direction direction)
	{
		if (direction == Direction.Self)
		{
			return this;
		}
		if (direction >= Direction.Count)
		{
			return null;
		}
		int x = X;
		int y = Y;
		HexGrid.MoveInDirection(direction, ref x, ref y);
		return m_hexGrid.GetCell(x, y);
	}

	/// <summary>
	/// The six neighbours in the order of the directions, null where the grid ends.
	/// </summary>
	public List<GridCell> GetAdjacentCells()
	{
		List<GridCell> cells = new List<GridCell>();
		for (Direction direction = Direction.E; direction < Direction.Count; direction++)
		{
			cells.Add(GetCell(direction));
		}
		return cells;
	}

	/// <summary>
	/// The angle in degrees from the world X axis towards the world Z axis, from this cell to another one
	/// (0 to the right, 60 up and to the right, -60 down and to the right, 180 to the left).
	/// </summary>
	public int GetAngleToAdjacentCell(GridCell cell)
	{
		Vector3 delta = cell.WorldPosition - WorldPosition;
		return Mathf.RoundToInt(Mathf.Atan2(delta.z, delta.x) * 180f / Mathf.PI);
	}

	public bool ContainsMainBuilding(Side side)
	{
		BuildingUnit mainBuilding = MainBuilding;
		return mainBuilding != null && (side == Side.None || mainBuilding.Side == side);
	}

	/// <summary>
	/// Whether a battle unit (visible or not) could step into this cell: no clutter, no building, nobody standing in it.
	/// </summary>
	public bool IsAccessibleForBattleUnit(bool visible)
	{
		BattleUnit occupant = visible ? VisibleBattleUnit : InvisibleBattleUnit;
		return Clutter == null && MainBuilding == null && !Claimed && (occupant == null || occupant.Cell != this);
	}

	public void SetBattleUnit(BattleUnit battleUnit)
	{
		if (battleUnit.IsVisible)
		{
			VisibleBattleUnit = battleUnit;
		}
		else
		{
			InvisibleBattleUnit = battleUnit;
		}
	}

	public void RemoveBattleUnit(BattleUnit battleUnit)
	{
		if (VisibleBattleUnit == battleUnit)
		{
			VisibleBattleUnit = null;
		}
		if (InvisibleBattleUnit == battleUnit)
		{
			InvisibleBattleUnit = null;
		}
	}

	public void AddClutterInfluence(Clutter clutter)
	{
		if (!m_influencingClutters.Contains(clutter))
		{
			m_influencingClutters.Add(clutter);
		}
	}

	/// <summary>
	/// Shows or hides the line that marks how far into the battle field a side may place its troops.
	/// </summary>
	public void ShowHideUnitPlacementBorder(Side side, bool show)
	{
		if (m_placementBorder != null)
		{
			Object.Destroy(m_placementBorder.gameObject);
			m_placementBorder = null;
		}
		if (show)
		{
			UITuningValues tuning = Level.TheLevel.UITuningValues;
			bool oddLine = (Y & 1) != 0;
			Transform prefab = (side == Side.Left) ?
				(oddLine ? tuning.LeftSpawnBoundaryLines2_4 : tuning.LeftSpawnBoundaryLines1_3_5) :
				(oddLine ? tuning.RightSpawnBoundaryLines2_4 : tuning.RightSpawnBoundaryLines1_3_5);
			m_placementBorder = InstantiateModel(prefab, 0, null);
		}
	}

	/// <summary>
	/// Replaces the path model of this cell by the one that joins the directions its paths cross.
	/// </summary>
	public void UpdatePathElement(Transform parent)
	{
		if (m_pathElement != null)
		{
			Object.Destroy(m_pathElement.gameObject);
			m_pathElement = null;
		}
		int directions = 0;
		for (int i = 0; i < IncomingPathCounts.Length; i++)
		{
			if (IncomingPathCounts[i] > 0)
			{
				directions |= 1 << i;
			}
		}
		if (directions == 0)
		{
			return;
		}
		// the path models join direction W (3) to others: turn the set of directions until it matches one
		LevelType levelType = Level.TheLevel.LevelType;
		for (int turn = 0; turn < (int)Direction.Count; turn++)
		{
			int turned = ((directions >> turn) | (directions << ((int)Direction.Count - turn))) & 0x3f;
			Transform prefab = GetPathPrefab(turned, levelType);
			if (prefab != null)
			{
				m_pathElement = InstantiateModel(prefab, turn * 60, parent);
				return;
			}
		}
	}

	/// <summary>
	/// Replaces the path ends of this cell (a building's origin) by one for each direction a path comes from.
	/// </summary>
	public void RegeneratePathEnds(Transform parent)
	{
		foreach (Transform pathEnd in m_pathEnds)
		{
			Object.Destroy(pathEnd.gameObject);
		}
		m_pathEnds.Clear();
		Transform prefab = LevelTypeHelper.Path3(Level.TheLevel.LevelType);
		for (int i = 0; i < IncomingPathEnds.Length; i++)
		{
			if (IncomingPathEnds[i] > 0 && prefab != null)
			{
				m_pathEnds.Add(InstantiateModel(prefab, i * 60 - 180, parent));
			}
		}
	}

	public override string ToString()
	{
		return string.Format("({0}, {1})", X, Y);
	}

	// The path model for a set of directions (bit i for direction i) in the form the models are made, or null
	private static Transform GetPathPrefab(int directions, LevelType levelType)
	{
		switch (directions)
		{
		case 0x08: return LevelTypeHelper.Path3(levelType);
		case 0x09: return LevelTypeHelper.Path30(levelType);
		case 0x0a: return LevelTypeHelper.Path31(levelType);
		case 0x0c: return LevelTypeHelper.Path32(levelType);
		case 0x29: return LevelTypeHelper.Path305(levelType);
		case 0x0b: return LevelTypeHelper.Path310(levelType);
		case 0x0e: return LevelTypeHelper.Path312(levelType);
		case 0x2a: return LevelTypeHelper.Path315(levelType);
		case 0x0f: return LevelTypeHelper.Path3012(levelType);
		case 0x1b: return LevelTypeHelper.Path3014(levelType);
		case 0x2b: return LevelTypeHelper.Path3105(levelType);
		case 0x1f: return LevelTypeHelper.Path30124(levelType);
		case 0x3f: return LevelTypeHelper.Path301245(levelType);
		default: return null;
		}
	}

	// A model on this cell, turned counter-clockwise (seen from above) by the given angle
	private Transform InstantiateModel(Transform prefab, int angle, Transform parent)
	{
		if (prefab == null)
		{
			return null;
		}
		// Unity turns about Y clockwise as seen from above
		Transform model = (Transform)Object.Instantiate(prefab, WorldPosition, Quaternion.Euler(0f, -angle, 0f));
		if (parent != null)
		{
			model.parent = parent;
		}
		return model;
	}
}
