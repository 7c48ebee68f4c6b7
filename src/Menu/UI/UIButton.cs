/*
 * A UILabel-based button that turns touch input into click events, can show a progress fill, and
 * saves its state as text. HandleInputEvent raises OnClickedDown on a finger down. On a finger up
 * while UIManager reports this button as the element clicked down, it calls PerformClick if
 * Clickable allows it, which plays ClickedSound and raises OnClicked. The FractionComplete setter
 * raises OnProgressComplete when the value first reaches 1 and calls RefreshProgressIndicator,
 * which swaps the sprite shader and feeds it the UV edges and fraction. SaveState and LoadState
 * read and write the same one-line format.
 */
using System;
using System.IO;
using UnityEngine;

public class UIButton : UILabel
{
	public delegate void Clicked( UIElement element, Vector2 position );
	public delegate void ReportProgressComplete( UIButton button );

	public event Clicked OnClicked;
	public event Clicked OnClickedDown;
	/// <summary>
	/// Assigned directly rather than as an event; the FractionComplete setter is the only caller
	/// shown.
	/// </summary>
	public ReportProgressComplete OnProgressComplete;

	public AudioClip ClickedSound { private get; set; }
	public float ClickedSoundVolume { private get; set; }
	public bool InputEventsFallThrough { get; set; }
	public bool ShowProgressBackground { private get; set; }
	public bool AllowClickingWhenInActive { private get; set; }
	public bool AllowClickingWhenInComplete { private get; set; }

	public UIButton(float x, float y, float depth, ManagedTextureID backgroundTextureName, UIManager manager, bool rotated) : base(x, y, depth, backgroundTextureName, manager, rotated)
	{
		Initialise();
	}

	public UIButton(float x, float y, float depth, ManagedTextureID backgroundTextureName, UIManager manager) : base(x, y, depth, backgroundTextureName, manager)
	{
		Initialise();
	}

	public UIButton(float x, float y, float depth, ManagedTextureID backgroundTextureName, bool forceTransparent, UIManager manager) : base(x, y, depth, backgroundTextureName, forceTransparent, manager)
	{
		Initialise();
	}

	public UIButton(float x, float y, float depth, int width, int height, UIManager manager) : base(x, y, depth, width, height, manager)
	{
		Initialise();
	}

	public override void UpdateDisplayState()
	{
		// An active button shows darkened while UIManager.ShowDepressed says it is pressed; an
		// inactive one follows DarkenWhenInactive instead.
		Darkened = Active ? UIManager.ShowDepressed( this ) : DarkenWhenInactive;
	}

	public void PerformClick( Vector2 position )
	{
		LevelBase.TheLevelBase.PlayUISound( ClickedSound, ClickedSoundVolume );

		if( OnClicked != null )
		{
			OnClicked( this, position );
		}
	}

	public override uint UIGroupMask
	{
		set
		{
			SetUIGroupMask( value );
		}
	}

	public virtual bool Clickable
	{
		get
		{
			// All three conditions must hold; for example, an enabled, active button at
			// FractionComplete 0.4 stays unclickable unless AllowClickingWhenInComplete is set.
			return m_uiManager.ElementEnabled(this) && ( Active || AllowClickingWhenInActive ) && ( ( m_fractionComplete >= 1.0f ) || AllowClickingWhenInComplete );
		}
	}

	public float FractionComplete
	{
		get
		{
			return m_fractionComplete;
		}
		set
		{
			if( m_fractionComplete != value )
			{
				// Fires only on a rise across 1: 0.5 to 1.0 fires, but 1.0 to 1.2 and 1.2 to 0.3
				// do not; it runs before the field is stored, so a handler still reads the old
				// value.
				if( ( m_fractionComplete < 1.0f ) && ( value >= 1.0f ) && ( OnProgressComplete != null ) )
				{
					OnProgressComplete( this );
				}

				m_fractionComplete = value;

				RefreshProgressIndicator();
			}
		}
	}

