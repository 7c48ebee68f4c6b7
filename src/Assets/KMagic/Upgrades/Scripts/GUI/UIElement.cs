using UnityEngine;

/// <summary>
/// A rectangular element of the UI, optionally drawn with a background image. Base of labels, buttons and the menus' parts.
/// </summary>
/// <remarks>
/// The position is measured from the corner of the UI window given by the origin to the element's nearest corner, in UI
/// units (pixels divided by the UI scale) unless the element is screen positioned; the size is in UI units unless the
/// element is screen scaled. Every element registers itself with its UIManager, which draws its text, gives it the input
/// events and enables it according to its UI group mask.
/// </remarks>
public class UIElement
{
    protected readonly UIManager m_uiManager;
    protected Sprite m_backgroundSprite;
    protected float m_width;
    protected float m_height;

    private float m_x;
    private float m_y;
    private float m_depth;
    private OriginType m_origin = OriginType.BottomLeft;
    private bool m_enabled = false;
    private bool m_render = true;
    private uint m_uiGroupMask = 0;
    private Color m_colour = Color.white;
    private float m_rotation;
    private bool m_xFlipped;
    private bool m_yFlipped;
    private bool m_screenPositioningX;
    private bool m_screenPositioningY;
    private bool m_screenScalingX;
    private bool m_screenScalingY;
    private ManagedTextureID m_backgroundTextureID = ManagedTextureID.None;
    private Transform m_mesh;

    #region Construction

    protected UIElement(float x, float y, float depth, ManagedTextureID backgroundTextureID, UIManager manager, bool rotated)
        : this(x, y, depth, backgroundTextureID, manager, rotated, false)
    {
    }

    protected UIElement(float x, float y, float depth, ManagedTextureID backgroundTextureID, bool forceTransparent, UIManager manager, bool rotated)
        : this(x, y, depth, backgroundTextureID, manager, rotated, forceTransparent)
    {
    }

    protected UIElement(float x, float y, float depth, ManagedTextureID backgroundTextureID, UIManager manager, bool rotated, bool forceTransparent)
    {
        m_uiManager = manager;
        m_backgroundTextureID = backgroundTextureID;

        // Getting the size also loads the atlas texture the sprite is drawn from
        int width, height;
        manager.GetTextureSize(backgroundTextureID, out width, out height);
        m_backgroundSprite = manager.CreateSprite(backgroundTextureID, depth, rotated, forceTransparent);
        Initialise(x, y, depth, width, height);
    }

    protected UIElement(float x, float y, float depth, Texture texture, UIManager manager, bool rotated, bool forceTransparent)
    {
        m_uiManager = manager;
        m_backgroundSprite = manager.CreateSprite(texture, depth, rotated, forceTransparent);
        Initialise(x, y, depth, texture.width, texture.height);
    }

    /// <summary>
    /// Creates an element without a background image.
    /// </summary>
    protected UIElement(float x, float y, float depth, int width, int height, UIManager manager)
    {
        m_uiManager = manager;
        Initialise(x, y, depth, width, height);
    }

    private void Initialise(float x, float y, float depth, float width, float height)
    {
        m_x = x;
        m_y = y;
        m_depth = depth;
        m_width = width;
        m_height = height;
        UpdateSpritePositions();
        m_uiManager.AddUIElement(this);
    }

    /// <summary>
    /// Removes the element from its UIManager and destroys what it shows.
    /// </summary>
    public virtual void Destroy()
    {
        m_uiManager.RemoveUIElement(this);
        DestroyWithoutRemoving();
    }

    /// <summary>
    /// Destroys what the element shows; used by the UIManager when it clears all its elements at once.
    /// </summary>
    public virtual void DestroyWithoutRemoving()
    {
        if (m_backgroundSprite != null)
        {
            m_backgroundSprite.Destroy();
            m_backgroundSprite = null;
        }
        if (m_mesh != null)
        {
            GameObject.Destroy(m_mesh.gameObject);
            m_mesh = null;
        }
        // A cleared UIManager still lists the element: once destroyed it is neither drawn nor given input
        m_enabled = false;
    }

    #endregion

    #region State

    /// <summary>
    /// An element is only shown and given input while it is enabled and all the UI groups of its mask are enabled.
    /// </summary>
    public virtual bool Enabled
    {
        get { return m_enabled; }
        set
        {
            m_enabled = value;
            m_uiManager.UpdateElementEnabled(this);
        }
    }

