/*
 * Catalog of upgrade definitions. It holds six fixed ability-batch shop entries and, for each
 * building category, a fixed ordered list of upgrade types that stands for that category's upgrade
 * lines. When given an export text asset, the constructor reads it line by line, builds an
 * UpgradeLine from each line, and appends it to its category's list with a LineIndex equal to its
 * position there. UpgradeBonus looks up a bonus by category, line index and level. The query
 * methods scan a category's type list to find which upgrade, if any, applies to a unit type.
 * ZeroBonuses clears every loaded bonus in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = System.Object;

public class UpgradesCatalog
{
    /// <summary>
    /// Equals the number of Category members. Five is also the longest per-category type list
    /// below.
    /// </summary>
    public const int NumUpgradeCategories = 9;
    public const int NumUpgradeLines = 5;
    public const int NumUpgradeLevels = 3;

    /// <summary>
    /// The order of these members must match the order of the inner lists of
    /// m_categoryUpgradeLineIndecies, because (int)category indexes them.
    /// </summary>
    public enum Category
    {
        General,
        Headquarters,
        Market,
        Blacksmith,
        LumberYard,
        Shrine,
        Barracks,
        Dojo,
        Monastery
    }

    /// <summary>
    /// NumAbilityBatches counts the batches before it, which is 6. It matches the length of
    /// AbilityBatchDefinitions.
    /// </summary>
    public enum AbilityBatchType
    {
        BlackDevils,
        CrimsonFeathers,
        StoneTempleMonks,
        LegendarySustain,
        RainOfFire,
        ButcherThemAll,

        NumAbilityBatches
    }

    public enum UpgradeType
    {
        /// <summary>
        /// None is returned by the query methods when no line type applies to the unit.
        /// </summary>
        None = -1,
        ProductionEnhancement = 0,
        ProductionTimeEnhancement,
        WarBannerProductionTimeEnhancement,
        WarBannerProductionTimeInstant,
        FirstProductionTimeInstant,
        ConstructionTimeEnhancement,
        PowersApplicableToBuildings,
        MovementCooldownEnhancement,
        LeadershipEnhancement,
        ResourceAquirementEnhancement,
        CannonRecruitmentAttritionEnhancement,
        EliteMatchlockEnhancement,
        HealthEnhancement,
        AquiresWoodFromTrees,
        AquiresIronFromRocks,
        AquiresGoldFromWater,
        AquiresHonourFromSpiritTrees,
        WarDrumNoCost,
        EliteCannonEnhancement,
        EliteNaginataMonksEnhancement,
        EliteArcherMonkEnhancement,
        EliteMatchlockMonkEnhancement,
        EliteArcherEnhancement,
        EliteYariEnhancement,
        EliteNaginataCavalryEnhancement,
        EliteSamuraiEnhancement,
        EliteCavalryEnhancement,
        EliteNinjaEnhancement
    }

    /// <summary>
    /// The outer index is (int)Category, and a type's position in the inner list is its line index.
    /// One type can appear in several categories, as ProductionEnhancement does.
    /// </summary>
    private readonly List<List<UpgradeType>> m_categoryUpgradeLineIndecies;  // which upgrade line is in each category by line index

    public readonly AbilityBatchDefinition[] AbilityBatchDefinitions;

    public UpgradesCatalog(TextAsset upgradesExport)
    {
        // The entries are in the same order as AbilityBatchType, so (int)type picks a batch's
        // definition.
        AbilityBatchDefinitions = new[]
        {
            new AbilityBatchDefinition( 100, 2, "BlackDevils_Name", "BlackDevils_Shop_Description", ManagedTextureID.specialSamurai ),
            new AbilityBatchDefinition( 100, 2, "CrimsonFeathers_Name", "CrimsonFeather_Shop_Description", ManagedTextureID.specialArcher ),
            new AbilityBatchDefinition( 100, 2, "StoneTempleMonks_Name", "StoneTempleMonks_Shop_Description", ManagedTextureID.specialMonk ),
            new AbilityBatchDefinition( 300, 10, "LegendarySustain_Name", "Legendary_Sustain_Shop_Description", ManagedTextureID.specialSustainPower ),
            new AbilityBatchDefinition( 300, 10, "RainOfFire_Name", "Rain_of_Fire_Shop_Description", ManagedTextureID.specialRainPower ),
            new AbilityBatchDefinition( 300, 10, "ButcherThemAll_Name", "Butcher_them_All_Shop_Description", ManagedTextureID.specialSlayPower )
        };

        // The inner lists are in Category order. Headquarters and Market have fewer than five
        // entries, so indexing past their length throws.
        m_categoryUpgradeLineIndecies = new List<List<UpgradeType>>
        {
            // general
            new List<UpgradeType>{ UpgradeType.ProductionTimeEnhancement, UpgradeType.ProductionEnhancement,  UpgradeType.MovementCooldownEnhancement, UpgradeType.PowersApplicableToBuildings, UpgradeType.FirstProductionTimeInstant },   // General

            // headquarters
            new List<UpgradeType>{ UpgradeType.ConstructionTimeEnhancement, UpgradeType.LeadershipEnhancement, UpgradeType.AquiresGoldFromWater },

            // market
            new List<UpgradeType>{ UpgradeType.ProductionEnhancement, UpgradeType.ResourceAquirementEnhancement},

            // blacksmith
            new List<UpgradeType>{ UpgradeType.ProductionEnhancement, UpgradeType.ResourceAquirementEnhancement, UpgradeType.EliteMatchlockEnhancement, UpgradeType.EliteCannonEnhancement, UpgradeType.CannonRecruitmentAttritionEnhancement},

            // lumber
            new List<UpgradeType>{ UpgradeType.ProductionEnhancement, UpgradeType.ResourceAquirementEnhancement, UpgradeType.HealthEnhancement, UpgradeType.WarDrumNoCost},

            // shrine
            new List<UpgradeType>{ UpgradeType.ProductionEnhancement, UpgradeType.ResourceAquirementEnhancement, UpgradeType.WarBannerProductionTimeEnhancement, UpgradeType.EliteNaginataMonksEnhancement, UpgradeType.WarBannerProductionTimeInstant},

            // barracks
            new List<UpgradeType>{ UpgradeType.ProductionTimeEnhancement, UpgradeType.EliteArcherEnhancement, UpgradeType.EliteYariEnhancement, UpgradeType.EliteNinjaEnhancement, UpgradeType.AquiresWoodFromTrees},

            // dojo
            new List<UpgradeType>{ UpgradeType.ProductionTimeEnhancement, UpgradeType.EliteSamuraiEnhancement, UpgradeType.EliteCavalryEnhancement, UpgradeType.AquiresIronFromRocks},

            // monastery
            new List<UpgradeType>{ UpgradeType.ProductionTimeEnhancement, UpgradeType.EliteArcherMonkEnhancement, UpgradeType.EliteMatchlockMonkEnhancement, UpgradeType.EliteNaginataCavalryEnhancement, UpgradeType.AquiresHonourFromSpiritTrees},
        };

        // With no export, CategoryUpgradeLines stays null, and both UpgradeBonus and ZeroBonuses
        // would throw.
        if (upgradesExport != null)
        {
            // get file, create all upgrade lines from it
            CategoryUpgradeLines = new List<UpgradeLine>[Enum.GetValues(typeof(Category)).Length];
            for (int i = 0; i < CategoryUpgradeLines.Length; i++)
            {
                CategoryUpgradeLines[i] = new List<UpgradeLine>();
            }

            StringReader reader = new StringReader(upgradesExport.text);

            while (true)
            {
                string line = reader.ReadLine();
                // Reading stops at the end of the text and also at the first blank line, so any
                // lines after a blank one are never loaded.
                if (String.IsNullOrEmpty(line))
                {
                    break;
                }

                // The pattern " +" splits on runs of spaces only; tabs are not separators. A line
                // that begins with a space yields an empty first field.
                UpgradeLine upgradeLine = new UpgradeLine(Regex.Split(line, " +"));
                upgradeLine.LineIndex = CategoryUpgradeLines[(int)upgradeLine.Category].Count;
                CategoryUpgradeLines[(int)upgradeLine.Category].Add(upgradeLine);
            }
        }
    }

    public List<UpgradeLine>[] CategoryUpgradeLines { get; private set; }
    /// <summary>
    /// Indexes by the category, then the line's position in the loaded file, then the level. Any
    /// index outside the loaded data throws.
    /// </summary>
    public float UpgradeBonus(UpgradeInfo upgradeInfo, int level)
    {
        return CategoryUpgradeLines[upgradeInfo.Category][upgradeInfo.LineIndex].Upgrades[level].BonusValue;
    }
    
    /// <summary>
    /// valid is false only in the default case. General is then returned as a placeholder, so
    /// callers must check valid before using the result.
    /// </summary>
    public static UpgradesCatalog.Category UnitUpgradeCategory(UnitType unitType, ref bool valid)
    {
        valid = true;
    
        switch (unitType)
        {
            case UnitType.General:
                return UpgradesCatalog.Category.General ;
            
            case UnitType.HQ:
                return UpgradesCatalog.Category.Headquarters;

            case UnitType.Market:
                return UpgradesCatalog.Category.Market;

            case UnitType.Blacksmith:
                return UpgradesCatalog.Category.Blacksmith;

            case UnitType.LumberCamp:
                return UpgradesCatalog.Category.LumberYard;

            case UnitType.Shrine:
                return UpgradesCatalog.Category.Shrine;

            case UnitType.Barracks:
                return UpgradesCatalog.Category.Barracks;

            case UnitType.Dojo:
                return UpgradesCatalog.Category.Dojo;

            case UnitType.Monastery:
                return UpgradesCatalog.Category.Monastery;

            default:
                valid = false;
                return UpgradesCatalog.Category.General;
        }
    }

    /// <summary>
    /// Returns the first resource-collection type in the category's list. For example, Barracks
    /// gives AquiresWoodFromTrees and Market gives None.
    /// </summary>
    public UpgradesCatalog.UpgradeType UpgradesEnableResourceCollection(Category category)
    {
        List<UpgradeType> lineTypes = m_categoryUpgradeLineIndecies[(int)category];

        foreach (UpgradeType lineType in lineTypes)
        {
            switch (lineType)
            {
                case UpgradeType.AquiresWoodFromTrees:
                case UpgradeType.AquiresIronFromRocks:
                case UpgradeType.AquiresGoldFromWater:
                case UpgradeType.AquiresHonourFromSpiritTrees:
                    return lineType;
            }
        }

        return UpgradeType.None;          // unit has no related upgrades
    }

    /// <summary>
    /// Only the Shrine list contains WarBannerProductionTimeEnhancement. Even there, it is returned
    /// only for UnitType.Warbanner; every other pairing gives None.
    /// </summary>
    public UpgradesCatalog.UpgradeType UpgradeEnhancementRecruitmentTime(Category category, UnitType unitType)
    {
        List<UpgradeType> lineTypes = m_categoryUpgradeLineIndecies[(int)category];

        UpgradeType upgrade = UpgradeType.None;
        foreach (UpgradeType lineType in lineTypes)
        {
            switch (lineType)
            {
                case UpgradeType.WarBannerProductionTimeEnhancement:
                    if (unitType == UnitType.Warbanner)
                    {
                        upgrade = lineType;
                    }
                    break;
            }
        }

        return upgrade;
    }
    
    /// <summary>
    /// Only the LumberYard list holds WarDrumNoCost, and it is returned only for UnitType.Wardrum.
    /// </summary>
    public UpgradesCatalog.UpgradeType UpgradeNullifyingRecruitmentCommandCostForUnit(Category category, UnitType unitType)
    {
        List<UpgradeType> lineTypes = m_categoryUpgradeLineIndecies[(int)category];

        UpgradeType upgrade = UpgradeType.None;
        foreach (UpgradeType lineType in lineTypes)
        {
            switch (lineType)
            {
                case UpgradeType.WarDrumNoCost:
                    if (unitType == UnitType.Wardrum)
                    {
                        upgrade = lineType;
                    }
                    break;
            }
        }

        return upgrade;
    }
    /// <summary>
    /// Only the Shrine list holds WarBannerProductionTimeInstant, and it is returned only for
    /// UnitType.Warbanner.
    /// </summary>
    public UpgradesCatalog.UpgradeType UpgradeEnhancementRecruitmentInstant(Category category, UnitType unitType)
    {
        List<UpgradeType> lineTypes = m_categoryUpgradeLineIndecies[(int)category];
    
        UpgradeType upgrade = UpgradeType.None;
        foreach (UpgradeType lineType in lineTypes)
        {
            switch (lineType)
            {
                case UpgradeType.WarBannerProductionTimeInstant:
                    if (unitType == UnitType.Warbanner)
                    {
                        upgrade = lineType;
                    }
                    break;
            }
        }
    
        return upgrade;
    }

    /// <summary>
    /// Each elite type is paired with exactly one unit type, and no two cases test the same unit,
    /// so at most one type in a list can match. For example, Dojo with Samurai gives
    /// EliteSamuraiEnhancement. Dojo with Archer gives None, because EliteArcherEnhancement is only
    /// in the Barracks list.
    /// </summary>
    public UpgradesCatalog.UpgradeType UpgradeWhichEnhancesRecruitmentElite(Category category, UnitType unitType)
    {
        List<UpgradeType> lineTypes = m_categoryUpgradeLineIndecies[(int)category];

        UpgradeType upgrade = UpgradeType.None;
        foreach (UpgradeType lineType in lineTypes)
        {
            switch (lineType)
            {
                case UpgradeType.EliteCannonEnhancement:
                    if (unitType == UnitType.Cannon)
                    {
                        upgrade = lineType;
                    }
                    break;

                case UpgradeType.EliteNaginataMonksEnhancement:
                    if (unitType == UnitType.NaginataMonk)
                    {
                        upgrade = lineType;
                    }
                    break;

                case UpgradeType.EliteArcherMonkEnhancement:
                    if (unitType == UnitType.ArcherMonk)
                    {
                        upgrade = lineType;
                    }
                    break;

                case UpgradeType.EliteMatchlockEnhancement:
                    if (unitType == UnitType.Matchlock)
                    {
                        upgrade = lineType;
                    }
                    break;

                case UpgradeType.EliteMatchlockMonkEnhancement:
                    if (unitType == UnitType.MatchlockMonk)
                    {
                        upgrade = lineType;
                    }
                    break;

                case UpgradeType.EliteArcherEnhancement:
                    if (unitType == UnitType.Archer)
                    {
                        upgrade = lineType;
                    }
                    break;

                case UpgradeType.EliteYariEnhancement:
                    if (unitType == UnitType.Yari)
                    {
                        upgrade = lineType;
                    }
                    break;

                case UpgradeType.EliteNaginataCavalryEnhancement:
                    if (unitType == UnitType.NaginataCavalry)
                    {
                        upgrade = lineType;
                    }
                    break;

                case UpgradeType.EliteSamuraiEnhancement:
                    if (unitType == UnitType.Samurai)
                    {
                        upgrade = lineType;
                    }
                    break;

                case UpgradeType.EliteCavalryEnhancement:
                    if (unitType == UnitType.Cavalry)
                    {
                        upgrade = lineType;
                    }
                    break;

                case UpgradeType.EliteNinjaEnhancement:
                    if (unitType == UnitType.Ninja )
                    {
                        upgrade = lineType;
                    }
                    break;
            }
        }

        return upgrade;
    }

    public int CategoryUpgradeLineIndex(Category category, UpgradeType upgradeType)
    {
        // Returns -1 when the type is not in the category. For example, Market with
        // ResourceAquirementEnhancement gives 1.
        return m_categoryUpgradeLineIndecies[(int)category].IndexOf(upgradeType);
    }

    /// <summary>
    /// Overwrites the loaded bonus values in place for every level of every line. The data is not
    /// reloaded here, so the original values stay lost until a new catalog is built.
    /// </summary>
    public void ZeroBonuses()
    {
        foreach (List<UpgradeLine> categoryUpgradeLine in CategoryUpgradeLines)
        {
            foreach (UpgradeLine upgradeLine in categoryUpgradeLine)
            {
                for (int i = 0; i < upgradeLine.Upgrades.Length; i++)
                {
                    upgradeLine.Upgrades[i].BonusValue = 0;
                }
            }
        }
    }

    /// <summary>
    /// The first three batches cost 100 with size 2, and the last three cost 300 with size 10.
    /// </summary>
    public class AbilityBatchDefinition
    {
        public readonly int Cost;
        public readonly int Size;
        public readonly string Name;
        public readonly string Description;
        public readonly ManagedTextureID Image;

        public AbilityBatchDefinition(int cost, int size, string name, string description, ManagedTextureID image)
        {
            Cost = cost;
            Size = size;
            Name = name;
            Description = description;
            Image = image;
        }
    }
}
