using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * The Upgrades HUD represents the main game progression interactions from the game.  The HUD provides an interface to purchase upgrades, access the store
 * and typically interacts with XP.
 *
 * In particular this class is designed to operate out-of-level in the front end (thus the word HUD does not entirely represent this purpose)
 * However it also has to operate in-level when in skirmish.
 *
 * This class must then provide an abstract interface to the upgrades machinery that can be implemented in the two scenarios.
 *
 */

public abstract class UpgradesHUDAbstractInterface
{
    /// <summary>
    /// Static flags, shared by every HUD instance.
    /// </summary>
    public static bool GameFlowAllowsStoreButton = true;
    public static bool GameFlowAllowsUpgradesButton = true;
    public static bool GameFlowAllowsBackButton = true;

    public abstract UpgradesScreenAbstractInterface UpgradesScreenInterface();

    public abstract bool ForceAlpha { get; }

    public abstract bool HandleInput { set; }

    public abstract void ShowInformationDialog(UIDialogs.InformationDialogType dialogType,
               UIDialogs.DialogResponse onDismissed,
               UIDialogs.DialogResponse onAccepted,
               string additionalInfo);

    public abstract void Exit();

    public abstract UIManager UIManager { get; }

    public abstract AudioClip StoreScreenButtonSound { get; } 
    public abstract float StoreScreenButtonSoundVolume { get; } 
    public abstract AudioClip UpgradesScreenButtonSound { get; } 
    public abstract float UpgradesScreenButtonSoundVolume { get; }
    public abstract AudioClip BackToMainMenuButtonSound { get; }
    public abstract float BackToMainMenuButtonSoundVolume { get; } 
    public abstract AudioClip StoreScreenBuyButtonSound { get; } 
    public abstract float StoreScreenBuyButtonSoundVolume { get; } 

    /// <summary>
    /// Static events shared by every instance. The raisers below discard the bool results.
    /// </summary>
    public static event Func<bool> OnUpgradesMenuOpened;
    public static event Func<bool> OnStoreOpened;
    public static event Func<bool> OnBackButtonClicked;

    public static void BackButtonClicked()
    {
        if (OnBackButtonClicked != null)
        {
            OnBackButtonClicked();
        }
    }

    /// <summary>
    /// Overrides must call base to keep raising the event.
    /// </summary>
    public virtual void UpgradesMenuOpened()
    {
        if (OnUpgradesMenuOpened != null)
        {
            OnUpgradesMenuOpened();
        }
    }

    public static void StoreOpened()
    {
        if (OnStoreOpened != null)
        {
            OnStoreOpened();
        }
    }

    public static IEnumerable<UIElement> GetUIElementsForBackButton()
    {
        // Returns an empty list when there is no current HUD.
        return UpgradesHUD.TheUpgradesHUD == null ? new List<UIElement>() : UpgradesHUD.TheUpgradesHUD.GetUIElementsForBackButton();
    }

    public static IEnumerable<UIElement> GetUIElementsForStoreButton()
    {
        return UpgradesHUD.TheUpgradesHUD == null ? new List<UIElement>() : UpgradesHUD.TheUpgradesHUD.GetUIElementsForStoreButton();
    }
}
