/*
 * Shows a full-screen gallery of screenshots that can be paged with left and right edge buttons
 * and slowly panned back and forth. The constructor builds every widget from the PC asset values
 * component, or returns early and leaves them all null when that component is missing; every
 * overridden member checks for that case. CreateNewScreenshot lays out the current image and sets
 * the pan limits, and Update then animates between those limits in a delay, accelerate, cruise,
 * decelerate cycle, swapping direction at each end. The next and back handlers wrap the index and
 * rebuild the screenshot, which also resets the pan state.
 */
using UnityEngine;

public class GalleryMenu : Menu
{
	private UIButton m_topBackButton;

	private UIButton m_galleryNextButton;

	private UIButton m_galleryBackButton;

	private UILabel m_nextLabel;

	private UILabel m_backLabel;

	private UILabel m_backgroundLabel;

	private UILabel m_screenshotLabel;

	private UILabel m_borderLabel;

	private UILabel m_galleryLabel;

	private PCAssetValues m_pcAssetValues;

	/// <summary>
	/// Set only for tall "_vertical" images; Update moves Y instead of X.
	/// </summary>
	private bool m_doScrollHorizontal;

	/// <summary>
	/// Set only for "_vertical" images; Update moves Y when horizontal scrolling is off.
	/// </summary>
	private bool m_doScrollVertical;

	/// <summary>
	/// False for the first pass; each completed pass flips it so the pan runs back the other way.
	/// </summary>
	private bool m_reversed;

	private int m_currentScreenshotIndex;

	private float m_timePassed;

	private float m_scrollStart;

	private float m_scrollEnd;

	/// <summary>
	/// Distance covered while speeding up; Update reuses it as the braking distance, so the
	/// slow-down starts that far before the end.
	/// </summary>
	private float m_scrolledAmountDuringAcceleration;

	private float m_totalScrolledAmount;

	private float m_decelerationTime;

	public override bool Enabled
	{
		// The base back button is hidden in every case; the gallery uses its own top back button
		// instead.
		set
		{
			base.Enabled = value;
			// Without asset values none of the widgets exist, so only the base state changes.
			if (m_pcAssetValues == null)
			{
				EnableBackButton(false);
				return;
			}
			m_topBackButton.Enabled = value;
			m_backgroundLabel.Enabled = value;
			m_screenshotLabel.Enabled = value;
			m_borderLabel.Enabled = value;
			// The logo is only created when the asset values supply one.
			if (m_galleryLabel != null)
			{
				m_galleryLabel.Enabled = value;
			}
			m_galleryNextButton.Enabled = value;
			m_galleryBackButton.Enabled = value;
			m_nextLabel.Enabled = value;
			m_backLabel.Enabled = value;
			EnableBackButton(false);
		}
	}

