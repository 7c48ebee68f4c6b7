using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts a resource pickup over the cell of a hex tag. The player collects it by tapping it, which gives them
/// the resource a market's pickups give. Pickups stay until collected, whatever the flow shows or clears.
/// </summary>
public class SpawnPopupCommand : Command
{
    private const float PopupDepth = 40;

    private static readonly List<Popup> ms_popups = new List<Popup>();
    private static LevelBase ms_popupsLevel;
    private static int ms_uncountedCollections;

    private readonly string m_tagName;

    public SpawnPopupCommand(string tagName)
    {
        m_tagName = tagName;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        GridCell cell = gameFlowController.BattleField.GetGridCell(m_tagName);
        if (cell == null)
        {
            Debug.LogError("SpawnPopupCommand: no hex tag named '" + m_tagName + "'");
            return true;
        }

        ResetIfNewLevel();
        UIButton button = new UIButton(0, 0, PopupDepth, ManagedTextureID.Coin_small, Level.TheLevel.UIManager)
        {
            Origin = OriginType.BottomLeft,
            Enabled = true
        };
        button.OnClicked += OnPopupClicked;
        Popup popup = new Popup { Button = button, Cell = cell };
        ms_popups.Add(popup);
        PositionPopup(popup);
        return true;
    }

    /// <summary>
    /// Counts one collected pickup that no one has waited for yet; false if there is none.
    /// </summary>
    public static bool TakeCollectedPopup()
    {
        ResetIfNewLevel();
        if (ms_uncountedCollections > 0)
        {
            --ms_uncountedCollections;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps the pickups over their cells as the camera moves.
    /// </summary>
    public static void UpdatePopups()
    {
        ResetIfNewLevel();
        foreach (Popup popup in ms_popups)
        {
            PositionPopup(popup);
        }
    }

    private static void ResetIfNewLevel()
    {
        if (ms_popupsLevel != LevelBase.TheLevelBase)
        {
            ms_popups.Clear();
            ms_uncountedCollections = 0;
            ms_popupsLevel = LevelBase.TheLevelBase;
        }
    }

    private static void PositionPopup(Popup popup)
    {
        Vector2 position = Level.TheLevel.UIManager.ScreenToUI(OriginType.BottomLeft, popup.Cell.ScreenPosition);
        popup.Button.X = position.x - 0.5f * popup.Button.Width;
        popup.Button.Y = position.y;
    }

    private static void OnPopupClicked(UIElement element, Vector2 position)
    {
        Popup popup = ms_popups.Find(p => p.Button == element);
        if (popup == null)
        {
            return;
        }

        ms_popups.Remove(popup);
        popup.Button.Destroy();
        ++ms_uncountedCollections;

        Level level = Level.TheLevel;
        ResourceType resourceType = level.BuildingUnitTuningParameters[UnitType.Market].ResourceProduced;
        level.AddResourceAmount(Side.Left, resourceType, level.BuildingUnitTuningParameters[UnitType.Market].ClutterPickupResourceQuantity);
        level.PlayUISound(AudioHelper2D.GetPickupResourceClip(resourceType), AudioHelper2D.GetPickupResourceClipVolume(resourceType));
    }

    private class Popup
    {
        public UIButton Button;
        public GridCell Cell;
    }
}
