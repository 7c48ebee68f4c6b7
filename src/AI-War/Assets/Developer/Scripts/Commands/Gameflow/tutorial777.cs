/*
 * A game flow whose only command turns the DiagonalBattle option off.
 */
using UnityEngine;

public class Tutorial777 : GameFlowDescription
{
 public Tutorial777()
 {
 }

 public override Command[] Commands => new Command[] {new SetEnabledCommand(SetEnabledCommand.OptionType.DiagonalBattle, false)};
}
