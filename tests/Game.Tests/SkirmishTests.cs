using UnityEngine;
using Xunit;

// Skirmish (1024x768): the menu's six maps, a map's presentation with its three difficulties, and the battle
// played at the chosen one.
[Collection("Engine")]
public class SkirmishTests
{
    private static string Objective(LocalizedStringID id)
    {
        // The text after the first colon, trimmed: "Objective: Hold the bridge" gives "Hold the
        // bridge". A text with no colon throws, and any part after a second colon is dropped.
        return Play.Text(id).Split(':')[1].Trim();
    }

    // The village won by a user's clicks and drags (Scripts/Sk_01_Village-win.txt) at Shogun difficulty (played again
    // after a loss): the summary
    // scores the time taken and the losses, the victory is recorded under that difficulty only, and the map's
    // presentation marks it.
    [Fact]
    public void ASkirmishWonAtOneDifficultyIsRecordedUnderThatDifficultyOnly()
    {
        Play.NewPlayer("Hanzo");
        Play.Click(512, 744, 100);  // skirmish
        foreach (string map in Main.SkirmishLevelNames)
            Assert.Contains(Host.SceneObjects, go => go.name == map + "_Screenshot");
        Play.Click(512, 406, 60);   // the village
        foreach (Difficulty difficulty in new[] { Difficulty.Normal, Difficulty.Hard, Difficulty.Shogun })
            Assert.True(Play.Shows(LevelBase.GetDifficultyString(difficulty, LevelBase.TheLevelBase.LanguageManager)), difficulty.ToString());
        // Before a difficulty is picked the easy objective shows. Picking Shogun must switch it to
        // the hard one.
        Assert.True(Play.Shows(Objective(LocalizedStringID.Sk_01_Village_Objective_Easy)));
        Play.Click(736, 708, 5);    // Shogun
        Assert.True(Play.Shows(Objective(LocalizedStringID.Sk_01_Village_Objective_Hard)));
        Play.Click(992, 708, 0);    // start
        Assert.True(Play.RunUntil(() => Application.loadedLevelName == "Sk_01_Village", 60));

        Assert.NotNull(Level.TheLevel.GetComponent<Gameflow_Sk_01>());
        Assert.Equal(Difficulty.Shogun, Level.Difficulty);
        Play.WinByScript("Sk_01_Village-win.txt");
        Level level = Level.TheLevel;
        Assert.Equal(Difficulty.Shogun, Level.Difficulty);
        Assert.True(Play.RunUntil(() => Play.Shows(Play.Text(LocalizedStringID.Victory)), 600));
        Assert.False(Play.Shows(Play.Text(LocalizedStringID.Defeat)));
        Assert.True(Play.RunUntil(() => Play.Shows(LevelBase.GetDifficultyString(Difficulty.Shogun, level.LanguageManager)), 600));
        GPSetup setup = Level.GamePlaySetup;
        // Bonus = CompletionBonus + DeadUnitPenalty × unused deaths + PerSecondPenalty × unused
        // seconds. Min keeps each factor at zero or more. With MaxCompletionDeaths 10, 3 losses
        // count 7 and 12 losses count 0. A 95.7 s timer counts 95 seconds.
        Assert.Equal(setup.CompletionBonus + setup.DeadUnitPenalty * (setup.MaxCompletionDeaths - Mathf.Min(setup.MaxCompletionDeaths, level.UnitLossesCountPlayer1))
                     + setup.PerSecondPenalty * (setup.MaxCompletionSeconds - Mathf.Min(setup.MaxCompletionSeconds, Mathf.FloorToInt(level.VictoryConditionTimer))),
                     level.LevelCompletionBonus());
        Assert.True(ProfileManager.IsCompletedLevel("Sk_01_Village", Difficulty.Shogun));
        // Normal and Hard stay unrecorded, though Shogun is the harder one.
        Assert.False(ProfileManager.IsCompletedLevel("Sk_01_Village", Difficulty.Normal));
        Assert.False(ProfileManager.IsCompletedLevel("Sk_01_Village", Difficulty.Hard));

        // The details, then on: a skirmish unlocks nothing and leaves for the skirmish menu
        Play.SummaryDetails();
        Play.Click(980, 656, 300);
        // A skirmish goes back to the title menu's scene, never to a campaign map.
        Assert.StartsWith("title_menu", Application.loadedLevelName);
        Play.Click(512, 406, 60);   // the village again: its mark of success at Shogun, not at Normal
        Play.Click(736, 708, 5);
        Assert.True(Play.Showing("success"));
        // Normal: the Shogun win leaves no mark here.
        Play.Click(288, 708, 5);
        Assert.False(Play.Showing("success"));
        Play.AssertNoException();
    }
}
