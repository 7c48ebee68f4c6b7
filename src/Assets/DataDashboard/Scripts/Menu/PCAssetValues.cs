using UnityEngine;

/// <summary>
/// The art used only by the desktop versions (gallery, letters, main menu logos), kept on the prefab that
/// GameTuningValues.PCAssetValues refers to.
/// </summary>
public class PCAssetValues : MonoBehaviour
{
	// GALLERY.
	// The screenshots shown one at a time; a name containing "_vertical" or "_horizontal" makes
	// a screenshot that is larger than the screen scroll in that direction.
	public Texture[] GalleryScreenshots;
	public Texture GalleryTotalWarLogo;
	// Seconds a screenshot rests before it scrolls (and between the scrolls back and forth).
	public float GalleryScrollDelay = 2f;
	// Seconds the scroll takes to reach its full speed, and to stop again.
	public float GalleryScrollAcceleration = 1f;
	// Units scrolled per frame at full speed.
	public float GalleryScrollSpeed = 2f;

	// LETTERS.
	public Texture LetterBackgroundPC;
	public Texture LetterTopTexturePC;

	// MAIN MENU.
	public Texture MainMenuLargeLogo;
	public Texture MainMenuLargeLogoNight;
}
