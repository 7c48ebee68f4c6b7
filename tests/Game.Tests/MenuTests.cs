using System;
using UnityEngine;
using Xunit;

// The title menu: its buttons, the menus they open and the way back (1024x768: the main menu's buttons along
// the bottom, a child menu's back button at the bottom right, the exit dialog's cancel and ok in the corners).
[Collection("Engine")]
public class MenuTests
{
    [Fact]
    public void AChildMenuClosedByItsBackButtonLeavesTheMainMenuAndExitQuitsOnlyOnceConfirmed()
    {
        Play.NewPlayer("Hanzo");
        string campaign = Play.Text(LocalizedStringID.Campaign);
        string quit = Play.Text(LocalizedStringID.QuitToMainMenu);
        Assert.True(Play.Shows(campaign));

        // The last argument is the number of frames run after the click, so the opened menu has
        // time to show.
        Play.Click(972, 720, 30);   // the options cog
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Options)));
        Assert.False(Play.Shows(campaign));
        Play.Click(982, 742, 60);   // back
        Assert.True(Play.Shows(campaign));
        Assert.False(Play.Shows(Play.Text(LocalizedStringID.Options)));

        Play.Click(52, 720, 10);    // exit
        Assert.True(Play.Shows(quit));
        Play.Click(512, 300, 10);   // the dialog's background stops the clicks around it
        Assert.True(Play.Shows(quit));
        Play.Click(32, 752, 10);    // cancel
        Assert.False(Play.Shows(quit));
        Assert.True(Play.Shows(campaign));
        Assert.False(Host.QuitRequested);

        // On the main menu Escape opens the same exit dialog as the exit button.
        Play.Key(KeyCode.Escape, 10);
        Assert.True(Play.Shows(quit));
        Play.Click(992, 752, 10);   // ok
        Assert.True(Host.QuitRequested);
        Play.AssertNoException();
    }

    [Fact]
    public void TheGalleryStepsThroughItsScreenshotsBothWaysAndScrollsATallOne()
    {
        Play.NewPlayer("Hanzo");
        Texture[] screenshots = LevelBase.TheLevelBase.GameTuningValues.PCAssetValues.GetComponent<PCAssetValues>().GalleryScreenshots;
        string first = screenshots[0].name;
        string last = screenshots[screenshots.Length - 1].name;

        Play.Click(776, 744, 10);   // gallery
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Gallery_Text)));
        Assert.True(Play.Showing(first));
        Play.Click(20, 384, 10);    // the left arrow goes round to the last
        Assert.True(Play.Showing(last));
        Assert.False(Play.Showing(first));
        // The last screenshot is a tall one, and it scrolls by itself.
        Assert.Contains("_vertical", last);
        GameObject tall = Array.Find(Host.SceneObjects, go => go.name == last);
        float y = tall.transform.position.y;
        // About 4 s is given for the tall screenshot to move.
        Host.RunFrames(240);
        Assert.NotEqual(y, tall.transform.position.y);
        Play.Click(1000, 384, 10);  // the right arrow goes round to the first
        Assert.True(Play.Showing(first));

        // Escape closes the gallery back to the main menu.
        Play.Key(KeyCode.Escape, 60);
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Campaign)));
        Assert.False(Play.Showing(first));
        Play.AssertNoException();
    }

    [Fact]
    public void CampaignStartsTheFirstTutorialThenTheOneAfterTheLastCompleted()
    {
        // The player's saved data is kept, so the restart comes back with the same profile.
        string data = Play.NewPlayer("Hanzo");
        Play.Click(248, 744, 120);
        Assert.Equal(Main.TutorialLevelNames[0], Application.loadedLevelName);

        Play.Restart(Main.MainMenuLevelName, data);
        // Lets the restarted main menu settle before the profile is changed and the campaign
        // button is clicked.
        Host.RunFrames(300);
        // With the first tutorial recorded as completed, the campaign button loads the second.
        ProfileManager.LevelCompleted(Main.TutorialLevelNames[0], Difficulty.None, 0, 0);
        Play.Click(248, 744, 120);
        Assert.Equal(Main.TutorialLevelNames[1], Application.loadedLevelName);
    }
}
