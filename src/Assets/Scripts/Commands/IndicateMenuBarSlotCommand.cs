using UnityEngine;

/// <summary>
/// Points a bobbing tutorial arrow at a slot of the player's units bar until a ClearUICommand.
/// </summary>
public class IndicateMenuBarSlotCommand : BitmapAnimationCommand
{
    /// <summary>
    /// Side of the slot the arrow comes from.
    /// </summary>
    public enum FromDirection
    {
        Top,
        Right
    }

    public IndicateMenuBarSlotCommand(int slotIndex)
        : this(slotIndex, FromDirection.Top)
    {
    }

    public IndicateMenuBarSlotCommand(int slotIndex, FromDirection fromDirection)
        : base(fromDirection == FromDirection.Right ? ManagedTextureID.TutorialArrowIndicatorLeft : ManagedTextureID.TutorialArrowIndicatorDown,
               OriginType.BottomLeft, 10, 10, 0.5f, SlotPosition, new object[] { slotIndex, fromDirection })
    {
    }

    private static Vector2 SlotPosition(object[] parameters)
    {
        int slotIndex = (int)parameters[0];
        UnitsMenuBar unitsMenuBar = Level.TheLevel.UnitsMenuBarForSide(Side.Left);
        return (FromDirection)parameters[1] == FromDirection.Right ? unitsMenuBar.GetSlotRightCentre(slotIndex) : unitsMenuBar.GetSlotTopCentre(slotIndex);
    }
}
