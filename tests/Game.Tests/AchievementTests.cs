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

    internal static List<string> UnlockedOnSteam()
    {
        List<string> unlocked = new List<string>();
        // The count is asked for again on every pass, so the list covers every achievement the
        // plugin reports when the loop ends. It is empty when nothing is unlocked.
        for (int i = 0; i < SteamStandIn_AchievementCount(); ++i)
            unlocked.Add(Marshal.PtrToStringAnsi(SteamStandIn_Achievement(i)));
        return unlocked;
    }

    // The active account's progress towards `id` in percent (-1: none yet).
    internal static float Progress(ApplicationProfile.AchievementID id)
    {
        // Find returns null when the active account has no entry for id. That case is reported as
        // -1.
        ApplicationProfile.AchievementPercentPair entry = ProfileManager.ApplicationProfile.AchievementEntries().Find(pair => pair.ID == id);
        return entry != null ? entry.Percent : -1f;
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
        // Clears Steam's record so that only unlocks made by this test are seen below.
        SteamInterface.ClearAchievements();

        ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Head_Hunter, 40);
        // A lower value after 40 must leave 40 in place, because progress never goes down.
        ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Head_Hunter, 20);
        Assert.Equal(40f, Progress(ApplicationProfile.AchievementID.Head_Hunter));
        Assert.Empty(UnlockedOnSteam());
        ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Head_Hunter, 100);
        ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Veteran_Multiplayer_General, 100);
        // The comparison is by sequence, so the two unlocks must be listed in the order they
        // completed.
        Assert.Equal(new[] { "Head_Hunter", "Veteran_Multiplayer_General" }, UnlockedOnSteam());

        // Signs the player in with this account id. The frame after it lets the progress reach the
        // signed-in account.
        LevelBase.UnityMessageInterfaceGameObject.GetComponent<UnityMessageInterface>().PlayerAuthenticated("76561197960287930");
        Host.RunFrame();
        Assert.Equal("76561197960287930", ProfileManager.ActivePlayerProfile.SocialGameNetworkAccount);
        Assert.Equal(100f, Progress(ApplicationProfile.AchievementID.Head_Hunter));
        Assert.Equal(100f, Progress(ApplicationProfile.AchievementID.Veteran_Multiplayer_General));
        Play.AssertNoException();
    }
}
