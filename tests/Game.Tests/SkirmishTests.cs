using UnityEngine;
using Xunit;

// Skirmish (1024x768): the menu's six maps, a map's presentation with its three difficulties, and the battle
// played at the chosen one.
[Collection("Engine")]
public class SkirmishTests
{
    private static string Objective(LocalizedStringID id)
    {
        return Play.Text(id).Split(':')[1].Trim();
    }

    [Fact]
    public void ASkirmishStartedAtOneDifficultyIsWonAndRecordedUnderThatDifficultyOnly()
    {
        Play.NewPlayer("Hanzo");
        // The battle scene sets a timed objective with one target per difficulty: only Shogun's is short
        Play.OnLevel(scene =>
        {
            scene.ConditionType = VictoryConditionType.TimedSurvival;
            scene.ConditionTarget = "900,900,2";
        });

        Play.Click(512, 744, 100);  // skirmish
        foreach (string map in Main.SkirmishLevelNames)
            Assert.Contains(Host.SceneObjects, go => go.name == map + "_Screenshot");
        Play.Click(512, 406, 60);   // the village
        foreach (Difficulty difficulty in new[] { Difficulty.Normal, Difficulty.Hard, Difficulty.Shogun })
            Assert.True(Play.Shows(LevelBase.GetDifficultyString(difficulty, LevelBase.TheLevelBase.LanguageManager)), difficulty.ToString());
        Assert.True(Play.Shows(Objective(LocalizedStringID.Sk_01_Village_Objective_Easy)));
        Play.Click(736, 708, 5);    // Shogun
        Assert.True(Play.Shows(Objective(LocalizedStringID.Sk_01_Village_Objective_Hard)));
        Play.Click(992, 708, 300);  // start

        Assert.Equal("Sk_01_Village", Application.loadedLevelName);
        Level level = Level.TheLevel;
        Assert.NotNull(level.GetComponent<Gameflow_Sk_01>());
        Assert.Equal(Difficulty.Shogun, Level.Difficulty);
        bool victory = false;
        Assert.True(Play.RunUntil(() => level.LevelEnded(out victory), 400));
        Assert.True(victory);
        Host.RunFrames(30);
        Assert.True(Play.Shows(LevelBase.GetDifficultyString(Difficulty.Shogun, level.LanguageManager)));
        Assert.True(ProfileManager.IsCompletedLevel("Sk_01_Village", Difficulty.Shogun));
        Assert.False(ProfileManager.IsCompletedLevel("Sk_01_Village", Difficulty.Normal));
        Assert.False(ProfileManager.IsCompletedLevel("Sk_01_Village", Difficulty.Hard));
        Play.AssertNoException();
    }
}
