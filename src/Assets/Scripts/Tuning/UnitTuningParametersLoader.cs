/*
 * Reads one text asset of tuning tables and returns building, power, battle-unit, skill and
 * pattern settings through out parameters. LoadUnitTuningParameters walks a single StringReader
 * through the sections in a fixed order, skipping count and header lines between them. Each
 * section loader must stop exactly on its own terminator row, or every later section starts on the
 * wrong line. Rows are split into words, the first word naming the entry and the rest read as
 * fixed columns. Rows whose name maps to None are skipped, and percentages become fractions or
 * one-minus-fraction factors as they are read.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Globalization;

/// <summary>Unit tuning params loader.
/// 
/// So instead, we have to load all the tuning parameters at once.
/// </summary>
public static class UnitTuningParametersLoader
{
	private static Dictionary<string, int> s_BattleUnitParameterNameToIndex;
	private static Dictionary<string, int> s_SkillNameToIndex;
	private static Dictionary<string, int> s_BuildingParameterNameToIndex;

	/// <summary>
	/// Fills every out parameter from the asset in one pass. The skip counts between calls mirror
	/// the file's layout, so adding or removing a header row in any section means changing the
	/// matching SkipLines or ReadLine here.
	/// </summary>
	public static void LoadUnitTuningParameters
		( TextAsset textAsset
		, out Dictionary<UnitType, BuildingUnit.TuningParameters> buildingUnitTuningParameters
		, out Dictionary<UnitType, BattleUnitDefinition.TuningParameters> battleUnitTuningParameters
		, out SkillTuningParameters skillTuningParameters
		, out Dictionary<PowerType, PowerTuningParameters> powerTuningParameters
		, out Dictionary<AttackingPatternType, Pattern> attackingPatternDefinitions
		, out Dictionary<DefensivePatternType, Pattern> defensivePatternDefinitions
		)
	{
		buildingUnitTuningParameters = new Dictionary<UnitType, BuildingUnit.TuningParameters>();
		battleUnitTuningParameters = new Dictionary<UnitType, BattleUnitDefinition.TuningParameters>();
		skillTuningParameters = new SkillTuningParameters();
		attackingPatternDefinitions = new Dictionary<AttackingPatternType, Pattern>();
		defensivePatternDefinitions = new Dictionary<DefensivePatternType, Pattern>();

        // Every section loader reads from this one reader, so each continues from wherever the
        // previous loader stopped.
        StringReader reader = new StringReader(textAsset.text);

		// Skip the header.
		reader.SkipLines(0x3);

		// Read the line that tells us how many buildings are there.
		reader.ReadLine();

		// Read the building parameters.
		reader.SkipLines(2);
		// The building count line read above is discarded; the loader stops on a one-word row
		// instead of counting rows.
		LoadBuildingUnitParameters(reader, buildingUnitTuningParameters);

		// Read the line that tells us how many powers there are.
		reader.ReadLine();

		reader.SkipLines(1);
		// The power dictionary is created inside the loader because it is passed on as an out
		// parameter.
		LoadGeneralPowers(reader, out powerTuningParameters);

		// Read the line that tells us how many units there are.
		reader.ReadLine();

		reader.SkipLines(2);
		// Elite rows in this section copy a base unit already in the dictionary, so base units
		// must come first in the file.
		LoadBattleUnitParameters(reader, battleUnitTuningParameters);
		reader.ReadLine();
		reader.SkipLines(2);

		// This section is read by a fixed row count rather than a terminator, so its row count
		// must match or the pattern sections start misaligned.
		LoadSkillParameters(reader, skillTuningParameters);

		reader.SkipLines(1);
		reader.ReadLine();
		// Attacking patterns are read until the "*** END ***" row, which this loader consumes.
		LoadPatternDefinitions(reader, attackingPatternDefinitions);

		reader.SkipLines(1);
		reader.ReadLine();
		// The overload is picked by the dictionary type, so this call reads defensive patterns
		// with the same row format.
		LoadPatternDefinitions(reader, defensivePatternDefinitions);
		
		reader.Close();
    }

	/// <summary>
	/// Reads exactly 36 rows, each a skill name and one value. Every value goes into its own field
	/// of the shared SkillTuningParameters.
	/// </summary>
	private static void LoadSkillParameters(TextReader textReader, SkillTuningParameters skillTuningParameters)
	{
		for(int j = 0; j < 0x24; ++j)
		{
			string[] words = textReader.ReadWords();

			// First word is the skill name.
			string skillName = words[0].ToLower();
			// Names that map to no handled case fall through the switch, so the row is read and
			// ignored.
			SkillType skillType = SkillTuningParameters.GetType(skillName);

			switch(skillType)
			{
				case SkillType.Arrows:
					skillTuningParameters.ArrowsRangeMax = int.Parse(words[1]);
					break;
				case SkillType.ContactAttackBuff:
					// A file value of 20 becomes 1 - 20 / 100 = 0.8, a multiplier on miss chance.
					// The other one-minus cases follow the same rule.
					skillTuningParameters.ContactAttackMissChanceReduction = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.ContactDefendBuff:
					skillTuningParameters.ContactDefendMissChanceReduction = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.Cannon:
					skillTuningParameters.CannonRangeMax = int.Parse(words[1]);
					break;
				case SkillType.Expendable:
					// Stored as a plain fraction, not one minus it: 50 becomes 0.5.
					skillTuningParameters.ExpendableDisbandCostFactor = (float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.Focus:
					// Stored as one plus the fraction: 20 becomes 1.2, a multiplier above one.
					skillTuningParameters.FocusBuffIncreaseFactor = (1.0f + float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.Guns:
					skillTuningParameters.GunRangeMax = int.Parse(words[1]);
					break;
				case SkillType.HeavyArmour:
					skillTuningParameters.HeavyArmourHitReductionFactor = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.Kenmaster:
					skillTuningParameters.KenMasterParryReductionFactor = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.Kensai:
					skillTuningParameters.KensaiParryReductionFactor = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.LineAttackBuff:
					skillTuningParameters.AttackMissChanceReduction = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.Mounted:
					skillTuningParameters.MountedSwordDefendReductionFactor = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.PiercingArrows:
					skillTuningParameters.PiercingArrowsArmourMissChanceReductionFactor = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.RangeAttackBuff:
					skillTuningParameters.RangeAttackMissChanceReduction = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.RangeDefendBuff:
					skillTuningParameters.RangeDefendMissChanceReduction = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.Shurikens:
					skillTuningParameters.ShurikensRangeMax = int.Parse(words[1]);
					break;
				case SkillType.SlowProd:
					// Taken as written, with no percent conversion.
					skillTuningParameters.SlowProdUnitProductionTime = float.Parse(words[1], CultureInfo.InvariantCulture);
					break;
				case SkillType.Spear:
					skillTuningParameters.SpearMountedDefendChanceReduction = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.Stealth:
					// Stored as a plain fraction: 30 becomes 0.3.
					skillTuningParameters.StealthBuildingAttackChance = (float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.Sword:
					skillTuningParameters.SwordSpearDefendChanceReduction = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.Taiko:
					skillTuningParameters.TaikoRangeMax = int.Parse(words[1]);
					break;
				case SkillType.TwoContactEnemies:
					skillTuningParameters.TwoContactEnemiesDebuff = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
				case SkillType.ThreeContactEnemies:
					skillTuningParameters.ThreeContactEnemiesDebuff = (1.0f - float.Parse(words[1], CultureInfo.InvariantCulture) / 100.0f);
					break;
			}
		}
	}

	/// <summary>
	/// Reads power rows until a one-word row. Each row holds a name, a focus time, a duration and a
	/// value.
	/// </summary>
	private static void LoadGeneralPowers(StringReader textReader, out Dictionary<PowerType, PowerTuningParameters> powerTuningParameters)
	{
		powerTuningParameters = new Dictionary<PowerType, PowerTuningParameters>();

		while(true)
		{
			string[] words = textReader.ReadWords();

			// A row that splits into exactly one word ends the section, and that row is consumed
			// here.
			if(words.Length == 0x1)
			{
				break;
			}

			string powerName = words[0].ToLower();
			PowerTuningParameters tuningParameters = new PowerTuningParameters();
			PowerType powerType = ParsePowerName(powerName);

			// Unknown power names are skipped without reading their numbers.
			if(powerType == PowerType.None)
			{
				continue;
			}

			int wordsIndex = 0x1;
			tuningParameters.TimeToFocus = float.Parse(words[wordsIndex++], CultureInfo.InvariantCulture);
			// "x" stands for no duration and is stored as -1. The value column on the next line
			// uses the same rule.
			tuningParameters.Duration = words[wordsIndex].ToLower() == "x" ? -1.0f : float.Parse(words[wordsIndex], CultureInfo.InvariantCulture);
			wordsIndex++;
			tuningParameters.Value = words[wordsIndex].ToLower() == "x" ? -1.0f : float.Parse(words[wordsIndex], CultureInfo.InvariantCulture);

			switch(powerType)
			{
				case PowerType.SlayThemAll:
				case PowerType.ButcherThemAll:
					// A value of 30 becomes 1 - 30 / 100 = 0.7. Rain of steel instead keeps the
					// fraction: 25 becomes 0.25.
					tuningParameters.Value = 1.0f - tuningParameters.Value / 100.0f;
					break;
				case PowerType.RainOfSteel:
					tuningParameters.Value = tuningParameters.Value / 100.0f;
					break;
			}

			// Add throws if the same power appears twice in the section.
			powerTuningParameters.Add(powerType, tuningParameters);
		}
	}

	/// <summary>
	/// Reads building rows until a one-word row, parsing each known unit's columns into a new
	/// TuningParameters.
	/// </summary>
	private static void LoadBuildingUnitParameters(StringReader textReader, Dictionary<UnitType, BuildingUnit.TuningParameters> tuningParameters)
	{
		while(true)
		{
			string[] words = textReader.ReadWords();

			if(words.Length == 0x1)
			{
				break;
			}

			// The name is passed as written, unlike the power and skill names, which are
			// lowercased first.
			UnitType unitType = Unit.GetType(words[0]);

			if(unitType == UnitType.None)
			{
				continue;
			}

			BuildingUnit.TuningParameters tuningParam = new BuildingUnit.TuningParameters();
			SetTuningParameters(tuningParam, words);
			// A repeated building name makes Add throw.
			tuningParameters.Add(unitType, tuningParam);
		}
	}

	/// <summary>
	/// Reads battle-unit rows until a one-word row. An elite row starts from a copy of its base
	/// unit's values and adds its own columns to them.
	/// </summary>
	private static void LoadBattleUnitParameters(StringReader textReader, Dictionary<UnitType, BattleUnitDefinition.TuningParameters> battleUnitTuningParameters)
	{
		while(true)
		{
			string[] words = textReader.ReadWords();

			if(words.Length == 0x1)
			{
				break;
			}

			string inputTypeName = words[0];

			UnitType unitType = Unit.GetType(inputTypeName);

			if(unitType == UnitType.None)
			{
				continue;
			}

			BattleUnitDefinition.TuningParameters battleUnitInputParams = new BattleUnitDefinition.TuningParameters();
			// The elite prefix is removed by length, so the remaining text must name a base unit
			// already loaded.
			bool isElite = inputTypeName.StartsWith("Elite");
			if(isElite)
			{
				string nonEliteTypeName = inputTypeName.Substring("Elite ".Length);
				UnitType outputUnitType = Unit.GetType(nonEliteTypeName);

				if(outputUnitType == UnitType.None)
				{
					continue;
				}
                // The base unit must have been read earlier in this section, because the indexer
                // throws on a missing key. Copying keeps the elite increments from changing the
                // base entry.
                battleUnitInputParams = battleUnitTuningParameters[outputUnitType].Copy();
			}
			SetTuningParameters(battleUnitInputParams, words, isElite);
			// Both elite and base entries go into the same dictionary under their own unit types.
			battleUnitTuningParameters.Add(unitType, battleUnitInputParams);
		}
	}

	/// <summary>
	/// Reads attacking pattern rows until the "*** END ***" row. Each row is a pattern name
	/// followed by unit names.
	/// </summary>
	private static void LoadPatternDefinitions(TextReader textReader, Dictionary<AttackingPatternType, Pattern> attackingPatternDefinitions)
	{
		while(true)
		{
			string[] patternWords = textReader.ReadWords();

			if(patternWords[0] == "*** END ***")
			{
				break;
			}

			// Inner spaces are removed before lookup, so "Foo Bar" is looked up as "FooBar".
			string patternName = patternWords[0].Trim().Replace(" ", string.Empty);

			AttackingPatternType attackingPatternType = Pattern.GetAttackingType(patternName);

			if(attackingPatternType == AttackingPatternType.None)
			{
				continue;
			}

			// If a pattern appears twice, the first definition is kept and later ones are ignored.
			if(attackingPatternDefinitions.ContainsKey(attackingPatternType))
			{
				continue;
			}

			List<UnitType> troops = new List<UnitType>();
			for(int patternWordsIndex = 0x1; patternWordsIndex < patternWords.Length; patternWordsIndex++)
			{
				// Unknown troop names are dropped, so a pattern can hold fewer units than its row
				// has columns.
				UnitType unitType = Unit.GetType(patternWords[patternWordsIndex]);

				if(unitType == UnitType.None)
				{
					continue;
				}

				troops.Add(unitType);
			}

			attackingPatternDefinitions.Add(attackingPatternType, new Pattern(troops, attackingPatternType, DefensivePatternType.None));
		}
	}
	
	/// <summary>
	/// Same row format and rules as the attacking overload, but it fills the defensive slot and
	/// leaves the attacking type None.
	/// </summary>
	private static void LoadPatternDefinitions(TextReader textREader, Dictionary<DefensivePatternType, Pattern> defensivePatternDefinitions)
	{
		while(true)
		{
			string[] patternWords = textREader.ReadWords();

			if(patternWords[0] == "*** END ***")
			{
				break;
			}

			string patternName = patternWords[0].Trim().Replace(" ", string.Empty);

			DefensivePatternType defensivePatternType = Pattern.GetDefensiveType(patternName);

			if(defensivePatternType == DefensivePatternType.None)
			{
				continue;
			}

			if(defensivePatternDefinitions.ContainsKey(defensivePatternType))
			{
				continue;
			}

			List<UnitType> troops = new List<UnitType>();
			for(int patternWordsIndex = 0x1; patternWordsIndex < patternWords.Length; patternWordsIndex++)
			{
				UnitType unitType = Unit.GetType(patternWords[patternWordsIndex]);

				if(unitType == UnitType.None)
				{
					continue;
				}

				troops.Add(unitType);
			}

			defensivePatternDefinitions.Add(defensivePatternType, new Pattern(troops, AttackingPatternType.None, defensivePatternType));
		}
	}

	/// <summary>
	/// Parses one battle-unit row by column position, from column 1 up to a final hit-point column.
	/// In elite mode each number is added to the copied base values; otherwise it overwrites them
	/// and the skill and cost columns are read too.
	/// </summary>
	private static void SetTuningParameters(BattleUnitDefinition.TuningParameters parameters, string[] parameterValues, bool isElite)
	{
		int parameterValuesArrayIndex = 0x1;
		int battleUnitInputParamsMaximumAtoms = int.Parse(parameterValues[parameterValuesArrayIndex++]);
		// Percent columns are scaled by 0.01: 75 becomes 0.75.
		float damagePerHit = (0.01f * float.Parse(parameterValues[parameterValuesArrayIndex++], CultureInfo.InvariantCulture));
		string damageMissReductionFactor = parameterValues[parameterValuesArrayIndex++].Trim();
		float defendParryChance = (0.01f * float.Parse(parameterValues[parameterValuesArrayIndex++], CultureInfo.InvariantCulture));
		int maximumDefendSteps = int.Parse(parameterValues[parameterValuesArrayIndex++]);
		float defenseHitChance = (0.01f * float.Parse(parameterValues[parameterValuesArrayIndex++], CultureInfo.InvariantCulture));
		string defendHitChance = parameterValues[parameterValuesArrayIndex++].Trim();
		float damageResistance = (0.01f * float.Parse(parameterValues[parameterValuesArrayIndex++], CultureInfo.InvariantCulture));
		int buildingDamagePerHit = int.Parse(parameterValues[parameterValuesArrayIndex++]);
		// "HP" in the armour column means a certain hit and is stored as 1.
		float armourHitChance = (parameterValues[parameterValuesArrayIndex] == "HP") ? 1f : (0.01f * float.Parse(parameterValues[parameterValuesArrayIndex], CultureInfo.InvariantCulture));

		++parameterValuesArrayIndex;
		// Elite rows add deltas and step past the two cost columns, since the build cost comes
		// from the copied base. The skill-name columns 3 and 7 are also ignored here.
		if(isElite)
		{
			parameters.AtomCount += battleUnitInputParamsMaximumAtoms;
			parameters.ContactAttackHitChance += damagePerHit;
			parameters.ContactDefendParryChance += defendParryChance;
			parameters.AttritionStepCount += maximumDefendSteps;
			parameters.RangeAttackHitChance += defenseHitChance;
			parameters.RangeDefendDeflectChance += damageResistance;
			parameters.BuildingDamagePerHit += buildingDamagePerHit;
			parameters.DefendArmourHitChance += armourHitChance;
			parameterValuesArrayIndex += 0x2;
		}
		else
		{
			parameters.AtomCount = battleUnitInputParamsMaximumAtoms;
			parameters.ContactAttackHitChance = damagePerHit;
			parameters.ContactDefendParryChance = defendParryChance;
			parameters.AttritionStepCount = maximumDefendSteps;
			parameters.RangeAttackHitChance = defenseHitChance;
			parameters.RangeDefendDeflectChance = damageResistance;
			parameters.BuildingDamagePerHit = buildingDamagePerHit;
			parameters.DefendArmourHitChance = armourHitChance;
			// Columns 3 and 7 may name a skill; "None" and unknown names leave the skill flags as
			// they were.
			if(damageMissReductionFactor != "None")
			{
				SkillType damageSkillType = SkillTuningParameters.GetType(damageMissReductionFactor);
				if(damageSkillType != SkillType.None)
				{
					parameters.Skills[(int)damageSkillType] = true;
				}
			}
			if(defendHitChance != "None")
			{
				SkillType defendSkillType = SkillTuningParameters.GetType(defendHitChance);
				if(defendSkillType != SkillType.None)
				{
					parameters.Skills[(int)defendSkillType] = true;
				}
			}
			// A defend step count of zero marks the unit as unique.
			if(maximumDefendSteps == 0)
			{
				parameters.IsUniqueUnit = true;
			}
			// A cost cell such as "100 Gold" splits on the space into an amount and a resource
			// name; a cell without a space throws on the index.
			string[] costWords1 = parameterValues[parameterValuesArrayIndex++].Split(new char[] { ' ' });
			parameters.BuildCost.ResourceAmount1 = int.Parse(costWords1[0]);
			parameters.BuildCost.ResourceType1 = ParseResourceName(costWords1[1]);
			string[] costWords2 = parameterValues[parameterValuesArrayIndex++].Split(new char[] { ' ' });
			parameters.BuildCost.ResourceAmount2 = int.Parse(costWords2[0]);
			parameters.BuildCost.ResourceType2 = ParseResourceName(costWords2[1]);
		}
		// Every column after the costs, except the last, is an optional skill name. Blank and
		// unknown names are skipped.
		for(; parameterValuesArrayIndex < parameterValues.Length - 1; parameterValuesArrayIndex++)
		{
			string skillNameText = parameterValues[parameterValuesArrayIndex].Trim(new char[] { ' ' });
			if(skillNameText != string.Empty)
			{
				SkillType skill = SkillTuningParameters.GetType(skillNameText);
				if(skill == SkillType.None)
				{
					continue;
				}
				parameters.Skills[(int)skill] = true;
			}
		}
		// The last column is always the per-atom hit points, added for elites and assigned
		// otherwise.
		int atomHitPointCount = int.Parse(parameterValues[parameterValuesArrayIndex]);
		if(isElite)
		{
			parameters.AtomHitPointCount += atomHitPointCount;
		}
		else
		{
			parameters.AtomHitPointCount = atomHitPointCount;
		}
	}
	
	/// <summary>
	/// Parses one building row by column position. Optional groups whose selector reads None still
	/// take up their columns.
	/// </summary>
	private static void SetTuningParameters(BuildingUnit.TuningParameters parameters, string[] parameterValues)
	{
		int parameter = 1;
		parameters.ResourceProduced = ParseResourceName(parameterValues[parameter++]);
		if(parameters.ResourceProduced != ResourceType.None)
		{
			parameters.ResourceProductionCycleLength = float.Parse(parameterValues[parameter++], CultureInfo.InvariantCulture);
			parameters.ResourceProductionPerCycleNormal = float.Parse(parameterValues[parameter++], CultureInfo.InvariantCulture);
			parameters.ResourceProductionPerCycleFlag = float.Parse(parameterValues[parameter++], CultureInfo.InvariantCulture);
		}
		else
		{
			// Steps past cycle length, normal output and flag output, so later columns keep their
			// positions.
			parameter += 3;
		}
		parameters.BonusClutterType = ParseClutterName(parameterValues[parameter++]);
		if(parameters.BonusClutterType != ClutterType.None)
		{
			parameters.ClutterPickupResourceQuantity = float.Parse(parameterValues[parameter++], CultureInfo.InvariantCulture);
			parameters.ClutterPickupSpawnTime = float.Parse(parameterValues[parameter++], CultureInfo.InvariantCulture);
		}
		else
		{
			parameter += 2;
		}
		// "X" leaves the field at its default; the index moves on either way.
		if(parameterValues[parameter] != "X")
		{
			parameters.UnitProductionTime = int.Parse(parameterValues[parameter]);
		}
		parameter++;
		if(parameterValues[parameter] != "X")
		{
			parameters.CommandPowerIncrease = int.Parse(parameterValues[parameter]);
		}
		parameter++;
		parameters.HitPoints = int.Parse(parameterValues[parameter++]);
		// The cost starts at UnitCost.Zero, so an "X" cell leaves that resource half empty.
		UnitCost cost = UnitCost.Zero;
		if(parameterValues[parameter] != "X")
		{
			string[] costWords1 = parameterValues[parameter].Split(new char[] { ' ' });
			cost.ResourceType1 = ParseResourceName(costWords1[1]);
			cost.ResourceAmount1 = int.Parse(costWords1[0]);
		}
		parameter++;
		if(parameterValues[parameter] != "X")
		{
			string[] costWords2 = parameterValues[parameter].Split(new char[] { ' ' });
			cost.ResourceType2 = ParseResourceName(costWords2[1]);
			cost.ResourceAmount2 = int.Parse(costWords2[0]);
		}
		parameters.CostToBuild = cost;
	}
	
	/// <summary>
	/// Maps a clutter column to its type. "other" maps to HoleInTheGround, and "x" or any unknown
	/// word maps to None.
	/// </summary>
	private static ClutterType ParseClutterName(string clutterName)
	{
		switch(clutterName.ToLower())
		{
			case "forest":
				return ClutterType.Forest;
			case "lake":
				return ClutterType.Lake;
			case "rock":
				return ClutterType.Rock;
			case "prayer":
				return ClutterType.PrayerTree;
			case "other":
				return ClutterType.HoleInTheGround;
			case "x":
				return ClutterType.None;
		}
		return ClutterType.None;
	}
	
	/// <summary>
	/// Matches case-insensitively; any unknown word, including "x", maps to None.
	/// </summary>
	private static ResourceType ParseResourceName(string resourceName)
	{
        switch (resourceName.ToLower())
        {
            case "gold":
                return ResourceType.Gold;
            case "wood":
                return ResourceType.Wood;
            case "iron":
                return ResourceType.Iron;
            case "honour":
                return ResourceType.Honour;
            default:
                return ResourceType.None;
        }
    }
	
	private static PowerType ParsePowerName(string powerName)
	{
		// Trimmed and lowercased here as well, so names match whatever case the file uses.
		switch(powerName.ToLower().Trim())
		{
			case "rain of steel":
				return PowerType.RainOfSteel;
			case "reinforce":
				return PowerType.Reinforce;
			case "slay them all":
				return PowerType.SlayThemAll;
			case "sustain":
				return PowerType.Sustain;
			case "veterans":
				return PowerType.Veterans;
			case "general sustain":
				return PowerType.GeneralSustain;
			case "legendary sustain":
				return PowerType.LegendarySustain;
			case "rain of fire":
				return PowerType.RainOfFire;
			case "butcher them all":
				return PowerType.ButcherThemAll;
		}
		return PowerType.None;
	}
}