	private void Initialise()
	{
		Active = true;
		UpdateDisplayState();
		HandlesInputEvents = true;
		ShowProgressBackground = true;
		AllowClickingWhenInActive = false;
		// m_fractionComplete starts at 0, so this assignment passes the change check and runs
		// RefreshProgressIndicator; OnProgressComplete is still null here, so nothing fires.
		FractionComplete = 1.0f;
		ClickedSoundVolume = 1.0f;
	}

	public override bool HandleInputEvent(InputEvent inputEvent, FingerID finger)
	{
		if( ( UIManager.ElementClickedDown == this ) && ( inputEvent.Type == InputEvent.EventType.FingerUp ) )
		{
			if( Clickable )
			{
				PerformClick( new Vector2( inputEvent.FingerX, inputEvent.FingerY ) );
			}

			// Finger tracking is cleared on this finger up even when the button is not clickable.
			if( Level.TheLevel != null )
			{
				Level.TheLevel.ClearPlayersTrackingFinger( finger );
			}
		}
		else if( ( inputEvent.Type == InputEvent.EventType.FingerDown ) && ( OnClickedDown != null ) )
		{
			OnClickedDown( this, new Vector2( inputEvent.FingerX, inputEvent.FingerY ) );
		}

		UpdateDisplayState();

		return !InputEventsFallThrough;
	}

	public void RefreshProgressIndicator()
	{
		if( m_backgroundSprite != null )
		{
			m_displayedProgress = Mathf.Min( 1.0f, m_fractionComplete );

			// The progress shader is used only while the fraction is below 1 and
			// ShowProgressBackground is set; otherwise Darkened picks the darkened or the original
			// shader.
			bool progressing = ( m_fractionComplete < 1.0f ) && ShowProgressBackground;
			Shader = 
				progressing 
				? 
				LevelBase.TheLevelBase.SpriteProgressShader 
				:
				( Darkened ? LevelBase.TheLevelBase.SpriteDarkenedShader : OriginalShader );
			if( progressing )
			{
				float minY = UntransformedUVs[3].y;
				float maxY = UntransformedUVs[0].y;
				float minX = UntransformedUVs[0].x;
				float maxX = UntransformedUVs[1].x;
				Material.SetVector( "_UVEdges", new Vector4( minX, minY, maxX, maxY ) );
				Material.SetFloat( "_FractionComplete", m_fractionComplete );
			}
		}
	}

	public virtual void SaveState(StreamWriter writer)
	{
		writer.WriteLine("uibutton start");
		writer.WriteLine(string.Format("state {0} {1} {2} {3} {4}", InputEventsFallThrough, ShowProgressBackground, m_depressed, m_displayedProgress, m_fractionComplete));
		writer.WriteLine("uibutton end");
	}

	public virtual void LoadState(TextReader reader)
	{
		// Skip the "uibutton start" line
		string uiButtonStart = reader.ReadLine();

		bool endReached = false;
		while (!endReached)
		{
			string[] wordsArray = reader.ReadWords(' ');
			switch (wordsArray[0])
			{
				case "state":
					{
						InputEventsFallThrough = bool.Parse(wordsArray[1]);
						ShowProgressBackground = bool.Parse(wordsArray[2]);
						m_depressed = bool.Parse(wordsArray[3]);
						m_displayedProgress = float.Parse(wordsArray[4]);
						// Set through the property last, so a loaded value can fire
						// OnProgressComplete and refresh the indicator, which rewrites
						// m_displayedProgress when a background sprite exists.
						FractionComplete = float.Parse(wordsArray[5]);
					}
					break;
				default:
					// Assume that any unknown text found means we need to exit.
					endReached = true;
					break;
			}
		}
	}

	// Protected just for use by tutorial.
	protected void SetUIGroupMask( uint value )
	{
		// I had to change to code to work this way rather than the correct way
		// Since our MonoBehaviours didn't seem to call the 'set' on our derived
		// classes
		base.UIGroupMask = value;
	}

	private bool m_depressed;
	private float m_fractionComplete;
	private float m_displayedProgress;
}
