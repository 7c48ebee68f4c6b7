/*
 * Links an upgrades screen to other code and models the upgrades that can be bought. The abstract
 * interface holds static flags, static selection events and static lookups that forward to
 * UpgradesScreen.TheUpgradesScreen, with empty results when no screen exists. UpgradeLine parses
 * one row of string properties into three UpgradeInfo tiers that share its name, description and
 * icon. Each tier checks against the active profile whether it may be bought and whether it is
 * affordable. AbilityBatchUpgradeInfo is a tier built without a line, so it supplies its own line
 * index and cost check.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public abstract class UpgradesScreenAbstractInterface {
    /// <summary>
    /// These flags and forced selections are static, so every instance of the interface shares
    /// them.
    /// </summary>
    public static int ForcedCategorySelection = -1;

    public static Vector2 ForcedUpgradeSelection = new Vector2(-1, -1);

    public static bool GameFlowAllowsCategoryButtons = true;

    public static bool GameFlowAllowsUpgradeButtons = true;

    public static bool GameFlowAllowsPurchaseButton = true;

    /// <summary>
    /// Raised through the instance methods below, which ignore the bool each handler returns.
    /// </summary>
    public static event Func<UpgradesCatalog.Category, bool> OnCategorySelected;
    public static event Func<int, int, bool> OnUpgradeSelected;
    public static event Func<int, int, bool> OnUpgradeBought;

    public void CategorySelected(UpgradesCatalog.Category category) {
        // The null check makes raising the event do nothing when no handler is subscribed.
        if(OnCategorySelected != null) {
            OnCategorySelected(category);
        }
    }

    public void UpgradeSelected(int line, int level) {
        if(OnUpgradeSelected != null) {
            OnUpgradeSelected(line, level);
        }
    }

    public void UpgradeBought(int line, int level) {
        if(OnUpgradeBought != null) {
            OnUpgradeBought(line, level);
        }
    }

    /// <summary>
    /// Each static lookup forwards to the current upgrades screen; when none exists it returns an
    /// empty list or Vector2.zero, so callers never receive null from this layer.
    /// </summary>
    public static IEnumerable<UIElement> GetUIElementsForCategory(UpgradesCatalog.Category category) {
        if(UpgradesScreen.TheUpgradesScreen == null) {
            return new List<UIElement>();
        }
        else {
            return UpgradesScreen.TheUpgradesScreen.GetUIElementsForCategory(category);
        }
    }

    /// <summary>
    /// The params array must hold a boxed UpgradesCatalog.Category first; any other type makes the
    /// cast throw InvalidCastException.
    /// </summary>
    public static Vector2 GetCategoryArrowPosition(params object[] theseParams) {
        UpgradesCatalog.Category category = (UpgradesCatalog.Category)theseParams[0];

        if(UpgradesScreen.TheUpgradesScreen == null) {
            return Vector2.zero;
        }
        else {
            return UpgradesScreen.TheUpgradesScreen.GetCategoryArrowPosition(category);
        }
    }

    public static IEnumerable<UIElement> GetUIElementsForUpgrade(int column, int row) {
        if(UpgradesScreen.TheUpgradesScreen == null) {
            return new List<UIElement>();
        }
        else {
            return UpgradesScreen.TheUpgradesScreen.GetUIElementsForUpgrade(column, row);
        }
    }

    /// <summary>
    /// Expects two boxed ints, column then row; a shorter array throws IndexOutOfRangeException
    /// before the screen is checked.
    /// </summary>
    public static Vector2 GetUpgradeArrowPosition(params object[] theseParams) {
        int column = (int)theseParams[0];
        int row = (int)theseParams[1];

        if(UpgradesScreen.TheUpgradesScreen == null) {
            return Vector2.zero;
        }
        else {
            return UpgradesScreen.TheUpgradesScreen.GetUpgradeArrowPosition(column, row);
        }
    }

    public static IEnumerable<UIElement> GetUIElementsForPurchaseUpgrade(int column, int row) {
        if(UpgradesScreen.TheUpgradesScreen == null) {
            return new List<UIElement>();
        }
        else {
            return UpgradesScreen.TheUpgradesScreen.GetUIElementsForPurchaseUpgrade(column, row);
        }
    }

    /// <summary>
    /// The parameters are not read.
    /// </summary>
    public static Vector2 GetPurchaseArrowPosition(params object[] theseParams) {
        if(UpgradesScreen.TheUpgradesScreen == null) {
            return Vector2.zero;
        }
        else {
            return UpgradesScreen.TheUpgradesScreen.GetPurchaseArrowPosition();
        }
    }

    public abstract int UpgradesDisplayAreaY();
    public abstract void TransactionResultReport(TransactionResult result, UIDialogs.DialogResponse onDialogDismissed, string additionalInfo);
    public abstract void ShowInformationDialog(UIDialogs.InformationDialogType dialogType, UIDialogs.DialogResponse onDismissed, string additionalInfo);
    public abstract void ShowInformationDialog(UIDialogs.InformationDialogType dialogType, UIDialogs.DialogResponse onDismissed, UIDialogs.DialogResponse onAccepted, string additionalInfo);
    public abstract void RefreshExperience();
    public abstract StoreMenu StoreMenu();
    public abstract void OnUpgradesScreenExited();
    public abstract UIManager UIManager {
        get;
    }
    public abstract AudioClip UpgradesScreenGetUpgradeButtonSound {
        get;
    }
    public abstract float UpgradesScreenGetUpgradeButtonSoundVolume {
        get;
    }
    public abstract AudioClip UpgradesScreenUpgradeButtonSound {
        get;
    }
    public abstract float UpgradesScreenUpgradeButtonSoundVolume {
        get;
    }
    public abstract AudioClip UpgradesScreenCategoryButtonSound {
        get;
    }
    public abstract float UpgradesScreenCategoryButtonSoundVolume {
        get;
    }
}

/// <summary>
/// A tier built with no UpgradeLine, so it overrides LineIndex and CanAfford, which in the base
/// class read the line.
/// </summary>
public class AbilityBatchUpgradeInfo : UpgradeInfo {
    private readonly int m_lineIndex;
    public AbilityBatchUpgradeInfo(UpgradesCatalog.AbilityBatchType batchType, UpgradesCatalog.Category category, int lineIndex, int cost, float bonusValue, LocalizedStringID nameLabel,
                                    LocalizedStringID descLabel, int level, int iconCategory) : base(category, null, cost, bonusValue, nameLabel, descLabel, level, iconCategory, false) {
        AbilityBatchType = batchType;
        m_lineIndex = lineIndex;
    }

    /// <summary>
    /// Ignores the profile's purchase state, unlike the base check.
    /// </summary>
    public override bool CanBuy() {
        return true;
    }

    /// <summary>
    /// Compares this tier's own Cost, since the base check reaches the cost through the line, which
    /// is null here.
    /// </summary>
    public override bool CanAfford() {
        return Cost <= ProfileManager.ActivePlayerProfile.Experience;
    }

    public override int LineIndex {
        get {
            return m_lineIndex;
        }
    }

    public UpgradesCatalog.AbilityBatchType AbilityBatchType {
        get;
        private set;
    }
}

public class UpgradeInfo {
    public UpgradeInfo(UpgradesCatalog.Category category, UpgradeLine upgradeLine, int cost, float bonusValue,
                       LocalizedStringID nameLabel, LocalizedStringID descLabel, int level, int iconCategory, bool percentageValues) {
        Cost = cost;
        BonusValue = bonusValue;
        NameLabel = nameLabel;
        DescLabel = descLabel;
        Level = level;
        UpgradeLine = upgradeLine;
        // Stored as an int, the form the profile's purchase lookups take.
        Category = (int)category;
        IconCategory = iconCategory;
        PercentageValues = percentageValues;
    }

    /// <summary>
    /// A description with a {0} placeholder gets the bonus, followed by "% " on percentage lines,
    /// so a bonus of 25 gives "25% ".
    /// </summary>
    public string GetDescription() {
        string rawString = LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(DescLabel);
        if(rawString.Contains("{0}")) {
            return string.Format(rawString, BonusValue + (PercentageValues ? "% " : string.Empty));
        }

        return rawString;
    }

    /// <summary>
    /// A tier whose column was "N/A" parses to 0 and counts as invalid.
    /// </summary>
    public bool Invalid() {
        return BonusValue == 0f;
    }

    public virtual bool CanBuy() {
        // With no active profile, or with this tier already bought, the tier cannot be bought.
        if(ProfileManager.ActivePlayerProfile == null || ProfileManager.ActivePlayerProfile.IsUpgradePurchased(Category, LineIndex, Level)) {
            return false;
        }

        // Level 0 short-circuits before Upgrades[Level - 1] is read, so index -1 is never used.
        bool invalidIndex = Level == 0 || UpgradeLine.Upgrades[Level - 1].Invalid();
        // The result is true for tier 0, when the tier below is invalid, or when the tier below is
        // purchased; for tier 2 with tier 1 valid but not bought, it is false.
        bool lowerUpgradeNotPurchased = invalidIndex || ProfileManager.ActivePlayerProfile.IsUpgradePurchased(Category, LineIndex, Level - 1);

        return lowerUpgradeNotPurchased;
    }

    public virtual bool CanAfford() {
        // Reads the cost of the line's tier at this Level, which is this instance's own Cost when
        // the line built it.
        return UpgradeLine.Upgrades[Level].Cost <= ProfileManager.ActivePlayerProfile.Experience;
    }

    public UpgradeLine UpgradeLine {
        get;
        private set;
    }
    public LocalizedStringID NameLabel {
        get;
        private set;
    }
    public LocalizedStringID DescLabel {
        get;
        private set;
    }
    public int Cost {
        get;
        private set;
    }
    public float BonusValue {
        get;
        set;
    }
    public int Level {
        get;
        private set;
    }
    public int Category {
        get;
        private set;
    }
    public int IconCategory {
        get;
        private set;
    }
    public bool PercentageValues {
        get;
        private set;
    }

    public virtual int LineIndex {
        get {
            return UpgradeLine.LineIndex;
        }
    }
}

public class UpgradeLine {
    /// <summary>
    /// Column layout of a row: each enum value is the index of its property in the array.
    /// </summary>
    private enum UpgradePropertyType {
        Category,
        LocalizationKey,
        BonusValue1,
        BonusValue2,
        BonusValue3,
        Percentage,
        Icon
    }

    public UpgradeLine(string[] properties) {
        string[] parsedProperties = properties;
        // Regex.Match finds the first run of spaces, and when its length equals the whole string
        // the last column is all spaces or empty; that column is dropped so it is not read as a
        // property.
        if(System.Text.RegularExpressions.Regex.Match(properties[properties.Length - 1], " +").Length == properties[properties.Length - 1].Length) {
            // last property is blank, so it is dropped
            parsedProperties = new string[properties.Length - 1];
            for(int i = 0; i < parsedProperties.Length; i++) {
                parsedProperties[i] = properties[i];
            }
        }

        // Enum.Parse throws if the category, or the localization key with either suffix, is not a
        // defined member.
        Category = (UpgradesCatalog.Category) Enum.Parse(typeof(UpgradesCatalog.Category), parsedProperties[(int) UpgradePropertyType.Category]);
        LocalizedStringID nameLabel = (LocalizedStringID) Enum.Parse(typeof(LocalizedStringID), parsedProperties[(int) UpgradePropertyType.LocalizationKey] + "_Name");
        LocalizedStringID descLabel = (LocalizedStringID) Enum.Parse(typeof(LocalizedStringID), parsedProperties[(int) UpgradePropertyType.LocalizationKey] + "_Description");
        float[] bonusValues = new float[3];
        // "Yes" becomes 100, "N/A" becomes 0, and any other value is parsed with the invariant
        // culture, so "0.25" reads the same under every locale.
        bonusValues[0] = parsedProperties[(int) UpgradePropertyType.BonusValue1] == "Yes" ? 100f : (parsedProperties[(int) UpgradePropertyType.BonusValue1] != "N/A" ? float.Parse(parsedProperties[(int) UpgradePropertyType.BonusValue1], System.Globalization.CultureInfo.InvariantCulture) : 0);
        bonusValues[1] = parsedProperties[(int) UpgradePropertyType.BonusValue2] == "Yes" ? 100f : (parsedProperties[(int) UpgradePropertyType.BonusValue2] != "N/A" ? float.Parse(parsedProperties[(int) UpgradePropertyType.BonusValue2], System.Globalization.CultureInfo.InvariantCulture) : 0);
        bonusValues[2] = parsedProperties[(int) UpgradePropertyType.BonusValue3] == "Yes" ? 100f : (parsedProperties[(int) UpgradePropertyType.BonusValue3] != "N/A" ? float.Parse(parsedProperties[(int) UpgradePropertyType.BonusValue3], System.Globalization.CultureInfo.InvariantCulture) : 0);
        m_percentages = parsedProperties[(int) UpgradePropertyType.Percentage].ToLower() == "yes";
        // Percentage lines scale fractions to whole percents, so 0.25 becomes 25.
        if(m_percentages) {
            bonusValues[0] *= 100f;
            bonusValues[1] *= 100f;
            bonusValues[2] *= 100f;
        }
        string iconName = parsedProperties[(int) UpgradePropertyType.Icon].ToLower();
        // The lowered icon name is matched by substring in a fixed order, and the first hit wins:
        // "x_ex_time" gives 0 because "_time" is tested first, and a name with none of the tags
        // gives 4.
        int iconCategory = IconIndexFromName(iconName);

        // Tier i gets costs[i] and bonusValues[i], so the three tiers cost 100, 300 and 800.
        int[] costs = new int[] { 100, 300, 800 };
        Upgrades = new UpgradeInfo[3];
        for(int i = 0; i < 3; ++i) {
            Upgrades[i] = new UpgradeInfo(Category, this, costs[i], bonusValues[i], nameLabel, descLabel, i, iconCategory, m_percentages);
        }
    }

    private readonly bool m_percentages;

    private static int IconIndexFromName(string name) {
        if(name.Contains("_time")) {
            return 0;
        }
        if(name.Contains("_plus")) {
            return 1;
        }
        if(name.Contains("_ex")) {
            return 2;
        }
        if(name.Contains("_tri")) {
            return 3;
        }
        return 4;
    }

    /// <summary>
    /// The constructor does not set this, so it stays 0 until the owner assigns it, and base
    /// UpgradeInfo.LineIndex reads it for purchase lookups.
    /// </summary>
    public int LineIndex { get; set; }
    public UpgradeInfo[] Upgrades {
        get;
        private set;
    }
    public UpgradesCatalog.Category Category {
        get;
        private set;
    }
}
