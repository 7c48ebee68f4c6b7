using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// A battle interrupted (the application paused or closed) is saved and continues where it was at the level's next
// start. The desktop game keeps its save in the working folder, as GameState.txt.
[Collection("Engine")]
public class SaveTests
{
    private const string Skirmish = "Sk_01_Village";
    private const string SaveFile = "GameState.txt";

    // The battle a while after its start: a trading post in production and the camera scrolled to the right.
    private static string PlayForAWhile()
    {
        File.Delete(SaveFile);
        string data = Play.Start(Skirmish);
        Host.RunFrames(30);
        Play.Key(KeyCode.Alpha1, 5);
        Play.Click(412, 166, 600);
        Host.KeyDown(KeyCode.RightArrow);
        Host.RunFrames(60);
        Host.KeyUp(KeyCode.RightArrow);
        Host.RunFrames(10);
        return data;
    }

    private static int FlowPosition(Level level)
    {
        object flow = typeof(LevelBase).GetField("m_gameFlowController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(level);
        return (int)flow.GetType().GetField("m_currentCommandIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(flow);
    }

    [Fact]
    public void ABattleClosedMidwayContinuesWhereItWasAtTheLevelsNextStart()
    {
        try
        {
            string data = PlayForAWhile();
            Level level = Level.TheLevel;
            float gameTime = level.GameTime;
            float cameraX = level.Camera.transform.position.x;
            int flowPosition = FlowPosition(level);
            Assert.True(cameraX > 0.5f && flowPosition > 0);

            Host.CloseWindow();
            Assert.True(File.Exists(SaveFile));

            Play.Restart(Skirmish, data);
            Host.RunFrame();
            level = Level.TheLevel;
            Assert.Equal(gameTime, level.GameTime, 1);
            Assert.Equal(cameraX, level.Camera.transform.position.x, 2);
            Assert.Equal(flowPosition, FlowPosition(level));
            Assert.Equal(50f, level.GetResourceAmount(Side.Left, ResourceType.Wood));
            Assert.True(level.UnitsBarContainsUnitType(UnitType.Market, true));
            Assert.False(File.Exists(SaveFile));   // used once

            // The trading post keeps its cost: packing it up from its tooltip gives the wood back
            Host.MouseMove(94, Screen.height - 636);
            Host.MouseDown(0);
            Host.RunFrames(60);
            Host.MouseUp(0);
            Play.Click(88, 634, 5);
            Assert.Equal(100f, level.GetResourceAmount(Side.Left, ResourceType.Wood));
            Play.AssertNoException();
        }
        finally
        {
            File.Delete(SaveFile);
        }
    }

    [Fact]
    public void OnlyAWholeSaveOfTheSameLevelIsResumed()
    {
        try
        {
            string data = PlayForAWhile();
            Host.PauseApplication(true);
            string save = File.ReadAllText(SaveFile);

            // Truncated: ignored
            File.WriteAllText(SaveFile, save.Substring(0, save.LastIndexOf("eof")));
            Play.Restart(Skirmish, data);
            Host.RunFrame();
            Assert.True(Level.TheLevel.GameTime < 1f);

            // Another level's start leaves it
            File.WriteAllText(SaveFile, save);
            Play.Restart("Sk_02_Snow", data);
            Host.RunFrame();
            Assert.True(Level.TheLevel.GameTime < 1f);
            Assert.True(File.Exists(SaveFile));

            // The application coming back to the battle has no more use for it
            Host.PauseApplication(true);
            Assert.True(File.Exists(SaveFile));
            Host.PauseApplication(false);
            Assert.False(File.Exists(SaveFile));
            Play.AssertNoException();
        }
        finally
        {
            File.Delete(SaveFile);
        }
    }

    // Chap2_30_GP's game flow switches the bars and the victory condition off, then on again before it ends: a save
    // made with them off resumes with them off, and one made after the flow's end resumes with the flow ended.
    [Fact]
    public void ABattleResumesItsGameFlowWhereItWas()
    {
        const string battle = "Chap2_30_GP";
        try
        {
            File.Delete(SaveFile);
            string data = Play.Start(battle);
            Host.RunFrames(120);
            Host.CloseWindow();
            Play.Restart(battle, data);
            Host.RunFrames(60);
            Assert.False(Play.Showing("TopBar"));
            Assert.Equal(0f, Level.TheLevel.VictoryConditionTimer);

            Host.RunFrames(1200);
            float timer = Level.TheLevel.VictoryConditionTimer;
            Assert.True(Play.Showing("TopBar") && timer > 0);
            Host.CloseWindow();
            Play.Restart(battle, data);
            Host.RunFrames(60);
            Assert.True(Play.Showing("TopBar"));
            Assert.True(Level.TheLevel.VictoryConditionTimer > timer);
            Play.AssertNoException();
        }
        finally
        {
            File.Delete(SaveFile);
        }
    }
}
