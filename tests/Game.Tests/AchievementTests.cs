using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

// Achievements: earned in battles, kept in the application profile under the player's account and unlocked on
// Steam, whose stand-in records them with nobody signed in.
[Collection("Engine")]
public class AchievementTests
{
    [DllImport("SteamworksPlugin")]
    private static extern int SteamStandIn_AchievementCount();

    [DllImport("SteamworksPlugin")]
    private static extern IntPtr SteamStandIn_Achievement(int index);

    private static List<string> UnlockedOnSteam()
    {
        List<string> unlocked = new List<string>();
        for (int i = 0; i < SteamStandIn_AchievementCount(); ++i)
            unlocked.Add(Marshal.PtrToStringAnsi(SteamStandIn_Achievement(i)));
        return unlocked;
    }

    // The active account's progress towards `id` in percent (-1: none yet).
    private static float Progress(ApplicationProfile.AchievementID id)
    {
        ApplicationProfile.AchievementPercentPair entry = ProfileManager.ApplicationProfile.AchievementEntries().Find(pair => pair.ID == id);
        return entry != null ? entry.Percent : -1f;
    }

    [Fact]
    public void WinningACampaignBattleWithThreeStarsUnlocksItsAchievementOnceAndTheProfileKeepsIt()
    {
        string data = Play.NewPlayer("Hanzo");
        SteamInterface.ClearAchievements();
        Play.OnLevel(level =>
        {
            level.ConditionType = VictoryConditionType.TimedSurvival;     // hold out for two seconds
            level.ConditionTarget = "2";
        });
        for (int battle = 0; battle < 2; ++battle)
        {
            Host.LoadScene("Chap1_40_GP");
            Host.RunFrames(1200);
            Assert.True(Level.TheLevel.Victory);
        }

        Assert.Equal(100f, Progress(ApplicationProfile.AchievementID.Stubborn_Pursuer_Of_Victory));
        Assert.InRange(Progress(ApplicationProfile.AchievementID.Against_All_Odds), 1f, 99f);   // one level of many
        Assert.Equal(new[] { "Stubborn_Pursuer_Of_Victory" }, UnlockedOnSteam());
        Play.AssertNoException();

        Play.Restart(Main.MainMenuLevelName, data);
        Assert.Equal(100f, Progress(ApplicationProfile.AchievementID.Stubborn_Pursuer_Of_Victory));
    }

    // Progress only grows; only a complete achievement is unlocked on Steam. When Steam signs the player in, the
    // progress made before goes to the player's Steam account.
    [Fact]
    public void ProgressOnlyGrowsAndMovesToTheAccountSteamSignsIn()
    {
        Play.Start("Chap1_40_GP");
        Host.RunFrame();
        ProfileManager.CreateProfile("Tomoe");
        ProfileManager.ActivateProfile("Tomoe");
        SteamInterface.ClearAchievements();

        ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Head_Hunter, 40);
        ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Head_Hunter, 20);
        Assert.Equal(40f, Progress(ApplicationProfile.AchievementID.Head_Hunter));
        Assert.Empty(UnlockedOnSteam());
        ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Head_Hunter, 100);
        ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Veteran_Multiplayer_General, 100);
        Assert.Equal(new[] { "Head_Hunter", "Veteran_Multiplayer_General" }, UnlockedOnSteam());

        LevelBase.UnityMessageInterfaceGameObject.GetComponent<UnityMessageInterface>().PlayerAuthenticated("76561197960287930");
        Host.RunFrame();
        Assert.Equal("76561197960287930", ProfileManager.ActivePlayerProfile.SocialGameNetworkAccount);
        Assert.Equal(100f, Progress(ApplicationProfile.AchievementID.Head_Hunter));
        Assert.Equal(100f, Progress(ApplicationProfile.AchievementID.Veteran_Multiplayer_General));
        Play.AssertNoException();
    }
}
