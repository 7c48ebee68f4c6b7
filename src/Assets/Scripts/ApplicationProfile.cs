/*
 * Holds one install's application profile and writes it to and reads it from XML with
 * XmlSerializer. Progress for each Game Center account is kept in its own entry: best level
 * scores, a leaderboard total and achievement percentages. The profile also keeps purchase
 * identifiers, per-chapter summary statistics, and remembered multiplayer and resolution settings.
 * The score and achievement members find the active account's entry through DataForActiveAccount,
 * and return null, 0 or false, or do nothing, when ActiveGameCenterAccount is empty or has no
 * entry. So an entry must exist (DataForAccount, AddApplicationDataForProfile or
 * AddExistingDataForProfileAccount) and the account must be set as active before updates take
 * effect.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// The application profile generic contained by a specific profile.
/// </summary>
public class ApplicationProfile
{
    /// <summary>
    /// Only the named constructor copies this into Version; the parameterless one leaves Version to
    /// whatever deserialization supplies, or 0.
    /// </summary>
    public const int CurrentVersion = 2;

    /// <summary>
    /// An empty string means no active account; DataForActiveAccount then returns null without
    /// searching.
    /// </summary>
    private string m_activeGameCenterAccount;

    /// <summary>
    /// Associates strings with integers so that the actual identifier can be stored as a string,
    /// but converted to an integer when passed to the social game network wrapper.
    /// </summary>
    public enum AchievementID
    {
        /// <summary>
        /// The enum value is what UpdateAchievement passes to the network call, while the member
        /// name from ToString() is used to look up the display name, so renaming a member changes
        /// that lookup.
        /// </summary>
        A_Promising_Beginning = 1538662,
        The_Crane_And_The_Wolf = 1538672,
        The_Head_Of_Akira_Kinsai = 1538682,
        A_New_Shogunate = 1538692,
        Uniter_Of_Japan = 1538702,
        Stubborn_Pursuer_Of_Victory = 1538712,
        Against_All_Odds = 1538722,
        Carve_A_Path = 1538732,
        Forged_In_The_Hottest_Flame = 1538742,
        Zen_Like_Dedication = 1538752,
        Head_Hunter = 1538762,
        Spreading_Like_Wildfire = 1538772,
        Living_For_Battle = 1538782,
        Agent_Of_The_Stealthy_Blade = 1538792,
        Legendary_Sohei = 1538802,
        Exceptional_Warriors = 1538812,
        Enter_The_Tiger_Cave = 1538822,
        Cannon_Ball = 1538832,
        Narrow_Escape = 1538842,
        Ji_Samurai = 1673112,
        Shugodai = 1673122,
        Shugo_Daimyo = 1673132,
        Great_Shogun = 1673142,
        Honorable_Leader = 1693862,
        Veteran_Multiplayer_General = 1693872
    }

    /// <summary>
    /// Store achievement ID, percent pair
    /// </summary>
    public class AchievementPercentPair
    {
        public AchievementPercentPair(AchievementID id, float percent)
        {
            ID = id;
            Percent = percent;
        }

        /// <summary>
        /// Parameterless constructors like this one, here and in the other nested classes, let
        /// XmlSerializer create instances before filling the public settable properties.
        /// </summary>
        public AchievementPercentPair()
        {
        }

        public AchievementID ID { get; set; }
        public float Percent { get; set; }
    };

    /// <summary>
    /// Tracks the progress of each achievement.
    /// </summary>
    public class AchievementProgressTracker
    {
        public AchievementProgressTracker()
        {
            // Starting with an empty list lets a freshly created tracker accept UpdateAchievement
            // calls at once.
            AchievementEntries = new List<AchievementPercentPair>();
        }

        public List<AchievementPercentPair> AchievementEntries { get; set; } 

        /// <summary>
		/// 'percent' is a value between 0 and 100
        /// </summary>
        public bool UpdateAchievement(AchievementID identifier, float percent)
        {
            // Reports only on progress: a matching entry is replaced only when percent is strictly
            // greater, and a missing entry is always added and reported, even at 0. Example:
            // stored 40; a call with 30 returns false and sends nothing; 60 replaces the entry and
            // sends; 100 also shows the unlocked display.
            bool shouldReport = false;

            int index;
            for(index = 0; index < AchievementEntries.Count; index++)
            {
                var achievement = AchievementEntries[index];
                
                if(achievement.ID == identifier)
                {
                    // The stored percent is compared by absolute value, so a stored -50 blocks any
                    // update of 50 or less.
                    shouldReport = (percent > Math.Abs(achievement.Percent));
                    
                    if(shouldReport)
                        AchievementEntries[index] = new AchievementPercentPair(identifier, percent);
                        // This break is not governed by the if above: it runs on the first
                        // matching ID whether or not the entry was replaced. That keeps index
                        // below Count, so the add branch is skipped.
                        break;
                }
            }
            
            // If achievement doesn't exist in the profile add it
            if(index == AchievementEntries.Count)
            {
				// index only reaches Count when the loop ran to the end without a match, including
				// on an empty list.
				AchievementEntries.Add(new AchievementPercentPair(identifier, percent));
                shouldReport = true;
            }
            
            if(shouldReport)
            {
                // The new percent goes to the network on every reported rise, not only at
                // completion.
                SocialGameNetworkInterface.SendAchievementToSocialGameNetwork(identifier, percent);

                // At 100 or more the entry is complete, so the name is resolved from the enum
                // member name and shown by the level.
                if(percent >= 100)
                {
                    // Defered after check shouldReport, so achievements are not reported spuriously
                    string theName = AchievementsDisplay.AchievementNameFromIDentifier(identifier.ToString());
					LevelBase.TheLevelBase.OnShowAchievement();
                    LevelBase.TheLevelBase.DisplayAchievement(theName);
                }
            }
            
            return shouldReport;
        }

        public void ResetAll()
        {
            // Keeps every ID but zeroes its percent, so any later positive percent is reported
            // again. A later update of 0 is not reported, because 0 > 0 is false.
            for(int ri=0; ri<AchievementEntries.Count; ++ri)
            {
                var achievement = AchievementEntries[ri];
                
                AchievementEntries[ri] = new AchievementPercentPair(achievement.ID, 0);
            }
        }
    };

    /// <summary>
    /// Store a score with star rating.
    /// </summary>
    public class ScoreWithStarRating
    {
        public ScoreWithStarRating(long score, int starRating)
        {
            Score = score;
            StarRating = starRating;
        }

        public ScoreWithStarRating()
        {
        }

        public long Score { get; set; }
        public int StarRating { get; set; }
    }

    /// <summary>
    /// Used to store a string/ScoreWithStarRating key/value pair.
    /// </summary>
    public class LevelScoreWithStarRatingPair
    {
        public LevelScoreWithStarRatingPair(string levelName, long score, int starRating)
        {
            LevelName = levelName;
            // A new ScoreWithStarRating is created per pair; UpdateBestLevelScore later changes
            // its Score and StarRating in place.
            ScoreAndStarRating = new ApplicationProfile.ScoreWithStarRating(score, starRating);
        }

        public LevelScoreWithStarRatingPair()
        {
        }

        public string LevelName { get; set; }
        public ApplicationProfile.ScoreWithStarRating ScoreAndStarRating { get; set; }
    }

    /// <summary>
    /// Store settings for the chapter levels launcher each campaign level lost and the seconds used
    /// </summary>
    public class SummaryResults
    {
        /// <summary>
        /// Holds one level's results, and also the chapter totals returned by ChapterResults.
        /// </summary>
        public SummaryResults(int unitsLost, int secondsUsed)
        {
            UnitsLost = unitsLost;
            SecondsUsed = secondsUsed;
        }

        public SummaryResults()
        {
        }

        public int UnitsLost { get; set; }
        public int SecondsUsed { get; set; }
    }

    /// <summary>
    /// Store the ChaptersLevelIndex and SummaryResults as a pair.
    /// </summary>
    public class LevelSummaryResultsPair
    {
        public LevelSummaryResultsPair(int chaptersLevelIndex, SummaryResults results)
        {
            Results = results;
            ChaptersLevelIndex = chaptersLevelIndex;
        }

        public LevelSummaryResultsPair()
        {
        }

        public SummaryResults Results { get; set; }
        public int ChaptersLevelIndex { get; set; }
    }

    /// <summary>
    /// Store chapter and collection of LevelSummaryResultsPair objects as a pair.
    /// </summary>
    public class ChapterLevelsSummaryResultsPair
    {
        public ChapterLevelsSummaryResultsPair(int chapter, LevelSummaryResultsPair levelSummaryResultsPair)
        {
            Chapter = chapter;
            // The field initializer runs before this body, so the list exists and starts with
            // exactly one level.
            SummaryResultsPairs.Add(levelSummaryResultsPair);
        }

        public ChapterLevelsSummaryResultsPair()
        {
        }

        public int Chapter { get; set; }
        /// <summary>
        /// Readonly only fixes the list reference; StoreChapterWideSummaryResults adds and removes
        /// entries.
        /// </summary>
        public readonly List<LevelSummaryResultsPair> SummaryResultsPairs = new List<LevelSummaryResultsPair>();

        public SummaryResults ChapterResults()
        {
            // Sums every stored level. Example: (3 lost, 120 s) and (2 lost, 90 s) give (5, 210);
            // a chapter with no levels gives (0, 0).
            SummaryResults results = new SummaryResults();

            foreach (LevelSummaryResultsPair levelSummaryResultsPair in SummaryResultsPairs)
            {
                results.UnitsLost += levelSummaryResultsPair.Results.UnitsLost;
                results.SecondsUsed += levelSummaryResultsPair.Results.SecondsUsed;
            }

            return results;
        }
    }

    /// <summary>
    /// Resolution, because this needs to be accessible outside scenes.
    /// </summary>
    public class ResolutionSetting
    {
        /// <summary>
        /// Leaves Width and Height at 0 and Valid false; both profile constructors use this, so
        /// ResolutionSettings starts invalid until real values are set.
        /// </summary>
        public ResolutionSetting()
        {
        }

        public ResolutionSetting(int width, int height, bool fullscreen)
        {
            Width = width;
            Height = height;
            Fullscreen = fullscreen;

            // Ensure valid is false when deserializing
            Valid = width != 0 && height != 0;
        }

        public bool Valid { get; set; }
        public bool Fullscreen { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    };

    /// <summary>
    /// Store an object containing profile specific data.
    /// </summary>
    public class GameCenterAccountBoundData
    {
        public GameCenterAccountBoundData(AchievementProgressTracker achievementsProgress,
                                          List<LevelScoreWithStarRatingPair> levelScorePairs)
        {
            // Keeps the references passed in; no copies are made.
            BestLevelScoresWithStarRating = levelScorePairs;
            AchievementsProgress = achievementsProgress;
        }

        /// <summary>
        /// DataForAccount and AddApplicationDataForProfile create empty account entries through
        /// this constructor.
        /// </summary>
        public GameCenterAccountBoundData()
        {
            AchievementsProgress = new AchievementProgressTracker();
            BestLevelScoresWithStarRating = new List<LevelScoreWithStarRatingPair>();
        }

        /// <summary>
        /// Assigned only in the constructors; entries are added or replaced in place by
        /// UpdateBestLevelScore and MergeAccountData.
        /// </summary>
        public readonly List<LevelScoreWithStarRatingPair> BestLevelScoresWithStarRating;
        public AchievementProgressTracker AchievementsProgress { get; set; }
        /// <summary>
        /// UpdateBestLevelScore and MergeAccountData set this to the sum of the best level scores;
        /// SetLeaderboardScore can store any value.
        /// </summary>
        public long LeaderboardScore { get; set; }
    };

    /// <summary>
    /// Store the Game Center account identifier and its bound data as a pair.
    /// </summary>
    public class GameCenterAccountBoundPair
    {
        public GameCenterAccountBoundPair(string gameCenterID, ApplicationProfile.GameCenterAccountBoundData data)
        {
            Data = data;
            AccountName = gameCenterID;
        }

        public GameCenterAccountBoundPair()
        {
        }

        public string AccountName { get; set; }
        public ApplicationProfile.GameCenterAccountBoundData Data { get; set; }
    }

    public readonly List<string> AppStorePurchaseIdentifiers = new List<string>();
    public readonly List<GameCenterAccountBoundPair> AccountBoundDataPairs = new List<GameCenterAccountBoundPair>();
    public readonly List<ChapterLevelsSummaryResultsPair> ChaptersLevelsSummaryResults = new List<ChapterLevelsSummaryResultsPair>();
    /// <summary>
    /// Sets Version to CurrentVersion and LastUsed to the current local time. The parameterless
    /// constructor below leaves Version, Name and LastUsed for deserialization to fill.
    /// </summary>
    public ApplicationProfile(string name)
    {
        PreviousMultiplayerMode = MultiplayerMode.Mode1;
        PreviousMultiplayerRoundsIndex = 0;
        ActiveGameCenterAccount = string.Empty;
        Version = CurrentVersion;
        Name = name;
        LastUsed = DateTime.Now;
        AccountBoundDataPairs = new List<GameCenterAccountBoundPair>();
        AppStorePurchaseIdentifiers = new List<string>();
        PCUnlockCodeString = null;
        ResolutionSettings = new ResolutionSetting();
    }

    public ApplicationProfile()
    {
        PreviousMultiplayerMode = MultiplayerMode.Mode1;
        PreviousMultiplayerRoundsIndex = 0;
        ActiveGameCenterAccount = string.Empty;
        AccountBoundDataPairs = new List<GameCenterAccountBoundPair>();
        AppStorePurchaseIdentifiers = new List<string>();
        ResolutionSettings = new ResolutionSetting();
    }

    /// <summary>
    /// Read-only lookup that returns the first entry named exactly ActiveGameCenterAccount and
    /// never creates one, so callers treat null as "nothing to read or update".
    /// </summary>
    private GameCenterAccountBoundData DataForActiveAccount()
    {
        if (ActiveGameCenterAccount.Length > 0)
        {
            foreach (GameCenterAccountBoundPair gcabPair in AccountBoundDataPairs)
            {
                if (gcabPair.AccountName == ActiveGameCenterAccount)
                {
                    return gcabPair.Data;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Get-or-create: unlike DataForActiveAccount, an unknown name (including an empty one) gets a
    /// new empty entry appended and returned.
    /// </summary>
    public GameCenterAccountBoundData DataForAccount(string account)
    {
        foreach (GameCenterAccountBoundPair gcabPair in AccountBoundDataPairs)
        {
            if (gcabPair.AccountName == account)
            {
                return gcabPair.Data;
            }
        }

        GameCenterAccountBoundPair gcabPairNew = new GameCenterAccountBoundPair(account, new GameCenterAccountBoundData());
        AccountBoundDataPairs.Add(gcabPairNew);

        return gcabPairNew.Data;
    }

    /// <summary>
    /// An existing entry gets its Data replaced by a freshly merged object, so references held to
    /// the old Data no longer reflect the profile. An unknown account stores the passed object
    /// itself.
    /// </summary>
    public void AddExistingDataForProfileAccount(string account, GameCenterAccountBoundData data)
    {
        foreach (GameCenterAccountBoundPair gcabPair in AccountBoundDataPairs)
        {
            if (gcabPair.AccountName == account)
            {
                gcabPair.Data = MergeAccountData(gcabPair.Data, data);
                return;
            }
        }

        GameCenterAccountBoundPair gcabPairNew = new GameCenterAccountBoundPair(account, data);
        AccountBoundDataPairs.Add(gcabPairNew);

        // Reached only when a new entry was added, since the merge path returns early. Counts
        // entries on ProfileManager.ApplicationProfile whose names lack the never-connected
        // marker, and logs the count.
        int uniqueAccountsInUse = 0;
        List<string> names = new List<string>();
        foreach (GameCenterAccountBoundPair gcabP in ProfileManager.ApplicationProfile.AccountBoundDataPairs)
        {
            if (!gcabP.AccountName.Contains("_has_never_connected_to_game_center") && !names.Contains(gcabP.AccountName))
            {
                ++uniqueAccountsInUse;
            }
        }
        GameMetricsInterface.LogEvent("GC accounts in use : " + uniqueAccountsInUse);
    }

    /// <summary>
    /// lhs records are copied first; an rhs record replaces one only when strictly higher, so ties
    /// keep lhs. Records missing from lhs are appended. Pair objects are shared by reference with
    /// the inputs.
    /// </summary>
    private static GameCenterAccountBoundData MergeAccountData(ApplicationProfile.GameCenterAccountBoundData lhs,
                                                               ApplicationProfile.GameCenterAccountBoundData rhs)
    {
        GameCenterAccountBoundData revisedAccountResults = new GameCenterAccountBoundData();

        // Revert to records from currently active account

        foreach (LevelScoreWithStarRatingPair levelScoreAndStarRatingPair in lhs.BestLevelScoresWithStarRating)
        {
            // Example: lhs L1=500; rhs L1=700 and L2=300 give L1=700 and L2=300, with a
            // leaderboard of 1000.
            revisedAccountResults.BestLevelScoresWithStarRating.Add(levelScoreAndStarRatingPair);
        }

        // Merge with the profile records

        foreach (LevelScoreWithStarRatingPair levelScoreAndStarRatingPair in rhs.BestLevelScoresWithStarRating)
        {
            bool existsInRevertedAccount = false;

            // The flag ends the scan at the first level-name match, so only that entry can be
            // replaced.
            for (int revisedIndex = 0;
                 (revisedIndex < revisedAccountResults.BestLevelScoresWithStarRating.Count) && !existsInRevertedAccount;
                 revisedIndex++)
            {
                if (levelScoreAndStarRatingPair.LevelName == revisedAccountResults.BestLevelScoresWithStarRating[revisedIndex].LevelName)
                {
                    existsInRevertedAccount = true;
                    if (levelScoreAndStarRatingPair.ScoreAndStarRating.Score >
                        revisedAccountResults.BestLevelScoresWithStarRating[revisedIndex].ScoreAndStarRating.Score)
                    {
                        revisedAccountResults.BestLevelScoresWithStarRating[revisedIndex] = levelScoreAndStarRatingPair;
                    }
                }
            }

            if (!existsInRevertedAccount)
            {
                revisedAccountResults.BestLevelScoresWithStarRating.Add(levelScoreAndStarRatingPair);
            }
        }

        // Merge leaderboard

        long currentLeaderboardScore = 0;
        // The merged leaderboard is recomputed from the merged levels; neither input's
        // LeaderboardScore is used.
        foreach (LevelScoreWithStarRatingPair levelScoreAndStarRatingPair in revisedAccountResults.BestLevelScoresWithStarRating)
        {
            currentLeaderboardScore += levelScoreAndStarRatingPair.ScoreAndStarRating.Score;
        }

        revisedAccountResults.LeaderboardScore = currentLeaderboardScore;

        // Merge achievements

        foreach (AchievementPercentPair achievementPercentPair in lhs.AchievementsProgress.AchievementEntries)
        {
           revisedAccountResults.AchievementsProgress.AchievementEntries.Add(achievementPercentPair);
        }

        // Achievements merge the same way: first ID match, replaced only by a strictly greater
        // percent, otherwise appended.
        foreach (AchievementPercentPair achievementPercentPair in rhs.AchievementsProgress.AchievementEntries)
        {
            bool existsInRevertedAccount = false;

			for (int revisedIndex = 0; (revisedIndex < revisedAccountResults.AchievementsProgress.AchievementEntries.Count) && !existsInRevertedAccount; revisedIndex++)
            {
                if (achievementPercentPair.ID == revisedAccountResults.AchievementsProgress.AchievementEntries[revisedIndex].ID)
                {
                    existsInRevertedAccount = true;
                    if (achievementPercentPair.Percent > revisedAccountResults.AchievementsProgress.AchievementEntries[revisedIndex].Percent)
                    {
                        revisedAccountResults.AchievementsProgress.AchievementEntries[revisedIndex] = achievementPercentPair;
                    }
                }
            }

            if (!existsInRevertedAccount)
            {
                revisedAccountResults.AchievementsProgress.AchievementEntries.Add(achievementPercentPair);
            }
        }

        return revisedAccountResults;
    }

    /// <summary>
    /// Removes only the first match. Returning straight after Remove matters, because continuing a
    /// foreach over a List changed inside it throws InvalidOperationException.
    /// </summary>
    public void RemoveDataForProfileAccount(string account)
    {
        foreach (GameCenterAccountBoundPair gcabPair in AccountBoundDataPairs)
        {
            if (gcabPair.AccountName == account)
            {
                AccountBoundDataPairs.Remove(gcabPair);
                return;
            }
        }
    }

    /// <summary>
    /// Returns the live list of the active account, so changes made by the caller change the
    /// profile; null when there is no active entry.
    /// </summary>
    public List<AchievementPercentPair> AchievementEntries()
    {
        GameCenterAccountBoundData data = DataForActiveAccount();
        if (data != null)
        {
            return data.AchievementsProgress.AchievementEntries;
        }

        return null;
    }

    /// <summary>
    /// The int percent is widened to float for the tracker; returns false when there is no active
    /// entry.
    /// </summary>
    public bool UpdateAchievement(AchievementID id, int percent)
    {
        GameCenterAccountBoundData data = DataForActiveAccount();
        if (data != null)
        {
            return data.AchievementsProgress.UpdateAchievement(id, percent);
        }
        
        return false;
    }

    public void ResetAchievements()
    {
        GameCenterAccountBoundData data = DataForActiveAccount();
        if (data != null)
        {
            data.AchievementsProgress.ResetAll();
        }
    }
    /// <summary>
    /// Returns the live list, or null when there is no active entry.
    /// </summary>
    public List<LevelScoreWithStarRatingPair> BestLevelScores()
    {
        GameCenterAccountBoundData data = DataForActiveAccount();
        return data != null ? data.BestLevelScoresWithStarRating : null;
    }

    /// <summary>
    /// Returns the first stored score for the level, or 0 when the level or active entry is
    /// missing; BestLevelScore below gives the same result.
    /// </summary>
    public long BestScoreForLevel(string levelName)
    {
        GameCenterAccountBoundData data = DataForActiveAccount();
        if (data != null)
        {
            foreach (LevelScoreWithStarRatingPair levelScoreAndStarRatingPair in data.BestLevelScoresWithStarRating)
            {
                if (levelScoreAndStarRatingPair.LevelName == levelName)
                {
                    return levelScoreAndStarRatingPair.ScoreAndStarRating.Score;
                }
            }
        }

        return 0;
    }

    public long GetLeaderboardScore()
    {
        GameCenterAccountBoundData data = DataForActiveAccount();
        if (data != null)
        {
            return data.LeaderboardScore;
        }

        return 0;
    }

    /// <summary>
    /// Both storing the value and flushing the profile happen only when there is an active entry.
    /// </summary>
    public void SetLeaderboardScore(long score)
    {
        GameCenterAccountBoundData data = DataForActiveAccount();
        if (data != null)
        {
            data.LeaderboardScore = score;
            ProfileManager.FlushApplicationProfile();
        }
    }

    public long BestLevelScore(string levelName)
    {
        GameCenterAccountBoundData data = DataForActiveAccount();
        if (data != null)
        {
            List<LevelScoreWithStarRatingPair> levelScores = data.BestLevelScoresWithStarRating;

            foreach (LevelScoreWithStarRatingPair levelScoreAndStarRatingPair in levelScores)
            {
                if (levelScoreAndStarRatingPair.LevelName == levelName)
                {
                    return levelScoreAndStarRatingPair.ScoreAndStarRating.Score;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the previous score only when it was beaten. First records and scores that do not
    /// beat the stored one return 0. Example: stored 800; 1000 updates and returns 800; 600 changes
    /// nothing and returns 0.
    /// </summary>
    public long UpdateBestLevelScore(string levelName, long score, int starRating)
    {
        GameCenterAccountBoundData data = DataForActiveAccount();
        if (data != null)
        {
            List<LevelScoreWithStarRatingPair> levelScores = data.BestLevelScoresWithStarRating;

            bool foundName = false;
            long oldScore = 0;
            foreach (LevelScoreWithStarRatingPair levelScoreAndStarRatingPair in levelScores)
            {
                if (levelScoreAndStarRatingPair.LevelName == levelName)
                {
                    foundName = true;

                    if (score > levelScoreAndStarRatingPair.ScoreAndStarRating.Score)
                    {
                        oldScore = levelScoreAndStarRatingPair.ScoreAndStarRating.Score;
                        levelScoreAndStarRatingPair.ScoreAndStarRating.Score = score;
                        // The star rating changes only together with a higher score.
                        levelScoreAndStarRatingPair.ScoreAndStarRating.StarRating = starRating;

                        break;
                    }
                }
            }

            // First time records
            if (!foundName)
            {
                // First record for this level name; the method still returns 0.
                levelScores.Add(new LevelScoreWithStarRatingPair(levelName, score, starRating));
            }

            // The leaderboard is rebuilt as the sum of all best scores, then stored, flushed and
            // sent, even when no score changed.
            long currentLeaderboardScore = 0;
            foreach (LevelScoreWithStarRatingPair levelScoreAndStarRatingPair in levelScores)
            {
                currentLeaderboardScore += levelScoreAndStarRatingPair.ScoreAndStarRating.Score;
            }
            SetLeaderboardScore(currentLeaderboardScore);
            SocialGameNetworkInterface.SendLeaderboardScoreToSocialGameNetwork();

            return oldScore;
        }

        return 0;
    }

    public int Version { get; set; }
    public string Name { get; set; }
    public DateTime LastUsed { get; set; }
    public string ActiveGameCenterAccount
    {
        get
        {
            return m_activeGameCenterAccount;
        }

        set
        {
            m_activeGameCenterAccount = value;
        }
    }

    /// <summary>
    /// The named constructor sets this to null; deserialization may fill it.
    /// </summary>
    public string PCUnlockCodeString { get; set; }


    // Accumulated purchased experience, to be awarded upon sign-in
    public int PurchasedExperience { get; set; }

    public MultiplayerMode PreviousMultiplayerMode { get; set; }
    public int PreviousMultiplayerLevelIndex { get; set; }
    public int PreviousMultiplayerRoundsIndex { get; set; }
    public ResolutionSetting ResolutionSettings { get; set; }
    /// <summary>
    /// No constructor sets this, so it is null until assigned.
    /// </summary>
    public ResolutionSetting ProposedResolutionSettings { get; set; }

    /// <summary>
    /// Used by the profile manager to apply the transient application profile specific data to the persistent player profile.
    /// </summary>
    public void AddApplicationDataForProfile(PlayerProfile playerProfile)
    {
        // PurchasedExperience is added before the account check and is not cleared here, so each
        // call adds it again.
        playerProfile.Experience += PurchasedExperience;

        // Makes sure the player's social account has an entry, creating an empty one if needed.
        string account = playerProfile.SocialGameNetworkAccount;
        foreach (GameCenterAccountBoundPair gcabPair in AccountBoundDataPairs)
        {
            if(gcabPair.AccountName == account)
            {
                return;
            }
        }

        GameCenterAccountBoundPair gcabPairNew = new GameCenterAccountBoundPair(account, new GameCenterAccountBoundData());
        AccountBoundDataPairs.Add(gcabPairNew);
    }

    public void RecordAppStoreTransaction(string productIdentifier)
    {
        // Appends without checking for duplicates.
        AppStorePurchaseIdentifiers.Add(productIdentifier);
    }

    /// <summary>
    /// Used to store various chapter summary statistics
    /// </summary>
    public void StoreChapterWideSummaryResults(int chapter, int chaptersLevelIndex, int unitsLost, int secondsUsed)
    {
        // A level index already stored for the chapter is removed and then added again at the end
        // with new results. Example: storing index 2 twice leaves one entry for 2, holding the
        // latest values.
        foreach (ChapterLevelsSummaryResultsPair chapterLevelsSummaryResultsPair in ChaptersLevelsSummaryResults)
        {
            if (chapterLevelsSummaryResultsPair.Chapter == chapter)
            {
                // Find any pairs that match the store level index and remove the existing for cleanup
                foreach (LevelSummaryResultsPair levelSummaryResultsPair in chapterLevelsSummaryResultsPair.SummaryResultsPairs)
                {
                    if (levelSummaryResultsPair.ChaptersLevelIndex == chaptersLevelIndex)
                    {
                        // The break that follows is needed, because the list is being enumerated
                        // and would throw on the next step after Remove.
                        chapterLevelsSummaryResultsPair.SummaryResultsPairs.Remove(levelSummaryResultsPair);
                        break;
                    }
                }

                chapterLevelsSummaryResultsPair.SummaryResultsPairs.Add(new LevelSummaryResultsPair(chaptersLevelIndex, new SummaryResults(unitsLost, secondsUsed)));
                return;
            }
        }

        // An unknown chapter gets a new entry that starts with this one level.
        ChapterLevelsSummaryResultsPair chaptersLevelsSummaryResultsPair = new ChapterLevelsSummaryResultsPair(chapter, new LevelSummaryResultsPair(chaptersLevelIndex, new SummaryResults(unitsLost, secondsUsed)));
        ChaptersLevelsSummaryResults.Add(chaptersLevelsSummaryResultsPair);
    }

    /// <summary>
    /// Used to store remembered multiplayer settings.
    /// </summary>
    public void StoreMultiplayerSettings(MultiplayerMode mode, int roundsIndex, int levelIndex)
    {
        PreviousMultiplayerMode = mode;
        PreviousMultiplayerLevelIndex = levelIndex;
        PreviousMultiplayerRoundsIndex = roundsIndex;
    }

    /// <summary>
    /// Returns zero totals when the chapter has never been stored.
    /// </summary>
    public SummaryResults GetChapterWideSummaryResults(int chapter)
    {
        foreach (ChapterLevelsSummaryResultsPair chapterLevelsSummaryResultsPair in ChaptersLevelsSummaryResults)
        {
            if (chapterLevelsSummaryResultsPair.Chapter == chapter)
            {
                return chapterLevelsSummaryResultsPair.ChapterResults();
            }
        }

        return new SummaryResults();
    }

    public string Serialize(StringWriter stringWriter)
    {
        // Returns everything the writer holds, including any text it held before this call.
        return Serialize(stringWriter, this);
    }

    public static ApplicationProfile Deserialize(string serialized)
    {
        StringReader stringReader = new System.IO.StringReader(serialized);
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(ApplicationProfile));
        ApplicationProfile retrievedProfile;

        XmlReaderSettings readerSettings = new XmlReaderSettings();
        // With no resolver, the XML reader does not fetch external resources while reading.
        readerSettings.XmlResolver = null;

        try
        {
            using (XmlReader xmlReader = XmlReader.Create(stringReader, readerSettings))
            {
                retrievedProfile = (ApplicationProfile)xmlSerializer.Deserialize(xmlReader);
            }
        }
        catch (Exception)
        {
            // Any reading or parsing failure gives null, so callers must handle a null profile.
            retrievedProfile = null;
        }

        return retrievedProfile;
    }

    private static string Serialize(TextWriter stringWriter, ApplicationProfile profile)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(ApplicationProfile));
        xmlSerializer.Serialize(stringWriter, profile);

        // For a StringWriter, ToString returns the accumulated XML text.
        return stringWriter.ToString();
    }
};
