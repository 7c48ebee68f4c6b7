using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Options: the language, the display settings, the credits and the PC unlock code of the active profile
// (the options' buttons in two rows near the top, Apply and the full-screen toggle above the resolution slider).
[Collection("Engine")]
public class OptionsTests
{
    /// <summary>
    /// Every code character comes from this set. Its length, 33, is the base of the number read
    /// below.
    /// </summary>
    private const string Alphabet = "0123456789ABCDEFGHJKMNPQRSTUVWXYZ";
    /// <summary>
    /// Character i of the code is character Shuffler[i] of the unshuffled one.
    /// </summary>
    private static readonly int[] Shuffler = { 4, 14, 11, 0, 15, 10, 2, 7, 3, 12, 5, 8, 1, 9, 13, 6 };

    private static PlayerProfile ActiveProfile(string name)
    {
        Play.NewPlayer(name);
        return ProfileManager.ActivePlayerProfile;
    }

    [Fact]
    public void TheUnlockCodeCarriesTheActiveProfilesIdentityInItsFirstElevenCharacters()
    {
        PlayerProfile profile = ActiveProfile("Hanzo");

        string code = TotalWarUnlock.GenerateCode();

        Assert.Matches("^[" + Alphabet + "]{16}$", code);
        char[] unshuffled = new char[16];
        for (int i = 0; i < 16; ++i)
            unshuffled[Shuffler[i]] = code[i];
        ulong value = 0;
        // The first eleven unshuffled characters are read as a base-33 number, most significant
        // first. 33^11 is about 5e16, well within a ulong.
        for (int i = 0; i < 11; ++i)
            value = value * (ulong)Alphabet.Length + (ulong)Alphabet.IndexOf(unshuffled[i]);
        // The low 15 bits of the profile's hash XOR its LastUsed in whole milliseconds. The uint
        // casts keep only the low 32 bits before the mask.
        ulong identity = ((uint)profile.GetHashCode() ^ (uint)(profile.LastUsed.Ticks / TimeSpan.TicksPerMillisecond)) & 0x7FFF;
        Assert.Equal(identity, value & 0x7FFF);
    }

    [Fact]
    public void ALanguageChosenInTheOptionsRelabelsTheMenusAndIsKeptForTheNextRun()
    {
        string data = Play.NewPlayer("Hanzo");
        // Read before switching, so the two labels can be compared.
        string english = Play.Text(LocalizedStringID.LangMenu);
        Play.Click(972, 720, 30);   // options
        Play.Click(680, 166, 30);   // language
        Play.Click(512, 320, 10);   // the French flag
        Play.Click(982, 742, 30);   // back to the options, made again in French
        Assert.Equal(Language.French, LevelBase.TheLevelBase.LanguageManager.Language);
        string french = Play.Text(LocalizedStringID.LangMenu);
        Assert.NotEqual(english, french);
        Assert.True(Play.Shows(french));
        Assert.False(Play.Shows(english));

        // The same data folder: this checks that the choice was saved, not only held in memory.
        Play.Restart(Main.MainMenuLevelName, data);
        Host.RunFrames(300);
        Assert.Equal(Language.French, LevelBase.TheLevelBase.LanguageManager.Language);
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Campaign)));
        Play.AssertNoException();
    }

    [Fact]
    public void ADisplaySettingIsKeptWhenConfirmedAndPutBackWhenNot()
    {
        Play.NewPlayer("Hanzo");
        Play.Click(972, 720, 30);   // options
        // After going full screen the screen is larger than 1024x768, so the later clicks use
        // larger coordinates.
        Play.Click(688, 692, 5);    // windowed -> full screen
        Play.Click(336, 692, 60);   // apply: the title menu comes back in that mode and asks
        Assert.True(Screen.fullScreen);
        Assert.True(Play.ShowsTextStartingWith(Play.Text(LocalizedStringID.PC_Resolution_Confirm)));
        Play.Click(1330, 788, 10);  // accept
        // What the unanswered change below must fall back to.
        ApplicationProfile.ResolutionSetting kept = ProfileManager.ApplicationProfile.ResolutionSettings;
        Assert.True(kept.Valid && kept.Fullscreen);
        Assert.Equal(Screen.width, kept.Width);

        // The drag lands on Screen.resolutions[3], as asserted after apply.
        Play.Drag(1036, 858, 988, 858); // the resolution slider from the largest mode to a middle one
        Play.Click(784, 926, 60);   // apply
        Assert.Equal(Screen.resolutions[3].width, Screen.width);
        Assert.True(Play.ShowsTextStartingWith(Play.Text(LocalizedStringID.PC_Resolution_Confirm)));
        Host.RunFrames(700);        // no answer within ten seconds
        Assert.Equal(kept.Width, Screen.width);
        Assert.Equal(kept.Height, Screen.height);
        // With no answer, the proposed setting is dropped as well as undone.
        Assert.Null(ProfileManager.ApplicationProfile.ProposedResolutionSettings);
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Options)));
        Assert.False(Play.ShowsTextStartingWith(Play.Text(LocalizedStringID.PC_Resolution_Confirm)));
        Play.AssertNoException();
    }

    [Fact]
    public void TheUnlockOpensTheSiteWithTheProfilesCodeAndTheCreditsScrollBackToTheTitleMenu()
    {
        string data = Play.NewPlayer("Hanzo");
        string code = ProfileManager.ApplicationProfile.PCUnlockCodeString;
        Assert.False(string.IsNullOrEmpty(code));
        string url = "http://unlock.example/?key=" + code;
        Play.Click(972, 720, 30);   // options
        Play.Click(680, 206, 5);    // bonus clan
        Assert.Equal(new[] { url }, Host.OpenedURLs);

        Play.Click(344, 206, 60);   // credits
        Assert.Equal(Main.CreditsLevelName, Application.loadedLevelName);
        string credits = LevelBase.TheLevelBase.LanguageManager.GetNonLocalizedEnglishString(LocalizedStringID.PC_Text_Steam_Credits_Text);
        // GUI y grows downward, so a smaller y 30 frames later means the credits scroll up.
        float y = Host.Draws.First(draw => draw.Text == credits).Rect.y;
        Host.RunFrames(30);
        Assert.True(Host.Draws.First(draw => draw.Text == credits).Rect.y < y);
        Play.Key(KeyCode.Escape, 120);
        Assert.StartsWith(Main.MainMenuLevelName, Application.loadedLevelName);
        Assert.True(Play.Shows(Play.Text(LocalizedStringID.Campaign)));

        // the screen the credits open with when a clan is unlocked: its claim opens the same page
        Credits.ShowTotalWarUnlockScreen = true;
        Play.Restart(Main.CreditsLevelName, data);
        Host.RunFrames(30);
        Play.Click(512, 592, 10);   // click here to claim it
        Assert.Equal(new[] { url }, Host.OpenedURLs);
        Play.Click(992, 752, 10);   // continue to the credits
        // The flag is static and is reset so that other tests open the credits without the unlock
        // screen.
        Credits.ShowTotalWarUnlockScreen = false;
        Assert.True(Play.Shows(credits));
        Play.AssertNoException();
    }
}
