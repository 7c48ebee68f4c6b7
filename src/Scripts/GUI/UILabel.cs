using UnityEngine;

/// <summary>
/// A label is a UI element that draws text and optionally also an image that functions as a background for the text.
/// </summary>
public class UILabel : UIElement
{
    /// <summary>
    /// Multiplies background brightness and text RGB while darkened; 0.5 halves each channel.
    /// </summary>
    private const float DarkeningFactor = 0.5f;
    private float m_textScale = 1f;
    /// <summary>
    /// A value of 0 means the cached formatting is stale and the next draw reformats from m_text.
    /// Every setter that affects layout resets it to 0.
    /// </summary>
    private float m_formattedTextScale = 0f;
    private int m_pointsize;
    private UISkins.GuiSkin m_skin = UISkins.NormalSkin;
    private Color m_textColour = Level.DefaultTextColour;
    private TextAnchor m_textAnchor = TextAnchor.MiddleCenter;
    private bool m_active = false;
    private bool m_darkened = false;
    protected bool m_darkenWhenInactive = false;
    private Vector2 m_textDimensions = Vector2.zero;
    private string m_text = null, m_formattedText = null;
    private Rect m_textRect;
    private bool m_textBorder = false;

    /// <summary>
    /// Creates a new label.
    /// </summary>
    public UILabel(float x, float y, float depth, ManagedTextureID backgroundTextureID, UIManager manager, bool rotated)
        : base(x, y, depth, backgroundTextureID, manager, rotated)
    {
        Rotated = rotated;
        // The text box defaults to the whole label, relative to the label's own position.
        m_textRect = new Rect(0f, 0f, m_width, m_height);
        TextAutoResize = true;
        // Goes through the setter even though m_skin already has this default, because only the
        // setter computes m_textScale from the skin's font size.
        TextSkin = UISkins.NormalSkin;
        TextAllowSplitOverLines = true;
    }
    public UILabel(float x, float y, float depth, ManagedTextureID backgroundTextureID, bool forceTransparent, UIManager manager, bool rotated)
        : base(x, y, depth, backgroundTextureID, forceTransparent, manager, rotated)
    {
        Rotated = rotated;
        m_textRect = new Rect(0f, 0f, m_width, m_height);
        TextAutoResize = true;
        TextSkin = UISkins.NormalSkin;
        TextAllowSplitOverLines = true;
    }
    public UILabel(float x, float y, float depth, ManagedTextureID backgroundTextureID, UIManager manager)
        : base(x, y, depth, backgroundTextureID, manager, false)
    {
        Rotated = false;
        m_textRect = new Rect(0f, 0f, m_width, m_height);
        TextAutoResize = true;
        TextSkin = UISkins.NormalSkin;
        TextAllowSplitOverLines = true;
    }
    public UILabel(float x, float y, float depth, ManagedTextureID backgroundTextureID, bool forceTransparent, UIManager manager)
        : base(x, y, depth, backgroundTextureID, manager, false, forceTransparent)
    {
        Rotated = false;
        m_textRect = new Rect(0f, 0f, m_width, m_height);
        TextAutoResize = true;
        TextSkin = UISkins.NormalSkin;
        TextAllowSplitOverLines = true;
    }
    /// <summary>
    /// Rotated here is set on the label only; this base constructor is not given it.
    /// </summary>
    public UILabel(float x, float y, float depth, int width, int height, UIManager manager, bool rotated)
        : base(x, y, depth, width, height, manager)
    {
        Rotated = rotated;
        m_textRect = new Rect(0f, 0f, m_width, m_height);
        TextAutoResize = true;
        TextSkin = UISkins.NormalSkin;
        TextAllowSplitOverLines = true;
    }
    public UILabel(float x, float y, float depth, int width, int height, UIManager manager)
        : base(x, y, depth, width, height, manager)
    {
        m_textRect = new Rect(0f, 0f, m_width, m_height);
        TextAutoResize = true;
        TextSkin = UISkins.NormalSkin;
        TextAllowSplitOverLines = true;
    }
    public UILabel(float x, float y, float depth, Texture texture, bool forceTransparent, UIManager manager)
        : base(x, y, depth, texture, manager, false, forceTransparent)
    {
        m_textRect = new Rect(0f, 0f, m_width, m_height);
        TextAutoResize = true;
        TextSkin = UISkins.NormalSkin;
        TextAllowSplitOverLines = true;
    }

    #region State

    public override bool Active
    {
        get { return m_active; }
        set
        {
            m_active = value;
            UpdateDisplayState();
        }
    }

    /// <summary>
    /// Specify if a UILabel should be darkened when it is inactive.
    /// </summary>
    public override bool DarkenWhenInactive
    {
        get { return m_darkenWhenInactive; }
        set
        {
            m_darkenWhenInactive = value;
            UpdateDisplayState();
        }
    }

