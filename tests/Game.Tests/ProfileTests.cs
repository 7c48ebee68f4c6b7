using UnityEngine;
using Xunit;

// Player profiles made, chosen and deleted in the menus, and kept in the PlayerPrefs file from one run to the
// next (Options at the bottom right; in the profiles menu the three rows, the delete flag beside the active row).
[Collection("Engine")]
public class ProfileTests
{
    private static void OpenProfilesMenu()
    {
        Play.Click(972, 720, 30);   // options
        Play.Click(344, 166, 30);   // profiles
    }

    [Fact]
    public void AProfileCreatedInOneRunIsListedAndActiveInTheNext()
    {
        string data = Play.NewPlayer("Hanzo");
        // The name is kept in upper case whatever was typed.
        Assert.Equal("HANZO", ProfileManager.ActivePlayerProfile.Name);

        // The same data folder, so the profile is read back from what the first run saved.
        Play.Restart(Main.MainMenuLevelName, data);
        Host.RunFrames(300);
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Campaign)));
        Assert.Equal("HANZO", ProfileManager.ActivePlayerProfile.Name);
        OpenProfilesMenu();
        Assert.True(Play.Shows("HANZO"));
        Play.AssertNoException();
    }

    [Fact]
    public void ANameThatIsEmptyBlankNotLettersAndDigitsOrTakenCreatesNothing()
    {
        Play.Start(Main.MainMenuLevelName);
        Host.RunFrames(30);
        Play.Click(256, 320, 5);    // the first flag
        Play.Click(982, 742, 30);   // next
        string wrong = Play.Text(LocalizedStringID.WrongCharactersProfile);
        Play.Click(992, 752, 5);    // ok with no name
        Assert.True(Play.Shows(wrong));
        // The field stays focused and each refused text is added to it. After " " and "-" it holds
        // " -", which the two backspaces below remove.
        Play.Click(512, 384, 0);
        foreach (string refused in new[] { " ", "-" })
        {
            Host.Type(refused);
            Host.RunFrames(2);
            Play.Click(992, 752, 5);
            Assert.True(Play.Shows(wrong));
        }
        Assert.False(ProfileManager.HasProfiles);
        Play.Key(KeyCode.Backspace, 0);
        Play.Key(KeyCode.Backspace, 0);
        Host.Type("Hanzo");
        Host.RunFrames(2);
        Play.Click(992, 752, 300);
        Assert.True(ProfileManager.ProfileExists("HANZO"));

        OpenProfilesMenu();
        Play.Click(512, 412, 10);   // new profile
        Play.Click(512, 384, 0);
        Host.Type("Hanzo");
        Host.RunFrames(2);
        Play.Click(992, 752, 5);
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.SameProfileName)));
        // A second profile of a taken name is refused, and the count stays at one.
        Assert.Single(ProfileManager.PlayerProfiles);
        Play.AssertNoException();
    }

    [Fact]
    public void AProfileIsDeletedOnlyOnceConfirmedAndStaysGoneAfterARestart()
    {
        string data = Play.NewPlayer("Hanzo");
        OpenProfilesMenu();
        Play.Click(512, 412, 10);   // new profile
        Play.Click(512, 384, 0);
        Host.Type("Kenji");
        Host.RunFrames(2);
        Play.Click(992, 752, 30);   // ok: back in the profiles menu with the new one active
        Assert.Equal("KENJI", ProfileManager.ActivePlayerProfile.Name);
        Play.Click(512, 290, 10);   // choose the first row
        Assert.Equal("HANZO", ProfileManager.ActivePlayerProfile.Name);

        // The delete flag sits beside the active row, which is now the first.
        Play.Click(784, 290, 10);   // its delete flag
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Delete) + "?"));
        Play.Click(32, 752, 10);    // cancel
        Assert.Equal(2, ProfileManager.PlayerProfiles.Count);
        Play.Click(784, 290, 10);
        Play.Click(992, 752, 30);   // confirm
        Assert.False(ProfileManager.ProfileExists("HANZO"));
        // Deleting the active profile leaves the other one active.
        Assert.Equal("KENJI", ProfileManager.ActivePlayerProfile.Name);

        Play.Restart(Main.MainMenuLevelName, data);
        Host.RunFrames(300);
        Assert.False(ProfileManager.ProfileExists("HANZO"));
        Assert.Equal("KENJI", ProfileManager.ActivePlayerProfile.Name);
        Play.AssertNoException();
    }
}
