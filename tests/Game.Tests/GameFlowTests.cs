/*
 * Drives game flows two ways: directly, by calling a controller's Update with chosen time steps,
 * and inside a loaded battle level, by running engine frames at 60 per second and watching the
 * texts on screen, the camera and a log of marker commands. Each level test hands its commands to
 * the level through a scene callback, and its assertions rely on frame counts landing before or
 * after a command's wait ends.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Game flows: the commands of a flow run by its controller, and flows run by a battle level.
[Collection("Engine")]
public class GameFlowTests
{
    // A game flow whose commands the test gives.
    public class TestFlow : GameFlowDescription
    {
        /// <summary>
        /// Set before the controller is created, since the controller reads the commands through
        /// Commands.
        /// </summary>
        public Command[] TestCommands;

        public override Command[] Commands { get { return TestCommands; } }
    }

    // Notes in the log that the flow reached it.
    private class MarkCommand : Command
    {
        private readonly List<string> m_log;
        private readonly string m_name;

        public MarkCommand(List<string> log, string name)
        {
            m_log = log;
            m_name = name;
        }

        /// <summary>
        /// Returning true marks the command done in the update that ran it, so the flow moves on to
        /// the command after it.
        /// </summary>
        public override bool Execute(GameFlowController gameFlowController, float deltaTime)
        {
            m_log.Add(m_name);
            return true;
        }
    }

    private static GameFlowController StartFlow(params Command[] commands)
    {
        // The controller is built with no level behind it, so game time passes only through the
        // deltas the test gives to Update.
        Play.Start(null);
        TestFlow flow = new GameObject("GameFlow").AddComponent<TestFlow>();
        flow.TestCommands = commands;
        return GameFlowController.CreateGameFlowController(null, flow, null, null, 0, null, 0);
    }

    // The player's battle scene of a level without a game flow, whose level runs `commands` as its flow.
    private static void StartLevelFlow(params Command[] commands)
    {
        // The callback puts the test's flow on the level's own object, so the level runs it in
        // place of a flow of its own; the one frame after it lets the level start before the test
        // counts frames.
        Play.Start("99_GP_Okinawa_Jungle", level => level.gameObject.AddComponent<TestFlow>().TestCommands = commands);
        Host.RunFrame();
    }

    [Fact]
    public void CommandsRunInOrderAndWaitsTakeGameTime()
    {
        var log = new List<string>();
        GameFlowController controller = StartFlow(new MarkCommand(log, "a"), new WaitCommand(2), new MarkCommand(log, "b"),
                                                  new WaitCommand(1), new MarkCommand(log, "c"));

        // Only the first mark runs here. The asserts below need a wait to count only the updates
        // after the one that reached it: 1.5 + 0.5 ends the 2-second wait, and b runs in that same
        // update.
        Assert.Equal(UpdateResult.KeepMe, controller.Update(0.5f));
        Assert.Equal(new[] { "a" }, log);
        controller.Update(1.5f);
        Assert.Equal(new[] { "a" }, log);
        controller.Update(0.5f);
        Assert.Equal(new[] { "a", "b" }, log);
        controller.Update(0.5f);
        Assert.Equal(new[] { "a", "b" }, log);
        // The 1-second wait ends at 0.5 + 0.5; c then runs, and with no command left the
        // controller asks to be destroyed.
        Assert.Equal(UpdateResult.DestroyMe, controller.Update(0.5f));
        Assert.Equal(new[] { "a", "b", "c" }, log);
    }

    [Fact]
    public void WaitUntilBackButtonClickedHoldsTheFlowUntilTheClick()
    {
        var log = new List<string>();
        GameFlowController controller = StartFlow(new WaitUntilBackButtonClicked(), new MarkCommand(log, "back"));

        controller.Update(0.1f);
        controller.Update(5);
        Assert.Empty(log);

        // The wait command watches this static click, so it is raised outside any update, and the
        // next update lets the flow through.
        UpgradesHUDAbstractInterface.BackButtonClicked();
        controller.Update(0.1f);
        Assert.Equal(new[] { "back" }, log);
    }

    [Fact]
    public void ATextCommandShowsItsLocalisedTextUntilCleared()
    {
        StartLevelFlow(new TextCommand(LocalizedStringID.GP_05_Tuto_06, OriginType.TopLeft, GameFlowDescription.TextPositionYLow, false),
                       new WaitCommand(3), new ClearUICommand(),
                       new TextCommand(LocalizedStringID.GP_05_Tuto_09, OriginType.TopLeft, GameFlowDescription.TextPositionYLow, true, true),
                       new ClearUICommand(), new WaitCommand(100));
        string text = Play.Text(LocalizedStringID.GP_05_Tuto_06);
        // 150 frames is 2.5 seconds, inside the 3-second wait; 60 more pass the wait, and the
        // ClearUICommand removes the text.
        Host.RunFrames(150);
        Assert.True(Play.Shows(text));
        Host.RunFrames(60);
        Assert.False(Play.Shows(text));

        // A text to read holds the flow for its reading time, unless the player clicks it
        string toRead = Play.Text(LocalizedStringID.GP_05_Tuto_09);
        Host.RunFrames(60);
        Assert.True(Play.Shows(toRead));
        // The click ends the reading time at once, and the ClearUICommand after it removes the
        // text before the test looks again.
        Play.ClickText(toRead);
        Assert.False(Play.Shows(toRead));
        Play.AssertNoException();
    }

    [Fact]
    public void SkippingACutsceneJumpsToItsEndCutsceneCommand()
    {
        var log = new List<string>();
        StartLevelFlow(new StartCutsceneCommand(),
                       new TextCommand(LocalizedStringID.GP_10_Cutscene_01, LocalizedStringID.GP_10_Cutscene_02, OriginType.BottomLeft, 200),
                       new ClearUICommand(), new MarkCommand(log, "cutscene"),
                       new TextCommand(LocalizedStringID.GP_10_Cutscene_03, OriginType.BottomLeft, 200),
                       new EndCutsceneCommand(), new MarkCommand(log, "after"), new WaitCommand(100));
        string skip = Play.Text(LocalizedStringID.Taptoskip);
        string text = Play.Text(LocalizedStringID.GP_10_Cutscene_01) + "\n" + Play.Text(LocalizedStringID.GP_10_Cutscene_02);
        // 170 frames is under 3 seconds, so the skip bar is not up yet; 30 more frames make 200
        // and bring it up.
        Host.RunFrames(170);
        Assert.True(Play.Shows(text));
        Assert.False(Play.Shows(skip));     // the skip bar shows after 3 seconds
        Host.RunFrames(30);

        Play.ClickText(skip);
        // Only "after" is logged: the skip jumps straight past the mark inside the cutscene to the
        // command after EndCutsceneCommand.
        Assert.Equal(new[] { "after" }, log);
        Assert.False(Play.Shows(skip));
        Assert.False(Play.Shows(text));
        Play.AssertNoException();
    }

    [Fact]
    public void CameraLimitsSetByTheGameFlowLetTheCameraScrollPastTheLevelsOwn()
    {
        StartLevelFlow(new ScrollScreenCommand(39, 1), new WaitCommand(2), new CameraLimitsCommand(-11.3f, 39),
                       new ScrollScreenCommand(39, 1), new WaitCommand(100));
        // The first scroll to 39 stops at the level's own maximum; the second, after
        // CameraLimitsCommand widens the limits, reaches 39 by frame 220.
        Host.RunFrames(100);
        Assert.Equal(Level.TheLevel.CameraMaximumX, Level.TheLevel.Camera.transform.position.x, 1);
        Host.RunFrames(120);
        Assert.Equal(39f, Level.TheLevel.Camera.transform.position.x, 1);
    }

    // The arrow keys scroll the camera only the way the flow allows.
    [Fact]
    public void TheArrowKeysScrollOnlyWhileTheFlowAllowsIt()
    {
        StartLevelFlow(new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, false), new WaitCommand(3),
                       new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, true), new WaitCommand(100));
        Transform camera = Level.TheLevel.Camera.transform;
        float start = camera.position.x;
        // Five frames of the key while ScrollRight is off leave the camera where it was.
        Play.Key(KeyCode.RightArrow, 5);
        Assert.Equal(start, camera.position.x);

        // 200 frames passes the 3-second wait, so ScrollRight is on again when the key is pressed.
        Host.RunFrames(200);
        Play.Key(KeyCode.RightArrow, 5);
        Assert.True(camera.position.x > start);
    }
}
