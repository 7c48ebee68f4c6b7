/*
 * A game flow made of one DyingGeneralCommand, with a new array built on each read.
 */
using UnityEngine;

public class Gameflow_Test : GameFlowDescription
{
 public Gameflow_Test()
 {
 }

 public override Command[] Commands => new Command[] { new DyingGeneralCommand() };
}
