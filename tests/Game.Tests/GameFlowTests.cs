using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameFlowTests
{
    // A game flow whose commands the test gives.
    public class TestFlow : GameFlowDescription
    {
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

        public override bool Execute(GameFlowController gameFlowController, float deltaTime)
        {
            m_log.Add(m_name);
            return true;
        }
    }

    private static GameFlowController StartFlow(params Command[] commands)
    {
        TestFlow flow = new GameObject("GameFlow").AddComponent<TestFlow>();
        flow.TestCommands = commands;
        return GameFlowController.CreateGameFlowController(null, flow, null, null, 0, null, 0);
    }

    [Fact]
    public void CommandsRunInOrderAndWaitsTakeGameTime()
    {
        var log = new List<string>();
        GameFlowController controller = StartFlow(new MarkCommand(log, "a"), new WaitCommand(2), new MarkCommand(log, "b"),
                                                  new WaitCommand(1), new MarkCommand(log, "c"));

        Assert.Equal(UpdateResult.KeepMe, controller.Update(0.5f));
        Assert.Equal(new[] { "a" }, log);
        controller.Update(1.5f);
        Assert.Equal(new[] { "a" }, log);
        controller.Update(0.5f);
        Assert.Equal(new[] { "a", "b" }, log);
        controller.Update(0.5f);
        Assert.Equal(new[] { "a", "b" }, log);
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

        UpgradesHUDAbstractInterface.BackButtonClicked();
        controller.Update(0.1f);
        Assert.Equal(new[] { "back" }, log);
    }
}
