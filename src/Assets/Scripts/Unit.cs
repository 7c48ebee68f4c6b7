/*
 * Holds the state and rules shared by battlefield units: identity, type, build cost, a destruction
 * flag and one timed power. Static helpers classify UnitType and PowerType values and map between
 * base, elite and veteran types and display names. ApplyPower starts a power and sets its timer.
 * Each TimeStepUpdate counts the timer down, fades the indicator, and ends the power at zero
 * through PowerEnd. CreateOrDestroyPowerIndicator rebuilds the indicator from the power's current
 * state. Subclasses supply position, bounds, selection, sale value and the indicator drawing.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Base class for game units placed on the battle field.
/// </summary>
public abstract class Unit : BattleFieldObject
{
	/// <summary>
	/// Display names in UnitType order. GetType(string) turns a matching index straight into a
	/// UnitType, so the entries must stay aligned with the enum.
	/// </summary>
	private static readonly string[] m_typeNames =
	{
		"Headquarters",
		"Trading Post",
		"Blacksmith",
		"Lumber Camp",
		"Shrine",
		"Dojo",
		"Monastery",
		"Barracks",
		"WatchtowerBuilding",
		"GeneralBuilding",
		"Archer",
		"Samurai",
		"Yari",
		"Cavalry",
		"Musashi",
		"Heimin",
		"Ronin",
		"Matchlock",
		"Cannon",
		"Ninja",
		"Banner",
		"War Drum",
		"Watchtower",
		"Archer Monk",
		"Matchlock Monk",
		"Naginata Monk",
		"Naginata Cavalry",
		"Samurai Bodyguard",
		"General",
		"Elite Archer",
		"Elite Samurai",
		"Elite Yari",
		"Elite Cavalry",
		"Elite Matchlock",
		"Elite Cannon",
		"Elite Ninja",
		"Elite Archer Monk",
		"Elite Matchlock Monk",
		"Elite Naginata Monk",
		"Elite Naginata Cavalry",
		"None",
		"Crimson Feathers",
		"Black Devils",
		"Stone Temple Monks"
	};

	public int ID;
	public readonly UnitType Type;
	public readonly UnitCost BuildCost;
	protected readonly BattleField m_battleField;

	// powers
	protected bool m_invulnerable;

	/// <summary>
	/// Set by Destroy and never cleared here.
	/// </summary>
	private bool m_destroyed;

	protected Unit(int id, UnitType unitType, BattleField battleField, Side side, UnitCost buildCost) : base(side)
	{
		ID = id;
		Type = unitType;
		m_battleField = battleField;
		BuildCost = buildCost;
		ActivePower = PowerType.None;
	}

	public bool Destroyed
	{
		get { return m_destroyed; }
	}

	public BattleField BattleField
	{
		get { return m_battleField; }
	}

	public Unit SelectableUnit
	{
		get { return this; }
	}

	public abstract UnitCost GetSaleValue();
	public abstract bool IsAlive { get; }
	public abstract bool IsSelectable { get; }
	public abstract Vector3 Position { get; }
	public abstract Bounds Bounds { get; }
	public abstract bool CanApplyPower(PowerType powerType);
	protected abstract void UpdatePowerIndicator(bool show, float alpha);
	protected virtual bool ShowPowerIndicator
	{
		get { return true; }
	}
	protected abstract void CreatePowerIndicator(bool offensive);
	protected abstract void DestroyPowerIndicator();


	#region battle unit types etc

	/// <summary>
	/// Buildings and None count as visible. Battle units deploy hidden only when they have the
	/// Stealth skill.
	/// </summary>
	public static bool DeploysVisible(UnitType unitType)
	{
		return IsBattleUnit(unitType) ? !BattleUnit.HasSkill(unitType, SkillType.Stealth) : true;
	}

	/// <summary>
	/// Ronin and Heimin promote to other base types. Everything else goes through GetEliteType, so
	/// elite, building and legendary types promote to None.
	/// </summary>
	public static UnitType GetVeteranType(UnitType type)
	{
		switch (type)
		{
			case UnitType.Ronin:
				return UnitType.Samurai; // veteran ronin is samurai
			case UnitType.Heimin:
				return UnitType.Yari; // veteran heimin is yari
			default:
				return GetEliteType(type); // all other battle units are upgraded to their elite versions when promoted
		}
	}

	public static UnitType GetEliteType(UnitType unitType)
	{
		switch (unitType)
		{
			case UnitType.Archer:
				return UnitType.EliteArcher;
			case UnitType.ArcherMonk:
				return UnitType.EliteArcherMonk;
			case UnitType.Cannon:
				return UnitType.EliteCannon;
			case UnitType.Cavalry:
				return UnitType.EliteCavalry;
			case UnitType.Matchlock:
				return UnitType.EliteMatchlock;
			case UnitType.MatchlockMonk:
				return UnitType.EliteMatchlockMonk;
			case UnitType.NaginataCavalry:
				return UnitType.EliteNaginataCavalry;
			case UnitType.NaginataMonk:
				return UnitType.EliteNaginataMonk;
			case UnitType.Ninja:
				return UnitType.EliteNinja;
			case UnitType.Samurai:
				return UnitType.EliteSamurai;
			case UnitType.Yari:
				return UnitType.EliteYari;
			default:
				return UnitType.None;
		}
	}

	/// <summary>
	/// Inverse of GetEliteType; any non-elite type comes back unchanged.
	/// </summary>
	public static UnitType GetBaseType(UnitType unitType)
	{
		switch (unitType)
		{
			case UnitType.EliteArcher:
				return UnitType.Archer;
			case UnitType.EliteArcherMonk:
				return UnitType.ArcherMonk;
			case UnitType.EliteCannon:
				return UnitType.Cannon;
			case UnitType.EliteCavalry:
				return UnitType.Cavalry;
			case UnitType.EliteMatchlock:
				return UnitType.Matchlock;
			case UnitType.EliteMatchlockMonk:
				return UnitType.MatchlockMonk;
			case UnitType.EliteNaginataCavalry:
				return UnitType.NaginataCavalry;
			case UnitType.EliteNaginataMonk:
				return UnitType.NaginataMonk;
			case UnitType.EliteNinja:
				return UnitType.Ninja;
			case UnitType.EliteSamurai:
				return UnitType.Samurai;
			case UnitType.EliteYari:
				return UnitType.Yari;
			default:
				return unitType;
		}
	}

	/// <summary>
	/// Uses a case-sensitive exact match against the display names; for example, "Trading Post" at
	/// index 1 returns (UnitType)1. An unknown name yields None.
	/// </summary>
	public static UnitType GetType(string name)
	{
		for (int i = 0; i < m_typeNames.Length; i++)
		{
			if (name == m_typeNames[ i ])
			{
				return (UnitType)i;
			}
		}
		return UnitType.None;
	}

	public static UnitType GetType(BodyguardType bodyguardType)
	{
		switch (bodyguardType)
		{
			case BodyguardType.Samurai:
				return UnitType.SamuraiBodyguard;
			default:
				return UnitType.None;
		}
	}

	public static bool IsLegendaryUnit(UnitType unitType)
	{


		switch (unitType)
		{
			case UnitType.CrimsonFeathers:
			case UnitType.BlackDevils:
			case UnitType.StoneTempleMonks:
				return true;
			default:
				return false;
		}
	}

	public static bool IsLegendaryPower(PowerType powerType)
	{
		switch (powerType)
		{
			case PowerType.RainOfFire:
			case PowerType.LegendarySustain:
			case PowerType.ButcherThemAll:
				return true;
			default:
				return false;
		}
	}

	public static bool IsBuildingUnit(UnitType unitType)
	{
		switch (unitType)
		{
			case UnitType.HQ:
			case UnitType.Market:
			case UnitType.Blacksmith:
			case UnitType.LumberCamp:
			case UnitType.Shrine:
			case UnitType.Dojo:
			case UnitType.Monastery:
			case UnitType.Barracks:
			case UnitType.WatchtowerBuilding:
			case UnitType.GeneralBuilding:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Counts anything that is neither None nor a building, so Watchtower and the legendary types
	/// count too.
	/// </summary>
	public static bool IsBattleUnit(UnitType unitType)
	{
		return unitType != UnitType.None && !IsBuildingUnit(unitType);
	}

	public static bool IsWatchtower(UnitType unitType)
	{
		return (unitType == UnitType.Watchtower) || (unitType == UnitType.WatchtowerBuilding);
	}

	public static bool IsEliteBattleUnit(UnitType unitType)
	{
		switch (unitType)
		{
			case UnitType.EliteArcher:
			case UnitType.EliteSamurai:
			case UnitType.EliteYari:
			case UnitType.EliteCavalry:
			case UnitType.EliteMatchlock:
			case UnitType.EliteCannon:
			case UnitType.EliteNinja:
			case UnitType.EliteArcherMonk:
			case UnitType.EliteMatchlockMonk:
			case UnitType.EliteNaginataMonk:
			case UnitType.EliteNaginataCavalry:
				return true;
			default:
				return false;
		}
	}

	public static bool IsCannonBattleUnit(UnitType unitType)
	{
		switch (unitType)
		{
			case UnitType.Cannon:
			case UnitType.EliteCannon:
				return true;
			default:
				return false;
		}
	}

	public static bool IsArcherBattleUnit(UnitType unitType)
	{
		switch (unitType)
		{
			case UnitType.Archer:
			case UnitType.ArcherMonk:
			case UnitType.EliteArcher:
			case UnitType.EliteArcherMonk:
			case UnitType.CrimsonFeathers:
				return true;
			default:
				return false;
		}
	}

	public static bool IsMatchlockBattleUnit(UnitType unitType)
	{
		switch (unitType)
		{
			case UnitType.Matchlock:
			case UnitType.MatchlockMonk:
			case UnitType.EliteMatchlock:
			case UnitType.EliteMatchlockMonk:
			case UnitType.BlackDevils:
				return true;
			default:
				return false;
		}
	}
	
	/// <summary>
	/// Includes NaginataCavalry and its elite form alongside the monk types.
	/// </summary>
	public static bool IsMonkBattleUnit(UnitType unitType)
	{
		switch (unitType)
		{
			case UnitType.EliteArcherMonk:
			case UnitType.EliteMatchlockMonk:
			case UnitType.EliteNaginataMonk:
			case UnitType.EliteNaginataCavalry:
			case UnitType.StoneTempleMonks:
			case UnitType.ArcherMonk:
			case UnitType.MatchlockMonk:
			case UnitType.NaginataMonk:
			case UnitType.NaginataCavalry:
				return true;
			default:
				return false;
		}
	}

	#endregion

	#region update

	private float PowerTimeRemaining { get; set; }

	/// <summary>
	/// Ends a timed power only here. It runs the countdown only while a power is active and always
	/// returns KeepMe.
	/// </summary>
	public virtual UpdateResult TimeStepUpdate(float deltaTime)
	{
		if (ActivePower != PowerType.None)
		{
			PowerTimeRemaining -= deltaTime;
			// Indicator alpha stays 1 until the last 20% of the applied duration, then fades to 0.
			// For a 10-second power, 1 second left gives 1 / (10 * 0.2) = 0.5.
			UpdatePowerIndicator(ShowPowerIndicator && Level.TheLevel.ShowPowerIndicators, Mathf.Clamp(PowerTimeRemaining / (m_appliedPowerDuration * 0.2f), 0, 1));
			if (PowerTimeRemaining <= 0.0f)
			{
				// This is the only place where the power is cancelled when its time is up
				PowerTimeRemaining = 0.0f;
				// The timer is zeroed before PowerEnd, so its indicator rebuild finds no live
				// power and only removes the indicator.
				PowerEnd();
				ActivePower = PowerType.None;
			}
		}
		return UpdateResult.KeepMe;
	}

	public virtual void FrameStepUpdate()
	{ }

	#endregion

	#region powers

	public PowerType ActivePower
	{
		get; private set;
	}

	/// <summary>
	/// True during any sustain power, when the level forces full armour, or when the flag is set.
	/// The setter only changes the flag, so setting false does not cancel invulnerability that
	/// comes from a power.
	/// </summary>
	public bool IsInvulnerable
	{
		get { return ((ActivePower == PowerType.Sustain) || (ActivePower == PowerType.LegendarySustain) || (ActivePower == PowerType.GeneralSustain) || Level.TheLevel.Force100PercentArmour || m_invulnerable); }
		set { m_invulnerable = value; }
	}

	/// <summary>
	/// Full duration of the current power after modifiers; TimeStepUpdate uses it as the fade
	/// reference.
	/// </summary>
	private float m_appliedPowerDuration; 

	/// <summary>
	/// A new power replaces any active one: the old one ends first. Passing None then clears the
	/// timer and the indicator.
	/// </summary>
	public virtual void ApplyPower(PowerType powerType, bool showPowerIndicator, float time = 0.0f)
	{
		if (ActivePower != PowerType.None)
		{
			PowerEnd();
		}
		if (powerType == PowerType.None)
		{
			PowerTimeRemaining = 0.0f;
			CreateOrDestroyPowerIndicator(false);
			return;
		}
		// Initialise on the rain of steel here because it can affects, macro map, launching position and frames
		if (powerType == PowerType.RainOfSteel || powerType == PowerType.RainOfFire)
		{
			m_battleField.StartRainOfSteel(Cell, Side, powerType == PowerType.RainOfFire);	// Explicitly not controlled by ShowPowerIndicator
		}

		// A time below 0 means effectively endless (999999 s), 0 means the tuning table's duration
		// for this power, and any other value is used as given. The result is then stretched by
		// the General's ProductionEnhancement value as a percentage: 10 s with a value of 20 gives
		// 10 + 0.1 * 20 = 12 s.
		float duration = time < 0.0f ? 999999.0f : ((time == 0.0f) ? Level.TheLevel.PowerTuningParameters[powerType].Duration : time);
		float generalOffset = LevelBase.UnitUpgradeValue(UnitType.General, UpgradesCatalog.UpgradeType.ProductionEnhancement);
		duration += (duration / 100.0f) * generalOffset;
		if (duration > 0 || ActivePower == PowerType.None)	// Negative time and only on a power that's not active
		{
			ActivePower = powerType;
			// A non-positive duration still applies the power, for 2 seconds before the level
			// modifier.
			if (duration <= 0.0f)
			{
				duration = 2.0f;
			}
			// The countdown and the fade reference both take the level-modified duration.
			PowerTimeRemaining = m_appliedPowerDuration = Level.TheLevel.PowerDurationModifier(Type, powerType, duration);
			CreateOrDestroyPowerIndicator(showPowerIndicator);
			Level.TheLevel.PowerDeployed(powerType, Side);
		}
	}

	/// <summary>
	/// Removes the current indicator first, then shows one only for a power with time left.
	/// Offensive powers need both the caller's flag and the level's ShowPowerIndicators; defensive
	/// ones need only the caller's flag. Any other power, or a power with no time left, ends with
	/// no indicator.
	/// </summary>
	private void CreateOrDestroyPowerIndicator(bool showNewPowerIndicator)
	{
		bool offensive = PowerTimeRemaining > 0.0f &&
						 (ActivePower == PowerType.SlayThemAll ||
						ActivePower == PowerType.ButcherThemAll ||
						ActivePower == PowerType.RainOfSteel ||
						ActivePower == PowerType.RainOfFire);

		bool defensive = PowerTimeRemaining > 0.0f &&
			(ActivePower == PowerType.Veterans ||
			ActivePower == PowerType.Reinforce ||
			ActivePower == PowerType.Sustain ||
			ActivePower == PowerType.LegendarySustain ||
			ActivePower == PowerType.GeneralSustain);

		DestroyPowerIndicator();

		if (offensive)
		{
			if (showNewPowerIndicator && Level.TheLevel.ShowPowerIndicators)
			{
				CreatePowerIndicator(true);
			}
		}
		else if (defensive)
		{
			DestroyPowerIndicator();
			if (showNewPowerIndicator)
			{
				CreatePowerIndicator(false);
			}
		}
		else if (Level.TheLevel.ShowPowerIndicators)
		{
			DestroyPowerIndicator();
		}
	}

	protected virtual void PowerEnd()
	{
		// Runs while ActivePower still names the ending power, so if its timer has not run out the
		// indicator is rebuilt for it; ApplyPower then rebuilds it again for the new power.
		CreateOrDestroyPowerIndicator(true);
		ActivePower = PowerType.None;
	}

	#endregion

	#region destroy

	/// <summary>
	/// Removes any power indicator and marks the unit destroyed, which WatchtowerBattleUnit reads
	/// through Destroyed.
	/// </summary>
	public virtual void Destroy()
	{
		DestroyPowerIndicator();
		m_destroyed = true;
	}

	#endregion

	#region misc

	public override string ToString()
	{
		// Formats as the type name followed by the ID, for example "Archer 12".
		return Type + " " + ID;
	}

	public abstract void RemoveFromGrid();

	public abstract void Sold();

	public virtual void SaveState(StreamWriter writer)
	{ }

	public virtual void LoadState(TextReader reader)
	{ }

	#endregion

}
