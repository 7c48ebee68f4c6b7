/*
 * Holds menu settings as public fields of a Unity component, so values set in the Inspector
 * replace the initial values written here. There is a legal-screen texture, one audio clip for
 * each menu or screen button sound, timing numbers for scrolling and fading, and a volume for each
 * clip. Clips and volumes pair by name: each clip has a float with the same name plus "Volume",
 * apart from AnyMenuBackButton, whose volume is AnyMenuBackButtonVolume. MenuController exposes
 * this component to menus through its MenuTuningValues property.
 */
using UnityEngine;

public class MenuTuningValues : MonoBehaviour
{
	public Texture LegalScreen;

	public string __;

	/// <summary>
	/// The audio clips have no initial value here, so each one is null until it is assigned in the
	/// Inspector.
	/// </summary>
	public AudioClip AnyMenuBackButton;

	public AudioClip AnyMenuAcceptButtonSound;

	public AudioClip AnyMenuCancelButtonSound;

	public AudioClip MainMenuGalleryButtonSound;

	public AudioClip MainMenuCampaignButtonSound;

	public AudioClip MainMenuMultiplayerButtonSound;

	public AudioClip MainMenuOptionsButtonSound;

	public AudioClip MainMenuRateUsButtonSound;

	public AudioClip MainMenuSkirmishButtonSound;

	public AudioClip MainMenuGameCenterButtonSound;

	public AudioClip MainMenuMoreGamesButtonSound;

	public AudioClip MainMenuFacebookButtonSound;

	public AudioClip MainMenuTwitterButtonSound;

	public AudioClip MainMenuStoreButtonSound;

	public AudioClip MainMenuEmailButtonSound;

	public AudioClip ProfileMenuDeleteButtonSound;

	public AudioClip ProfileMenuProfileButtonSound;

	public AudioClip OptionsMenuProfilesButtonSound;

	public AudioClip OptionsMenuCreditsButtonSound;

	public AudioClip OptionsMenuLanguageButtonSound;

	public AudioClip OptionsMenuElnolioButtonSound;

	public AudioClip OptionsMenuFXVolumeTestSound;

	public AudioClip LanguageMenuFlagButtonSound;

	public AudioClip MultiplayerGoButtonSound;

	public AudioClip MultiplayerBackButtonSound;

	public AudioClip MultiplayerMapButtonSound;

	public AudioClip MultiplayerTypeButtonSound;

	public AudioClip MultiplayerRoundsButtonSound;

	public AudioClip SkirmishMenuLevel1Sound;

	public AudioClip SkirmishMenuLevel2Sound;

	public AudioClip SkirmishMenuLevel3Sound;

	public AudioClip SkirmishMenuLevel4Sound;

	public AudioClip SkirmishMenuLevel5Sound;

	public AudioClip SkirmishMenuLevel6Sound;

	public AudioClip UpgradesScreenButtonSound;

	public AudioClip UpgradesScreenGetUpgradeButtonSound;

	public AudioClip UpgradesScreenCategoryButtonSound;

	public AudioClip UpgradesScreenUpgradeButtonSound;

	public AudioClip StoreScreenButtonSound;

	public AudioClip BackToMainMenuButtonSound;

	public AudioClip StoreScreenBuyButtonSound;

	/// <summary>
	/// These are tuning numbers whose units and use are set by the code that reads them. The
	/// defaults put ScrollEndY above ScrollStartY, with ScrollTime 3 and ScrollDelay 0.5.
	/// </summary>
	public float ScrollStartY = 12.47f;

	public float ScrollEndY = 13.65f;

	public float ScrollTime = 3f;

	public float ScrollDelay = 0.5f;

	/// <summary>
	/// The default fade values differ by 1, and the fade end falls after the default ScrollTime of
	/// 3.
	/// </summary>
	public float FadeStartTime = 2.5f;

	public float FadeEndTime = 3.5f;

	/// <summary>
	/// Every volume defaults to 1, which is full volume for the clip of the same name. A volume
	/// only matters if its paired clip is assigned.
	/// </summary>
	public float AnyMenuBackButtonVolume = 1f;

	public float AnyMenuAcceptButtonSoundVolume = 1f;

	public float AnyMenuCancelButtonSoundVolume = 1f;

	public float MainMenuGalleryButtonSoundVolume = 1f;

	public float MainMenuCampaignButtonSoundVolume = 1f;

	public float MainMenuMultiplayerButtonSoundVolume = 1f;

	public float MainMenuOptionsButtonSoundVolume = 1f;

	public float MainMenuRateUsButtonSoundVolume = 1f;

	public float MainMenuSkirmishButtonSoundVolume = 1f;

	public float MainMenuGameCenterButtonSoundVolume = 1f;

	public float MainMenuMoreGamesButtonSoundVolume = 1f;

	public float MainMenuFacebookButtonSoundVolume = 1f;

	public float MainMenuTwitterButtonSoundVolume = 1f;

	public float MainMenuStoreButtonSoundVolume = 1f;

	public float MainMenuEmailButtonSoundVolume = 1f;

	public float ProfileMenuDeleteButtonSoundVolume = 1f;

	public float ProfileMenuProfileButtonSoundVolume = 1f;

	public float OptionsMenuProfilesButtonSoundVolume = 1f;

	public float OptionsMenuCreditsButtonSoundVolume = 1f;

	public float OptionsMenuLanguageButtonSoundVolume = 1f;

	public float OptionsMenuElnolioButtonSoundVolume = 1f;

	public float OptionsMenuFXVolumeTestSoundVolume = 1f;

	public float LanguageMenuFlagButtonSoundVolume = 1f;

	public float MultiplayerGoButtonSoundVolume = 1f;

	public float MultiplayerBackButtonSoundVolume = 1f;

	public float MultiplayerMapButtonSoundVolume = 1f;

	public float MultiplayerTypeButtonSoundVolume = 1f;

	public float MultiplayerRoundsButtonSoundVolume = 1f;

	public float SkirmishMenuLevel1SoundVolume = 1f;

	public float SkirmishMenuLevel2SoundVolume = 1f;

	public float SkirmishMenuLevel3SoundVolume = 1f;

	public float SkirmishMenuLevel4SoundVolume = 1f;

	public float SkirmishMenuLevel5SoundVolume = 1f;

	public float SkirmishMenuLevel6SoundVolume = 1f;

	public float UpgradesScreenButtonSoundVolume = 1f;

	public float UpgradesScreenGetUpgradeButtonSoundVolume = 1f;

	public float UpgradesScreenCategoryButtonSoundVolume = 1f;

	public float UpgradesScreenUpgradeButtonSoundVolume = 1f;

	public float StoreScreenButtonSoundVolume = 1f;

	public float BackToMainMenuButtonSoundVolume = 1f;

	public float StoreScreenBuyButtonSoundVolume = 1f;
}
