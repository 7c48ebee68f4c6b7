using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The campaign map (1024x768): the markers from the levels list and the profile's progress, a level's presentation
// and letter on the way to its battle, the upgrades HUD and screen, the store and the way back to the title menu.
[Collection("Engine")]
public class CampaignTests
{
    // A new player who has finished the tutorials (and, if `mapTutorialDone`, the map's own tutorial) opens the
    // campaign from the title menu; with `nextLevel`, every campaign level before it is won too.
    private static string OpenMap(bool mapTutorialDone, string nextLevel = null)
    {
        string data = Play.NewPlayer("Hanzo");
        // the game flow's switches of the HUD as a new process has them (a test before may have left a tutorial half-way)
        typeof(UpgradesHUDAbstractInterface).TypeInitializer.Invoke(null, null);
        typeof(UpgradesScreenAbstractInterface).TypeInitializer.Invoke(null, null);
        foreach (string tutorial in Main.TutorialLevelNames)
            ProfileManager.LevelCompleted(tutorial, Difficulty.None, 0, 0);
        foreach (LevelBase.LevelDescription level in LevelBase.LevelDescriptions)
        {
            // With nextLevel null the loop stops at the first description, so no campaign level is
            // won. Otherwise every description before nextLevel is won.
            if (nextLevel == null || level.FileName == nextLevel)
                break;
            ProfileManager.LevelCompleted(level.FileName, Difficulty.None, 1, 0);
        }
        if (mapTutorialDone)
            ProfileManager.JapanMapTutorialCompleted();
        // The title menu's campaign button. The 200 frames let the map load.
        Play.Click(248, 744, 200);  // campaign
        Assert.Equal(Main.JapanMapLevelName, Application.loadedLevelName);
        return data;
    }

    // A click on the object `name` found under `parent` (or anywhere), where the camera that shows it puts it.
    private static void ClickOn(Transform parent, string name, int frames)
    {
        // With parent null, the object is found by name among all scene objects.
        Transform target = parent != null ? parent.Find(name) : Array.Find(Host.SceneObjects, go => go.name == name).transform;
        // The first camera whose culling mask includes the target's layer is used to project the
        // click. For example, layer 8 is tested against bit 1 << 8 = 256.
        Camera camera = Array.Find(Camera.allCameras, c => (c.cullingMask & (1 << target.gameObject.layer)) != 0);
        Play.ClickOn(camera, target.position, frames);
    }

    private static Transform Node(string level)
    {
        // Map nodes are named "node_" followed by the level's file name.
        return GameObject.Find("node_" + level).transform;
    }

    [Fact]
    public void OnlyTheNextLevelOpensAndItsLetterLeadsToItsBattle()
    {
        OpenMap(true);
        JapanMap map = JapanMap.TheJapanMap;
        string presented = Play.Text(LocalizedStringID.Map_name_Chap1_GP30);
        // Compared by prefix, so the renderer's material name only has to start with the marker
        // material's name.
        Assert.StartsWith(map.MarkerLevelCompleted.name, Node("Chap1_10_GP").Find("marker").renderer.sharedMaterial.name);
        Assert.StartsWith(map.MarkerNormalLevelUncompleted.name, Node("Chap1_30_GP").Find("marker").renderer.sharedMaterial.name);
        Assert.StartsWith(map.MarkerNormalLevelUnavailable.name, Node("Chap1_31_GP").Find("unavailable").renderer.sharedMaterial.name);

        ClickOn(Node("Chap1_31_GP"), "unavailable", 30);    // locked: nothing opens
        // A locked marker must not show the level's presentation.
        Assert.False(Play.Shows(Play.Text(LocalizedStringID.Map_name_Chap1_GP31)));
        ClickOn(Node("Chap1_30_GP"), "marker", 30);
        Assert.True(Play.Shows(presented));
        GUIDraw header = Host.Draws.First(draw => draw.Text == Play.Text(LocalizedStringID.Objective));
        // The header's box must be at least as wide as the label style needs for its text.
        Assert.True(header.Rect.width >= GUI.skin.label.CalcSize(new GUIContent(header.Text)).x);   // the objective's header fits its box
        Play.Click(44, 612, 30);    // cancel
        Assert.False(Play.Shows(presented));

        ClickOn(Node("Chap1_30_GP"), "marker", 30);
        Play.Click(980, 612, 300);  // accept
        Assert.Equal(LetterScreen.LetterLevelName, Application.loadedLevelName);
        Assert.Equal(LocalizedStoryStringID.Chap1_30_letter, LetterScreen.LetterTextStringID);
        Host.RunFrames(200);        // the next button shows after a while
        // the letter on the screen, in lines of several words across it from the first line on
        GUIDraw letter = Host.Draws.First(draw => draw.Text != null && draw.Text.Contains("\n"));
        // The letter starts in the upper half of the screen and spans more than half its width.
        Assert.InRange(letter.Rect.y, 0f, Screen.height / 2);
        Assert.True(letter.Rect.width > Screen.width / 2);
        // More than five words per line on average. For example, 4 lines need over 20 words.
        Assert.True(letter.Text.Split(' ', '\n').Count(word => word.Length > 0) > 5 * letter.Text.Split('\n').Length);
        // The text must not open with an empty line.
        Assert.NotEqual('\n', letter.Text[0]);
        ClickOn(null, "letter_next", 300);
        Assert.Equal("Chap1_30_GP", Application.loadedLevelName);
        Assert.True(Level.TheLevel.LevelStarted);
        Play.AssertNoException();
    }