    /// <summary>
    /// The UI groups the element belongs to (see UIManager.EnableUIGroup); 0 belongs to none and is never hidden by a group.
    /// </summary>
    public virtual uint UIGroupMask
    {
        get { return m_uiGroupMask; }
        set
        {
            m_uiGroupMask = value;
            m_uiManager.UpdateElementEnabled(this);
        }
    }

    /// <summary>
    /// False keeps an enabled element from being rendered (it still takes input and can be drawn with DrawNow).
    /// </summary>
    public bool Render
    {
        get { return m_render; }
        set
        {
            m_render = value;
            if (m_backgroundSprite != null)
                m_backgroundSprite.Render = value;
        }
    }

    public virtual bool Active { get; set; }

    public virtual bool DarkenWhenInactive { get; set; }

    /// <summary>
    /// Set while the element is dragged by the finger that clicked it down; cleared by the UIManager when that finger is lifted.
    /// </summary>
    public bool Dragged { get; set; }

    public bool HandlesInputEvents { get; set; }

    public AspectsStyleUITooltip Tooltip { get; set; }

    public UIManager.ScaleAxisPriority ScaleAxisPriority { get; set; }

    /// <summary>
    /// Handles an input event that the UIManager gives to the element clicked down.
    /// </summary>
    /// <returns>True if the event is used up.</returns>
    public virtual bool HandleInputEvent(InputEvent inputEvent, FingerID finger)
    {
        return true;
    }

    #endregion

    #region Position and size

    public float X
    {
        get { return m_x; }
        set
        {
            m_x = value;
            UpdateSpritePositions();
        }
    }

    public float Y
    {
        get { return m_y; }
        set
        {
            m_y = value;
            UpdateSpritePositions();
        }
    }

    public Vector2 Position
    {
        get { return new Vector2(m_x, m_y); }
        set
        {
            m_x = value.x;
            m_y = value.y;
            UpdateSpritePositions();
        }
    }

    public float Width
    {
        get { return m_width; }
        set { SetSize(value, m_height); }
    }

    public float Height
    {
        get { return m_height; }
        set { SetSize(m_width, value); }
    }

    public Vector2 HalfSize
    {
        get { return new Vector2(0.5f * m_width, 0.5f * m_height); }
    }

    /// <summary>
    /// Half the size in pixels.
    /// </summary>
    public Vector2 HalfSizeForScreen
    {
        get
        {
            Rect screenRect = ToScreenRect(new Rect(0f, 0f, m_width, m_height));
            return new Vector2(0.5f * screenRect.width, 0.5f * screenRect.height);
        }
    }

    public void SetSize(float width, float height)
    {
        m_width = width;
        m_height = height;
        UpdateSpritePositions();
    }

    public void SetSize(Vector2 size)
    {
        SetSize(size.x, size.y);
    }

    /// <summary>
    /// Resizes the element by the given factor.
    /// </summary>
    public virtual void SetNewSize(float oldSizeFactor)
    {
        SetSize(oldSizeFactor * m_width, oldSizeFactor * m_height);
    }

    /// <summary>
    /// The corner of the UI window (or of the screen when screen positioned) the position is measured from.
    /// </summary>
    public OriginType Origin
    {
        get { return m_origin; }
        set
        {
            m_origin = value;
            UpdateSpritePositions();
        }
    }

    public bool ScreenPositioningX
    {
        get { return m_screenPositioningX; }
        set
        {
            m_screenPositioningX = value;
            if (m_backgroundSprite != null)
                m_backgroundSprite.ScreenPositioningX = value;
            UpdateSpriteTransforms();
        }
    }

    public bool ScreenPositioningY
    {
        get { return m_screenPositioningY; }
        set
        {
            m_screenPositioningY = value;
            if (m_backgroundSprite != null)
                m_backgroundSprite.ScreenPositioningY = value;
            UpdateSpriteTransforms();
        }
    }

    public bool ScreenScalingX
    {
        get { return m_screenScalingX; }
        set
        {
            m_screenScalingX = value;
            if (m_backgroundSprite != null)
                m_backgroundSprite.ScreenScalingX = value;
            UpdateSpriteTransforms();
        }
    }

    public bool ScreenScalingY
    {
        get { return m_screenScalingY; }
        set
        {
            m_screenScalingY = value;
            if (m_backgroundSprite != null)
                m_backgroundSprite.ScreenScalingY = value;
            UpdateSpriteTransforms();
        }
    }

