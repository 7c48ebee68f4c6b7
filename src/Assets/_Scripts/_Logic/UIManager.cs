/*
 * Manages UI elements stored in lists keyed by their rounded depth, builds sprites from tk2d
 * atlases whose textures load on first size query or texture swap, and converts between UI units
 * and screen pixels using m_scale and UIWindowRect. Input arrives through HandleUIInputEvent: a
 * finger-down picks the first enabled element under the finger in ascending depth order and stores
 * it in the static ElementClickedDown. Moves and lifts then go only to that element, and Update
 * turns a long hold on a button into a tooltip. Visibility combines each element's own Enabled
 * flag with a group bitmask. Text is fitted to its rectangle by FormatString, then drawn through
 * Unity's immediate-mode GUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIManager
{
    /// <summary>
    /// A button must stay pressed, with the pointer inside it, for this many real-time seconds
    /// before Update shows its tooltip.
    /// </summary>
    private const float HoldThresholdTime = 0.75f;
    private readonly GameObject m_group;

    private const int BaseUIWidth = 960;
    private const int BaseUIHeight = 640;
    private static int ms_textCount = 0;
    /// <summary>
    /// Screen pixels per UI unit, so a 1920-pixel-wide screen at scale 2 is 960 UI units wide.
    /// </summary>
    private float m_scale;

    private readonly tk2dSpriteCollectionData[] m_atlases;
    /// <summary>
    /// Parallel to m_atlases, with one shared material per atlas whose texture stays null until
    /// LoadAtlasTexture fills it.
    /// </summary>
    private readonly Material[] m_atlasMaterials;

    private readonly Shader m_opaqueSpriteShader;
    private readonly Shader m_transparentSpriteShader;

    /// <summary>
    /// Corner UVs covering the whole texture, for sprites made from a standalone texture rather
    /// than an atlas entry.
    /// </summary>
    private readonly Vector2[] m_wholeTextureUVs = new[]
    {
        new Vector2(0, 0),
        new Vector2(1, 0),
        new Vector2(1, 1),
        new Vector2(0, 1)
    };

    private class IndexPair
    {
        public readonly int AtlasIndex;
        public readonly int SpriteIndex;

        public IndexPair(int atlasIndex, int spriteIndex)
        {
            AtlasIndex = atlasIndex;
            SpriteIndex = spriteIndex;
        }
    }

    /// <summary>
    /// Maps a sprite definition name to its atlas and slot. Lookups use
    /// ManagedTextureID.ToString(), so an enum member without a same-named sprite throws
    /// KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<string, IndexPair> m_textureIndices = new Dictionary<string, IndexPair>();

    private readonly List<UILabel> m_uiRectBorders = new List<UILabel>();
    /// <summary>
    /// All bits start set, so every group is enabled until EnableUIGroup clears some.
    /// </summary>
    private uint m_uiGroupMask = uint.MaxValue;
    /// <summary>
    /// SortedDictionary iterates keys in ascending order, so lower depths are drawn first in
    /// DrawGUI and are offered finger-down input first.
    /// </summary>
    private readonly SortedDictionary<int, List<UIElement>> m_uiElementLists = new SortedDictionary<int, List<UIElement>>();

    private bool m_elementsNeedSorting = false;
    /// <summary>
    /// Set by every add, remove, depth change and Clear. HandleUIInputEvent resets it before
    /// scanning, and the finger-down loop condition stops a list scan once it is set.
    /// </summary>
    private bool m_elementListInvalidated = false;

    public enum ScaleAxisPriority
    {
        None,
        X,
        Y
    }

    /// <summary>
    /// Static, so all UIManager instances share one pressed element. Assigning the current value
    /// does nothing, and in particular the press timer is not restarted.
    /// </summary>
    public static UIElement ElementClickedDown
    {
        get { return ms_elementClickedDown; }
        private set
        {
            if (value != ms_elementClickedDown)
            {
                UIElement oldElement = ms_elementClickedDown;
                ms_elementClickedDown = value;

                if (oldElement != null)
                {
                    if (oldElement is UIButton)
                    {
                        (oldElement as UIButton).UpdateDisplayState();
                    }
                }

                if (ms_elementClickedDown != null)
                {
                    if (ms_elementClickedDown is UIButton)
                    {
                        // The press time is recorded only for buttons, since only buttons take
                        // part in the hold-for-tooltip check in Update.
                        ms_elementClickedDownTime = Time.realtimeSinceStartup;
                        (ms_elementClickedDown as UIButton).UpdateDisplayState();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans every element and keeps overwriting the result, so with several matches it returns the
    /// last one in ascending depth and insertion order, and null when none match.
    /// </summary>
    public UIElement FindUniqueElement(string id)
    {
        UIElement result = null;
        foreach (var list in m_uiElementLists)
        {
            foreach (var e in list.Value)
            {
                if (e.BackgroundTextureID.ToString() == id)
                    result = e;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the x coordinate of the middle of our drawing area
    /// </summary>
    public float CentreX
    {
        get {
            // Falls back to half the screen width in UI units when the window rect has zero width,
            // for example 1920 / (2 * 2) = 480.
            return UIWindowRect.width != 0 ? 0.5f * UIWindowRect.width : Screen.width / (2 * m_scale);
        }
    }

    public int UIWidth
    {
        get { return Mathf.RoundToInt(UIWindowRect.width); }
    }

    /// <summary>
    /// The whole screen in UI units, unlike UIWidth, which is only the window rect.
    /// </summary>
    public int UIScreenWidth
    {
        get { return Mathf.RoundToInt(Screen.width / m_scale); }
    }

    public int UIHeight
    {
        get
        {
            return Mathf.RoundToInt(UIWindowRect.height);
        }
    }

    public float UIScale
    {
        get { return m_scale; }
    }

    public GameObject UIGroup
    {
        get { return m_group; }
    }

    public Rect UIWindowRect { get; private set; }

    public UIManager(tk2dSpriteCollectionData[] atlases, float scale, InputCollector inputCollector,
                    Shader opaqueSpriteShader, Shader transparentSpriteShader)
    {
        // The window starts as the full screen in UI units, for example 1920x1280 at scale 2 gives
        // 960x640.
        UIWindowRect = new Rect(0, 0, Screen.width / scale, Screen.height / scale);

        m_atlases = atlases;
        m_atlasMaterials = new Material[atlases.Length];
        m_scale = scale;
        m_opaqueSpriteShader = opaqueSpriteShader;
        m_transparentSpriteShader = transparentSpriteShader;

        inputCollector.AddHandler(HandleUIInputEvent, (int)InputHandlerType.UIManager);

        for (int atlasIndex = 0; atlasIndex < atlases.Length; ++atlasIndex)
        {
            tk2dSpriteCollectionData atlas = atlases[atlasIndex];
            for (int spriteIndex = 0; spriteIndex < atlas.Count; ++spriteIndex)
            {
                tk2dSpriteDefinition spriteDefinition = atlas.SpriteDefinitions[spriteIndex];
                // Dictionary.Add throws if two atlases contain sprites with the same name.
                m_textureIndices.Add(spriteDefinition.name, new IndexPair(atlasIndex, spriteIndex));
            }
        }

        CreateMaterials();

        m_group = new GameObject("UI");
    }

    public void ClearFormattedStrings()
    {
        foreach (var list in m_uiElementLists)
        {
            foreach (var e in list.Value)
            {
                e.ClearStringFormatting();
            }
        }
    }

    private void CreateMaterials()
    {
        for (int i = 0; i < m_atlases.Length; ++i)
        {
            // The shader is chosen once per atlas from its Transparent flag. The texture is left
            // null so that loading is deferred to LoadAtlasTexture.
            var material = new Material(m_atlases[i].Transparent ? m_transparentSpriteShader : m_opaqueSpriteShader)
            {
                mainTexture = null
            };
            m_atlasMaterials[i] = material;
        }
    }

    private static UIElement ms_elementClickedDown = null;
    private static float ms_elementClickedDownTime;


    /// <summary>
    /// Call once per frame. Moving the pointer outside the pressed button restarts the timer, so
    /// only a continuous 0.75 s hold inside it shows the tooltip.
    /// </summary>
    public void Update()
    {
        if (ms_elementClickedDown != null)
        {
            UIButton touchButton = ms_elementClickedDown as UIButton;
            if (touchButton != null)
            {
                if (!touchButton.Contains(new Vector2(Input.mousePosition.x, Input.mousePosition.y)))
                {
                    ms_elementClickedDownTime = Time.realtimeSinceStartup;;
                }
                if (Time.realtimeSinceStartup - ms_elementClickedDownTime >= HoldThresholdTime)
                {
                    if (touchButton.Tooltip != null)
                    {
                        LevelBase.TheLevelBase.ShowUITooltip(touchButton.BackgroundTextureID, touchButton.Tooltip);
                        // Clearing the pressed element here means the later finger-up finds
                        // nothing pressed, so the button's input handler is not called for this
                        // hold.
                        ElementClickedDown = null;
                        touchButton.UpdateDisplayState();
                    }
                }
            }
        }
    }

    // Button depress method    
    public static bool ShowDepressed(UIElement element)
    {
        if (ms_elementClickedDown == element)
        {
            if (element.Contains(new Vector2(Input.mousePosition.x, Input.mousePosition.y)))
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Create a GUI sprite
    /// </summary>
    /// <param name="textureID">The ID of the texture to use as the background image for this sprite</param>
    /// <returns>The GUI Sprite</returns>
    public Sprite CreateSprite(ManagedTextureID textureID, float z, float rotation)
    {
        var textureName = textureID.ToString();
        var indexPair = m_textureIndices[textureName];
        var atlasData = m_atlases[indexPair.AtlasIndex];

        var result = new Sprite(textureName, m_group.transform, m_atlasMaterials[indexPair.AtlasIndex],
                                              atlasData.SpriteDefinitions[indexPair.SpriteIndex], z, m_scale, rotation);


        return result;
    }

    public Sprite CreateSprite(ManagedTextureID textureID, float z, bool rotated)
    {
        var textureName = textureID.ToString();
        var indexPair = m_textureIndices[textureName];
        var atlasData = m_atlases[indexPair.AtlasIndex];

        var result = new Sprite(textureName, m_group.transform, m_atlasMaterials[indexPair.AtlasIndex],
                                              atlasData.SpriteDefinitions[indexPair.SpriteIndex], z, m_scale, rotated);


        return result;
    }

    /// <summary>
    /// With forceTransparent, a new material is made per call and takes whatever texture the shared
    /// material holds at this moment. A texture loaded into the shared material later does not
    /// reach this copy.
    /// </summary>
    public Sprite CreateSprite(ManagedTextureID textureID, float z, bool rotated, bool forceTransparent)
    {
        var textureName = textureID.ToString();
        var indexPair = m_textureIndices[textureName];
        var atlasData = m_atlases[indexPair.AtlasIndex];

        var atlasMaterial = m_atlasMaterials[indexPair.AtlasIndex];
        if (forceTransparent)
        {
            var mainTexture = atlasMaterial.mainTexture;
            atlasMaterial = new Material(m_transparentSpriteShader) { mainTexture = mainTexture };
        }
        var result = new Sprite(textureName, m_group.transform, atlasMaterial,
                                atlasData.SpriteDefinitions[indexPair.SpriteIndex], z, m_scale, rotated);

        return result;
    }
    
    /// <summary>
    /// Each call creates its own material, transparent when the texture has alpha or transparency
    /// is forced, and sizes the sprite from the texture's pixel dimensions with full-texture UVs.
    /// </summary>
    public Sprite CreateSprite(Texture texture, float z, bool rotated, bool forceTransparent)
    {
        var material = new Material(texture.HasAlpha() || forceTransparent ? m_transparentSpriteShader : m_opaqueSpriteShader) { mainTexture = texture };

        var result = new Sprite(texture.name, m_group.transform, material, m_wholeTextureUVs,
            texture.width, texture.height, z, m_scale, rotated);
        return result;
    }

    public void SetSpriteTexture(Sprite sprite, ManagedTextureID textureID)
    {
        var textureName = textureID.ToString();
        var indexPair = m_textureIndices[textureName];
        var atlasData = m_atlases[indexPair.AtlasIndex];

        // The atlas texture is loaded before the shared material is assigned, so the sprite never
        // receives a material without a texture.
        LoadAtlasTexture(indexPair.AtlasIndex, textureID);

        var preservedShader = sprite.Shader;
                
        sprite.Material = m_atlasMaterials[indexPair.AtlasIndex];

        sprite.Shader = preservedShader;  // restore original shader because the one from the live texture
                                          // may not be transparent
        sprite.SetUVs(atlasData.SpriteDefinitions[indexPair.SpriteIndex].uvs);

        sprite.Name = textureID.ToString();
    }

    /// <summary>
    /// Like GetTextureHeight, this loads the atlas texture as a side effect of the size query.
    /// </summary>
    public int GetTextureWidth(ManagedTextureID textureID)
    {
        int width, height;
        GetTextureSize(textureID, out width, out height);
        return width;
    }

    public int GetTextureHeight(ManagedTextureID textureID)
    {
        int width, height;
        GetTextureSize(textureID, out width, out height);
        return height;
    }

    /// <summary>
    /// Returns true if the given position is over an enabled UI element
    /// </summary>
    public bool PositionOverUIElements(Vector2 position)
    {
        foreach (var list in m_uiElementLists)
        {
            foreach (var e in list.Value)
            {
                if (e.Enabled && e.Contains(position))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collects buttons in ascending depth order, filtering on Enabled alone, with the group mask
    /// not consulted.
    /// </summary>
    public List<UIButton> ActiveButtons()
    {
        List<UIButton> result = new List<UIButton>();
        foreach (var list in m_uiElementLists)
        {
            foreach (var e in list.Value)
            {
                if (e.Enabled && e is UIButton)
                    result.Add(e as UIButton);
            }
        }
        return result;
    }

    /// <summary>
    /// Sizes come from the atlas sprite definition, and the atlas texture is loaded as a side
    /// effect.
    /// </summary>
    public void GetTextureSize(ManagedTextureID textureID, out int width, out int height)
    {
        var indexPair = m_textureIndices[textureID.ToString()];
        var atlasData = m_atlases[indexPair.AtlasIndex];
        var atlasSprite = atlasData.SpriteDefinitions[indexPair.SpriteIndex];

        LoadAtlasTexture(indexPair.AtlasIndex, textureID);

        width = atlasSprite.width;
        height = atlasSprite.height;
    }

    public void AddUIElement(UIElement element)
    {
        // Depth is rounded half to even, so 2.5 goes to list 2 and 3.5 to list 4. Nothing prevents
        // adding the same element twice.
        int depth = Mathf.RoundToInt(element.Depth);

        if (!m_uiElementLists.ContainsKey(depth))
        {
            m_uiElementLists.Add(depth, new List<UIElement>());
        }

        m_uiElementLists[depth].Add(element);

        m_elementListInvalidated = true;
    }
    public void RemoveUIElement(UIElement element)
    {
        // The list is found from the element's current Depth, so if Depth changed without
        // ElementDepthChange the element is not found. Emptied depth lists stay in the dictionary.
        int depth = Mathf.RoundToInt(element.Depth);
        if (m_uiElementLists.ContainsKey(depth) && m_uiElementLists[depth].Contains(element))
            m_uiElementLists[depth].Remove(element);
        if (ElementClickedDown == element)
        {
            ElementClickedDown = null;
        }

        m_elementListInvalidated = true;
    }

    /// <summary>
    /// Mirrors x for right-hand origins and y for top origins inside the window, offsets by the
    /// window position, then scales to pixels. For example, with window (10,0,940,640), scale 2 and
    /// TopLeft, (0,0) becomes (0,639), then (10,639), then (20,1278).
    /// </summary>
    public Vector2 UIToScreen(OriginType uiOrigin, Vector2 uiPosition)
    {
        if (uiOrigin == OriginType.TopRight || uiOrigin == OriginType.BottomRight)
        {
            uiPosition.x = UIWindowRect.width - 1 - uiPosition.x;
        }

        if (uiOrigin == OriginType.TopRight || uiOrigin == OriginType.TopLeft)
        {
            uiPosition.y = UIWindowRect.height - 1 - uiPosition.y;
        }

        uiPosition.x += UIWindowRect.x;
        uiPosition.y += UIWindowRect.y;

        // final scaling
        uiPosition *= m_scale;

        return uiPosition;
    }

    /// <summary>
    /// Works in the reverse order to UIToScreen: it mirrors against the screen's pixel size,
    /// divides by scale, and only then subtracts the window offset.
    /// </summary>
    public Vector2 ScreenToUI(OriginType uiOrigin, Vector2 screenPosition)
    {
        if (uiOrigin == OriginType.TopRight || uiOrigin == OriginType.BottomRight)
        {
            screenPosition.x = Screen.width - 1 - screenPosition.x;
        }

        if (uiOrigin == OriginType.TopRight || uiOrigin == OriginType.TopLeft)
        {
            screenPosition.y = Screen.height - 1 - screenPosition.y;
        }

        screenPosition /= m_scale;

        screenPosition.x -= UIWindowRect.x;
        screenPosition.y -= UIWindowRect.y;


        return screenPosition;
    }

    /// <summary>
    /// Only text is drawn here. Sprite visibility is switched separately through EnableSprites. An
    /// element is drawn only when all its groups are on and it is both Enabled and Render.
    /// </summary>
    public void DrawGUI()
    {
        foreach (var list in m_uiElementLists)
        {
            foreach (var e in list.Value)
            {
                if (AllGroupsEnabled(e) && e.Enabled && e.Render)
                {
                    e.DrawText();
                }
            }
        }
    }

    /// <summary>
    /// Sets or clears the given bits, for example 0b0110 with 0b0010 disabled becomes 0b0100. It
    /// then re-evaluates every element so that sprites and the pressed state follow the new mask.
    /// </summary>
    public void EnableUIGroup(uint uiGroupMask, bool enable)
    {
        if (enable)
            m_uiGroupMask = m_uiGroupMask | uiGroupMask;
        else
            m_uiGroupMask = m_uiGroupMask & ~uiGroupMask;

        foreach (var list in m_uiElementLists)
        {
            foreach (var e in list.Value)
            {
                UpdateElementEnabled(e);
            }
        }
    }

    /// <summary>
    /// True when any of the given bits is on, whereas AllGroupsEnabled requires all of an element's
    /// bits.
    /// </summary>
    public bool UIGroupEnabled(uint uiGroupMask)
    {
        return (m_uiGroupMask & uiGroupMask) != 0;
    }
        
    public bool ElementEnabled(UIElement element)
    {
        return AllGroupsEnabled(element) && element.Enabled;
    }

    public void DrawText(Rect rect, Rect clippingRect, string text, float textSizeScale, bool rotated)
    {
        // The GUI matrix is saved because the rotation and scaling below modify it.
        var prevMatrix = GUI.matrix;

        // Scale clippingRect so the correct percentage is shown regardless of uiScale
        clippingRect = clippingRect.Scale(m_scale);

        // Scale rect so the text size, bearing and alignment are correct for this uiScale
        rect = rect.Scale(m_scale);

        // Reset text rect's origin to be relative to the clipping rect
        rect.x = rect.x - clippingRect.x;
        rect.y = rect.y - clippingRect.y;

        // Rotation is about the rect's centre and happens before the size scaling, which pivots on
        // the rect's top-left corner.
        if (rotated)
            GUIUtility.RotateAroundPivot(180f, new Vector2(rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f));

        if (textSizeScale != 1f)
            GUIUtility.ScaleAroundPivot(new Vector2(textSizeScale, textSizeScale), new Vector2(rect.x, rect.y));

        GUI.BeginGroup(clippingRect);
        GUI.Label(rect, text);
        GUI.EndGroup();

        // Restoring the matrix keeps this label's rotation and scale from affecting later GUI
        // calls.
        GUI.matrix = prevMatrix;
    }

    /// <summary>
    /// Draws a label's text in its rectangle (left top, in UI units or in pixels where screen positioned) with the
    /// current GUI skin, formatting it first to fit the rectangle unless formattedTextScale says it already is.
    /// </summary>
    /// <returns>The formatted text, to be passed in again while formattedTextScale stays set</returns>
    public string DrawText(Rect rect, string text, bool autoResize, bool allowSplitOverLines, bool rotated, TextAnchor alignment,
                           float textScale, ref float formattedTextScale, bool screenPositioningX, bool screenPositioningY,
                           ref Vector2 textDimensions, ScaleAxisPriority scaleAxisPriority, bool forDetails)
    {
        // Screen-positioned axes arrive in pixels and are converted to UI units here, so the rest
        // of the method works in UI units.
        if (screenPositioningX)
        {
            rect.x /= m_scale;
            rect.width /= m_scale;
        }
        if (screenPositioningY)
        {
            rect.y /= m_scale;
            rect.height /= m_scale;
        }

        // A formattedTextScale of 0 means the text has not been fitted yet. Callers keep the
        // returned text and scale so that later frames skip FormatString, and textDimensions is
        // only written on this pass.
        if (formattedTextScale == 0f)
        {
            // The skin's font is drawn textScale times larger, so fit the text into a rectangle that much smaller
            GUIStyle style = GUI.skin.label;
            // For example, a rect 200 units wide at m_scale 2 and textScale 2 is fitted to 200
            // pixels at the font's unscaled size.
            Rect forRect = new Rect(0, 0, rect.width * m_scale / textScale, rect.height * m_scale / textScale);
            float fitScale = 1f;
            textDimensions = autoResize ? FormatString(ref text, style, forRect, allowSplitOverLines, ref fitScale, scaleAxisPriority)
                                        : style.CalcSize(new GUIContent(text));
            textDimensions *= textScale;
            // With fitScale 0.8 and textScale 2, formattedTextScale becomes 1.6.
            formattedTextScale = textScale * fitScale;
        }

        // forDetails only fits and measures, so nothing is drawn.
        if (!forDetails)
        {
            // The rect is shrunk by the same factor DrawText scales by, so a 200-unit rect at 1.6
            // is laid out at 125 and drawn back at 200. The clip rect is the whole screen in UI
            // units.
            Rect textRect = new Rect(rect.x, rect.y, rect.width / formattedTextScale, rect.height / formattedTextScale);
            DrawText(textRect, new Rect(0, 0, Screen.width / m_scale, Screen.height / m_scale), text, formattedTextScale, rotated);
        }

        return text;
    }

    /// <summary>
    /// Returns the scale that makes the text fit forRect and may replace stringOut with a
    /// line-wrapped version. A string that already fits returns scale 1, unchanged.
    /// </summary>
    static private Vector2 FormatString(ref string stringOut, GUIStyle guiStyle, Rect forRect, bool allowSplitOverLines, ref float scale, ScaleAxisPriority scaleAxisPriority)
    {
        var origString = stringOut;

        Vector2 origSize = guiStyle.CalcSize(new GUIContent(stringOut));

        if (origSize.x <= forRect.width && origSize.y <= forRect.height)
        {
            scale = 1f;
            return new Vector2(Mathf.RoundToInt((origSize.x * scale)), Mathf.RoundToInt((origSize.y * scale)));
        }
        
        // These are the per-axis shrink factors needed to fit the text on one line. An axis that
        // already fits gets 1.
        float scaleToX = origSize.x <= forRect.width ? 1f : forRect.width / origSize.x;
        float scaleToY = origSize.y <= forRect.height ? 1f : forRect.height / origSize.y;
        
        var words = origString.Split(' ');

        // A single word, or splitting not allowed, is only shrunk, using the tighter of the two
        // axis factors.
        if (words.Length == 1 || !allowSplitOverLines)
        {
            scale = Mathf.Min(scaleToX, scaleToY);
            return new Vector2(Mathf.RoundToInt((origSize.x * scale)), Mathf.RoundToInt((origSize.y * scale)));
        }

        var workingString = string.Empty;

        // Determine how much space we need to get back to see all the text if we make line
        // breaks at each space char.
        var requiredXAdjust = 0f;
        var requiredYAdjust = 0f;

        float overage = 0;

        // Wraps greedily. Each word is appended with a space, and when the whole measured block
        // grows wider than forRect that space becomes a newline, leaving the previous line's
        // trailing space in place. The largest x and y overflow seen at each break is kept.
        for (int i = 0; i < words.Length; ++i)
        {
            var word = words[i];

            if (i == 0)
            {
                workingString = word;
            }
            else
            {
                workingString += " " + word;
                origSize = guiStyle.CalcSize(new GUIContent(workingString));
            }
            if (origSize.x > forRect.width && i > 0)
            {
                workingString = workingString.Substring(0, workingString.Length - word.Length);
                workingString += "\n" + word;

                origSize = guiStyle.CalcSize(new GUIContent(workingString));
                overage = Mathf.Max(0, origSize.x - forRect.width);
                if (overage > requiredXAdjust)
                    requiredXAdjust = overage;
                overage = Mathf.Max(0, origSize.y - forRect.height);
                if (overage > requiredYAdjust)
                    requiredYAdjust = overage;
            }
        }
                    
                    
        // The final measurement also counts, so overflow from the last line or from the total
        // height is included.
        overage = Mathf.Max(0, origSize.x - forRect.width);
        if (overage > requiredXAdjust)
            requiredXAdjust = overage;
        overage = Mathf.Max(0, origSize.y - forRect.height);
        if (overage > requiredYAdjust)
            requiredYAdjust = overage;

        // The overflow is turned into a shrink factor, for example a width of 100 with 10 units of
        // overflow gives 100/110, about 0.909.
        var newXScale = requiredXAdjust > 0 ? forRect.width / (forRect.width + requiredXAdjust) : 1f;
        var newYScale = requiredYAdjust > 0 ? forRect.height / (forRect.height + requiredYAdjust) : 1f;

        // Should we use the new scale (because it shows all the text better), or the original scale?
        // Intention is to use line formatting if it makes the most of the text in the available space when shrunk.
        // People typically figure longer text has more separate parts of the thought expressed, hence linebreaks
        // at spaces.
        bool useLines = Mathf.Min(newXScale, newYScale) > Mathf.Min(scaleToX, scaleToY);

        if (useLines)
        {
            // With an axis priority, only that axis's factor is used, so the other axis may still
            // overflow.
            scale = scaleAxisPriority == ScaleAxisPriority.None ? Mathf.Min(newXScale, newYScale)
                      : (scaleAxisPriority == ScaleAxisPriority.X ? newXScale : newYScale);
            stringOut = workingString;

            return new Vector2(Mathf.RoundToInt((origSize.x * scale)), Mathf.RoundToInt((origSize.y * scale)));
        }
        else
        {
            scale = scaleAxisPriority == ScaleAxisPriority.None ? Mathf.Min(scaleToX, scaleToY)
                          : (scaleAxisPriority == ScaleAxisPriority.X ? scaleToX : scaleToY);
            return new Vector2(Mathf.RoundToInt((origSize.x * scale)), Mathf.RoundToInt((origSize.y * scale)));
        }
    }

    /// <summary>
    /// Sprites are shown only when every group bit and the element's own flag are on. A pressed
    /// element that becomes hidden is released, so it cannot receive the rest of that press.
    /// </summary>
    public void UpdateElementEnabled(UIElement element)
    {
        bool enable = AllGroupsEnabled(element) && element.Enabled;

        element.EnableSprites(enable);

        if (!enable && element == ElementClickedDown)
        {
            ElementClickedDown = null;
            if (element is UIButton)
            {
                (element as UIButton).UpdateDisplayState();
            }
        }
    }

    /// <summary>
    /// Elements are destroyed without going through RemoveUIElement, and the lists are then emptied
    /// in one step. Nulling the atlas textures makes the next size query or SetSpriteTexture reload
    /// them from Resources.
    /// </summary>
    public void Clear()
    {
        foreach (var list in m_uiElementLists)
        {
            foreach (var e in list.Value)
            {
                e.DestroyWithoutRemoving();
            }
        }
        
        m_uiElementLists.Clear();
        m_uiRectBorders.Clear();

        for (int i = 0; i < m_atlases.Length; ++i)
        {
            m_atlasMaterials[i].mainTexture = null;
        }
        ElementClickedDown = null;

        m_elementListInvalidated = true;
    }

    public void ElementDepthChange(UIElement element, int newDepth)
    {
        // The old depth is read from element.Depth, so this must be called before the element's
        // Depth is updated.
        int oldDepth = Mathf.RoundToInt(element.Depth);
        if (m_uiElementLists.ContainsKey(oldDepth) && m_uiElementLists[oldDepth].Contains(element))
            m_uiElementLists[oldDepth].Remove(element);
        if (!m_uiElementLists.ContainsKey(newDepth))
        {
            m_uiElementLists.Add(newDepth, new List<UIElement>());
        }

        m_uiElementLists[newDepth].Add(element);

        m_elementListInvalidated = true;
    }

    /// <summary>
    /// Replaces the window rect and covers the area outside it with black labels at depth 90, after
    /// destroying the borders from any earlier call.
    /// </summary>
    public void CreateUIRect(Rect rect, bool horizontalBorder, bool verticalBorder)
    {
        UIWindowRect = rect;

        foreach (var label in m_uiRectBorders)
        {
            label.Destroy();
        }
        m_uiRectBorders.Clear();
        // Side bars are made only for a horizontally offset window, for example window
        // (60,0,840,640) gives bars at -60 and at 840, each 60 wide.
        if (UIWindowRect.x != 0 && verticalBorder)
        {
            var uiRectBorderLeftLabel = new UILabel(-UIWindowRect.x, -UIWindowRect.y, 90, ManagedTextureID.Black, this)
            {
                Enabled = true
            };
            uiRectBorderLeftLabel.SetSize(UIWindowRect.x, Screen.height);
            m_uiRectBorders.Add(uiRectBorderLeftLabel);

            var uiRectBorderRightLabel = new UILabel(UIWindowRect.width, -UIWindowRect.y, 90, ManagedTextureID.Black, this)
            {
                Enabled = true
            };
            uiRectBorderRightLabel.SetSize(UIWindowRect.x, Screen.height);
            m_uiRectBorders.Add(uiRectBorderRightLabel);
        }

        if (UIWindowRect.y != 0 && horizontalBorder)
        {
            // With side bars present, the top and bottom bars start at 0 and span Screen.width -
            // (Screen.width - window width), which is the window width, so they do not overlap the
            // side bars.
            var extraWidth = verticalBorder ? Screen.width - UIWindowRect.width : 0;

            var uiRectBorderTopLabel = new UILabel(verticalBorder ? 0 : -UIWindowRect.x, -UIWindowRect.y, 90, ManagedTextureID.Black, this)
            {
                Origin = OriginType.TopLeft,
                Enabled = true
            };
            uiRectBorderTopLabel.SetSize(Screen.width - extraWidth, UIWindowRect.y + 1);
            m_uiRectBorders.Add(uiRectBorderTopLabel);

            var uiRectBorderBottomLabel = new UILabel(verticalBorder ? 0 : -UIWindowRect.x, UIWindowRect.height - 1, 90, ManagedTextureID.Black, this)
            {
                Origin = OriginType.TopLeft,
                Enabled = true
            };
            uiRectBorderBottomLabel.SetSize(Screen.width - extraWidth, UIWindowRect.y + 1);
            m_uiRectBorders.Add(uiRectBorderBottomLabel);
        }
    }

    private void LoadAtlasTexture(int atlasIndex, ManagedTextureID textureID)
    {
        var material = m_atlasMaterials[atlasIndex];
        // Loads only when the shared material has no texture yet, from Resources at
        // "Textures/GUI/" plus the atlas's TextureName. If Resources.Load returns null, reading
        // its name throws.
        if (material.mainTexture == null)
        {
            string textureName = "Textures/GUI/" + m_atlases[atlasIndex].TextureName;
            material.mainTexture = (Texture) Resources.Load(textureName, typeof (Texture));
            material.name = material.mainTexture.name;

            // && binds tighter than ||, so bilinear filtering applies on Android when UIScale is
            // below 1, or whenever the run mode is not mobile.
            if (Application.platform == RuntimePlatform.Android && UIScale < 1f || LevelBase.RunMode != RunMode.Mobile)
                material.mainTexture.filterMode = FilterMode.Bilinear;
        }
    }

    public bool AllGroupsEnabled(UIElement element)
    {
        // Every bit in the element's mask must be on. For example, an element mask of 0b0101
        // against 0b0100 is false, and an element mask of 0 always passes.
        return (m_uiGroupMask & element.UIGroupMask) == element.UIGroupMask;
    }

    bool HandleUIInputEvent(InputEvent inputEvent, FingerID finger)
    {
        bool eventHandled = false;
        // Only the first finger is handled, unless the current level is multiplayer.
        if (Level.TheLevel != null && Level.TheLevel.Multiplayer || finger == FingerID.First)
        {
            var inputPos = new Vector2(inputEvent.FingerX, inputEvent.FingerY);
            
            m_elementListInvalidated = false;
            if (inputEvent.Type == InputEvent.EventType.FingerDown)
            {
                foreach (var list in m_uiElementLists)
                {
                    // Lists are scanned in ascending depth and stop at the first element that
                    // handles input, is enabled and contains the point. That element becomes
                    // pressed, and its handler's result is returned.
                    for (int i = 0; i < list.Value.Count && !m_elementListInvalidated; ++i)
                    {
                        var e = list.Value[i];
                        if (e.HandlesInputEvents && ElementEnabled(e) && e.Contains(inputPos))
                        {
                            ElementClickedDown = e;
                            return e.HandleInputEvent(inputEvent, finger);
                        }
                    }
                }
            }
            else if (ElementClickedDown != null)
            {
                bool elementDragged = (ElementClickedDown.Dragged  && (inputEvent.Type == InputEvent.EventType.FingerMove || inputEvent.Type == InputEvent.EventType.FingerUp));

                // A move is always forwarded to the pressed element, while a lift is forwarded
                // only when the element is being dragged or the finger is still inside it.
                bool doCallBack = elementDragged || (inputEvent.Type == InputEvent.EventType.FingerUp && ElementClickedDown.Contains(inputPos) || inputEvent.Type == InputEvent.EventType.FingerMove);

                if (doCallBack)
                {
                    eventHandled = ElementClickedDown.HandleInputEvent(inputEvent, finger);
                }

                // This is rechecked after the callback, because code it runs can clear the pressed
                // element, as RemoveUIElement and UpdateElementEnabled both do. Any lift ends the
                // press and resets the drag flag.
                if (ms_elementClickedDown != null && inputEvent.Type == InputEvent.EventType.FingerUp)
                {
                    if (ElementClickedDown.Dragged)
                    {
                        ElementClickedDown.Dragged = false;
                    }
                    ElementClickedDown = null;
                }
            }
        }

        return eventHandled;
    }

    /// <summary>
    /// Rebuilds each element's sprite transforms, but does not change UIWindowRect or m_scale.
    /// </summary>
    public void ScreenSizeChanged()
    {
        foreach (var list in m_uiElementLists)
        {
            foreach (var e in list.Value)
            {
                e.UpdateSpriteTransforms();
            }
        }
    }
}