    [Fact]
    public void BackReturnsToTheTitleMenuOnlyOnceConfirmed()
    {
        OpenMap(true);
        string question = Play.Text(LocalizedStringID.ExitToMainFromJapan);
        // The map's back button, top-left.
        Play.Click(52, 20, 10);     // back
        Assert.True(Play.Shows(question));
        Play.Click(44, 656, 10);    // cancel
        Assert.False(Play.Shows(question));
        Play.Click(52, 20, 10);
        Play.Click(980, 656, 400);  // accept
        // Only the prefix is checked, so any title menu scene whose name starts with "title_menu"
        // passes.
        Assert.StartsWith("title_menu", Application.loadedLevelName);
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Campaign)));
        Play.AssertNoException();
    }

    // The map's first visit teaches the upgrades: it has the player buy the Dojo's second line's first upgrade.
    // Once done, the next upgrade of that line is refused for want of points, the bought one is kept and the next
    // battle recruits its elite Samurai.
    [Fact]
    public void AnUpgradeBoughtWithThePointsIsKeptAndUsedByTheNextBattleAndOneTheyDoNotCoverIsRefused()
    {
        string data = OpenMap(false);
        PlayerProfile profile = ProfileManager.ActivePlayerProfile;
        float points = profile.Experience;
        // the tutorial's texts, then it points at the upgrades button
        Assert.True(Play.RunUntil(() => UpgradesHUDAbstractInterface.GameFlowAllowsUpgradesButton, 1200));
        Play.Click(892, 20, 200);
        Play.Click(512, 490, 100);  // continue
        Play.Click(600, 544, 100);  // the Dojo
        Play.Click(184, 260, 100);  // its second line's first upgrade
        Play.Click(954, 260, 100);  // buy
        // The first upgrade of the line costs 100 points.
        Assert.Equal(points - 100, profile.Experience);
        // Category Dojo, line index 1 (its second line), upgrade index 0 (the line's first).
        Assert.True(profile.IsUpgradePurchased((int)UpgradesCatalog.Category.Dojo, 1, 0));
        Play.Click(512, 490, 150);  // continue
        Play.Click(52, 20, 100);    // back, as the tutorial asks
        Assert.True(profile.CompletedJapanMapTutorial);

        Play.Click(892, 20, 60);    // the screen opens on the Trading Post
        Play.Click(600, 544, 30);   // the Dojo again, its upgrade marked on its button
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.PC_Dojo_Upgrades)));
        Play.Click(184, 324, 30);   // the next upgrade of the line: 300 points
        Play.Click(954, 324, 30);
        // Experience is unchanged because what remained after the 100 does not cover 300.
        Assert.Equal(points - 100, profile.Experience);
        Assert.False(profile.IsUpgradePurchased((int)UpgradesCatalog.Category.Dojo, 1, 1));

        Host.RunFrames(10);         // the profile is saved
        // The battle reloaded with the saved data must recruit the bought upgrade's elite Samurai,
        // and no elite Archer.
        Play.Restart("Chap1_30_GP", data);
        Host.RunFrames(30);
        Assert.Equal(points - 100, ProfileManager.ActivePlayerProfile.Experience);
        Assert.Equal(1, Level.TheLevel.RemainingEliteUpgrades(UnitType.Samurai));
        Assert.Equal(0, Level.TheLevel.RemainingEliteUpgrades(UnitType.Archer));
        Play.AssertNoException();
    }

    [Fact]
    public void TheStoreCannotBeReachedAndAPurchaseThroughTheStandInsEndsUnpaid()
    {
        OpenMap(true);
        float points = ProfileManager.ActivePlayerProfile.Experience;
        // The store is unreachable, so the store button below shows a failure message.
        Assert.False(InGamePurchasingInterface.CanBuyProductsNow());
        Play.Click(972, 20, 10);    // the store
        Assert.True(Play.ShowsTextStartingWith(Play.Text(LocalizedStringID.StoreAccessFailed)));
        Play.Click(512, 506, 10);   // ok

        var results = new System.Collections.Generic.List<TransactionResult>();
        InGameProduct product = InGamePurchasingInterface.ClosestProductForRequiredExperience(300);
        // 300 points required gives the 500xp_test product as the closest.
        Assert.Equal("500xp_test", product.ID);
        InGamePurchasingInterface.BuyProduct(product.ID, (result, description) => results.Add(result));
        // The transaction is pending right after the call and must have ended within 30 frames.
        Assert.True(InGamePurchasingInterface.HasPendingTransaction);
        Host.RunFrames(30);
        Assert.False(InGamePurchasingInterface.HasPendingTransaction);
        // A purchase that did not complete must add neither experience nor purchased experience.
        Assert.DoesNotContain(TransactionResult.Completed, results);
        Assert.Equal(points, ProfileManager.ActivePlayerProfile.Experience);
        Assert.Equal(0, ProfileManager.ApplicationProfile.PurchasedExperience);
        Play.AssertNoException();
    }

    // A campaign battle won by a user's clicks and drags (Scripts/Chap2_30_GP-win.txt, played again after a loss):
    // its summary leads back to the map, where the next level opens and its letter leads to its battle. Three stars
    // on it (a score the script reaches in most battles) unlock its achievement on Steam.
    [Fact]
    public void ACampaignBattleWonOpensTheNextLevelOnTheMap()
    {
        // Everything before Chap2_30_GP is won, so its marker is open.
        OpenMap(true, "Chap2_30_GP");
        // Steam's record is cleared so the star achievement below is attributable to this battle.
        SteamInterface.ClearAchievements();
        ClickOn(Node("Chap2_30_GP"), "marker", 30);
        Play.Click(980, 612, 300);  // accept
        Host.RunFrames(200);
        ClickOn(null, "letter_next", 1);
        // The letter's next button has up to 300 frames to load the battle.
        Assert.True(Play.RunUntil(() => Application.loadedLevelName == "Chap2_30_GP", 300));
        Play.WinByScript("Chap2_30_GP-win.txt");
        Assert.True(Play.RunUntil(() => Play.Shows(Play.Text(LocalizedStringID.Victory)), 600));
        Play.SummaryDetails();
        int stars = ProfileManager.StarCount("Chap2_30_GP");
        Assert.InRange(stars, 1, 3);
        // Only three stars give the achievement 100. With fewer there is no entry, so -1.
        Assert.Equal(stars == 3 ? 100f : -1f, AchievementTests.Progress(ApplicationProfile.AchievementID.Stubborn_Pursuer_Of_Victory));
        Assert.Equal(stars == 3, AchievementTests.UnlockedOnSteam().Contains("Stubborn_Pursuer_Of_Victory"));
        if (stars == 3)
            Assert.InRange(AchievementTests.Progress(ApplicationProfile.AchievementID.Against_All_Odds), 1f, 99f);   // one level of many
        Play.Click(980, 656, 120);  // next
        Assert.Equal(Main.JapanMapLevelName, Application.loadedLevelName);

        // The won level's marker now shows it completed.
        Assert.StartsWith(JapanMap.TheJapanMap.MarkerLevelCompleted.name, Node("Chap2_30_GP").Find("marker").renderer.sharedMaterial.name);
        ClickOn(Node("Chap2_40_GP"), "marker", 30);
        Play.Click(980, 612, 300);
        Assert.Equal(LocalizedStoryStringID.Chap2_40_letter, LetterScreen.LetterTextStringID);
        Host.RunFrames(200);
        ClickOn(null, "letter_next", 300);
        Assert.Equal("Chap2_40_GP", Application.loadedLevelName);
        Assert.True(Level.TheLevel.LevelStarted);
        Play.AssertNoException();
    }
}