	public GalleryMenu(MenuController menuController, Menu parentMenu)
		: base(menuController, parentMenu, LocalizedStringID.Gallery_Text)
	{
		base.EnableBackButton(false);
		ManagedTextureID backBorder = ManagedTextureID.PcBorder;
		m_pcAssetValues = LevelBase.TheLevelBase.GameTuningValues.PCAssetValues.GetComponent<PCAssetValues>();
		AudioClip galleryButtonSound = menuController.MenuTuningValues.MainMenuGalleryButtonSound;
		float galleryButtonSoundVolume = menuController.MenuTuningValues.MainMenuGalleryButtonSoundVolume;
		// Leaving here keeps every widget null; Enabled, Destroy and Update all test this same
		// field before touching them.
		if (m_pcAssetValues == null)
		{
			return;
		}
		m_currentScreenshotIndex = 0;
		m_doScrollHorizontal = false;
		m_doScrollVertical = false;
		m_backgroundLabel = new UILabel(0f, 0f, 90f, ManagedTextureID.Black, menuController.UIManager);
		m_backgroundLabel.Enabled = true;
		m_backgroundLabel.ScreenPositioningX = true;
		m_backgroundLabel.ScreenPositioningY = true;
		m_backgroundLabel.ScreenScalingX = true;
		m_backgroundLabel.ScreenScalingY = true;
		m_backgroundLabel.SetSize((int)Screen.width, (int)Screen.height);
		m_borderLabel = new UILabel(0f, 0f, 88f, backBorder, menuController.UIManager);
		m_borderLabel.Enabled = true;
		m_borderLabel.Origin = OriginType.BottomLeft;
		m_borderLabel.ScreenPositioningX = true;
		m_borderLabel.ScreenPositioningY = true;
		m_borderLabel.ScreenScalingX = true;
		// The border spans the full screen width but keeps its own texture height.
		m_borderLabel.SetSize((float)Screen.width, m_borderLabel.Height);
		if (m_pcAssetValues.GalleryTotalWarLogo != null)
		{
			m_galleryLabel = new UILabel(0f, 0f, 87f, m_pcAssetValues.GalleryTotalWarLogo, true, menuController.UIManager);
			m_galleryLabel.Enabled = true;
			m_galleryLabel.Origin = OriginType.BottomLeft;
			m_galleryLabel.ScreenPositioningX = true;
			m_galleryLabel.ScreenPositioningY = true;
		}
		m_topBackButton = new UIButton(0f, 0f, 70f, ManagedTextureID.mapBack, false, menuController.UIManager);
		m_topBackButton.Origin = OriginType.TopLeft;
		m_topBackButton.Enabled = true;
		m_topBackButton.ClickedSound = menuController.MenuTuningValues.BackToMainMenuButtonSound;
		m_topBackButton.ClickedSoundVolume = menuController.MenuTuningValues.BackToMainMenuButtonSoundVolume;
		m_topBackButton.OnClicked += OnBackButtonClicked;
		m_topBackButton.X = 8f;
		// Centres the button vertically inside the 98-unit band at the top.
		m_topBackButton.Y = Mathf.RoundToInt((98f - m_backButton.Height) * 0.5f);
		m_nextLabel = new UILabel(0f, 0f, 87f, ManagedTextureID.pc_gallery_next, menuController.UIManager);
		m_nextLabel.Enabled = true;
		m_nextLabel.Active = false;
		m_nextLabel.DarkenWhenInactive = true;
		m_nextLabel.Origin = OriginType.TopRight;
		m_nextLabel.ScreenPositioningX = true;
		m_nextLabel.ScreenPositioningY = true;
		m_nextLabel.SetScreenCentrePosition();
		m_nextLabel.X = 0f;
		// Each side button is twice the arrow label's width and runs from below the top band down
		// to the border.
		m_galleryNextButton = new UIButton(0f, 98f, 86f, (int)m_nextLabel.Width * 2, (int)(menuController.UIManager.UIHeight - m_borderLabel.Height - 98f), menuController.UIManager);
		m_galleryNextButton.Enabled = true;
		m_galleryNextButton.Origin = OriginType.TopRight;
		m_galleryNextButton.ScreenPositioningX = true;
		m_galleryNextButton.ScreenPositioningY = true;
		m_galleryNextButton.ClickedSound = galleryButtonSound;
		m_galleryNextButton.ClickedSoundVolume = galleryButtonSoundVolume;
		m_galleryNextButton.OnClicked += OnGalleryNextClicked;
		m_backLabel = new UILabel(0f, 0f, 87f, ManagedTextureID.pc_gallery_next, menuController.UIManager, true);
		m_backLabel.Enabled = true;
		m_backLabel.Active = false;
		m_backLabel.DarkenWhenInactive = true;
		m_backLabel.Origin = OriginType.TopLeft;
		m_backLabel.ScreenPositioningX = true;
		m_backLabel.ScreenPositioningY = true;
		m_backLabel.SetScreenCentrePosition();
		m_backLabel.X = 0f;
		m_galleryBackButton = new UIButton(0f, 98f, 86f, (int)m_nextLabel.Width * 2, (int)(menuController.UIManager.UIHeight - m_borderLabel.Height - 98f), menuController.UIManager);
		m_galleryBackButton.Enabled = true;
		m_galleryBackButton.Origin = OriginType.TopLeft;
		m_galleryBackButton.ScreenPositioningX = true;
		m_galleryBackButton.ScreenPositioningY = true;
		m_galleryBackButton.ClickedSound = galleryButtonSound;
		m_galleryBackButton.ClickedSoundVolume = galleryButtonSoundVolume;
		m_galleryBackButton.OnClicked += OnGalleryBackClicked;
		// Builds the first screenshot only after the border exists, because the layout reads the
		// border height.
		CreateNewScreenshot();
	}

	public override Menu Copy()
	{
		// The copy starts hidden and builds its own fresh set of widgets.
		return new GalleryMenu(MenuController, Parent)
		{
			Enabled = false
		};
	}

