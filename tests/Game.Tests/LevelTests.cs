using UnityEngine;
using Xunit;

// Plays battle levels through Level as the player's scene table builds them, with the objective a level's scene
// would give it.
[Collection("Engine")]
public class LevelTests
{
    private const string Skirmish = "Sk_01_Village";

    // Loads the skirmish's battle scene with `condition` and `target` as its objective, and runs its first frame.
    private static Level LoadBattle(VictoryConditionType condition, string target)
    {
        Play.OnLevel(level =>
        {
            level.ConditionType = condition;
            level.ConditionTarget = target;
        });
        Host.LoadScene(Skirmish);
        Host.RunFrame();
        return Level.TheLevel;
    }

    [Fact]
    public void FrameUpdatesAdvanceTheBattleAndPausingStopsIt()
    {
        Play.Start(Main.MainMenuLevelName);
        Host.LoadScene(Skirmish);
        Host.RunFrame();
        Level level = Level.TheLevel;
        Assert.True(level.LevelStarted);

        float gameTime = level.GameTime;
        Host.RunFrames(60);
        Assert.Equal(gameTime + 1f, level.GameTime, 1);
        Assert.Equal(level.GameTime, level.VictoryConditionTimer, 1);

        level.Pause(true, true);
        gameTime = level.GameTime;
        Host.RunFrames(60);
        Assert.Equal(gameTime, level.GameTime);

        level.Resume();
        Host.RunFrames(30);
        Assert.Equal(gameTime + 0.5f, level.GameTime, 1);
        bool victory;
        Assert.False(level.LevelEnded(out victory));
    }

    [Fact]
    public void SurvivingTheTimedObjectiveWinsTheBattleWithItsScore()
    {
        Play.NewPlayer("Hanzo");
        Level level = LoadBattle(VictoryConditionType.TimedSurvival, "2");
        Host.RunFrames(100);
        bool ended;
        Assert.False(level.LevelEnded(out ended));
        Host.RunFrames(200);

        bool victory;
        Assert.True(level.LevelEnded(out victory));
        Assert.True(victory);
        Assert.True(level.Victory);
        Assert.Equal(Level.GamePlaySetup.CompletionBonus + Level.GamePlaySetup.DeadUnitPenalty * Level.GamePlaySetup.MaxCompletionDeaths
                     + Level.GamePlaySetup.PerSecondPenalty * (Level.GamePlaySetup.MaxCompletionSeconds - Mathf.Min(Level.GamePlaySetup.MaxCompletionSeconds, 2)),
                     level.LevelCompletionBonus());
        Assert.True(Play.Shows(level.GetLocalizedString(LocalizedStringID.Victory)));
        Assert.False(Play.Shows(level.GetLocalizedString(LocalizedStringID.Defeat)));

        Assert.True(ProfileManager.IsCompletedLevel(Skirmish, Level.Difficulty));

        // The details, then on: a level that unlocks nothing leaves for the skirmish menu
        Play.Click(512, 654, 60);
        Play.Click(980, 656, 300);
        Assert.StartsWith("title_menu", Application.loadedLevelName);
        Assert.Equal(typeof(MainMenu), Main.FirstMenuToOpen);   // the skirmish menu opened
    }
}