    /// <summary>
    /// Darken the label if it is inactive
    /// </summary>
    /// <remarks>
    /// This is used to darken the text inside it and the background of the label.
    /// </remarks>
    public virtual void UpdateDisplayState()
    {
        // Darkened only when darkening is enabled and the label is inactive. An active label is
        // never darkened.
        Darkened = (DarkenWhenInactive && !Active);
    }

    public bool Rotated { get; private set; }
    protected bool Darkened
    {
        get { return m_darkened; }
        set
        {
            m_darkened = value;
            if (m_backgroundSprite != null)
                m_backgroundSprite.Darkening = (m_darkened ? DarkeningFactor : 1f);
        }
    }

    #endregion
    
    #region Colour

    /// <summary>
    /// Sets the colour of all the elements in the label.
    /// </summary>
    /// <remarks>
    /// Containing labels typically want to set the colour on the label as a whole. The implementation reverts to the regular implementation but also sets the text colour's alpha to the set colour's alpha.
    /// </remarks>
    public override Color Colour
    {
        set
        {
            base.Colour = value;
            // Only the alpha is taken from the new colour; the text keeps its own RGB, so fading
            // the label fades its text too.
            Color colour = TextColour;
            colour.a = value.a;
            TextColour = colour;
        }
    }

    #endregion

    #region Text

    /// <summary>
    /// The text that is drawn inside the label.
    /// </summary>
    /// <remarks>
    /// When the text is set it is internally flagged as requiring it to be reformatted. If a determination needs to
    /// be made if a text is overflowing, no formatting will occur when this value is set. Call DrawText to do a test formatting with the desired scaling priority before checking
    /// if it is overflowing.
    /// </remarks>
    public string Text
    {
        get { return m_text; }
        set
        {
            // Reassigning the same string keeps the cached formatting.
            if (m_text != value)
            {
                m_text = value;
                m_formattedTextScale = 0f;
            }
        }
    }

    /// <summary>
    /// The dimension of the formatted text (not the bounding box) based on the last formatting performed by calling DrawText.
    /// </summary>
    public Vector2 TextDimensions
    {
        get { return m_textDimensions; }
        private set { m_textDimensions = value; }
    }
    /// <summary>
    /// The skin which will be used to draw the text. The text's font size will be set equal to the font size of the specified skin.
    /// </summary>
    /// <remarks>
    /// The skin must be set before any text is drawn.
    /// </remarks>
    public UISkins.GuiSkin TextSkin
    {
        get { return m_skin; }
        set 
        {
            m_skin = value;
            TextPointsize = m_skin.FontSize;
            m_formattedTextScale = 0f;
        }
    }

    /// <summary>
    /// If text is too long for a line specify if it can be split into multiple lines.
    /// </summary>
    public bool TextAllowSplitOverLines { get; set; }

    /// <summary>
    /// Clears the formatting string saved off for the text.
    /// </summary>
    /// <remarks>
    /// The formatting string is what UIManager requires for the text rendering. This method allows the formatted string to be updated.
    /// </remarks>
    public override void ClearStringFormatting()
    {
        m_formattedText = string.Empty;
        m_formattedTextScale = 0f;
    }

    private int TextPointsize
    {
        set
        {
            m_pointsize = value;
            // With no skin the point size is stored but m_textScale is not recomputed. Example:
            // point size 24 with BaseSize 16 gives a scale of 1.5.
            if (m_skin != null)
            {
                m_textScale = (float)m_pointsize / m_skin.BaseSize;
                m_formattedTextScale = 0f;
            }
        }
    }
    /// <summary>
    /// The colour in which the text will be drawn.
    /// </summary>
    public Color TextColour
    {
        get { return m_textColour; }
        set { m_textColour = value; }
    }
    /// <summary>
    /// The anchoring of the text within the labels bounding box.
    /// </summary>
    public TextAnchor TextAnchor
    {
        get { return m_textAnchor; }
        set 
        {
            if (m_textAnchor != value)
            {
                m_textAnchor = value;
                m_formattedTextScale = 0f;
            }
        }
    }
    /// <summary>
    /// Specifies if the text should automatically be resized to fit inside its bounding box.
    /// </summary>
    /// <remarks>
    /// If true the text size will be adjusted when drawn inside the bounding box so that it will remain within the bounds as much as possible.
    /// </remarks>
    public bool TextAutoResize { get; set; }
    /// <summary>
    /// The bounding box in which the text will be drawn.
    /// </summary>
    /// <remarks>
    /// The default size is the size of the label.
    /// </remarks>
    public Rect TextRect
    {
        get { return m_textRect; }
        set
        {
            if (m_textRect != value)
            {
                // Moving the box keeps the formatting; only a change in width or height needs
                // reformatting.
                if ((m_textRect.width != value.width) || (m_textRect.height != value.height))
                {
                    m_formattedTextScale = 0f;
                }
                m_textRect = value;
            }
        }
    }
    /// <summary>
    /// Specify if a border has to be drawn around the text (the border is drawn in black).
    /// </summary>
    /// <remarks>
    /// A border is drawn by drawing four black versions of the text (one offset in each diagonal direction around the actual text position). This option can be used on top of an existing
    /// image to make the text stand out.
    /// </remarks>
    public bool TextBorder { set { m_textBorder = value; } }

