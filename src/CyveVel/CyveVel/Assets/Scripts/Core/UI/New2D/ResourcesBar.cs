using UnityEngine;

/// <summary>
/// Bar that displays the current level of resources the player has.
/// </summary>
public class ResourcesBar
{
    /// <summary>
    /// Internal class used to store association between a resource
    /// and the UI element representing it.
    /// </summary>
    private class ResourceInfo
    {
        /// <summary>
        /// ResourceType of resource.
        /// </summary>
        public ResourceType ResourceType;

        /// <summary>
        /// UILabel giving number of resource.
        /// </summary>
        public UILabel Label;

        /// <summary>
        /// Background ID of resource label.
        /// </summary>
        public ManagedTextureID LabelBackgroundID;

        /// <summary>
        /// Background ID of resource label when the resource is boosted.
        /// </summary>
        public ManagedTextureID LabelBoostedBackgroundID;
    }

    /// <summary>
    /// Width of the text area in each resource slot.
    /// </summary>
    private const int ResourceDisplayWidth = 46;

    /// <summary>
    /// The distance between centres of bar slots.
    /// </summary>
    public const int SlotWidth = 94;
    
    /// <summary>
    /// Background label that contains all slots.
    /// </summary>
    private readonly UILabel m_backgroundLabel;

    /// <summary>
    /// UI elements representing resources.
    /// </summary>
    private readonly ResourceInfo[] m_resourceInfos;

    /// <summary>
    /// This is the text colour for the resource types passed to HightlightResourceTypes.
    /// </summary>
    private static readonly Color m_hiliteColour = new Color(60 / 255f, 50 / 255f, 1f);

    /// <summary>
    /// Both fields start at the enum's default value, so a resource type equal to that value is
    /// highlighted until HightlightResourceTypes is called.
    /// </summary>
    private ResourceType m_highlightedResourceType1;
    private ResourceType m_highlightedResourceType2;

    /// <summary>
    /// The set height of this object.
    /// </summary>
    public int Height
    {
        get
        {
            // The texture height is read from the UI manager on every access.
            return Level.TheLevel.UIManager.GetTextureHeight(ManagedTextureID.TopBar);
        }
    }

    /// <summary>
    /// Whether the resources bar is enabled.
    /// </summary>
    public bool Enabled
    {
        get
        {
            return m_backgroundLabel.Enabled;
        }

        set
        {
            m_backgroundLabel.Enabled = value;

            foreach (ResourceInfo resourceInfo in m_resourceInfos)
            {
                resourceInfo.Label.Enabled = value;
            }
        }
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="uiGroupMask">UI group mask of the bar.</param>
    public ResourcesBar(uint uiGroupMask)
    {
        int barWidth = Level.TheLevel.UIManager.GetTextureWidth(ManagedTextureID.TopBar);

        // The bar is centred horizontally. For example, CentreX 640 and a bar width of 400 give a
        // left edge at 240.
        float x = Level.TheLevel.UIManager.CentreX - 0.5f * barWidth;

        m_backgroundLabel = new UILabel(x, 0, 70f, ManagedTextureID.TopBar, Level.TheLevel.UIManager)
        {                              
            Origin = OriginType.TopLeft,
            UIGroupMask = uiGroupMask
        };

        // The first slot is inset 5 from the bar's left edge.
        x += 5;

        // Array order sets the slots from left to right. Slot i starts at barLeft + 5 + 94 * i.
        m_resourceInfos = new ResourceInfo[]
        {
            new ResourceInfo()
            {
                ResourceType = ResourceType.Gold,
                LabelBackgroundID = ManagedTextureID.BoostCoinBlank,
                LabelBoostedBackgroundID = ManagedTextureID.BoostCoin
            },            
            new ResourceInfo()
            {
                ResourceType = ResourceType.Iron,
                LabelBackgroundID = ManagedTextureID.BoostIronBlank,
                LabelBoostedBackgroundID = ManagedTextureID.BoostIron
            },            
            new ResourceInfo()
            {
                ResourceType = ResourceType.Wood,
                LabelBackgroundID = ManagedTextureID.BoostWoodBlank,
                LabelBoostedBackgroundID = ManagedTextureID.BoostWood
            },            
            new ResourceInfo()
            {
                ResourceType = ResourceType.Honour,
                LabelBackgroundID = ManagedTextureID.BoostHonourBlank,
                LabelBoostedBackgroundID = ManagedTextureID.BoostHonour
            }
        };

        foreach (ResourceInfo info in m_resourceInfos)
        {           
            // This centres each slot background vertically in the bar. A bar 60 high with a
            // background 40 high gives an offset of 10.
            int resourceLabelYOffset = Mathf.RoundToInt((Level.TheLevel.UIManager.GetTextureHeight(ManagedTextureID.TopBar) - Level.TheLevel.UIManager.GetTextureHeight(info.LabelBackgroundID)) * 0.5f);

			// Text sits 44 in and 5 down, 46 wide, and 6 shorter than the slot background.
			info.Label = new UILabel ( x, resourceLabelYOffset, 69f, info.LabelBackgroundID, Level.TheLevel.UIManager ) 
			{
                        Origin = OriginType.TopLeft,
						TextSkin = UISkins.SmallSkin,
						TextRect = new Rect ( 44, 5, ResourceDisplayWidth, Level.TheLevel.UIManager.GetTextureHeight( info.LabelBackgroundID ) - 6 ), 
						TextAnchor = TextAnchor.MiddleCenter,
                        UIGroupMask = uiGroupMask
			};

			x += SlotWidth;
        }
    }

    /// <summary>
    /// Draws a GUI view of the resource slots.
    /// </summary>
    public void DrawGUI(float[] resourceAmounts, bool[] isBoosted)
    {
        // Multiplayer bar is not drawn.
        if (!Level.TheLevel.Multiplayer)
        {
            // Both arrays are indexed by the int value of ResourceType, so they must be long
            // enough for every displayed type.
            foreach (ResourceInfo info in m_resourceInfos)
            {
                info.Label.BackgroundTextureID = (isBoosted[(int)info.ResourceType] ? info.LabelBoostedBackgroundID : info.LabelBackgroundID);
                // The cast truncates toward zero, so 12.9 shows as "12".
                info.Label.Text = ((int)resourceAmounts[(int)info.ResourceType]).ToString();
                info.Label.TextColour = (info.ResourceType == m_highlightedResourceType1 || info.ResourceType == m_highlightedResourceType2) ? m_hiliteColour : Level.DefaultTextColour;
            }
        }
    }

    /// <summary>
    /// Passing the same type twice highlights just that one resource.
    /// </summary>
    public void HightlightResourceTypes(ResourceType resourceType1, ResourceType resourceType2)
    {
        m_highlightedResourceType1 = resourceType1;
        m_highlightedResourceType2 = resourceType2;
    }

    /// <summary>
    /// Get screen position of slot for the given <paramref name="resourceType"/>.
    /// </summary>
    /// <param name="resourceType">Resource to get screen position of.</param>
    /// <returns>Screen position of resource slot.</returns>
    public Vector2 GetResourceSlotScreenPosition(ResourceType resourceType)
    {
        foreach (ResourceInfo info in m_resourceInfos)
        {
            if (info.ResourceType == resourceType)
            {
                return info.Label.ScreenPosition;
            }
        }

        // Vector2.zero is returned for a type that has no slot.
        return Vector2.zero;
    }
}
