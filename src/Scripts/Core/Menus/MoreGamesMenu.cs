/*
 * Shows a fixed set of seven link entries as a vertically scrolling list, and opens an entry's URL
 * when it is tapped. Each entry is a draggable background carrying a title, plus an icon and a
 * description label that are repositioned whenever the background's Y is set. Dragging any entry
 * moves the shared scroll offset. Releasing the drag hands its last per-move speed to Update,
 * where that speed and the mouse wheel keep scrolling with damping. Scrolling only happens when
 * the stacked entries are at least as tall as the UI, and positions wrap so that entries leaving
 * one end reappear at the other.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoreGamesMenu : Menu
{
	/// <summary>
	/// Static content for one entry, kept so a click on the entry's background can be looked up and
	/// its Url opened.
	/// </summary>
	private class ListEntryDetails
	{
		public ManagedTextureID Texture { get; private set; }

		public string Title { get; private set; }

		public string Description { get; private set; }

		public string Url { get; private set; }

		public ListEntryDetails(ManagedTextureID texture, string title, string description, string url)
		{
			Texture = texture;
			Title = title;
			Description = description;
			Url = url;
		}
	}

	/// <summary>
	/// The UI elements of one on-screen entry. The background owns the title text and receives all
	/// input, while the icon and description labels are only placed relative to it.
	/// </summary>
	private class ListEntry
	{
		private const int IconMargin = 6;

		private const int TitleHeight = 46;

		private readonly UILabel m_icon;

		private readonly UILabel m_description;

		private readonly UIDraggable m_background;

		public bool Enabled
		{
			// The chained assignments set the description, the icon and the background all to the
			// same value.
			set
			{
				UIDraggable background = m_background;
				bool active = (m_description.Enabled = value);
				active = (m_icon.Enabled = active);
				background.Enabled = active;
			}
		}

		public float Y
		{
			// Setting Y lays out the whole entry. The icon is 6 in from the left and centred
			// vertically in the background. The description sits 6 to the right of the icon and 46
			// below the top, which leaves room for the title row.
			set
			{
				m_background.Y = value;
				m_icon.X = m_background.X + 6f;
				m_icon.Y = m_background.Y + (m_background.Height - m_icon.Height) * 0.5f;
				m_description.X = m_icon.X + m_icon.Width + 6f;
				m_description.Y = m_background.Y + 46f;
			}
		}

		public UIElement BackgroundElement => m_background;

		public ListEntry(float xMax, ManagedTextureID texture, string title, string text, UIButton.Clicked onClicked, UIDraggable.DragStarted onDragStart, UIDraggable.Moved onMoved, UIDraggable.DragFinished onDragFinish)
		{
			UIManager uiManager = LevelBase.TheLevelBase.UIManager;
			// The text column starts after the width of one fixed icon texture plus 12, which is
			// two 6-unit margins, so titles and descriptions line up no matter which icon an entry
			// shows.
			int textLeft = uiManager.GetTextureWidth(ManagedTextureID.chuchu_icon) + 12;
			m_background = new UIDraggable(0f, 0f, 70f, ManagedTextureID.entryBackground, uiManager, onMoved);
			m_background.Origin = OriginType.TopLeft;
			m_background.Text = title;
			m_background.TextAnchor = TextAnchor.UpperLeft;
			m_background.TextSkin = UISkins.ChineseRocksNormal;
			m_background.TextColour = Color.white;
			m_background.Enabled = true;
			m_background.SetSize(uiManager.UIWidth, 170f);
			m_background.TextRect = new Rect(textLeft, 6f, Mathf.RoundToInt(xMax - (float)textLeft), 40f);
			m_background.OnClicked += onClicked;
			m_background.OnDragStarted += onDragStart;
			m_background.OnDragFinished += onDragFinish;
			m_icon = new UILabel(0f, 0f, 69f, texture, uiManager);
			m_icon.Origin = OriginType.TopLeft;
			m_icon.Enabled = true;
			// The description fills the background below the 46-high title area, less a 6 bottom
			// margin. With a 170-high background, that gives a height of 118.
			m_description = new UILabel(0f, 0f, 69f, Mathf.RoundToInt(xMax - (float)textLeft), Mathf.RoundToInt(m_background.Height - 46f - 6f), uiManager);
			m_description.Origin = OriginType.TopLeft;
			m_description.Text = text;
			m_description.TextAnchor = TextAnchor.UpperLeft;
			m_description.TextSkin = UISkins.SmallSkin;
			m_description.TextColour = Color.white;
			m_description.Enabled = true;
			m_description.TextRect = new Rect(0f, 0f, m_description.Width, m_description.Height);
		}

		public void Destroy()
		{
			m_background.Destroy();
			m_icon.Destroy();
			m_description.Destroy();
		}

		public void Update()
		{
			// The icon and description are hidden while their background is being dragged and
			// return once the drag ends.
			m_icon.Active = (m_description.Active = !m_background.Dragged);
		}
	}

	private const float ScrollDampening = 0.15f;

	private const int EntrySpacing = 13;

	private float m_startPos;

	private float m_dragDelta;

	private float m_startScrollOffset;

	private float m_scrollOffset;

	private float m_dragOffset;

	private float m_lastDragVelocity;

	private float m_scrollVelocity;

	/// <summary>
	/// Each element becomes one list entry, in this order, so the array length sets the entry count
	/// used for the total height.
	/// </summary>
	private static readonly ListEntryDetails[] ms_entryDetails = new ListEntryDetails[7]
	{
		new ListEntryDetails(ManagedTextureID.football_icon, "Football Manager Handheld 2012", "Football Manager Handheld 2012 is designed specifically for iOS devices and allows you to take control of the greatest job on earth.", "http://itunes.apple.com/gb/app/football-manager-handheld/id439656770?mt=8"),
		new ListEntryDetails(ManagedTextureID.kingdom_icon, "Kingdom Conquest", "Reclaim the throne of El Dor by forming alliances with other players to gain control of the 7 towers in Magna, the Land of Monsters.", "http://itunes.apple.com/gb/app/kingdomconquest/id384877854?mt=8"),
		new ListEntryDetails(ManagedTextureID.sonic_icon, "Sonic The Hedgehog 4 Episode I", "The sequel fans have waited 16 years for is finally here - Sonic The Hedgehog 4 Episode I!", "http://itunes.apple.com/us/app/sonic-the-hedgehog-4-episode-i/id392788790?mt=8"),
		new ListEntryDetails(ManagedTextureID.allstars_icon, "Sonic and DORBETOR all Stars Racing", "Your favourite DORBETOR characters come together to battle it out in an adrenaline-fueled race to the finish line!", "http://itunes.apple.com/us/app/sonic-dorbetor-all-stars-racing/id429208823?mt=8"),
		new ListEntryDetails(ManagedTextureID.sonicCD_icon, "Sonic CD", "It's time to usher the past into the future in this enhanced recreation of sonic CD!", "http://itunes.apple.com/us/app/sonic-cd/id454316134?mt=8"),
		new ListEntryDetails(ManagedTextureID.chuchu_icon, "ChuChu Rocket", "The cult-classic Dreamcast puzzle game is back with over 500 puzzles and frantic 1 to 4 player multiplayer action.", "http://itunes.apple.com/us/app/chuchu-rocket!/id392785292?mt=8"),
		new ListEntryDetails(ManagedTextureID.streets, "Streets of Rage", "Choose either Axel, Adam or Blaze as you battle through 8 fist-pounding levels!", "http://itunes.apple.com/us/app/streets-of-rage/id320540355?mt=8")
	};

	private readonly List<ListEntry> m_listEntries = new List<ListEntry>();

	/// <summary>
	/// Maps each entry's background element, which is the sender passed to click callbacks, to the
	/// details that hold its URL.
	/// </summary>
	private readonly Dictionary<UIElement, ListEntryDetails> m_dictionaryEntries = new Dictionary<UIElement, ListEntryDetails>();

	private readonly float m_entryHeight;

	private readonly float m_entriesTotalHeight;

	private readonly float m_entriesYStart;

	private readonly float m_entriesYEnd;

	public override bool Enabled
	{
		set
		{
			base.Enabled = value;
			foreach (ListEntry listEntry in m_listEntries)
			{
				listEntry.Enabled = value;
			}
			EnableBackButton(value);
		}
	}

	public MoreGamesMenu(MenuController menuController, Menu parentMenu)
		: base(menuController, parentMenu, LocalizedStringID.None)
	{
		m_scrollOffset = 0f;
		menuController.UIManager.GetTextureHeight(ManagedTextureID.entryBackground);
		foreach (ListEntryDetails entryDetails in ms_entryDetails)
		{
			// The text width limit is the UI width left over to the right of the back button.
			CreateListEntry(base.MenuController.UIManager.UIWidth - m_backButton.X - m_backButton.Width, entryDetails);
		}
		// Every entry shares this height, so it is read from the first entry. That requires
		// ms_entryDetails to be non-empty.
		m_entryHeight = m_listEntries[0].BackgroundElement.Height;
		// The spacing appears between entries but not after the last one. With 7 entries 170 high,
		// the total is 7 × 183 − 13 = 1268.
		m_entriesTotalHeight = (float)ms_entryDetails.Length * (m_entryHeight + 13f) - 13f;
		m_entriesYStart = 0f;
		m_entriesYEnd = m_entriesYStart + m_entriesTotalHeight;
		PositionEntries();
	}

	public override void Destroy()
	{
		foreach (ListEntry listEntry in m_listEntries)
		{
			listEntry.Destroy();
		}
		m_listEntries.Clear();
		base.Destroy();
	}

	public override Menu Copy()
	{
		// A fresh instance with the same controller and parent, started disabled.
		Menu result = new MoreGamesMenu(base.MenuController, Parent);
		result.Enabled = false;
		return result;
	}

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
		// A list shorter than the screen never scrolls, and its entries are not repositioned here.
		if (m_entriesTotalHeight >= (float)base.MenuController.UIManager.UIHeight)
		{
			// The carried-over velocity loses 15% on each call, and mouse-wheel input adds to it.
			m_scrollVelocity = Mathf.Lerp(m_scrollVelocity, 0f, 0.15f);
			m_scrollVelocity += Input.GetAxis("Mouse ScrollWheel") * 50f;
			// The offset is clamped between zero and minus the overflow. For example, 1268 of
			// entries on a 640-high UI gives the range −628 to 0.
			m_scrollOffset = Mathf.Clamp(m_scrollOffset + m_scrollVelocity, 0f - (m_entriesTotalHeight - m_entriesYStart - (float)base.MenuController.UIManager.UIHeight), m_entriesYStart);
			foreach (ListEntry listEntry in m_listEntries)
			{
				listEntry.Update();
			}
			PositionEntries();
		}
	}

	/// <summary>
	/// Each entry is placed at its slot plus the scroll offset. An entry more than one entry height
	/// above the start moves down by the total height, and one past the end moves up by it. For
	/// example, with 183 per slot, an offset of −200 and a total of 1268, entry 0 at −200 falls
	/// below −170 and wraps to 1068, while entry 1 stays at −17.
	/// </summary>
	private List<float> EntryYPositions()
	{
		List<float> positions = new List<float>();
		for (int i = 0; i < m_listEntries.Count; i++)
		{
			float y = m_entriesYStart + m_scrollOffset + (m_entryHeight + 13f) * (float)i;
			if (y < m_entriesYStart - m_entryHeight)
			{
				y += m_entriesTotalHeight;
			}
			else if (y > m_entriesYEnd)
			{
				y -= m_entriesTotalHeight;
			}
			positions.Add(y);
		}
		return positions;
	}

	private void PositionEntries()
	{
		List<float> positions = EntryYPositions();
		for (int i = 0; i < m_listEntries.Count; i++)
		{
			ListEntry listEntry = m_listEntries[i];
			// Positions are rounded to whole units before they are applied.
			listEntry.Y = Mathf.RoundToInt(positions[i]);
		}
	}

	private void CreateListEntry(float xMax, ListEntryDetails entryDetails)
	{
		ListEntry listEntry = new ListEntry(xMax, entryDetails.Texture, entryDetails.Title, entryDetails.Description, OnEntryClicked, OnEntryDragStart, OnEntryMoved, OnEntryDragFinish);
		m_listEntries.Add(listEntry);
		m_dictionaryEntries.Add(listEntry.BackgroundElement, entryDetails);
	}

	private void OnEntryClicked(UIElement element, Vector2 position)
	{
		Application.OpenURL(m_dictionaryEntries[element].Url);
	}

	private void OnEntryMoved(UIElement element, Vector2 fingerPos)
	{
		if (m_entriesTotalHeight >= (float)base.MenuController.UIManager.UIHeight)
		{
			float uiScale = LevelBase.TheLevelBase.UIManager.UIScale;
			float dragDelta = m_dragDelta;
			// Screen y is flipped to count down from the top of the screen. The distance from the
			// drag start is then divided by UIScale to turn screen pixels into UI units.
			m_dragDelta = (float)(Screen.height - 1) - fingerPos.y - m_startPos;
			m_dragDelta /= uiScale;
			// The change since the previous move event is kept as a velocity for the release.
			m_lastDragVelocity = m_dragDelta - dragDelta;
			// The offset is set from the drag start and is not clamped here; the next Update
			// clamps it.
			m_scrollOffset = m_startScrollOffset + m_dragDelta;
			PositionEntries();
		}
	}

	private void OnEntryDragStart(UIElement element, Vector2 fingerPos)
	{
		if (m_entriesTotalHeight >= (float)base.MenuController.UIManager.UIHeight)
		{
			m_startPos = (float)(Screen.height - 1) - fingerPos.y;
			m_startScrollOffset = m_scrollOffset;
			// Any coasting from an earlier release stops as soon as a new drag begins.
			m_scrollVelocity = (m_lastDragVelocity = 0f);
		}
	}

	private void OnEntryDragFinish(UIElement element, Vector2 position)
	{
		// The speed of the last move carries on after release and then decays in Update.
		m_scrollVelocity = m_lastDragVelocity;
	}
}