    public void MaximizeTextRectangle()
    {
        // Assigns the field directly, so the cached formatting is not invalidated here.
        m_textRect = new Rect(0f, 0f, Width, Height);
    }
    
    public override void SetNewSize(float oldSizeFactor)
    {
        // Offset and size are scaled together. Factor 2 turns (10, 5, 100, 20) into (20, 10, 200,
        // 40).
        TextRect = new Rect(oldSizeFactor * TextRect.x, oldSizeFactor * TextRect.y, oldSizeFactor * TextRect.width, oldSizeFactor * TextRect.height);
        // Invalidates even when the setter did not, for example when the size stays the same.
        m_formattedTextScale = 0f;
        base.SetNewSize(oldSizeFactor);
    }

    /// <summary>
    /// Draw the text inside the label without a border, formatting it for its details.
    /// </summary>
    /// <returns>The dimensions of the text that was formatted and drawn.</returns>
    public Vector2 DrawTextDetails()
    {
        return DrawText(ScaleAxisPriority, true);
    }

    public override void DrawText()
    {
        DrawText(ScaleAxisPriority, false);
    }

    private Vector2 DrawText(UIManager.ScaleAxisPriority scaleAxisPriority, bool forDetails)
    {
        // Null or empty text draws nothing, returns zero and leaves TextDimensions unchanged.
        if (!string.IsNullOrEmpty(m_text))
        {
            Rect textRect = m_textRect;
            // TextRect is relative to the label, so the label position is added here.
            textRect.x += X;
            textRect.y += Y;

            // draw a black border around the text
            if (!forDetails)
            {
                // The border uses the text's alpha so it fades along with the text.
                Color borderColor = new Color(0f, 0f, 0f, m_textColour.a);
                if (m_textBorder)
                {
                    // Offsets are divided by UIScale; at UIScale 2 each step is 0.5 units.
                    float scale = m_uiManager.UIScale;
                    Rect borderRect = textRect;
                    // The four passes land at (+1,+1), (-1,+1), (-1,-1) and (+1,-1). They are
                    // drawn before the main text so that it ends up on top.
                    borderRect.x += 1f / scale; borderRect.y += 1f / scale;
                    DrawText(borderRect, borderColor, scaleAxisPriority, false);
                    borderRect.x -= 2f / scale; DrawText(borderRect, borderColor, scaleAxisPriority, false);
                    borderRect.y -= 2f / scale; DrawText(borderRect, borderColor, scaleAxisPriority, false);
                    borderRect.x += 2f / scale; DrawText(borderRect, borderColor, scaleAxisPriority, false);
                }
            }
            // draw the text
            Color textColor = Darkened ? new Color(m_textColour.r * DarkeningFactor, m_textColour.g * DarkeningFactor, m_textColour.b * DarkeningFactor, m_textColour.a) : m_textColour;
            // The returned dimensions are those of the main text, not the border passes.
            return DrawText(textRect, textColor, scaleAxisPriority, forDetails);
        }
        return Vector2.zero;
    }
    private Vector2 DrawText(Rect rect, Color color, UIManager.ScaleAxisPriority scaleAxisPriority, bool forDetails)
    {
        // GUI.skin and the skin's label style are shared state. Alignment and colour are rewritten
        // on every draw, so they must be set before each call.
        GUI.skin = m_skin.Skin;
        GUI.skin.label.alignment = m_textAnchor;
        GUIStyle style = m_skin.Skin.label;
        m_skin.Skin.label.normal.textColor = color;
        style.alignment = m_textAnchor; // have to set it on both to be safe

        // Converts the rectangle from the element's Origin to a left-top corner.
        ToLeftTop(ref rect, Origin);
        // Without screen positioning, coordinates are offset by the UI window's position on each
        // axis.
        if (!ScreenPositioningX)    // make relative to window
            rect.x += m_uiManager.UIWindowRect.x;
        if (!ScreenPositioningY)    // make relative to window
            rect.y += m_uiManager.UIWindowRect.y;

        // skip time consuming scale calcution if the text is not modified but its state is
        string text = (m_formattedTextScale == 0f) ? m_text : m_formattedText;
        // The scale and dimensions are passed by reference so the call can store what it produced
        // for the next draw.
        m_formattedText = m_uiManager.DrawText(rect, text, TextAutoResize, TextAllowSplitOverLines, Rotated, style.alignment, m_textScale, ref m_formattedTextScale,
                                               ScreenPositioningX, ScreenPositioningY, ref m_textDimensions, scaleAxisPriority, forDetails);
        return m_textDimensions;
    }

    #endregion
}
