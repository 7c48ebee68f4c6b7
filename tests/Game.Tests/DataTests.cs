/*
 * These tests load the shipped data files through Resources.Load and pass them to the game's own
 * loaders: LanguageManager for text, UnitTuningParametersLoader for tuning, UpgradesCatalog for
 * upgrades, plus the level's DynamicAudioSystem and Main's level lists. Each test calls Play.Start
 * before it loads anything. Most checks walk an enum and require an entry for each value except
 * None, then pin a few known values. The xUnit "Engine" collection keeps these tests from running
 * in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Reads the data files of src/Assets/Resources with the game's own loaders, as LevelBase and Main hand them
// the TextAssets of GameTuningValues.
[Collection("Engine")]
public class DataTests
{
    /// <summary>
    /// Unity's Resources.Load returns null for a name it cannot find. The NotNull assertion turns a
    /// missing or misnamed data file into a failure here, not a NullReferenceException inside a
    /// loader.
    /// </summary>
    private static TextAsset Load(string name)
    {
        TextAsset asset = (TextAsset)Resources.Load(name, typeof(TextAsset));
        Assert.NotNull(asset);
        return asset;
    }

    /// <summary>
    /// Builds a manager for one language, then loads the game text file and the story strings into
    /// it. Each loader reports success as a bool, and both must succeed. onChanged may be null when
    /// a test does not watch language changes.
    /// </summary>
    private static LanguageManager LoadLanguages(Language language, string gameTextFile, LanguageManager.OnLanguageChanged onChanged)
    {
        LanguageManager languageManager = new LanguageManager(language, onChanged);
        Assert.True(languageManager.LoadLocalizedGameTextStrings(Load(gameTextFile)));
        Assert.True(languageManager.LoadLocalizedStoryStrings(Load("LocalizedStoryStrings")));
        return languageManager;
    }

    [Fact]
    public void EveryStringAndLetterResolvesInEveryLanguageAndFormats()
    {
        Play.Start(null);
        const string gameTextFile = "LocalizedStringsPCMac";
        // International is what LevelBase starts with when the profile has no language yet
        foreach (Language language in new[] { Language.International, Language.English, Language.French, Language.German, Language.Italian, Language.Spanish })
        {
            // A fresh manager per language, so no text loaded for an earlier language can satisfy
            // a later one.
            LanguageManager languageManager = LoadLanguages(language, gameTextFile, null);
            // Every id except None must resolve to something other than the "<Missing String>"
            // text. The message names the file, the language and the id, so a failure points
            // straight at the missing entry.
            foreach (LocalizedStringID id in Enum.GetValues(typeof(LocalizedStringID)))
            {
                if (id != LocalizedStringID.None)
                {
                    Assert.True(languageManager.GetLocalizedString(id) != "<Missing String>", gameTextFile + " " + language + " " + id);
                }
            }
            // Story ids go through the GetLocalizedString overload for LocalizedStoryStringID and
            // face the same check.
            foreach (LocalizedStoryStringID id in Enum.GetValues(typeof(LocalizedStoryStringID)))
            {
                if (id != LocalizedStoryStringID.None)
                {
                    Assert.True(languageManager.GetLocalizedString(id) != "<Missing String>", language + " " + id);
                }
            }

            // The strings the callers string.Format
            Assert.Contains("1234", string.Format(languageManager.GetLocalizedString(LocalizedStringID.BestScore), 1234));
            // string.Format throws a FormatException when a translation uses a placeholder index
            // the caller does not supply. Contains checks that the argument really appears in the
            // text.
            Assert.Contains("42", string.Format(languageManager.GetLocalizedString(LocalizedStringID.Experience_Points), 42));
            // Both arguments must appear, so the translation needs both {0} and {1}. For example,
            // 900 and 700 must each show up in the result.
            string improved = string.Format(languageManager.GetLocalizedString(LocalizedStringID.ImprovedBestScore), 900, 700);
            Assert.True(improved.Contains("900") && improved.Contains("700"), improved);
            // Same two-argument check with string arguments, as in a purchase confirmation.
            string confirm = string.Format(languageManager.GetLocalizedString(LocalizedStringID.ConfirmTransaction), "500 EXP", "USD 0.49");
            Assert.True(confirm.Contains("500 EXP") && confirm.Contains("USD 0.49"), confirm);
        }
    }

    [Fact]
    public void ChoosingAnotherLanguageSwitchesTheTextButNotTheCredits()
    {
        Play.Start(null);
        // Counts the calls of the change callback passed to the manager.
        int changes = 0;
        LanguageManager languageManager = LoadLanguages(Language.English, "LocalizedStringsPCMac", () => changes++);
        string english = languageManager.GetLocalizedString(LocalizedStringID.Victory);

        // Setting Language should reload the text and call the callback exactly once, as checked
        // below.
        languageManager.Language = Language.French;

        Assert.Equal(1, changes);
        Assert.NotEqual(english, languageManager.GetLocalizedString(LocalizedStringID.Victory));
        // The English text read before the switch stays reachable through
        // GetNonLocalizedEnglishString, even with French active.
        Assert.Equal(english, languageManager.GetNonLocalizedEnglishString(LocalizedStringID.Victory));
        // The credits text is the same from the manager switched to French and from a new German
        // manager.
        Assert.Equal(languageManager.GetNonLocalizedEnglishString(LocalizedStringID.PC_Text_Credits_Text), LoadLanguages(Language.German, "LocalizedStringsPCMac", null).GetNonLocalizedEnglishString(LocalizedStringID.PC_Text_Credits_Text));
    }

    // The tuning as the shipped file gives it, with a pattern line of a name the game does not know in each
    // pattern table: the loader drops those lines.
    [Fact]
    public void TuningGivesEveryUnitBuildingPowerAndPatternTheBattleAsksFor()
    {
        // Directory.CreateDirectory also returns an existing folder, so the folder Play.Start
        // names becomes Host.ResourcesRoot. The modified tuning file is written there.
        Host.ResourcesRoot = Directory.CreateDirectory(Play.Start(null)).FullName;
        // Adds one line with an unknown pattern name under each pattern table header. The Replace
        // calls match "\n" only, so a file with other line endings would be left unchanged.
        string tuning = File.ReadAllText(Path.Combine(Play.ResourcesFolder, "TuningParameters.txt"))
            .Replace("Attacking patterns\n", "Attacking patterns\nPhalanx Of Doom,Samurai\n")
            .Replace("Defensive patterns\n", "Defensive patterns\nTurtle Shell,Yari\n");
        // Confirms that the defensive-table replacement actually took place, so the test does not
        // silently run on the unmodified file.
        Assert.Contains("Turtle Shell", tuning);
        File.WriteAllText(Path.Combine(Host.ResourcesRoot, "TuningParameters.txt"), tuning);
        Dictionary<UnitType, BuildingUnit.TuningParameters> buildings;
        Dictionary<UnitType, BattleUnitDefinition.TuningParameters> units;
        SkillTuningParameters skills;
        Dictionary<PowerType, PowerTuningParameters> powers;
        Dictionary<AttackingPatternType, Pattern> attacking;
        Dictionary<DefensivePatternType, Pattern> defensive;
        // One call fills all six tables from the TextAsset.
        UnitTuningParametersLoader.LoadUnitTuningParameters(Load("TuningParameters"), out buildings, out units, out skills, out powers, out attacking, out defensive);

        // Indexing a dictionary throws when the key is missing, so looking up each type already
        // checks that the type is present.
        foreach (UnitType type in Enum.GetValues(typeof(UnitType)))
        {
            if (Unit.IsBuildingUnit(type))
            {
                Assert.True(buildings[type].HitPoints > 0, type.ToString());
            }
            else if (Unit.IsBattleUnit(type))
            {
                BattleUnitDefinition.TuningParameters unit = units[type];
                // InRange is inclusive: from one to four atoms.
                Assert.InRange(unit.AtomCount, 1, 4);  // BattleUnit holds four atoms
                Assert.True(unit.AtomHitPointCount >= 1, type.ToString());
                bool fights = unit.ContactAttackHitChance > 0 || unit.RangeAttackHitChance > 0;
                // Warbanner and Wardrum are the only battle units allowed to have no contact and
                // no range hit chance.
                Assert.True(fights || type == UnitType.Warbanner || type == UnitType.Wardrum, type.ToString());
            }
        }
        foreach (PowerType power in Enum.GetValues(typeof(PowerType)))
        {
            // The || short-circuits, so powers is never indexed with None.
            Assert.True(power == PowerType.None || powers[power].TimeToFocus > 0, power.ToString());
        }
        foreach (AttackingPatternType pattern in Enum.GetValues(typeof(AttackingPatternType)))
        {
            Assert.True(pattern == AttackingPatternType.None || attacking[pattern].Units.Count > 0, pattern.ToString());
        }
        foreach (DefensivePatternType pattern in Enum.GetValues(typeof(DefensivePatternType)))
        {
            Assert.True(pattern == DefensivePatternType.None || defensive[pattern].Units.Count > 0, pattern.ToString());
        }

        // Resource buildings produce what their upgrades enhance; units cost what the buildings produce
        Assert.Equal(ResourceType.Gold, buildings[UnitType.Market].ResourceProduced);
        Assert.Equal(ResourceType.Wood, buildings[UnitType.LumberCamp].ResourceProduced);
        Assert.Equal(ResourceType.Iron, buildings[UnitType.Blacksmith].ResourceProduced);
        Assert.Equal(ResourceType.Honour, buildings[UnitType.Shrine].ResourceProduced);
        Assert.Equal(ClutterType.Forest, buildings[UnitType.Barracks].BonusClutterType);
        // Worked example: a Samurai costs 40 gold and 20 iron, both resources that buildings
        // produce.
        Assert.Equal(new UnitCost { ResourceType1 = ResourceType.Gold, ResourceAmount1 = 40, ResourceType2 = ResourceType.Iron, ResourceAmount2 = 20 }, units[UnitType.Samurai].BuildCost);

        // The skill table's percentages become chance factors; the weapon triangle is in the units' skills
        Assert.Equal(6, skills.ArrowsRangeMax);
        Assert.Equal(0.7f, skills.SwordSpearDefendChanceReduction, 3);
        Assert.Equal(1.5f, skills.FocusBuffIncreaseFactor, 3);
        Assert.Equal(0.5f, powers[PowerType.SlayThemAll].Value, 3);
        Assert.Equal(0.4f, powers[PowerType.RainOfSteel].Value, 3);
        // Reinforce has a Duration of -1.
        Assert.Equal(-1f, powers[PowerType.Reinforce].Duration);
        Assert.True(units[UnitType.Yari].Skills[(int)SkillType.Spear] && units[UnitType.Cavalry].Skills[(int)SkillType.Mounted] && units[UnitType.Samurai].Skills[(int)SkillType.Sword]);
        Assert.True(units[UnitType.General].IsUniqueUnit && !units[UnitType.Samurai].IsUniqueUnit);

        // every pattern the game knows is defined (the AI duel level uses them all), the unknown ones are not
        Assert.Equal(Enum.GetValues(typeof(AttackingPatternType)).Length - 1, attacking.Count);
        Assert.Equal(Enum.GetValues(typeof(DefensivePatternType)).Length - 1, defensive.Count);
        Assert.False(attacking.ContainsKey(AttackingPatternType.None));
        // The unit order within the pattern matters: the comparison is element by element.
        Assert.Equal(new[] { UnitType.Yari, UnitType.Samurai, UnitType.Archer }, attacking[AttackingPatternType.MixedLine].Units);

        // Elite units add to the unit they are promoted from
        foreach (UnitType type in Enum.GetValues(typeof(UnitType)))
        {
            if (!Unit.IsEliteBattleUnit(type))
            {
                continue;
            }
            BattleUnitDefinition.TuningParameters elite = units[type];
            // GetBaseType maps an elite unit to the unit it is promoted from.
            BattleUnitDefinition.TuningParameters baseUnit = units[Unit.GetBaseType(type)];
            Assert.Equal(baseUnit.BuildCost, elite.BuildCost);
            Assert.True(elite.ContactAttackHitChance >= baseUnit.ContactAttackHitChance && elite.ContactDefendParryChance >= baseUnit.ContactDefendParryChance, type.ToString());
            // The summed hit chances must strictly grow, so an elite that merely copies its base
            // fails.
            Assert.True(elite.ContactAttackHitChance + elite.RangeAttackHitChance > baseUnit.ContactAttackHitChance + baseUnit.RangeAttackHitChance, type.ToString());
            for (int skill = 0; skill < baseUnit.Skills.Length; ++skill)
            {
                // An implication: each skill the base unit has, the elite must have too.
                Assert.True(elite.Skills[skill] || !baseUnit.Skills[skill], type + " lost " + (SkillType)skill);
            }
        }
        // EliteMatchlock has Wheellocks and the plain Matchlock lacks it, so promotion can add a
        // skill.
        Assert.True(units[UnitType.EliteMatchlock].Skills[(int)SkillType.Wheellocks] && !units[UnitType.Matchlock].Skills[(int)SkillType.Wheellocks]);
    }

    [Fact]
    public void UpgradesExportFillsEveryUpgradeLineOfEveryCategory()
    {
        Play.Start(null);
        // The catalog parses the whole export when constructed.
        UpgradesCatalog catalog = new UpgradesCatalog(Load("UpgradesExport"));

        foreach (UpgradesCatalog.Category category in Enum.GetValues(typeof(UpgradesCatalog.Category)))
        {
            int lines = 0;
            foreach (UpgradesCatalog.UpgradeType upgrade in Enum.GetValues(typeof(UpgradesCatalog.UpgradeType)))
            {
                int lineIndex = catalog.CategoryUpgradeLineIndex(category, upgrade);
                // A negative index means the category has no line for this upgrade type.
                if (lineIndex < 0)
                {
                    continue;
                }
                lines++;
                UpgradeLine line = catalog.CategoryUpgradeLines[(int)category][lineIndex];
                Assert.Equal(category, line.Category);
                // The file's lines are in the catalog's order: line n of a category is <Category>_Upgrade_<n+1>
                Assert.Equal(category + "_Upgrade_" + (lineIndex + 1) + "_Name", line.Upgrades[0].NameLabel.ToString());
                // The first level of each line must give a positive bonus and be valid.
                Assert.True(catalog.UpgradeBonus(line.Upgrades[0], 0) > 0, category + " " + upgrade);
                Assert.False(line.Upgrades[0].Invalid());
            }
            // The lines reached through upgrade types must match the category's count, so the
            // category holds no more lines than those found.
            Assert.Equal(lines, catalog.CategoryUpgradeLines[(int)category].Count);
        }

        // Percentages are written as fractions; an on/off upgrade has a single level worth 100
        int timeLine = catalog.CategoryUpgradeLineIndex(UpgradesCatalog.Category.Barracks, UpgradesCatalog.UpgradeType.ProductionTimeEnhancement);
        UpgradeLine productionTime = catalog.CategoryUpgradeLines[(int)UpgradesCatalog.Category.Barracks][timeLine];
        // The production-time bonus is stored as 10 with PercentageValues set.
        Assert.Equal(10f, productionTime.Upgrades[0].BonusValue);
        Assert.True(productionTime.Upgrades[0].PercentageValues);
        int instantLine = catalog.CategoryUpgradeLineIndex(UpgradesCatalog.Category.Shrine, UpgradesCatalog.UpgradeType.WarBannerProductionTimeInstant);
        UpgradeLine instant = catalog.CategoryUpgradeLines[(int)UpgradesCatalog.Category.Shrine][instantLine];
        // The instant upgrade has a first level worth 100, and its second and third levels are
        // invalid.
        Assert.Equal(100f, instant.Upgrades[0].BonusValue);
        Assert.True(instant.Upgrades[1].Invalid() && instant.Upgrades[2].Invalid());
    }

    [Fact]
    public void AudioVariationsNameClipsForEverySoundTheAudioSystemLoads()
    {
        // Starts a real level so its DynamicAudioSystem has loaded its variations.
        Play.Start("99_GP_Okinawa_Jungle");
        DynamicAudioSystem audioSystem = Level.TheLevel.DynamicAudioSystem;

        // Each lookup passes None for the parameters that do not apply to that event. A null
        // result means no clip variation was found.
        Assert.NotNull(audioSystem.GetAnimationEventSoundVariation(AnimationEventType.Footstep, SurfaceType.Earth, ProjectileType.None, ProjectileRange.None));
        Assert.NotNull(audioSystem.GetAnimationEventSoundVariation(AnimationEventType.FireProjectile, SurfaceType.None, ProjectileType.Bullet, ProjectileRange.Far));
        Assert.NotNull(audioSystem.GetAnimationEventSoundVariation(AnimationEventType.AnimWeaponSpearHitFlesh, SurfaceType.None, ProjectileType.None, ProjectileRange.None));
        Assert.NotNull(audioSystem.GetProjectileImpactSoundVariation(ProjectileType.Arrow, SurfaceType.None, ProjectileOutcome.Kill));
    }

    [Fact]
    public void LevelsListSortsTheMenusLevelsAndEachIsALevelOfTheGame()
    {
        // Main reads GameTuningValues.LevelsList into its three lists when its scene starts
        Play.Start(Main.MainMenuLevelName);
        // Lets the scene start run so the three lists are filled before they are read.
        Host.RunFrame();
        // Reads Main's private list fields by reflection. A renamed field makes GetField return
        // null and the test fail.
        List<string>[] lists = Array.ConvertAll(new[] { "m_mainLevelList", "m_sideLevelList", "m_multiplayerLevelList" },
            field => (List<string>)typeof(Main).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(LevelBase.TheLevelBase));

        // The campaign starts with the tutorial levels, in their order
        Assert.Equal(Main.TutorialLevelNames, lists[0].GetRange(0, Main.TutorialLevelNames.Length));
        // Counts the gameplay levels that are not skirmishes, to compare with the three menu
        // lists.
        int campaignLevels = 0;
        foreach (LevelBase.LevelDescription description in LevelBase.LevelDescriptions)
        {
            if (description.IsGameplayLevel && !description.IsSkirmish)
            {
                campaignLevels++;
            }
        }
        Assert.Equal(campaignLevels, lists[0].Count + lists[1].Count - 1 + lists[2].Count);  // Okinawa is a side level but no gameplay level
        // The multiplayer list holds exactly three levels.
        Assert.Equal(3, lists[2].Count);
        foreach (List<string> list in lists)
        {
            foreach (string level in list)
            {
                // Every name in any of the lists must have a level description.
                Assert.NotNull(LevelBase.LevelDescriptionForLevel(level));
            }
        }
    }
}
