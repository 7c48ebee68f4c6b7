/*
 * A slider made of a clickable background bar and a draggable handle. The orientation is taken
 * from the background's longer side. The handle's travel is limited to the middle 80% of the bar,
 * minus its own length. Dragging the handle or clicking the bar centres the handle on the pointer,
 * clamps it to that travel and reports a 0–1 value through the optional callback. Setting
 * NormalizedValue moves the handle without firing that callback.
 */
using UnityEngine;
using MenuUtils;
public class Slider
{
    private readonly Positioned m_onPositioned;
    private readonly OriginType m_origin;

	private enum Orientation
	{
		Horizontal,
		Vertical
	}

	private readonly float m_handleStart;
	private readonly float m_slideLength;

	private UIDraggable m_handle;
	private UIButton m_background;
	
	private readonly Orientation m_orientation;
	private readonly UIManager m_uiManager;

    public delegate void Positioned(float position);

    public Slider(float depth, float scale, Vector2 position, OriginType origin, ManagedTextureID background, Vector2 backgroundDimensions, ManagedTextureID handle, bool useCustomHandleHitBox,
		Rect handleHitBox, UIManager uiManager, Positioned onPositioned)
    {
        m_origin = origin;
    	m_uiManager = uiManager;

        m_onPositioned = onPositioned;

        // A square background counts as vertical.
        m_orientation = backgroundDimensions.x > backgroundDimensions.y ? Orientation.Horizontal : Orientation.Vertical;

        m_background = new UIButton(position.x, position.y, depth, background, uiManager) { Origin = origin };
        m_background.SetSize(backgroundDimensions.x, backgroundDimensions.y);
        m_background.OnClicked += OnBackgroundClicked;
        
        // The handle sits one depth unit below the background's depth value.
        m_handle = new UIDraggable(0, 0, depth - 1, handle, uiManager, OnHandleMoved) { Origin = origin, UseCustomHitBox = useCustomHandleHitBox, CustomHitBox = handleHitBox };
        // The scale multiplies the handle texture's own size.
        m_handle.SetSize(Mathf.RoundToInt(m_handle.Width * scale), Mathf.RoundToInt(m_handle.Height * scale));

        // Travel starts 10% in from the background's leading edge. For example, a bar at X 100
        // that is 300 wide gives a start of 130.
        m_handleStart = m_orientation == Orientation.Horizontal ? m_background.X + backgroundDimensions.x * 0.1f : m_background.Y + backgroundDimensions.y * 0.1f;

        // For that 300-wide bar and a 40-wide handle, 240 - 40 = 200. The handle's X then runs
        // from 130 to 330, so its far edge stops at 370, the 90% mark.
        m_slideLength = m_orientation == Orientation.Horizontal ? backgroundDimensions.x * 0.8f - m_handle.Width : backgroundDimensions.y * 0.8f - m_handle.Height;
        // The start is passed for both axes, but only the sliding axis is used; the other axis is
        // centred. The slider therefore begins at value 0.
        PositionHandleRestricted(new Vector2(m_handleStart, m_handleStart));
        
        Enabled = true;
    }

    public bool Enabled { set { m_handle.Enabled = value; m_background.Enabled = value; } }

	public float NormalizedValue
	{
		get
		{
			float handlePosition = m_orientation == Orientation.Horizontal ? m_handle.X : m_handle.Y;
			// With the example above, a handle at X 230 gives (230 - 130) / 200 = 0.5. Positions
			// are rounded to whole pixels, so values move in steps of 1/slideLength.
			return Mathf.Clamp((handlePosition - m_handleStart) / m_slideLength, 0, 1);	
		}
		set
		{
			// Out-of-range input is clamped. Setting this does not re-centre the cross axis or
			// invoke the callback.
			float normalisedValue = Mathf.Clamp(value, 0, 1);
			float realValue = m_handleStart + normalisedValue * m_slideLength;

			if(m_orientation == Orientation.Horizontal)
			{
				m_handle.X = Mathf.RoundToInt(realValue);
			}
			else
			{
				m_handle.Y = Mathf.RoundToInt(realValue);
			}
		}
	}

    public float X { get { return m_background.X; } }
    public float Y { get { return m_background.Y; } }
    public float Depth { get { return m_background.Depth; } }
    public float Width { get { return m_background.Width; } }
    public float Height { get { return m_background.Height; } }

    /// <summary>
    /// A click on the bar jumps the handle as if it had been dragged there.
    /// </summary>
    private void OnBackgroundClicked(UIElement element, Vector2 position)
	{
		OnHandleMoved(element, position);
    }

	private void OnHandleMoved(UIElement element, Vector2 movedTo)
	{
        movedTo = m_uiManager.ScreenToUI(m_origin,movedTo);

		// After converting to UI space relative to the origin, half the handle size is subtracted
		// so the handle's centre, not its corner, lands under the pointer.
		movedTo -= new Vector2(m_handle.Width * 0.5f, m_handle.Height * 0.5f);

		PositionHandleRestricted(movedTo);

        // Fires after every drag step or click, even when the clamped value has not changed.
        if (m_onPositioned != null)
            m_onPositioned.Invoke(NormalizedValue);
	}

	/// <summary>
	/// Re-centres the handle across the bar on every call, then clamps it along the bar to the
	/// travel range.
	/// </summary>
	private void PositionHandleRestricted(Vector2 movedTo)
	{
		if(m_orientation == Orientation.Horizontal)
		{
			m_handle.Y = Mathf.RoundToInt(m_background.Y + (m_background.Height - m_handle.Height) * 0.5f);
			m_handle.X = Mathf.RoundToInt(Mathf.Clamp(movedTo.x, m_handleStart, m_handleStart + m_slideLength));
		}
		else
		{
			m_handle.X = Mathf.RoundToInt(m_background.X + (m_background.Width - m_handle.Width) * 0.5f);
			m_handle.Y = Mathf.RoundToInt(Mathf.Clamp(movedTo.y, m_handleStart, m_handleStart + m_slideLength));
		}
	}
	
	/// <summary>
	/// Clears both references, so the slider cannot be used after this call.
	/// </summary>
	public void Destroy()
	{
		m_handle.Destroy();
		m_handle = null;
		
		m_background.Destroy();
		m_background = null;
	}
}
