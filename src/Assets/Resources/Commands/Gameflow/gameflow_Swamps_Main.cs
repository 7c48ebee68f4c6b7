/*
 * Scripts the swamp level's flow as an ordered list of commands. It shows the first objective and
 * waits for the objectives to be completed. It then locks scrolling, limits the camera to between
 * -11.3 and 39, and scrolls to 39. After three text pages it sets a second objective, scrolls back
 * to 20, unlocks scrolling and spawns two Matchlock units on the right side, at spawn points 1 and
 * 2.
 */
using UnityEngine;

public class Gameflow_Swamps_Main : GameFlowDescription
{
 public Gameflow_Swamps_Main()
 {
 }

 /// <summary>
 /// The victory-condition display and its updating stay off from the first objective's completion
 /// until the second objective is shown, which covers the scripted scroll and the three text pages.
 /// </summary>
 public override Command[] Commands => new Command[]
 {
  new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
  new WaitCommand(4f),
  new WaitCommand(2f),
  new ObjectiveCommand(LocalizedStringID.Chap3_50_GP_Objective, OriginType.TopLeft, TextPositionYLow),
  new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
  new WaitCommand(2f),
  new ClearUICommand(),
  new WaitUntilObjectivesCompleteCommand(),
  new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
  new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, false),
  new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, false),
  new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, false),
  new ClearUICommand(),
  new WaitCommand(2f),
  new CameraLimitsCommand(-11.3f, 39f),
  new ScrollScreenCommand(39f, 3f),
  new WaitCommand(2f),
  new TextCommand(LocalizedStringID.Chap3_Swamps_1, OriginType.TopLeft, TextPositionYLow, true, true),
  new ClearUICommand(),
  new WaitCommand(0.5f),
  new TextCommand(LocalizedStringID.Chap3_Swamps_2, OriginType.TopLeft, TextPositionYLow, true, true),
  new ClearUICommand(),
  new WaitCommand(0.5f),
  new TextCommand(LocalizedStringID.Chap3_Swamps_3, OriginType.TopLeft, TextPositionYLow, true, true),
  new ClearUICommand(),
  new WaitCommand(0.5f),
  new ObjectiveCommand(LocalizedStringID.Chap3_50_GP_2, OriginType.TopLeft, TextPositionYLow),
  new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
  new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, true),
  new WaitCommand(1f),
  new ClearUICommand(),
  new ScrollScreenCommand(20f, 3f),
  new WaitCommand(3f),
  new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, true),
  new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, true),
  new SpawnBattleUnitCommand(UnitType.Matchlock, Side.Right, 100, "SpawnPoint1", true, 0),
  new SpawnBattleUnitCommand(UnitType.Matchlock, Side.Right, 110, "SpawnPoint2", true, 0)
 };
}
