/*
 * Runs a market tutorial with most controls locked. The player places a Market in one of four
 * indicated cells; placement is then locked while three popups are spawned and collected, and a
 * Side.Right Cannon is spawned. Afterwards the locked options reopen and the objective is shown.
 * Seven entries are added to the units bar, and units 101 and 201 are given move commands before a
 * last text.
 */
using UnityEngine;

using CellGridGame;

/// <summary>
/// Each of the nine options disabled at the top is re-enabled around the objective. PlaceBuilding,
/// turned off once the Market is placed, is turned on with them.
/// </summary>
public class Gameflow_Ch1_501_SD : GameFlowDescription
{
	public Gameflow_Ch1_501_SD()
	{
	}

	/// <summary>
	/// The three WaitUntilPopupCollectedCommand entries match the three SpawnPopupCommand entries
	/// for HexTag7, HexTag8 and HexTag9. If popups are added or removed, change the waits to the
	/// same count.
	/// </summary>
	public override Command[] Commands
	{
		get
		{
       		// Units bar entries are HQ twice, Market three times and Archer twice, seven in all.
       		// There is a wait of 0.2 between neighbours: six waits, 1.2 in total. The Cannon is
       		// spawned with id 201, the same id later passed to UnitMoveCommand.
       		return new Command[]
       		{
                new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SellBuilding, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.AIDirector, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ResourceProduction, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBattleUnit, false),
				new SetEnabledCommand(SetEnabledCommand.OptionType.PackupHeadquarters, false),
				new WaitCommand(3f),
				new WaitCommand(1f),
				new TextCommand(LocalizedStringID.GP_30_Tuto_09, OriginType.TopLeft, 150, false),
				new SetIndicatedGridCellsCommand(new string[] { "HexTag1", "HexTag2", "HexTag3", "HexTag4" }),
				new WaitUntilUnitDeployedCommand(UnitType.Market),
				new SetEnabledCommand(SetEnabledCommand.OptionType.PlaceBuilding,false),
				new ClearIndicatedGridCellsCommand(),
				new ClearUICommand(),
				new TextCommand(LocalizedStringID.GP_30_Tuto_10, LocalizedStringID.GP_30_Tuto_11, OriginType.TopLeft, 150, true, true),
				new SpawnPopupCommand("HexTag7"),
				new SpawnPopupCommand("HexTag8"),
				new SpawnPopupCommand("HexTag9"),
				new ClearUICommand(),
				new TextCommand(LocalizedStringID.GP_30_Tuto_12, OriginType.TopLeft, 150, false),
				new WaitUntilPopupCollectedCommand(),
				new WaitUntilPopupCollectedCommand(),
				new WaitUntilPopupCollectedCommand(),
				new ClearUICommand(),
				new SpawnBattleUnitCommand(UnitType.Cannon, Side.Right,201,"SpawnPoint1"),
				new WaitCommand(1f),
				
				new SetEnabledCommand(SetEnabledCommand.OptionType.ShowVictoryConditions, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.UpdateVictoryConditions, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.PlaceBuilding,true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SellBuilding,true),
                new SetEnabledCommand(SetEnabledCommand.OptionType.PackupHeadquarters,true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollLeft,true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ScrollRight,true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBuilding, true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.AIDirector,true),
				new SetEnabledCommand(SetEnabledCommand.OptionType.SelectBattleUnit,true),
               	new WaitCommand(1.5f),
				new ObjectiveCommand(LocalizedStringID.Chap1_501_SD_Objective, OriginType.TopLeft, TextPositionYLow),
				new SetEnabledCommand(SetEnabledCommand.OptionType.ResourceProduction, true),
				new AddUnitsBarEntryCommand(UnitType.HQ),
				new WaitCommand(0.2f),
				new AddUnitsBarEntryCommand(UnitType.HQ),
				new WaitCommand(0.2f),
				new AddUnitsBarEntryCommand(UnitType.Market),
				new WaitCommand(0.2f),
				new AddUnitsBarEntryCommand(UnitType.Market),
				new WaitCommand(0.2f),
				new AddUnitsBarEntryCommand(UnitType.Market),
				new WaitCommand(0.2f),
				new AddUnitsBarEntryCommand(UnitType.Archer),
				new WaitCommand(0.2f),
				new AddUnitsBarEntryCommand(UnitType.Archer),
				new ClearUICommand(),

				new UnitMoveCommand(101),
				new UnitMoveCommand(201),
				
				new WaitCommand(5f),
				new TextCommand(LocalizedStringID.GP_30_Tuto_13, LocalizedStringID.GP_30_Tuto_14, OriginType.TopLeft, 150, true, true),
				new ClearUICommand()
			};
		} // end get Commands
	}
}