    /// <summary>
    /// The depth orders the elements: a lower depth is in front and gets the input first.
    /// </summary>
    public float Depth
    {
        get { return m_depth; }
        set
        {
            m_uiManager.ElementDepthChange(this, Mathf.RoundToInt(value));
            m_depth = value;
            if (m_backgroundSprite != null)
                m_backgroundSprite.Z = value;
        }
    }

    /// <summary>
    /// The position of the element's bottom left corner in pixels from the bottom left of the screen.
    /// </summary>
    public Vector2 ScreenPosition
    {
        get
        {
            Rect screenRect = ToScreenRect(new Rect(m_x, m_y, m_width, m_height));
            return new Vector2(screenRect.x, screenRect.y);
        }
        set
        {
            Rect screenRect = ToScreenRect(new Rect(m_x, m_y, m_width, m_height));
            float dx = (value.x - screenRect.x) / (m_screenPositioningX ? 1f : m_uiManager.UIScale);
            float dy = (value.y - screenRect.y) / (m_screenPositioningY ? 1f : m_uiManager.UIScale);
            m_x += IsRightOrigin(m_origin) ? -dx : dx;
            m_y += IsTopOrigin(m_origin) ? -dy : dy;
            UpdateSpritePositions();
        }
    }

    /// <summary>
    /// Centres the element on the screen.
    /// </summary>
    public void SetScreenCentrePosition()
    {
        float scale = m_uiManager.UIScale;
        Rect window = m_uiManager.UIWindowRect;
        float areaWidth = m_screenPositioningX ? Screen.width : window.width;
        float areaHeight = m_screenPositioningY ? Screen.height : window.height;
        float width = m_screenPositioningX == m_screenScalingX ? m_width : (m_screenPositioningX ? m_width * scale : m_width / scale);
        float height = m_screenPositioningY == m_screenScalingY ? m_height : (m_screenPositioningY ? m_height * scale : m_height / scale);
        Position = new Vector2(0.5f * (areaWidth - width), 0.5f * (areaHeight - height));
    }

    /// <summary>
    /// The position that centres this element on the other one (both having the same origin).
    /// </summary>
    public Vector2 CentrePosition(UIElement element)
    {
        return element.Position + 0.5f * new Vector2(element.Width - m_width, element.Height - m_height);
    }

    /// <summary>
    /// Converts a rectangle measured from the given origin into one measured from the left top of the UI window (or of
    /// the screen when screen positioned).
    /// </summary>
    public void ToLeftTop(ref Rect rect, OriginType origin)
    {
        if (IsRightOrigin(origin))
            rect.x = (m_screenPositioningX ? Screen.width : m_uiManager.UIWindowRect.width) - rect.x - rect.width;
        if (!IsTopOrigin(origin))
            rect.y = (m_screenPositioningY ? Screen.height : m_uiManager.UIWindowRect.height) - rect.y - rect.height;
    }

    /// <summary>
    /// The element's rectangle measured from the left top of the UI window (or of the screen when screen positioned).
    /// </summary>
    public Rect DisplayRect()
    {
        Rect rect = new Rect(m_x, m_y, m_width, m_height);
        ToLeftTop(ref rect, m_origin);
        return rect;
    }

    public bool UseCustomHitBox { get; set; }

    /// <summary>
    /// The area that takes the clicks when UseCustomHitBox is set, relative to the element's position.
    /// </summary>
    public Rect CustomHitBox { get; set; }

    /// <summary>
    /// Returns true if the screen position (in pixels from the bottom left) is over the element.
    /// </summary>
    public bool Contains(Vector2 position)
    {
        Rect hitBox = UseCustomHitBox
                    ? new Rect(m_x + CustomHitBox.x, m_y + CustomHitBox.y, CustomHitBox.width, CustomHitBox.height)
                    : new Rect(m_x, m_y, m_width, m_height);
        return ToScreenRect(hitBox).Contains(position);
    }

    private static bool IsRightOrigin(OriginType origin)
    {
        return origin == OriginType.BottomRight || origin == OriginType.TopRight;
    }

    private static bool IsTopOrigin(OriginType origin)
    {
        return origin == OriginType.TopLeft || origin == OriginType.TopRight;
    }