	public override void Destroy()
	{
		if (m_pcAssetValues == null)
		{
			base.Destroy();
			return;
		}
		m_topBackButton.Destroy();
		m_topBackButton = null;
		m_backgroundLabel.Destroy();
		m_backgroundLabel = null;
		m_screenshotLabel.Destroy();
		m_screenshotLabel = null;
		m_borderLabel.Destroy();
		m_borderLabel = null;
		if (m_galleryLabel != null)
		{
			m_galleryLabel.Destroy();
			m_galleryLabel = null;
		}
		m_galleryNextButton.Destroy();
		m_galleryNextButton = null;
		m_galleryBackButton.Destroy();
		m_galleryBackButton = null;
		m_nextLabel.Destroy();
		m_nextLabel = null;
		m_backLabel.Destroy();
		m_backLabel = null;
		m_pcAssetValues = null;
		base.Destroy();
	}

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
		if (m_pcAssetValues == null)
		{
			return;
		}
		// Any frame time other than exactly 10000 is capped at 0.1 seconds, so a long stall cannot
		// jump the pan forward.
		m_timePassed += (deltaTime == 10000f) ? deltaTime : Mathf.Min(0.1f, deltaTime);
		if (m_timePassed >= m_pcAssetValues.GalleryScrollDelay)
		{
			// Pan timing starts only after GalleryScrollDelay. Progress then runs from 0 to 1 over
			// GalleryScrollAcceleration seconds. For example, with a delay of 1, acceleration of 2
			// and speed of 4, a time of 2 gives progress 0.5 and a step of 2.
			float scrollDistance = Mathf.Abs(m_scrollEnd - m_scrollStart);
			float progress = (m_timePassed - m_pcAssetValues.GalleryScrollDelay) * (1f / m_pcAssetValues.GalleryScrollAcceleration);
			float step = Mathf.Lerp(0f, m_pcAssetValues.GalleryScrollSpeed, progress);
			// While accelerating, the steps are summed so the same distance can be kept for
			// braking.
			if (progress <= 1f)
			{
				m_scrolledAmountDuringAcceleration += step;
			}
			else if (m_totalScrolledAmount > scrollDistance - m_scrolledAmountDuringAcceleration)
			{
				m_decelerationTime += (deltaTime == 10000f) ? deltaTime : Mathf.Min(0.1f, deltaTime);
				progress = m_decelerationTime * (1f / m_pcAssetValues.GalleryScrollAcceleration);
				step = Mathf.Lerp(m_pcAssetValues.GalleryScrollSpeed, 0f, progress);
			}
			m_totalScrolledAmount += step;
			if (m_doScrollHorizontal)
			{
				// Forward passes move left and backward passes move right, each clamped so the
				// label never passes m_scrollEnd.
				m_screenshotLabel.X = m_reversed ? Mathf.Min(m_scrollEnd, m_screenshotLabel.X + step) : Mathf.Max(m_scrollEnd, m_screenshotLabel.X - step);
			}
			else if (m_doScrollVertical)
			{
				m_screenshotLabel.Y = m_reversed ? Mathf.Max(m_scrollEnd, m_screenshotLabel.Y - step) : Mathf.Min(m_scrollEnd, m_screenshotLabel.Y + step);
			}
			// A zero step means braking has finished. The counters reset, the old start becomes
			// the new target, and the current position becomes the new start, so the next pass
			// pans back after the same delay.
			if (step <= 0f)
			{
				m_timePassed = 0f;
				m_totalScrolledAmount = 0f;
				m_scrolledAmountDuringAcceleration = 0f;
				m_decelerationTime = 0f;
				m_scrollEnd = m_scrollStart;
				m_scrollStart = m_doScrollHorizontal ? m_screenshotLabel.X : m_screenshotLabel.Y;
				m_reversed = !m_reversed;
			}
		}
		// Each arrow brightens while the mouse is over its edge strip.
		m_nextLabel.Active = Input.mousePosition.x >= Screen.width - m_galleryNextButton.Width;
		m_backLabel.Active = Input.mousePosition.x <= m_galleryBackButton.Width;
	}

	private void OnGalleryNextClicked(UIElement element, Vector2 position)
	{
		m_currentScreenshotIndex++;
		// Wraps around. With five screenshots, index 4 moves to 0.
		if (m_currentScreenshotIndex >= m_pcAssetValues.GalleryScreenshots.Length)
		{
			m_currentScreenshotIndex = 0;
		}
		CreateNewScreenshot();
	}

	private void OnGalleryBackClicked(UIElement element, Vector2 position)
	{
		m_currentScreenshotIndex--;
		// Wraps around. With five screenshots, index 0 moves to 4.
		if (m_currentScreenshotIndex < 0)
		{
			m_currentScreenshotIndex = m_pcAssetValues.GalleryScreenshots.Length - 1;
		}
		CreateNewScreenshot();
	}

	private void CreateNewScreenshot()
	{
		// Replacing an image also clears all pan state, so the new image waits out the full delay
		// before it moves.
		if (m_screenshotLabel != null)
		{
			m_screenshotLabel.Destroy();
			m_screenshotLabel = null;
			m_doScrollVertical = false;
			m_doScrollHorizontal = false;
			m_reversed = false;
			m_decelerationTime = 0f;
			m_timePassed = 0f;
			m_scrollEnd = 0f;
			m_scrollStart = 0f;
			m_scrolledAmountDuringAcceleration = 0f;
			m_totalScrolledAmount = 0f;
		}
		Vector2 position;
		Vector2 size;
		float scale;
		float topOffset = 98f * MenuController.UIManager.UIScale;
		float borderHeight = m_borderLabel.Height * MenuController.UIManager.UIScale;
		// Screen-space height between the scaled top band and the scaled border.
		float availableHeight = Screen.height - topOffset - borderHeight;
		Texture screenshot = m_pcAssetValues.GalleryScreenshots[m_currentScreenshotIndex];
		// The texture name decides the layout. Tall images fit the width and pan vertically, wide
		// images fit the height and pan sideways, and all others are fitted inside the available
		// area.
		if (screenshot.name.Contains("_vertical"))
		{
			// Only shrinks the image, never enlarges it, to match the screen width; the image is
			// centred horizontally.
			scale = Mathf.Min(1f, (float)Screen.width / (float)screenshot.width);
			size = new Vector2(screenshot.width, screenshot.height) * scale;
			position = new Vector2(Screen.width * 0.5f - screenshot.width * scale * 0.5f, Screen.height - topOffset + borderHeight - size.y);
			m_doScrollVertical = true;
			m_scrollStart = position.y;
			m_scrollEnd = topOffset;
		}
		else if (screenshot.name.Contains("_horizontal"))
		{
			// Fits to the available height. For example, with a height of 800, a 2000×1000 image
			// becomes 1600×800; on a 1280-wide screen that leaves no spare width, so it pans from
			// 0 to -320.
			scale = availableHeight / screenshot.height;
			size = new Vector2(screenshot.width, screenshot.height) * scale;
			float spareWidth = Mathf.Max(0f, Screen.width - size.x);
			position = new Vector2(spareWidth * 0.5f, topOffset);
			// Panning happens only when the scaled image is at least as wide as the screen.
			m_doScrollHorizontal = position.x <= 0f;
			m_scrollStart = position.x;
			m_scrollEnd = Screen.width - size.x;
		}
		else
		{
			scale = availableHeight / screenshot.height;
			size = new Vector2(screenshot.width, screenshot.height) * scale;
			float top = topOffset;
			// An image still too wide is shrunk to the screen width and centred in the spare
			// height.
			if (size.x > Screen.width)
			{
				scale = Screen.width / size.x;
				size *= scale;
				top += (availableHeight - size.y) * 0.5f;
			}
			float spareWidth = Mathf.Max(0f, Screen.width - size.x);
			position = new Vector2(spareWidth * 0.5f, top);
			// Limits are recorded but no scroll flag is set, so Update leaves this layout in
			// place.
			m_scrollStart = position.x;
			m_scrollEnd = Screen.width - size.x;
		}
		m_screenshotLabel = new UILabel(position.x, position.y, 89f, screenshot, false, MenuController.UIManager);
		m_screenshotLabel.Enabled = true;
		m_screenshotLabel.Origin = OriginType.TopLeft;
		m_screenshotLabel.ScreenPositioningX = true;
		m_screenshotLabel.ScreenPositioningY = true;
		m_screenshotLabel.ScreenScalingX = true;
		m_screenshotLabel.ScreenScalingY = true;
		m_screenshotLabel.SetSize(size);
	}
}
