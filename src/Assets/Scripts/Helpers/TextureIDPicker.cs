/// <summary>
/// Maps power and unit types to the ManagedTextureID of the icon to draw: a power's action button
/// or purchase texture, a unit's cost icon or action button, and an objective marker that depends
/// on the unit's side. Each method is a stateless switch. A type with no case falls through to
/// ManagedTextureID.None, so callers get None rather than an error when no icon exists. Where an
/// elite variant is listed, it returns the same texture as its base type, so elite and base units
/// look alike in every one of these icons.
/// </summary>
public static class TextureIDPicker
{
	/// <summary>
	/// Covers eight powers; any other PowerType value gives None.
	/// </summary>
	public static ManagedTextureID PowerAction(PowerType powerType)
	{
		switch (powerType)
		{
			case PowerType.RainOfSteel: return ManagedTextureID.RainOfSteelPower;
			case PowerType.Reinforce: return ManagedTextureID.ReinforcePower;
			case PowerType.SlayThemAll: return ManagedTextureID.SlayThemAllPower;
			case PowerType.Sustain: return ManagedTextureID.SustainPower;
			case PowerType.Veterans: return ManagedTextureID.VeteransPower;
			case PowerType.RainOfFire: return ManagedTextureID.RainOfFirePower;
			case PowerType.LegendarySustain: return ManagedTextureID.LegendarySustainPower;
			case PowerType.ButcherThemAll: return ManagedTextureID.ButcherThemAllPower;
		}

		return ManagedTextureID.None;
	}

	/// <summary>
	/// Covers the same eight powers as PowerAction, each mapped to its purchase texture instead of
	/// its action texture, so a new power needs a case in both methods to get both icons.
	/// </summary>
	public static ManagedTextureID PowerCost(PowerType powerType)
	{
		switch (powerType)
		{
			case PowerType.RainOfSteel: return ManagedTextureID.RainOfSteelPowerBuy;
			case PowerType.Reinforce: return ManagedTextureID.ReinforcePowerBuy;
			case PowerType.SlayThemAll: return ManagedTextureID.SlayThemAllPowerBuy;
			case PowerType.Sustain: return ManagedTextureID.SustainPowerBuy;
			case PowerType.Veterans: return ManagedTextureID.VeteransPowerBuy;
			case PowerType.RainOfFire: return ManagedTextureID.RainOfFirePowerBuy;
			case PowerType.LegendarySustain: return ManagedTextureID.LegendarySustainPowerBuy;
			case PowerType.ButcherThemAll: return ManagedTextureID.ButcherThemAllPowerBuy;
		}

		return ManagedTextureID.None;
	}

