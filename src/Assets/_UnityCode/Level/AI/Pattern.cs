using System;
using System.Collections.Generic;

/// <summary>
/// A group of battle units the AI deploys together, as defined in the unit tuning parameters.
/// A pattern is either attacking or defensive; the other type is None.
/// </summary>
public class Pattern
{
	public const int BaseWeight = 4;  // the number of entries a pattern gets in the AI's random selection when nothing favours it
	public const int MaxWeight = 12;

	private readonly List<UnitType> m_units;

	public Pattern(List<UnitType> units, AttackingPatternType attackingType, DefensivePatternType defensiveType)
	{
		m_units = new List<UnitType>(units);
		AttackingType = attackingType;
		DefensiveType = defensiveType;
		Weight = BaseWeight;
	}

	#region Accessors

	public AttackingPatternType AttackingType
	{
		get;
		private set;
	}

	public DefensivePatternType DefensiveType
	{
		get;
		private set;
	}

	public List<UnitType> Units
	{
		get { return m_units; }
	}

	public int Weight
	{
		get;
		private set;
	}

	#endregion

	#region public methods

	/// <summary>
	/// Parses an attacking pattern name as written in the tuning parameters (without spaces) or a level's AIDirector.
	/// </summary>
	/// <returns>The pattern type; AttackingPatternType.None if the name is unknown.</returns>
	public static AttackingPatternType GetAttackingType(string name)
	{
		if (string.IsNullOrEmpty(name) || !Enum.IsDefined(typeof(AttackingPatternType), name))
		{
			return AttackingPatternType.None;
		}
		return (AttackingPatternType)Enum.Parse(typeof(AttackingPatternType), name);
	}

	/// <summary>
	/// Parses a defensive pattern name as written in the tuning parameters (without spaces) or a level's AIDirector.
	/// </summary>
	/// <returns>The pattern type; DefensivePatternType.None if the name is unknown.</returns>
	public static DefensivePatternType GetDefensiveType(string name)
	{
		if (string.IsNullOrEmpty(name) || !Enum.IsDefined(typeof(DefensivePatternType), name))
		{
			return DefensivePatternType.None;
		}
		return (DefensivePatternType)Enum.Parse(typeof(DefensivePatternType), name);
	}

	public Pattern Copy()
	{
		Pattern copy = new Pattern(m_units, AttackingType, DefensiveType);
		copy.Weight = Weight;
		return copy;
	}

	/// <summary>
	/// The enemy deployed a unit: a pattern holding units that counter it becomes more likely to be chosen,
	/// any other pattern drifts back towards its base weight.
	/// </summary>
	public void RecalculateWeight(UnitType enemyUnitType)
	{
		if (!Unit.IsBattleUnit(enemyUnitType))
		{
			return;
		}

		int counters = 0;
		foreach (UnitType unitType in m_units)
		{
			if (Counters(unitType, enemyUnitType))
			{
				counters++;
			}
		}

		if (counters > 0)
		{
			Weight = Math.Min(Weight + counters, MaxWeight);
		}
		else if (Weight > BaseWeight)
		{
			Weight--;
		}
	}

	#endregion

	#region private methods

	/// <summary>
	/// Returns true if the unit wins the weapon triangle against the enemy: spear beats mounted, sword beats spear,
	/// mounted beats sword.
	/// </summary>
	private static bool Counters(UnitType unitType, UnitType enemyType)
	{
		return BattleUnit.HasSkill(unitType, SkillType.Spear) && BattleUnit.HasSkill(enemyType, SkillType.Mounted)
			|| BattleUnit.HasSkill(unitType, SkillType.Sword) && BattleUnit.HasSkill(enemyType, SkillType.Spear)
			|| BattleUnit.HasSkill(unitType, SkillType.Mounted) && BattleUnit.HasSkill(enemyType, SkillType.Sword);
	}

	#endregion
}
