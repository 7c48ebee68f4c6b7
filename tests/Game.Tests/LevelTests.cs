/*
 * Loads a skirmish from the main menu and checks its clock: 60 frames add one second of game time,
 * the victory condition timer keeps pace with it, pausing freezes it and resuming restarts it.
 */
using UnityEngine;
using Xunit;

// Plays battle levels through Level as the player's scene table builds them.
[Collection("Engine")]
public class LevelTests
{
    private const string Skirmish = "Sk_01_Village";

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

        // While paused, 60 frames leave game time unchanged; after Resume, 30 frames add half a
        // second.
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
}