	/// <summary>
	/// Units and buildings share one switch. Units without a listed elite counterpart, such as
	/// CrimsonFeathers, BlackDevils, StoneTempleMonks, Ronin and Heimin, have a single case. HQ,
	/// General, SamuraiBodyguard and Watchtower are not listed here and give None.
	/// </summary>
	public static ManagedTextureID UnitCostIcon(UnitType unitType)
	{
		switch (unitType)
		{
			// Elite and base archers share the archer cost icon, and the paired cases below follow
			// the same pattern.
			case UnitType.Archer:
			case UnitType.EliteArcher:
				return ManagedTextureID.ArcherCost;
			
			case UnitType.CrimsonFeathers:
				return ManagedTextureID.CrimsonFeatherCost;
			
			case UnitType.ArcherMonk:
			case UnitType.EliteArcherMonk:
				return ManagedTextureID.ArcherMonkCost;

			case UnitType.Cannon:
			case UnitType.EliteCannon:
				return ManagedTextureID.CannonCost;

			case UnitType.Cavalry:
			case UnitType.EliteCavalry:
				return ManagedTextureID.CavalryCost;
			
			case UnitType.NaginataCavalry:
			case UnitType.EliteNaginataCavalry:
				return ManagedTextureID.NaginataCavalryCost;
			
			case UnitType.Matchlock:
			case UnitType.EliteMatchlock:
				return ManagedTextureID.MatchlockCost;

			case UnitType.MatchlockMonk:
			case UnitType.EliteMatchlockMonk:
				return ManagedTextureID.MatchlockMonkCost;

			case UnitType.Ninja:
			case UnitType.EliteNinja:
				return ManagedTextureID.NinjasCost;
			
			case UnitType.Samurai:
			case UnitType.EliteSamurai:
				return ManagedTextureID.SamuraiCost;
	
			case UnitType.BlackDevils:
				return ManagedTextureID.BlackDevilCost;

			case UnitType.Yari:
			case UnitType.EliteYari:
				return ManagedTextureID.YariCost;

			case UnitType.NaginataMonk:
			case UnitType.EliteNaginataMonk:
				return ManagedTextureID.NaginataMonkCost;

			case UnitType.StoneTempleMonks:
				return ManagedTextureID.StoneTempleMonkCost;
	
			case UnitType.Ronin:
				return ManagedTextureID.RoninCost;
	
			case UnitType.Heimin:
				return ManagedTextureID.HeiminCost;
				
			case UnitType.Warbanner:
				return ManagedTextureID.WarbannerCost;
	
			case UnitType.Wardrum:
				return ManagedTextureID.WardrumCost;
		
			// Buildings come after the units and map to their own cost textures in the same way.
			case UnitType.Barracks:
				return ManagedTextureID.BarracksCost;
	
			case UnitType.Blacksmith:
				return ManagedTextureID.BlacksmithCost;
	
			case UnitType.Dojo:
				return ManagedTextureID.DojoCost;
	
			case UnitType.Market:
				return ManagedTextureID.MarketCost;
	
			case UnitType.Monastery:
				return ManagedTextureID.MonasteryCost;
	
			case UnitType.LumberCamp:
				return ManagedTextureID.LumbercampCost;
	
			case UnitType.Shrine:
				return ManagedTextureID.ShrineCost;
		}

		return ManagedTextureID.None;
	}

	/// <summary>
	/// Has the same cases as UnitCostIcon, mapped to action textures, plus HQ, General and
	/// SamuraiBodyguard; Watchtower and any other unlisted type give None.
	/// </summary>
	public static ManagedTextureID UnitAction(UnitType unitType)
	{
		switch (unitType)
		{
			case UnitType.Archer:
			case UnitType.EliteArcher:
				return ManagedTextureID.ArcherAction;
			
			case UnitType.CrimsonFeathers:
				return ManagedTextureID.CrimsonFeatherAction;
			
			case UnitType.ArcherMonk:
			case UnitType.EliteArcherMonk:
				return ManagedTextureID.ArcherMonkAction;

			case UnitType.Cannon:
			case UnitType.EliteCannon:
				return ManagedTextureID.CannonAction;

			case UnitType.Cavalry:
			case UnitType.EliteCavalry:
				return ManagedTextureID.CavalryAction;
			
			case UnitType.NaginataCavalry:
			case UnitType.EliteNaginataCavalry:
				return ManagedTextureID.NaginataCavalryAction;
			
			case UnitType.Matchlock:
			case UnitType.EliteMatchlock:
				return ManagedTextureID.MatchlockAction;

			case UnitType.MatchlockMonk:
			case UnitType.EliteMatchlockMonk:
				return ManagedTextureID.MatchlockMonkAction;

			case UnitType.Ninja:
			case UnitType.EliteNinja:
				return ManagedTextureID.NinjaAction;
			
			case UnitType.Samurai:
			case UnitType.EliteSamurai:
				return ManagedTextureID.SamuraiAction;
	
			case UnitType.BlackDevils:
				return ManagedTextureID.BlackDevilAction;

			case UnitType.Yari:
			case UnitType.EliteYari:
				return ManagedTextureID.YariAction;

			case UnitType.NaginataMonk:
			case UnitType.EliteNaginataMonk:
				return ManagedTextureID.NaginataMonkAction;

			case UnitType.StoneTempleMonks:
				return ManagedTextureID.StoneTempleMonkAction;
	
			case UnitType.Ronin:
				return ManagedTextureID.RoninAction;
	
			case UnitType.Heimin:
				return ManagedTextureID.HeiminAction;
				
			case UnitType.Warbanner:
				return ManagedTextureID.WarbannerAction;
	
			case UnitType.Wardrum:
				return ManagedTextureID.WardrumAction;
		
			case UnitType.Barracks:
				return ManagedTextureID.BarracksAction;
	
			case UnitType.Blacksmith:
				return ManagedTextureID.BlacksmithAction;
	
			case UnitType.Dojo:
				return ManagedTextureID.DojoAction;
	
			case UnitType.Market:
				return ManagedTextureID.MarketAction;
	
			case UnitType.Monastery:
				return ManagedTextureID.MonasteryAction;
	
			case UnitType.LumberCamp:
				return ManagedTextureID.LumbercampAction;
	
			case UnitType.Shrine:
				return ManagedTextureID.ShrineAction;
			
			case UnitType.HQ:
				return ManagedTextureID.HQAction;
		
			case UnitType.General:
				return ManagedTextureID.GeneralAction;
			
			// The bodyguard uses the guard action texture rather than one named after its type.
			case UnitType.SamuraiBodyguard:
				return ManagedTextureID.GuardAction;
		}

		return ManagedTextureID.None;
	}

