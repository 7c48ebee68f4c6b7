using UnityEngine;

/// <summary>
/// UI component offering OK and Cancel buttons to the user.
/// </summary>
public class OKCancelMenuBar : MenuBar
{
    /// <summary>
    /// Reference to OK button.
    /// </summary>
    private readonly UIButton m_okButton;

    /// <summary>
    /// Reference to "Close" "Cancel" button.
    /// </summary>
    private readonly UIButton m_cancelButton;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="level">Current level.</param>
    /// <param name="uiGroupMask">UI group mask of the buttons.</param>
    public OKCancelMenuBar(Level level, uint uiGroupMask) : base(level, uiGroupMask, Side.Left)
    {
        UIManager uiManager = Level.TheLevel.UIManager;

        // In letterbox mode both buttons are offset by 200 across and 1.2 border heights up.
        // Otherwise they start at the origin.
        float x = LevelBase.LetterBoxMode ? 200 : 0;
        float y = LevelBase.LetterBoxMode ? 1.2f * m_level.BorderHeight : 0f;

        // Only OK uses a BottomRight origin and AllowClickingWhenInActive. Clicked still returns
        // OK only when the button reports Clickable.
        m_okButton = new UIButton(x, y, 70f, ManagedTextureID.level_accept, uiManager)
        {
            Origin = OriginType.BottomRight,
            UIGroupMask = uiGroupMask,
            AllowClickingWhenInActive = true,
            InputEventsFallThrough = true,
        };

        m_cancelButton = new UIButton(x, y, 70f, ManagedTextureID.level_cancel, uiManager)
        {
            UIGroupMask = uiGroupMask,
            InputEventsFallThrough = true,
        };

        // Every run mode except Mobile shrinks both buttons to 0.75 size.
        if (LevelBase.RunMode != RunMode.Mobile)
        {
            m_okButton.SetNewSize(0.75f);
            m_cancelButton.SetNewSize(0.75f);
        }

        m_buttons.Add(m_okButton);
        m_buttons.Add(m_cancelButton);
    }

    /// <summary>
    /// Property used to control the OK button.
    /// </summary>
    public bool EnableOK
    {
        // This toggles Active, not Enabled, so GetFrontUIElement still finds the OK button when it
        // is switched off here.
        set
        {
            m_okButton.Active = value;
        }
    }

    /// <summary>
    /// Enables / Disables all bottom bar buttons.
    /// </summary>
    public override bool Enabled
    {
        // Only the setter is overridden. The getter comes from MenuBar.
        set
        {
            m_okButton.Enabled = value;
            m_cancelButton.Enabled = value;

            base.Enabled = value;
        }
    }

    /// <summary>
    /// Given a clicked event from the user via the <paramref name="screenPosition"/> fire the relevant event.
    /// </summary>
    /// <param name="screenPosition">Position on the screen to check.</param>
    public override ClickedResult Clicked(Vector2 screenPosition)
    {
        UIElement clickedUIElement = GetFrontUIElement(screenPosition);

        if (clickedUIElement is UIButton)
        {
            UIButton clickedButton = clickedUIElement as UIButton;

            // A hit on a button that isn't clickable falls through to None and plays no sound.
            if (clickedButton.Clickable)
            {
                if (m_okButton == clickedButton)
                {
                    m_level.PlayUISound(Level.SoundTuningValues2D.ConfirmButtonSound, Level.SoundTuningValues2D.ConfirmButtonSoundVolume);

                    return ClickedResult.OK;
                }
                else if (m_cancelButton == clickedButton)
                {
                    m_level.PlayUISound(Level.SoundTuningValues2D.CancelButtonSound, Level.SoundTuningValues2D.CancelButtonSoundVolume);

                    return ClickedResult.Cancel;
                }
            }
        }

        return ClickedResult.None;
    }
}