    /// <summary>
    /// Converts a rectangle measured like the element's own into pixels from the bottom left of the screen.
    /// </summary>
    private Rect ToScreenRect(Rect rect)
    {
        float scale = m_uiManager.UIScale;
        Rect window = m_uiManager.UIWindowRect;

        float width = m_screenScalingX ? rect.width : rect.width * scale;
        float height = m_screenScalingY ? rect.height : rect.height * scale;
        float x = m_screenPositioningX ? rect.x : rect.x * scale;
        float y = m_screenPositioningY ? rect.y : rect.y * scale;

        float areaX = m_screenPositioningX ? 0f : window.x * scale;
        float areaY = m_screenPositioningY ? 0f : window.y * scale;
        float areaWidth = m_screenPositioningX ? Screen.width : window.width * scale;
        float areaHeight = m_screenPositioningY ? Screen.height : window.height * scale;

        float left = IsRightOrigin(m_origin) ? areaX + areaWidth - x - width : areaX + x;
        float bottom = IsTopOrigin(m_origin) ? areaY + areaHeight - y - height : areaY + y;
        return new Rect(left, bottom, width, height);
    }

    #endregion

    #region Drawing

    /// <summary>
    /// The image drawn as the element's background.
    /// </summary>
    public ManagedTextureID BackgroundTextureID
    {
        get { return m_backgroundTextureID; }
        set
        {
            m_backgroundTextureID = value;
            if (m_backgroundSprite != null)
                m_uiManager.SetSpriteTexture(m_backgroundSprite, value);
        }
    }

    public virtual Color Colour
    {
        get { return m_colour; }
        set
        {
            m_colour = value;
            if (m_backgroundSprite != null)
                m_backgroundSprite.Colour = value;
        }
    }

    public bool XFlipped
    {
        get { return m_xFlipped; }
        set
        {
            m_xFlipped = value;
            if (m_backgroundSprite != null)
                m_backgroundSprite.XFlipped = value;
        }
    }

    public bool YFlipped
    {
        get { return m_yFlipped; }
        set
        {
            m_yFlipped = value;
            if (m_backgroundSprite != null)
                m_backgroundSprite.YFlipped = value;
        }
    }

    /// <summary>
    /// Rotation of the background image in degrees.
    /// </summary>
    public float Rotation
    {
        get { return m_rotation; }
        set
        {
            m_rotation = value;
            if (m_backgroundSprite != null)
                m_backgroundSprite.Rotation = value;
        }
    }

    /// <summary>
    /// A 3d model shown by the element (see UILabelMesh); the element shows it while enabled and destroys it with itself.
    /// </summary>
    public Transform Mesh
    {
        get { return m_mesh; }
        set
        {
            m_mesh = value;
            m_uiManager.UpdateElementEnabled(this);
        }
    }

    public Material Material
    {
        get { return m_backgroundSprite.Material; }
    }

    public Shader Shader
    {
        get { return m_backgroundSprite.Shader; }
        set { m_backgroundSprite.Shader = value; }
    }

    public Shader OriginalShader
    {
        get { return m_backgroundSprite.OriginalShader; }
    }

    public Vector2[] UntransformedUVs
    {
        get { return m_backgroundSprite.UntransformedUVs; }
    }

    /// <summary>
    /// Shows or hides what the element renders; called by the UIManager when the element or its groups are enabled or disabled.
    /// </summary>
    public virtual void EnableSprites(bool enable)
    {
        if (m_backgroundSprite != null)
            m_backgroundSprite.Enabled = enable;
    }

    /// <summary>
    /// Places the background image at the element's position and size.
    /// </summary>
    protected virtual void UpdateSpritePositions()
    {
        if (m_backgroundSprite != null)
        {
            Rect screenRect = ToScreenRect(new Rect(m_x, m_y, m_width, m_height));
            float scale = m_uiManager.UIScale;
            m_backgroundSprite.SetRect(new Rect(m_screenPositioningX ? screenRect.x : screenRect.x / scale,
                                                m_screenPositioningY ? screenRect.y : screenRect.y / scale,
                                                m_width, m_height));
        }
    }

    /// <summary>
    /// Places the background image again after the screen size or the element's positioning changed.
    /// </summary>
    public void UpdateSpriteTransforms()
    {
        UpdateSpritePositions();
        if (m_backgroundSprite != null)
            m_backgroundSprite.UpdateTransform();
    }

    /// <summary>
    /// Draws the background image immediately (from OnGUI), whether or not it is rendered.
    /// </summary>
    public void DrawNow()
    {
        if (m_backgroundSprite != null)
            m_backgroundSprite.DrawNow();
    }

    /// <summary>
    /// Draws the element's text; an element without text draws nothing.
    /// </summary>
    public virtual void DrawText()
    {
    }

    /// <summary>
    /// Drops the formatting kept for the element's text (for example after the language changed).
    /// </summary>
    public virtual void ClearStringFormatting()
    {
    }

    #endregion
}
