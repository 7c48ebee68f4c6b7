using UnityEngine;

public class EditBattleUnitButton : UIButton
{
    readonly BattleUnitMenuBar m_menuBar;

    public EditBattleUnitButton(BattleUnitMenuBar menuBar, float x, float y, float depth, ManagedTextureID backgroundTextureName, UIManager manager, bool rotated)
        : base(x, y, depth, backgroundTextureName, manager, rotated)
    {
        m_menuBar = menuBar;
        // The UI takes a press first: in multiplayer it goes on to the level too, which lets a command be dragged onto a unit
        InputEventsFallThrough = Level.TheLevel.Multiplayer && Level.TheLevel.MultiplayerDraggableUnitEdits;
    }

    /// <summary>
    /// Nothing on the bar reacts once its Unit is cleared, as the close button does.
    /// </summary>
    public override bool Clickable
    {
        get { return m_menuBar.Unit != null && base.Clickable; }
    }
}
