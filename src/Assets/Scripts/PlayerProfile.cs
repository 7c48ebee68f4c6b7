/*
 * Holds one player's saved state and converts it to and from XML with XmlSerializer: settings,
 * experience, per-upgrade purchase flags, counts of consumable units and powers, and level,
 * cutscene and challenge progress. Progress lives in a nested tracker that keeps parallel lists
 * indexed by level position, with one star count and three difficulty flags per level name. Game
 * events such as finishing a level or deploying a unit come in through methods that update the
 * counters. Deploy methods report through an out flag whether anything changed that needs saving.
 * Deserialization fills in tracker lists absent from the stored XML and returns null on any
 * failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

public class PlayerProfile
{
    #region LevelProgressTracker Definition

    /// <summary>
    /// Levels, StarCounts, Easy, Medium and Hard are parallel, so entry i of each belongs to
    /// Levels[i], and any code that adds or removes a level must touch all five together. Cutscenes
    /// and Challenges are separate sets of names.
    /// </summary>
    public class LevelProgressTracker
    {
        public List<string> Levels { get; private set; }
        public List<int> StarCounts { get; private set; }
        public List<bool> Easy { get; private set; }
        public List<bool> Medium { get; private set; }
        public List<bool> Hard { get; private set; }
        public List<string> Cutscenes { get; private set; }
        public List<string> Challenges { get; private set; }

        public LevelProgressTracker()
        {
            Levels = new List<string>();
            StarCounts = new List<int>();
            Easy = new List<bool>();
            Medium = new List<bool>();
            Hard = new List<bool>();
            Cutscenes = new List<string>();
            Challenges = new List<string>();
        }

        /// <summary>
        /// Clears only the five parallel lists; recorded cutscenes and challenges survive a reset.
        /// </summary>
        public void Reset()
        {
            Levels.Clear();
            StarCounts.Clear();
            Easy.Clear();
            Medium.Clear();
            Hard.Clear();
        }

        public void AddCompletedLevel(string levelName, Difficulty difficulty, int starCount)
        {
            // A first completion appends a row with all three difficulty flags off, so the flag
            // write and the star comparison below always find an entry at the same index.
            if (!Levels.Contains(levelName))
            {
                Levels.Add(levelName);
                StarCounts.Add(starCount);
                Easy.Add(false);
                Medium.Add(false);
                Hard.Add(false);
            }

            var levelIndex = Levels.IndexOf(levelName);
            var difficultyList = GetDifficultyList(difficulty);
            // Difficulty.None and any other unmapped value set no flag but still record the level
            // and its stars.
            if (difficultyList != null)
                difficultyList[levelIndex] = true;

            // Keeps the best star count: a level first finished with 2 stars and replayed with 3
            // stores 3, while a later 1-star run leaves it at 3.
            if (StarCounts[levelIndex] < starCount)
                StarCounts[levelIndex] = starCount;
        }

        private List<bool> GetDifficultyList(Difficulty difficulty)
        {
            // Difficulty values map onto the lists with shifted names: Normal uses Easy, Hard uses
            // Medium and Shogun uses Hard.
            switch (difficulty)
            {
                case Difficulty.Normal:
                    return Easy;
                case Difficulty.Hard:
                    return Medium;
                case Difficulty.Shogun:
                    return Hard;
                default:
                    return null;
            }
        }

        public void AddCompletedChallenge(string levelName)
        {
            if (!Challenges.Contains(levelName))
                Challenges.Add(levelName);
        }

        public void AddCompletedCutscene(string levelName)
        {
            if (!Cutscenes.Contains(levelName))
                Cutscenes.Add(levelName);
        }

        public bool IsCompletedLevel(string levelName, Difficulty difficulty)
        {
            if (!Levels.Contains(levelName))
                return false;

            var difficultyList = GetDifficultyList(difficulty);
            // With Difficulty.None, being in Levels at any difficulty counts as completed; any
            // other unmapped value counts as not completed.
            if (difficultyList == null)
                return difficulty == Difficulty.None; // none means we are not considering difficulty

            return difficultyList[Levels.IndexOf(levelName)];
        }

        public int StarCount(string levelName)
        {
            var index = Levels.IndexOf(levelName);
            // Unknown levels report zero stars instead of failing.
            return index < 0 ? 0 : StarCounts[index];
        }
    }

    #endregion

    /// <summary>
    /// Parameterless form used by XmlSerializer when loading; it gives empty containers for the
    /// loaded data to fill. Version stays 0 unless the XML supplies one, and ProfileManager
    /// discards profiles whose Version differs from CurrentVersion.
    /// </summary>
    public PlayerProfile()
    {
        Experience = PlayerStartExperience;
        SocialGameNetworkAccount = "_has_never_connected_to_game_center";
        LevelProgress = new LevelProgressTracker();
        m_experiencePurchaseHistory = new bool[135];
    }

    /// <summary>
    /// Creates a brand-new profile and reads the current language from the level base, so
    /// LevelBase.TheLevelBase must be set up before this runs. LastUsed is stamped with local time,
    /// which later decides which profile is newest.
    /// </summary>
    public PlayerProfile(string name)
    {
        Version = CurrentVersion;
        Name = name;
        Language = LevelBase.TheLevelBase.LanguageManager.Language;
        LastUsed = DateTime.Now;
        SocialGameNetworkAccount = name + "_has_never_connected_to_game_center";
        LastCompletedLevel = null;
        NonEffectsVolume = 0.5f;
        EffectsVolume = 0.5f;
        Experience = PlayerStartExperience;
        LevelProgress = new LevelProgressTracker();
        m_experiencePurchaseHistory = new bool[135];
        CompletedJapanMapTutorial = false;
    }

    public const int CurrentVersion = 1;
    private const int PlayerStartExperience = 200;

    public int Version { get; set; }
    public string Name { get; set; }
    public Language Language { get; set; }
    public DateTime LastUsed { get; set; }
    public string LastAttemptedLevel { get; set; }
    public string LastCompletedLevel { get; set; }
    public float NonEffectsVolume { get; set; }
    public float EffectsVolume { get; set; }
    public float Experience { get; set; }
    public LevelProgressTracker LevelProgress { get; set; }
    public int MultiplayerGamesPlayed { get; set; }
    public string SocialGameNetworkAccount { get; set; }
    public bool CompletedJapanMapTutorial { get; set; }
    public int BlackDevilCount { get; set; }
    public int CrimsonFeatherCount { get; set; }
    public int StoneTempleMonkCount { get; set; }
    public int LegendarySustainPowerCount { get; set; }
    public int RainOfFirePowerCount { get; set; }
    public int ButcherThemAllPowerCount { get; set; }

    /// <summary>
    /// One flag per purchasable upgrade, addressed by the category/line/level formula below. As a
    /// public field it is written into the XML with the rest of the profile.
    /// </summary>
    public bool[] m_experiencePurchaseHistory = new bool[135];

    public void ResetLevelProgress()
    {
        LevelProgress.Reset();
    }

    /// <summary>
    /// First checks purchases recorded in the shared application profile, which covers every
    /// profile on this install, then this player's own upgrade flags.
    /// </summary>
    public bool HasPurchasedUpgradeOrExp()
    {
        if (ProfileManager.ApplicationProfile.PurchasedExperience > 0)
            return true;

        foreach (var experienceFunctionUsed in m_experiencePurchaseHistory)
        {
            if (experienceFunctionUsed)
                return true;
        }

        return false;
    }

    // in battleTools category = 0, line = 0-4, level = 0-2
    public bool IsUpgradePurchased(int category, int lineIndex, int level)
    {
        var index = category * 5 * 3 + 
                        lineIndex * 3 + level;
        return m_experiencePurchaseHistory[index];
    }

    public void SetUpgradePurchased(LocalizedStringID nameLabel, int category, int lineIndex, int level)
    {
        // Logs the purchase to metrics before setting the flag, which the other overload does
        // without logging.
        GameMetricsInterface.LogEvent("Upgrade purchased : " + nameLabel);
        SetUpgradePurchased(category, lineIndex, level);
    }

    public void SetUpgradePurchased(int category, int lineIndex, int level)
    {
        var index = category * 5 * 3 + 
                        lineIndex * 3 + level;
        m_experiencePurchaseHistory[index] = true;
    }

    /// <summary>
    /// Returns the tracker's live list, so changes made by the caller alter the profile.
    /// </summary>
    public List<string> CompletedLevels()
    {
        return LevelProgress.Levels;
    }

    public List<string> CompletedChallenges()
    {
        return LevelProgress.Challenges;
    }

    public List<string> CompletedCutscenes()
    {
        return LevelProgress.Cutscenes;
    }

    public void LevelCompleted(string levelName, Difficulty difficulty, int starCount, int experience)
    {
        // Only campaign levels move LastCompletedLevel; experience and progress are recorded for
        // every level.
        if (LevelBase.IsCampaignLevel(levelName))
            LastCompletedLevel = levelName;

        Experience += experience;
        LevelProgress.AddCompletedLevel(levelName, difficulty, starCount);
    }

    public void CutsceneCompleted(string levelName)
    {
        LevelProgress.AddCompletedCutscene(levelName);
    }

    public void ChallengeCompleted(string levelName)
    {
        LevelProgress.AddCompletedChallenge(levelName);
    }
    
    /// <summary>
    /// flush is set only when a stock count actually went down. A power with zero stock, or a type
    /// not listed, changes nothing and leaves flush false.
    /// </summary>
    public void PowerDeployed(PowerType powerType, out bool flush)
    {
        flush = false;
        switch (powerType)
        {
            case PowerType.ButcherThemAll:
                if (ButcherThemAllPowerCount > 0)
                {
                    ButcherThemAllPowerCount--;
                    flush = true;
                }
                break;
            case PowerType.LegendarySustain:
                if (LegendarySustainPowerCount > 0)
                {
                    LegendarySustainPowerCount--;
                    flush = true;
                }
                break;
            case PowerType.RainOfFire:
                if (RainOfFirePowerCount > 0)
                {
                    RainOfFirePowerCount--;
                    flush = true;
                }
                break;
        }
    }

    /// <summary>
    /// Types without a stock counter are always available; tracked ones need a count above zero.
    /// </summary>
    public bool IsPowerAvailable(PowerType powerType)
    {
        switch (powerType)
        {
            case PowerType.ButcherThemAll:
                return ButcherThemAllPowerCount > 0;
            case PowerType.LegendarySustain:
                return LegendarySustainPowerCount > 0;
            case PowerType.RainOfFire:
                return RainOfFirePowerCount > 0;
            default:
                return true;
        }
    }

    public void UnitDeployed(UnitType unitType, out bool flush)
    {
        flush = false;
        switch (unitType)
        {
            case UnitType.BlackDevils:
                if (BlackDevilCount > 0)
                {
                    BlackDevilCount--;
                    flush = true;
                }
                break;
            case UnitType.CrimsonFeathers:
                if (CrimsonFeatherCount > 0)
                {
                    CrimsonFeatherCount--;
                    flush = true;
                }
                break;
            case UnitType.StoneTempleMonks:
                if (StoneTempleMonkCount > 0)
                {
                    StoneTempleMonkCount--;
                    flush = true;
                }
                break;
        }
    }

    public int AbilityBatchSize(UpgradesCatalog.AbilityBatchType type)
    {
        switch (type)
        {
            case UpgradesCatalog.AbilityBatchType.BlackDevils:
                return BlackDevilCount;
            case UpgradesCatalog.AbilityBatchType.CrimsonFeathers:
                return CrimsonFeatherCount;
            case UpgradesCatalog.AbilityBatchType.StoneTempleMonks:
                return StoneTempleMonkCount;
            case UpgradesCatalog.AbilityBatchType.LegendarySustain:
                return LegendarySustainPowerCount;
            case UpgradesCatalog.AbilityBatchType.RainOfFire:
                return RainOfFirePowerCount;
            case UpgradesCatalog.AbilityBatchType.ButcherThemAll:
                return ButcherThemAllPowerCount;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Returns the new total after adding amount, while an unlisted type changes nothing and
    /// returns 0. The amount is not checked, so a negative value lowers the count.
    /// </summary>
    public int IncreaseAbilityBatchSize(UpgradesCatalog.AbilityBatchType type, int amount)
    {
        switch (type)
        {
            case UpgradesCatalog.AbilityBatchType.BlackDevils:
                return (BlackDevilCount += amount);
            case UpgradesCatalog.AbilityBatchType.CrimsonFeathers:
                return (CrimsonFeatherCount += amount);
            case UpgradesCatalog.AbilityBatchType.StoneTempleMonks:
                return (StoneTempleMonkCount += amount);
            case UpgradesCatalog.AbilityBatchType.LegendarySustain:
                return (LegendarySustainPowerCount += amount);
            case UpgradesCatalog.AbilityBatchType.RainOfFire:
                return (RainOfFirePowerCount += amount);
            case UpgradesCatalog.AbilityBatchType.ButcherThemAll:
                return (ButcherThemAllPowerCount += amount);
            default:
                return 0;
        }
    }

    public bool IsUnitAvailable(UnitType unitType)
    {
        switch (unitType)
        {
            case UnitType.BlackDevils:
                return (BlackDevilCount > 0);
            case UnitType.CrimsonFeathers:
                return (CrimsonFeatherCount > 0);
            case UnitType.StoneTempleMonks:
                return (StoneTempleMonkCount > 0);
            default:
                return true;
        }
    }

    public bool IsCompletedLevel(string levelName, Difficulty difficulty)
    {
        return LevelProgress.IsCompletedLevel(levelName, difficulty);
    }

    public bool IsCompletedChallenge(string levelName)
    {
        return LevelProgress.Challenges.Contains(levelName);
    }

    /// <summary>
    /// Serializes the whole profile, including the nested tracker and purchase flags, into an XML
    /// string.
    /// </summary>
    public string Serialize()
    {
        var stringWriter = new StringWriter();
        var serializer = new XmlSerializer(typeof(PlayerProfile));
        serializer.Serialize(stringWriter, this);
        return stringWriter.ToString();
    }

    public static PlayerProfile Deserialize(string serialized)
    {
        var stringReader = new StringReader(serialized);
        var serializer = new XmlSerializer(typeof(PlayerProfile));
        PlayerProfile profile;
        // Any failure, from malformed XML to an exception while patching, yields null, which
        // callers treat like a missing profile.
        try
        {
            profile = (PlayerProfile) serializer.Deserialize(stringReader);
            profile.FixOlderVersionDifferences();
        }
        catch (Exception)
        {
            profile = null;
        }

        return profile;
    }

    private void FixOlderVersionDifferences()
    {
        // Saves that store level names without difficulty flags or star counts get entries
        // appended per level when the lengths disagree. For example, 3 levels with no flags gain
        // three false entries in each difficulty list, and missing star counts default to 1.
        if (LevelProgress.Levels.Count != LevelProgress.Easy.Count)
        {
            for (int i = 0; i < LevelProgress.Levels.Count; ++i)
            {
                LevelProgress.Easy.Add(false);
                LevelProgress.Medium.Add(false);
                LevelProgress.Hard.Add(false);
            }
        }

        if (LevelProgress.Levels.Count != LevelProgress.StarCounts.Count)
        {
            for (int i = 0; i < LevelProgress.Levels.Count; ++i)
                LevelProgress.StarCounts.Add(1);
        }
    }

    /// <summary>
    /// Marks each tutorial level done with 3 stars, no difficulty flag and no experience.
    /// </summary>
    public void CompleteAllTutorialLevels()
    {
        foreach (var level in LevelSummary.TutorialLevelNames)
            LevelCompleted(level, Difficulty.None, 3, 0);
    }

    public int StarCount(string levelName)
    {
        return LevelProgress.StarCount(levelName);
    }
}
