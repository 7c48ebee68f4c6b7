/*
 * Drives an on/off blink cycle from frame deltas supplied by the caller. Reset starts in the on
 * state with a full on period and the whole flashing time. Update counts both timers down and
 * toggles the state as each period runs out. Stop, or the flashing time running out, forces the
 * state off.
 */
using UnityEngine;
public class Flasher
{
	private float m_onDuration;
	private float m_offDuration;
	private float m_flashingDuration;
	
	private float m_timeToStateChange;
	private float m_timeToStopFlashing;
	
	public bool IsFlashing { get { return m_timeToStopFlashing > 0; } }
	public bool InOnState { get; private set; }

	public Flasher( float onDuration, float offDuration, float flashingDuration )
	{
		m_onDuration = onDuration;
		m_offDuration = offDuration;
		m_flashingDuration = flashingDuration;
		Reset();
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="Flasher"/> class,
	/// making it flash indefinitely.
	/// </summary>
	public Flasher( float onDuration, float offDuration )
		: this( onDuration, offDuration, 1e+30f )
	{
	}

	public void Update( float deltaTime )
	{
		m_timeToStopFlashing	-= deltaTime;
		
		if( m_timeToStopFlashing <= 0 )
		{
			InOnState = false;
		}
		else
		{
			m_timeToStateChange -= deltaTime;
						
			// This is a loop so that one large delta spanning several periods toggles more than
			// once, and both durations must be positive for it to end. For example, with on 0.2,
			// off 0.3, 0.25 left and a delta of 0.6: the timer goes to -0.35 and the state turns
			// off, then -0.05 and on, then 0.15.
			while( m_timeToStateChange <= 0 )
			{
				InOnState = !InOnState;
				m_timeToStateChange += InOnState ? m_onDuration : m_offDuration;
			}
		}
	}
	
	public void Reset()
	{
		InOnState = true;
		m_timeToStateChange = m_onDuration;
		m_timeToStopFlashing = m_flashingDuration;
	}
	
	public void Stop()
	{
		InOnState = false;
		m_timeToStopFlashing = 0;
	}
}