	/// <summary>
	/// The side picks the switch: only Side.Left takes the first one, and every other Side value
	/// uses the second. A type missing from the chosen switch falls out to None, so a unit can have
	/// a marker on one side and none on the other.
	/// </summary>
	public static ManagedTextureID UnitObjectiveIcon(UnitType unitType, Side side)
	{
		if (side == Side.Left)
		{
			// The left side covers only samurai, shrine and naginata cavalry, with elite variants
			// where listed.
			switch (unitType)
			{
				case UnitType.Samurai:
				case UnitType.EliteSamurai:
					return ManagedTextureID.objective_left_samurai;
				
				// The shrine returns the same texture on both sides.
				case UnitType.Shrine:
					return ManagedTextureID.objective_right_shrine;

				case UnitType.NaginataCavalry:
				case UnitType.EliteNaginataCavalry:
					return ManagedTextureID.objective_left_cavalry;
			}
		}
		else
		{
			// Maps unit and building types to fourteen textures, including the HQ, the General and
			// the Watchtower.
			switch (unitType)
			{
				case UnitType.Archer:
				case UnitType.EliteArcher:
					return ManagedTextureID.objective_right_archer;

				case UnitType.ArcherMonk:
				case UnitType.EliteArcherMonk:
					return ManagedTextureID.objective_right_AMonk;
	
				case UnitType.Cannon:
				case UnitType.EliteCannon:
					return ManagedTextureID.objective_right_cannon;
	
				case UnitType.Cavalry:
				case UnitType.EliteCavalry:
					return ManagedTextureID.objective_right_cavalry;
	
				case UnitType.General:
					return ManagedTextureID.objective_right_general;
				
				case UnitType.Heimin:
					return ManagedTextureID.objective_right_heimin;
	
				case UnitType.HQ:
					return ManagedTextureID.objective_right_HQ;
	
				case UnitType.LumberCamp:
					return ManagedTextureID.objective_right_lumber;
	
				case UnitType.Market:
					return ManagedTextureID.objective_right_market;
		
				case UnitType.Ninja:
				case UnitType.EliteNinja:
					return ManagedTextureID.objective_right_ninja;
	
				case UnitType.Samurai:
				case UnitType.EliteSamurai:
					return ManagedTextureID.objective_right_samurai;
				
				case UnitType.Shrine:
					return ManagedTextureID.objective_right_shrine;
	
				case UnitType.Watchtower:
					return ManagedTextureID.objective_right_watchtower;
	
				case UnitType.Yari:
				case UnitType.EliteYari:
					return ManagedTextureID.objective_right_yari;	
			}
		}

		// Reached by any type that the selected switch does not list.
		return ManagedTextureID.None;
	}
}
