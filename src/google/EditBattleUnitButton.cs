using UnityEngine;

public class EditBattleUnitButton : UIButton
{
    readonly BattleUnitMenuBar m_menuBar;

    public EditBattleUnitButton(BattleUnitMenuBar menuBar, float x, float y, float depth, ManagedTextureID backgroundTextureName, UIManager manager, bool rotated)
        : base(x, y, depth, backgroundTextureName, manager, rotated)
    {
        m_menuBar = menuBar;
    }

    public override bool Clickable
    {
        get { return m_menuBar.Unit != null && base.Clickable; }
    }
}
