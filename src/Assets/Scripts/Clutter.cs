using UnityEngine;

/// <summary>
/// A forest, lake, prayer tree, rock or hole standing in a cell of the battle field. Nothing can be placed or
/// walk there. A building of the player next to a clutter of its bonus clutter type makes a resource pickup
/// grow on it, which the player collects with a tap.
/// </summary>
public class Clutter : BattleFieldObject
{
	private readonly Level m_level;
	private BuildingUnit m_collector;
	private float m_pickupTime;
	private bool m_hasPickup;
	private UILabel m_pickupLabel;

	public Clutter(ClutterType type, int cellX, int cellY, Vector3 position, Level level)
		: base(Side.None)
	{
		Type = type;
		CellX = cellX;
		CellY = cellY;
		m_level = level;
	}

	public ClutterType Type { get; private set; }

	public int CellX { get; private set; }

	public int CellY { get; private set; }

	/// <summary>
	/// The resource that a pickup on this clutter gives.
	/// </summary>
	private ResourceType PickupResource
	{
		get
		{
			switch (Type)
			{
			case ClutterType.Forest: return ResourceType.Wood;
			case ClutterType.Rock: return ResourceType.Iron;
			case ClutterType.Lake: return ResourceType.Gold;
			case ClutterType.PrayerTree: return ResourceType.Honour;
			default: return ResourceType.None;
			}
		}
	}

	public void TimestepUpdate(float deltaTime)
	{
		BuildingUnit collector = FindCollector();
		if (collector != m_collector)
		{
			m_collector = collector;
			m_pickupTime = 0f;
			m_hasPickup = false;
		}
		if (m_collector != null && !m_hasPickup)
		{
			m_pickupTime += deltaTime;
			m_hasPickup = m_pickupTime >= m_collector.ClutterPickupSpawnTime;
		}
	}

	public void FrameStepUpdate()
	{
		if (m_hasPickup && m_pickupLabel == null)
		{
			m_pickupLabel = new UILabel(0, 0, 80, PickupIcon, m_level.UIManager);
		}
		if (m_pickupLabel != null)
		{
			m_pickupLabel.Enabled = m_hasPickup;
			if (m_hasPickup)
			{
				m_pickupLabel.ScreenPosition = Cell.ScreenPosition - m_pickupLabel.HalfSizeForScreen;
			}
		}
	}

	/// <summary>
	/// The player tapped this clutter: collects its pickup, if it has one.
	/// </summary>
	public ClickedResult Clicked()
	{
		if (!m_hasPickup)
		{
			return ClickedResult.None;
		}
		ResourceType resource = PickupResource;
		m_level.AddResourceAmount(m_collector.Side, resource, m_collector.CalculatePickupResourceQuantity(resource));
		m_level.PlayUISound(AudioHelper2D.GetPickupResourceClip(resource), AudioHelper2D.GetPickupResourceClipVolume(resource));
		m_hasPickup = false;
		m_pickupTime = 0f;
		return ClickedResult.OK;
	}

	private ManagedTextureID PickupIcon
	{
		get
		{
			switch (PickupResource)
			{
			case ResourceType.Wood: return ManagedTextureID.Wood_small;
			case ResourceType.Iron: return ManagedTextureID.Iron_small;
			case ResourceType.Honour: return ManagedTextureID.Honour_small;
			default: return ManagedTextureID.Coin_small;
			}
		}
	}

	// The player's building that makes pickups grow here: one whose shape touches this clutter and takes it as bonus
	private BuildingUnit FindCollector()
	{
		if (Cell == null || PickupResource == ResourceType.None)
		{
			return null;
		}
		foreach (BuildingUnit building in m_level.BattleField.BuildingUnits)
		{
			if (building.Side == Side.Left && building.IsAlive && !building.IsOrphaned && !building.IsBeingPackedUp &&
				building.Shape != null && building.Shape.BonusClutterType == Type &&
				System.Array.IndexOf(m_level.BattleField.GetInfluencingClutter(building.Shape, Type), this) >= 0)
			{
				return building;
			}
		}
		return null;
	}
}
