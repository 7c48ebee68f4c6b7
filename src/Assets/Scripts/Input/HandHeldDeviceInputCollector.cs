/*
 * Turns touches read directly from Input.touches into InputEvents and ignores the events passed
 * in. Only finger IDs 0 and 1 are reported, and other touches are skipped. Nothing is read while a
 * level is loading.
 */
using System.Collections.Generic;
using UnityEngine;

public class HandHeldDeviceInputCollector : InputCollector
{
	public override void Update(IEnumerable<Event> events)
	{
		if (Application.isLoadingLevel)
		{
			return;
		}

		foreach (Touch touch in Input.touches)
		{
			if (touch.fingerId == 0)
			{
				// A second or later tap fires FingerDoubleTap, and the check below then also fires
				// FingerDown for the same touch.
				if (touch.tapCount >= 2 && touch.phase == TouchPhase.Began)
				{
					FireEvent(InputEvent.EventType.FingerDoubleTap, touch.position, FingerID.Finger0);
				}

				// Stationary and canceled phases fire nothing.
				if (touch.phase == TouchPhase.Began)
				{
					FireEvent(InputEvent.EventType.FingerDown, touch.position, FingerID.Finger0);
				}
				else if (touch.phase == TouchPhase.Ended)
				{
					FireEvent(InputEvent.EventType.FingerUp, touch.position, FingerID.Finger0);
				}
				else if (touch.phase == TouchPhase.Moved)
				{
					FireEvent(InputEvent.EventType.FingerMove, touch.position, FingerID.Finger0);
				}
			}
			else if (touch.fingerId == 1)
			{
				if (touch.phase == TouchPhase.Began)
				{
					FireEvent(InputEvent.EventType.FingerDown, touch.position, FingerID.Finger1);
				}
				else if (touch.phase == TouchPhase.Ended)
				{
					FireEvent(InputEvent.EventType.FingerUp, touch.position, FingerID.Finger1);
				}
				else if (touch.phase == TouchPhase.Moved)
				{
					FireEvent(InputEvent.EventType.FingerMove, touch.position, FingerID.Finger1);
				}
			}
		}
	}
}
