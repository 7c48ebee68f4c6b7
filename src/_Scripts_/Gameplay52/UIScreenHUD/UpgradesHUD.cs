/*
 * Skirmish-menu version of the upgrades HUD. One transparency value fades its main elements
 * together with the skirmish grid, and information dialogs hide the store menu, then open with no
 * dismiss callback.
 */
using UnityEngine;

public class SkirmishMenuHUD : UpgradesHUD
{
    public SkirmishMenuHUD(UpgradesHUDAbstractInterface upgradesHUDInterface) : base(upgradesHUDInterface, 0) { Transparency = 1.0f; }

    public override void ShowInformationDialog(UIDialogs.InformationDialogType dialogType,
               UIDialogs.DialogResponse onAccepted,
               string additionalInfo)
    {
        m_storeMenu.Enabled = false; // Added to hide store button when displaying information dialog.
        m_upgradesHUDInterface.ShowInformationDialog(dialogType, null, onAccepted, additionalInfo);
    }

    public float Transparency
    {
        set
        {
            var color = Color.white;
            color.a = value;
            m_background.Colour = color;
            m_xpLabel.Colour = color;
            m_xpButton.Colour = color;
            m_storeButton.Colour = color;
            m_backButton.Colour = color;
            m_transactionIcon.Colour = color;
            m_profileName.Colour = color;

            // Input turns on only at exactly full opacity, which SkirmishMenu's fade reaches once
            // the fly-in has ended.
            HandleInput = (value == 1.0f);
        }
    }

}
