using UnityEngine;

/// <summary>
/// Points a bobbing tutorial arrow at a slot of the bar of the selected building until a ClearUICommand: from
/// below when the bar is horizontal, from the right when it is vertical.
/// </summary>
public class IndicateBuildingBarSlotCommand : BitmapAnimationCommand
{
    public IndicateBuildingBarSlotCommand(int slotIndex)
        : base(Level.HorizontalBuildingUnitMenuBar ? ManagedTextureID.TutorialArrowIndicatorUp : ManagedTextureID.TutorialArrowIndicatorLeft,
               OriginType.BottomLeft, 10, 10, 0.5f, SlotPosition, new object[] { slotIndex })
    {
    }

    private static Vector2 SlotPosition(object[] parameters)
    {
        int slotIndex = (int)parameters[0];
        BuildingUnitMenuBar buildingUnitMenuBar = Level.TheLevel.BuildingUnitMenuBar;
        if ((buildingUnitMenuBar == null) || (buildingUnitMenuBar.Unit == null))
        {
            return Vector2.zero; // No building selected yet
        }
        return Level.HorizontalBuildingUnitMenuBar ? buildingUnitMenuBar.GetMenuBarSlotBottomCentre(slotIndex) : buildingUnitMenuBar.GetMenuBarSlotRightCentre(slotIndex);
    }
}
