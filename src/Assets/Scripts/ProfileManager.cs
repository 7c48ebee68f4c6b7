/*
 * Keeps the global application profile and up to three player profiles in memory, selects one as
 * active, and persists them through TWDPlayerPrefs under ApplicationProfileName and the keys
 * Profile0 to Profile2. The static constructor loads everything, drops profiles with the wrong
 * version and activates the most recently used player. Changes go through methods that edit a
 * profile and then call a Flush method, which only raises a flag. The actual encrypt-and-write
 * happens when Update runs, so Update must be called regularly for anything to be saved. Stored
 * strings are XML passed through a byte-wise XOR transform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class ProfileManager
{
    public const string ApplicationProfileName = "ApplicationProfile";
    public const int MaxPlayerProfileCount = 3;

    /// <summary>
    /// Dirty flags that Update reads and clears; the all-profiles flag covers the other two.
    /// </summary>
    private static bool ms_playerProfileNeedsFlushing;
    private static bool ms_applicationProfileNeedsFlushing;
    private static bool ms_allProfilesNeedFlushing;

    private const string Key = "YOUR_KEY_HERE";
    private const string IV = "YOUR_IV_HERE";

    private const string ProfileNameBase = "Profile";

    static ProfileManager()
    {
        ApplicationProfile = TWDPlayerPrefs.LoadApplicationProfile();
        // Any application profile whose Version is not 2 is thrown away and replaced by a new one,
        // and creating it flags a full rewrite.
        if (ApplicationProfile != null && ApplicationProfile.Version != 2)
            ApplicationProfile = null;
        if (ApplicationProfile == null)
            ApplicationProfile = CreateApplicationProfile(ApplicationProfileName);

        PlayerProfiles = LoadProfilesFromStorage();
        // DestroyProfile removes from the list being scanned, so after each removal the scan
        // restarts at index 0 instead of advancing. The loop ends once every remaining profile has
        // the current version, and each removal flags a full rewrite that renumbers the saved
        // slots.
        for (int i = 0; i < PlayerProfiles.Count;)
        {
            var profile = PlayerProfiles[i];
            if (profile.Version != PlayerProfile.CurrentVersion)
            {
                DestroyProfile(profile.Name);
                i = 0;
            }
            else
            {
                ++i;
            }
        }

        if (HasProfiles)
        {
            // The latest LastUsed wins; on equal times the earlier profile in the list is kept
            // because the comparison is strict.
            var lastUsedProfile = PlayerProfiles[0];
            foreach (var profile in PlayerProfiles)
            {
                if (profile.LastUsed > lastUsedProfile.LastUsed)
                    lastUsedProfile = profile;
            }

            ActivateProfile(lastUsedProfile.Name);
        }
    }

    public static List<PlayerProfile> PlayerProfiles { get; private set; }
    public static ApplicationProfile ApplicationProfile { get; private set; }
    public static PlayerProfile ActivePlayerProfile { get; private set; }


    public static void AddPurchasedExperienceToProfiles(string productID, int experience)
    {
        // Purchased experience goes to every player profile, not just the active one.
        foreach (var profile in PlayerProfiles)
            profile.Experience += experience;

        if (ActivePlayerProfile != null)
        {
            // PurchasedExperience is still 0 only before the first purchase is added below, so the
            // level is logged just once, naming the last attempted level or None.
            if (ApplicationProfile.PurchasedExperience == 0)
            {
                var mostRecentLevel = string.IsNullOrEmpty(ActivePlayerProfile.LastAttemptedLevel)
                                          ? "None"
                                          : ActivePlayerProfile.LastAttemptedLevel;
                GameMetricsInterface.LogEvent("Level prior to first purchase : " + mostRecentLevel);
            }
        }

        ApplicationProfile.PurchasedExperience += experience;
        ApplicationProfile.RecordAppStoreTransaction(productID);
    }

    public static void SetAccountForActiveProfile(string account)
    {
        // Per-account data in the application profile is keyed by account name, so it is moved
        // from the old name to the new one before the profile's account is replaced.
        if (account != ActivePlayerProfile.SocialGameNetworkAccount)
        {
            var settings = ApplicationProfile.DataForAccount(ActivePlayerProfile.SocialGameNetworkAccount);
            ApplicationProfile.RemoveDataForProfileAccount(ActivePlayerProfile.SocialGameNetworkAccount);
            ApplicationProfile.AddExistingDataForProfileAccount(account, settings);
        }

        ActivePlayerProfile.SocialGameNetworkAccount = account;
        ApplicationProfile.ActiveGameCenterAccount = account;
        FlushActiveProfile();
        FlushApplicationProfile();
        SocialGameNetworkInterface.SendLeaderboardScoreToSocialGameNetwork();
        SocialGameNetworkInterface.SendAchievementsToSocialGameNetwork();
    }

    public static bool HasProfiles
    {
        get { return PlayerProfiles != null && PlayerProfiles.Count > 0; }
    }

    public static void ResetActiveProfileLevelProgress()
    {
        if (ActivePlayerProfile != null)
        {
            ActivePlayerProfile.LevelProgress.Reset();
            FlushActiveProfile();
        }
    }

    public static void ResetAchievements()
    {
        if (ApplicationProfile != null)
            ApplicationProfile.ResetAchievements();
    }

    public static string GetEncryptedApplicationProfile()
    {
        return ApplicationProfile != null ? EncryptApplicationProfile(ApplicationProfile) : null;
    }

    public static PlayerProfile AddEncryptedPlayerProfile(string encryptedProfile)
    {
        // The decrypted profile is appended to the list without flushing; its slot key comes from
        // its list position at the next full flush.
        var newProfile = DecryptProfile(encryptedProfile);
        PlayerProfiles.Add(newProfile);
        return newProfile;
    }

    public static ApplicationProfile AddEncryptedApplicationProfile(string encryptedProfile)
    {
        ApplicationProfile = DecryptApplicationProfile(encryptedProfile);
        return ApplicationProfile;
    }

    public static bool IsCompletedLevel(string levelName)
    {
        return IsCompletedLevel(levelName, Difficulty.None);
    }

    public static bool IsCompletedLevel(string levelName, Difficulty difficulty)
    {
        return ActivePlayerProfile != null && ActivePlayerProfile.IsCompletedLevel(levelName, difficulty);
    }

    public static bool IsCompletedChallenge(string levelName)
    {
        return ActivePlayerProfile != null && ActivePlayerProfile.IsCompletedChallenge(levelName);
    }

    public static string LastCompletedLevel()
    {
        return ActivePlayerProfile != null ? ActivePlayerProfile.LastCompletedLevel : null;
    }

    public static int StarCount(string levelName)
    {
        return ActivePlayerProfile != null ? ActivePlayerProfile.StarCount(levelName) : 0;
    }

    public static PlayerProfile CreateProfile(string name)
    {
        var profile = new PlayerProfile(name);
        // The new profile goes at the end of the list and has its per-profile data registered in
        // the application profile before a full rewrite is scheduled.
        PlayerProfiles.Add(profile);
        ApplicationProfile.AddApplicationDataForProfile(profile);
        FlushProfiles();

        return profile;
    }

    private static ApplicationProfile CreateApplicationProfile(string name)
    {
        // Assigns the static property directly, so the new profile is visible to callers before
        // the return value is used.
        ApplicationProfile = new ApplicationProfile(name);
        FlushProfiles();

        return ApplicationProfile;
    }

    public static void CompleteAllTutorialLevels()
    {
        if (ActivePlayerProfile != null)
            ActivePlayerProfile.CompleteAllTutorialLevels();
    }

    public static void CreateTestUserProfile(string userName, List<string> mainLevelsList,
                                             IEnumerable<string> sideLevelsList,
                                             bool completedAllMainLevels, bool completedAllSideLevels,
                                             bool completedAllChallenges, int starRating, bool hasAllUpgrades,
                                             bool extraCash)
    {
        var profile = CreateProfile(userName);

        profile.CompletedJapanMapTutorial = true;

        foreach (string levelName in mainLevelsList)
        {
            profile.LevelProgress.AddCompletedCutscene(levelName);
            // Main levels are marked done with no difficulty flag at the given star rating, except
            // the one named level, which only gets its cutscene and challenge.
            if (completedAllMainLevels && levelName != "Chap3_80_GP")
                profile.LevelProgress.AddCompletedLevel(levelName, Difficulty.None, starRating);
            if (completedAllChallenges &&
                LevelBase.LevelDescriptionForLevel(levelName).Challenge != Challenge.Invalid)
                profile.LevelProgress.AddCompletedChallenge(levelName);
        }
        foreach (string levelName in sideLevelsList)
        {
            profile.LevelProgress.AddCompletedCutscene(levelName);
            if (completedAllSideLevels)
                profile.LevelProgress.AddCompletedLevel(levelName, Difficulty.None, starRating);
            if (completedAllChallenges &&
                LevelBase.LevelDescriptionForLevel(levelName).Challenge != Challenge.Invalid)
                profile.LevelProgress.AddCompletedChallenge(levelName);
        }

        // LastCompletedLevel is set to the first entry of the main list.
        if (completedAllMainLevels && mainLevelsList.Count > 0)
            profile.LastCompletedLevel = mainLevelsList[0];

        if (hasAllUpgrades)
        {
        }
        if (extraCash)
            profile.Experience = 10000;

        FlushProfiles();
    }

    public static void DestroyProfile(string name)
    {
        var profile = GetProfile(name);
        if (profile != null)
        {
            // Clearing the active profile also marks the social network account as no longer
            // authenticated for it.
            if (profile == ActivePlayerProfile)
            {
                ActivePlayerProfile = null;
                SocialGameNetworkInterface.AuthenticatedActiveProfilesAccount = false;
            }
            PlayerProfiles.Remove(profile);
            FlushProfiles();
        }
    }
    
    public static void DestroyAllProfiles()
    {
        // Clears memory only; nothing is written until a flush is requested.
        ActivePlayerProfile = null;
        SocialGameNetworkInterface.AuthenticatedActiveProfilesAccount = false;
        PlayerProfiles.Clear();
    }

    public static void ActivateProfile(string name)
    {
        var profile = GetProfile(name);
        if (profile != null)
        {
            ActivePlayerProfile = profile;
            // Activation refreshes LastUsed, which the static constructor uses to pick the profile
            // at the next start, and the full flush saves that time.
            ActivePlayerProfile.LastUsed = DateTime.Now;
            ApplicationProfile.ActiveGameCenterAccount = profile.SocialGameNetworkAccount;

            SocialGameNetworkInterface.AuthenticateSocialGameNetworkAccount(ActivePlayerProfile.SocialGameNetworkAccount);

            FlushProfiles();

            var achievements = ApplicationProfile.AchievementEntries();
            if (achievements != null)
            {
            }

            var leaderboard = ApplicationProfile.BestLevelScores();
            if (leaderboard != null)
            {
            }

            if (LevelBase.TheLevelBase.LanguageManager != null)
                LevelBase.TheLevelBase.LanguageManager.Language = ActivePlayerProfile.Language;

            // In RunMode.Steam, a PC unlock code is generated and stored the first time a profile
            // is activated without one.
            if (LevelBase.RunMode == RunMode.Steam && !IsPCCodeUnlocked)
                PCCodeUnlocked();
        }
    }
    
    public static void UpdateAchievement(ApplicationProfile.AchievementID id, int percent)
    {
        if (ApplicationProfile != null)
        {
            // Flushes only when UpdateAchievement reports a change.
            if (ApplicationProfile.UpdateAchievement(id, percent))
            {
                FlushApplicationProfile();
            }
        }
    }

    public static void SetLanguage(Language language)
    {
        if (ActivePlayerProfile != null)
        {
            ActivePlayerProfile.Language = language;
            FlushActiveProfile();
        }
    }

    public static void LevelCompleted(string loadedLevelName, Difficulty difficulty, int starCount, int experience)
    {
        if (ActivePlayerProfile != null)
        {
            ActivePlayerProfile.LevelCompleted(loadedLevelName, difficulty, starCount, experience);
            // Raises both flags, so the next Update writes the application profile and then the
            // active player.
            FlushApplicationProfile();
            FlushActiveProfile();
        }
    }

    public static void CutsceneCompleted(string loadedLevelName)
    {
        if (ActivePlayerProfile != null)
        {
            ActivePlayerProfile.CutsceneCompleted(loadedLevelName);
            FlushActiveProfile();
        }
    }

    public static void ChallengeCompleted(string loadedLevelName)
    {
        if (ActivePlayerProfile != null)
        {
            ActivePlayerProfile.ChallengeCompleted(loadedLevelName);
            FlushActiveProfile();
        }
    }

    public static void JapanMapTutorialCompleted()
    {
        if (ActivePlayerProfile != null)
        {
            if (!ActivePlayerProfile.CompletedJapanMapTutorial)
            {
                ActivePlayerProfile.CompletedJapanMapTutorial = true;
                FlushActiveProfile();
            }
        }
    }

    public static bool IsPCCodeUnlocked
    {
        get { return ApplicationProfile != null && !string.IsNullOrEmpty(ApplicationProfile.PCUnlockCodeString); }
    }

    public static void PCCodeUnlocked()
    {
        if (ActivePlayerProfile != null && ApplicationProfile != null)
        {
            // A code is generated only once; later calls keep the stored one.
            if (string.IsNullOrEmpty(ApplicationProfile.PCUnlockCodeString))
            {
                ApplicationProfile.PCUnlockCodeString = TotalWarUnlock.GenerateCode();
                FlushApplicationProfile();
            }
        }
    }

    public static PlayerProfile LoadProfileFromPrefs(string profileName)
    {
        // Missing or empty stored strings give null through DecryptProfile, as do strings that
        // fail to deserialize.
        var encrypted = TWDPlayerPrefs.GetString(profileName);
        return DecryptProfile(encrypted);
    }

    public static PlayerProfile LoadProfileFromCloud(string profileName)
    {
        var encrypted = CloudInterface.GetString(profileName);
        return DecryptProfile(encrypted);
    }

    public static ApplicationProfile LoadApplicationProfileFromPrefs(string profileName)
    {
        var encrypted = TWDPlayerPrefs.GetString(profileName);
        return DecryptApplicationProfile(encrypted);
    }

    public static ApplicationProfile LoadApplicationProfileFromCloud(string profileName)
    {
        var encrypted = CloudInterface.GetString(profileName);
        return DecryptApplicationProfile(encrypted);
    }

    public static string GetPlayerProfileGameCentreAccountName(string name)
    {
        var profileToUse = GetProfile(name);
        if (profileToUse != null)
        {
            return profileToUse.SocialGameNetworkAccount;
        }

        return string.Empty;
    }

    private static List<PlayerProfile> LoadProfilesFromStorage()
    {
        var result = new List<PlayerProfile>();
        // Slots are read by the fixed keys Profile0 to Profile2 and empty ones are skipped. A
        // loaded profile's list position can therefore differ from the slot it came from until the
        // next full flush renumbers them.
        for (int i = 0; i < MaxPlayerProfileCount; i++)
        {
            var profileName = ProfileNameBase + i;
            var profile = TWDPlayerPrefs.LoadNewestProfile(profileName);
            if (profile != null)
                result.Add(profile);
        }
        return result;
    }

    private static string EncryptProfile(PlayerProfile profile)
    {
        var serialized = profile.Serialize();
        return EncryptString(serialized);
    }

    private static string EncryptApplicationProfile(ApplicationProfile applicationProfile)
    {
        var stringWriter = new StringWriter();
        var serialized = applicationProfile.Serialize(stringWriter);
        return EncryptString(serialized);
    }

    private static PlayerProfile DecryptProfile(string encryptedProfile)
    {
        if (string.IsNullOrEmpty(encryptedProfile))
            return null;
        
        var unencrypted = DecryptString(encryptedProfile);
        return PlayerProfile.Deserialize(unencrypted);
    }

    private static ApplicationProfile DecryptApplicationProfile(string encryptedProfile)
    {
        if (string.IsNullOrEmpty(encryptedProfile))
            return null;
        
        var unencrypted = DecryptString(encryptedProfile);
        return global::ApplicationProfile.Deserialize(unencrypted);
    }

    private static PlayerProfile GetProfile(string name)
    {
        foreach (var profile in PlayerProfiles)
        {
            if (profile.Name == name)
                return profile;
        }

        return null;
    }

    public static void Update()
    {
        // A full flush also writes the application profile, so the narrower flags are cleared with
        // it. Otherwise the application profile is written before the active player, each followed
        // by its own save.
        if (ms_allProfilesNeedFlushing)
        {
            ActualFlushAllProfiles();

            ms_playerProfileNeedsFlushing
                = ms_applicationProfileNeedsFlushing
                      = ms_allProfilesNeedFlushing
                            = false;
        }
        else
        {
            if (ms_applicationProfileNeedsFlushing)
            {
                ActualFlushApplicationProfile();
                ms_applicationProfileNeedsFlushing = false;
            }
            if (ms_playerProfileNeedsFlushing)
            {
                ActualFlushActivePlayerProfile();
                ms_playerProfileNeedsFlushing = false;
            }
        }
    }

    public static void FlushApplicationProfile()
    {
        ms_applicationProfileNeedsFlushing = true;
    }

    private static void ActualFlushApplicationProfile()
    {
        if (ApplicationProfile != null)
        {
            var encrypted = EncryptApplicationProfile(ApplicationProfile);
            TWDPlayerPrefs.SetString(ApplicationProfileName, encrypted);
            TWDPlayerPrefs.Save();
        }
    }

    public static void FlushActiveProfile()
    {
        ms_playerProfileNeedsFlushing = true;
    }

    private static void ActualFlushActivePlayerProfile()
    {
        if (ActivePlayerProfile != null)
        {
            // The key is derived from the profile's current list position, so this relies on the
            // list order matching the slots last written.
            for (int i = 0; i < PlayerProfiles.Count; ++i)
            {
                if (PlayerProfiles[i] == ActivePlayerProfile)
                {
                    var profileName = ProfileNameBase + i;
                    var encrypted = EncryptProfile(PlayerProfiles[i]);
                    TWDPlayerPrefs.SetString(profileName, encrypted);
                }
            }

            TWDPlayerPrefs.Save();
        }
    }

    public static void FlushProfiles()
    {
        ms_allProfilesNeedFlushing = true;
    }

    private static void ActualFlushAllProfiles()
    {
        // Wipes every local and cloud key first so slots of removed profiles do not linger, then
        // writes profiles by list index; Profile0 always holds the first list entry.
        TWDPlayerPrefs.Empty();
        if (PlayerProfiles != null)
        {
            for (int i = 0; i < PlayerProfiles.Count; i++)
            {
                var profile = PlayerProfiles[i];
                var profileName = ProfileNameBase + i;
                var encrypted = EncryptProfile(profile);
                TWDPlayerPrefs.SetString(profileName, encrypted);
            }
        }

        // ActualFlushApplicationProfile ends with a Save, so a separate Save is needed only when
        // there is no application profile.
        if (ApplicationProfile != null)
            ActualFlushApplicationProfile();
        else
            TWDPlayerPrefs.Save();
    }

    public static bool ProfileExists(string name)
    {
        foreach (var profile in PlayerProfiles)
        {
            if (profile.Name == name)
                return true;
        }

        return false;
    }

    private static string DecryptString(string s)
    {
        // Uses the same transform as encryption, because XOR with 0xFF applied twice gives back
        // the input for characters below 256.
        return EncryptString(s);
    }

    private static string EncryptString(string s)
    {
        var stringBuilder = new StringBuilder();
        foreach (var c in s)
        {
            // Each character is cut to its low byte and all eight bits are inverted, so 'A' (0x41)
            // becomes 0xBE.
            stringBuilder.Append((char) ((byte) c ^ 0xFF));
        }

        return stringBuilder.ToString();
    }

    public static void PowerDeployed(PowerType powerType, Side side)
    {
        // Only deployments for Side.Left use up the active player's stock.
        if (side != Side.Left)
            return;

        if (ActivePlayerProfile != null)
        {
            bool flush;
            ActivePlayerProfile.PowerDeployed(powerType, out flush);
            if (flush)
                FlushActiveProfile();
        }
    }

    public static bool IsPowerAvailable(PowerType powerType)
    {
        // With no active profile nothing is limited, so every power reports as available.
        if (ActivePlayerProfile == null)
            return true;

        return ActivePlayerProfile.IsPowerAvailable(powerType);
    }

    public static void UnitDeployed(UnitType unitType, Side side)
    {
        if (side != Side.Left)
            return;

        if (ActivePlayerProfile != null)
        {
            bool flush;
            ActivePlayerProfile.UnitDeployed(unitType, out flush);
            if (flush)
                FlushActiveProfile();
        }
    }

    public static bool IsUnitAvailable(UnitType unitType)
    {
        if (ActivePlayerProfile == null)
            return true;

        return ActivePlayerProfile.IsUnitAvailable(unitType);
    }
}
