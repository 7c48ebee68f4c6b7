/*
 * Runs a countdown victory condition. TimeStepUpdate lowers the remaining seconds on each time
 * step and tints the background label once the last third is reached. FrameStepUpdate compares the
 * remaining time with its value at the previous frame and plays a UI stinger when the 5-minute,
 * 2-minute, 1-minute or 30-second mark is crossed, or when any of the last ten whole seconds is
 * crossed. Both updates return early while the condition is disabled.
 */
using UnityEngine;

public class TimeVictoryCondition : VictoryCondition
{
	private readonly float m_secondsTotal;
	private float m_secondsRemaining;
	private float m_secondsRemainingPreviousFrame;

	public TimeVictoryCondition(
		Side side,
		float seconds,
		UILabel backgroundLabel)
		: base(side, backgroundLabel, 0)
	{
		// Keep track of the total time.
		// With some adjustment for rounding so that we get a 0 "remaining" at the end.
		m_secondsTotal = seconds + 0.49f;
		
		// Initialize time remaining just the same.
		m_secondsRemaining = seconds + 0.49f;
		
		m_secondsRemainingPreviousFrame = seconds;
	}
	
	public override float FractionComplete
	{
		get
		{
			// For example, 60 seconds gives a total of 60.49, and with 40.33 left the result is
			// about 0.333. The result is 0 at the start and reaches 1 once the remaining time is
			// clamped to 0.
			return 1.0f - m_secondsRemaining / m_secondsTotal;
		}
	}

	public override string ProgressMessage
	{
		get
		{
			return TimeHelpers.TimeToString(m_secondsRemaining);
		}
	}

	public override Vector3 FocalPoint
	{
		get
		{
			return Vector3.zero;
		}
	}

	public override void TimeStepUpdate(float deltaTime)
	{
		if (!Enabled)
		{
			return;
		}

		// decrement time passed
		m_secondsRemaining = Mathf.Max(0.0f, m_secondsRemaining - deltaTime);

		// The colour changes once less than a third of the total remains; for a total of 60.49
		// that means below about 20.14 seconds. It is then set again on every later step.
		if (m_backgroundLabel != null &&
			FractionComplete > 0.667f)
		{
			m_backgroundLabel.TextColour = (m_side == Side.Left) ?
				Level.TheLevel.UITuningValues.DarkGreen :
				Color.red;
		}
	}

	public override void FrameStepUpdate()
	{
		if (!Enabled)
		{
			return;
		}

		// The base update runs only while the condition is enabled, because the early return above
		// skips it.
		base.FrameStepUpdate();

		// Play Time Remaining stingers as appropriate.
		AudioClip soundOut = null;
		float volume = 0f;
		SoundTuningValues2D suv = Level.SoundTuningValues2D;
		// Each check fires only on the frame where the remaining time moves from above a mark to
		// at or below it. The else-if chain plays at most one stinger per frame, so if one long
		// frame crosses several marks, the earliest-listed mark wins.
		if (m_secondsRemainingPreviousFrame > 5.0f * 60.0f && m_secondsRemaining <= 5.0f * 60.0f)
		{
			// The Left side gets the Good clip and volume; any other side gets the Bad ones.
			soundOut = (m_side == Side.Left) ? suv.TimeRemaining5MinutesSoundGood : suv.TimeRemaining5MinutesSoundBad;
			volume = (m_side == Side.Left) ? suv.TimeRemaining5MinutesSoundGoodVolume : suv.TimeRemaining5MinutesSoundBadVolume;
		}
		else if (m_secondsRemainingPreviousFrame > 2.0f * 60.0f && m_secondsRemaining <= 2.0f * 60.0f)
		{
			soundOut = (m_side == Side.Left) ? suv.TimeRemaining2MinutesSoundGood : suv.TimeRemaining2MinutesSoundBad;
			volume = (m_side == Side.Left) ? suv.TimeRemaining2MinutesSoundGoodVolume : suv.TimeRemaining2MinutesSoundBadVolume;
		}
		else if (m_secondsRemainingPreviousFrame > 1.0f * 60.0f && m_secondsRemaining <= 1.0f * 60.0f)
		{
			soundOut = (m_side == Side.Left) ? suv.TimeRemaining1MinuteSoundGood : suv.TimeRemaining1MinuteSoundBad;
			volume = (m_side == Side.Left) ? suv.TimeRemaining1MinuteSoundGoodVolume : suv.TimeRemaining1MinuteSoundBadVolume;
		}
		else if (m_secondsRemainingPreviousFrame > 30.0f && m_secondsRemaining <= 30.0f)
		{
			// this one's more dramatic
			soundOut = (m_side == Side.Left) ? suv.TimeRemaining30SecondsSoundGood : suv.TimeRemaining30SecondsSoundBad;
			volume = (m_side == Side.Left) ? suv.TimeRemaining30SecondsSoundGoodVolume : suv.TimeRemaining30SecondsSoundBadVolume;
		}
		else if (m_secondsRemaining > 0.0f && // don't play this at the last moment
			m_secondsRemainingPreviousFrame < 11.0f &&
			Mathf.Floor(m_secondsRemainingPreviousFrame) != Mathf.Floor(m_secondsRemaining))
		{
			// a new integer second was crossed for the last 10 seconds, play number
			soundOut = (m_side == Side.Left) ? suv.TimeRemainingLast10SecondsSoundGood : suv.TimeRemainingLast10SecondsSoundBad;
			// Because the branch above needs the previous value below 11, the first tick comes
			// when the time drops from 10.x to 9.x. One tick follows per whole second down to 0.x,
			// ten in all, and reaching exactly 0 plays nothing.
			volume = (m_side == Side.Left) ? suv.TimeRemainingLast10SecondsSoundGoodVolume : suv.TimeRemainingLast10SecondsSoundBadVolume;
		}

		// A clip left unassigned on the tuning values stays null, so that stinger is silently
		// skipped.
		if (soundOut != null)
		{
			// play sounds
			Level.TheLevel.PlayUISound(soundOut, volume);
		}

		// This value is saved last so the next frame compares against this frame's value. All time
		// steps that run between two frames therefore count as one move.
		m_secondsRemainingPreviousFrame = m_secondsRemaining;
	}
}
