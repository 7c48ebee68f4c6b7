/*
 * Turns desktop input into InputEvents through the inherited FireEvent. Mouse events act as finger
 * 0, number keys select buildings, and arrow keys scroll and zoom. When enabled in the
 * constructor, an Xbox gamepad read through named Input buttons and axes adds tapping, building
 * cycling, scrolling and zooming. Arrow keys are kept in a list from KeyDown to KeyUp and fire
 * again on every Update, while other keys fire once per KeyDown. Nothing is processed while a
 * level is loading.
 */
using System.Collections.Generic;
using UnityEngine;

public class DesktopInputCollector : InputCollector
{
	private readonly bool m_collectXboxGamepadInput;

	/// <summary>
	/// Trigger and D-pad press states, kept between Update calls.
	/// </summary>
	private bool m_leftTriggerDown;
	private bool m_rightTriggerDown;
	private bool m_dpadLeft;
	private bool m_dpadRight;
	private bool m_dpadUp;
	private bool m_dpadDown;

	/// <summary>
	/// Held arrow keys, each listed at most once.
	/// </summary>
	private readonly List<KeyCode> m_pressedRepeatingKeys = new List<KeyCode>();

	public DesktopInputCollector(bool collectXboxGamepadInput)
	{
		m_collectXboxGamepadInput = collectXboxGamepadInput;
	}

	public override void Update(IEnumerable<Event> unityEvents)
	{
		// Returns before reading the events, so the held arrow keys do not fire either.
		if (Application.isLoadingLevel)
		{
			return;
		}

		foreach (Event unityEvent in unityEvents)
		{
			switch (unityEvent.type)
			{
				case EventType.MouseDown:
					FireEvent(InputEvent.EventType.FingerDown, unityEvent.mousePosition, FingerID.Finger0);
					break;

				case EventType.MouseUp:
					FireEvent(InputEvent.EventType.FingerUp, unityEvent.mousePosition, FingerID.Finger0);
					break;

				case EventType.MouseDrag:
					FireEvent(InputEvent.EventType.FingerMove, unityEvent.mousePosition, FingerID.Finger0);
					break;

				case EventType.KeyDown:
					if (IsRepeatingKey(unityEvent.keyCode))
					{
						// The Contains check stops repeated KeyDown events from a held key from
						// adding duplicates, so each held arrow fires once per Update.
						if (!m_pressedRepeatingKeys.Contains(unityEvent.keyCode))
						{
							m_pressedRepeatingKeys.Add(unityEvent.keyCode);
						}
					}
					else
					{
						OnKeyDownEvent(unityEvent.keyCode);
					}
					break;

				case EventType.KeyUp:
					// Every released key is removed; for keys that are not arrows, this has no
					// effect.
					m_pressedRepeatingKeys.Remove(unityEvent.keyCode);
					break;

				case EventType.ScrollWheel:
					// The direction comes from the Input axis rather than from the event, and a
					// value of zero counts as zoom out.
					FireEvent(Input.GetAxis("Mouse ScrollWheel") > 0 ? InputEvent.EventType.ZoomIn : InputEvent.EventType.ZoomOut);
					break;
			}
		}

		// fire events for all repeating keys
		foreach (KeyCode pressedKey in m_pressedRepeatingKeys)
		{
			OnKeyDownEvent(pressedKey);
		}

		if (m_collectXboxGamepadInput)
		{
			// xbox gamepad emulation with joystick 0
			if (Input.GetButtonDown("XBox A"))
			{
				// The A button acts as a mouse click at the current cursor position.
				FireEvent(InputEvent.EventType.FingerDown, Input.mousePosition, FingerID.Finger0);
			}
			if (Input.GetButtonUp("XBox A"))
			{
				FireEvent(InputEvent.EventType.FingerUp, Input.mousePosition, FingerID.Finger0);
			}

			if (Input.GetButtonDown("XBox B"))
			{
			}
			if (Input.GetButtonUp("XBox B"))
			{
			}

			if (Input.GetButtonDown("XBox X"))
			{
			}
			if (Input.GetButtonUp("XBox X"))
			{
			}

			if (Input.GetButtonDown("XBox Y"))
			{
			}
			if (Input.GetButtonUp("XBox Y"))
			{
			}

			if (Input.GetButtonDown("XBox LB"))
			{
				FireEvent(InputEvent.EventType.SelectPrevBuilding);
			}
			if (Input.GetButtonUp("XBox LB"))
			{
			}
			if (Input.GetButtonDown("XBox RB"))
			{
				FireEvent(InputEvent.EventType.SelectNextBuilding);
			}
			if (Input.GetButtonUp("XBox RB"))
			{
			}

			if (Input.GetButtonDown("XBox Back"))
			{
			}
			if (Input.GetButtonUp("XBox Back"))
			{
			}

			if (Input.GetButtonDown("XBox Home"))
			{
			}
			if (Input.GetButtonUp("XBox Home"))
			{
			}

			if (Input.GetButtonDown("XBox LS"))
			{
			}
			if (Input.GetButtonUp("XBox LS"))
			{
			}

			if (Input.GetButtonDown("XBox RS"))
			{
			}
			if (Input.GetButtonUp("XBox RS"))
			{
			}

			float leftRightTriggerValue = Input.GetAxis("XBox Triggers");
			// Both triggers share one axis, with left negative and right positive. A trigger
			// latches down past 0.75 and releases only once it is back inside 0.25, so values in
			// between keep the current state.
			if (leftRightTriggerValue > -0.25f && m_leftTriggerDown)
			{
				m_leftTriggerDown = false;
			}
			if (leftRightTriggerValue < 0.25f && m_rightTriggerDown)
			{
				m_rightTriggerDown = false;
			}
			if (leftRightTriggerValue < -0.75f && !m_leftTriggerDown)
			{
				m_leftTriggerDown = true;
			}
			if (leftRightTriggerValue > 0.75f && !m_rightTriggerDown)
			{
				m_rightTriggerDown = true;
			}

			float dpadLeftRightValue = Input.GetAxis("XBox DPad Hor");
			float dpadUpDownValue = Input.GetAxis("XBox DPad Vert");
			// The D-pad counts only at exactly -1 or 1; any other value clears both flags on that
			// axis.
			if (dpadLeftRightValue == -1.0f)
			{
				if (!m_dpadLeft)
				{
					m_dpadLeft = true;
				}
			}
			else if (dpadLeftRightValue == 1.0f)
			{
				if (!m_dpadRight)
				{
					m_dpadRight = true;
				}
			}
			else
			{
				m_dpadLeft = false;
				m_dpadRight = false;
			}
			if (dpadUpDownValue == -1.0f)
			{
				if (!m_dpadDown)
				{
					m_dpadDown = true;
				}
			}
			else if (dpadUpDownValue == 1.0f)
			{
				if (!m_dpadUp)
				{
					m_dpadUp = true;
				}
			}
			else
			{
				m_dpadDown = false;
				m_dpadUp = false;
			}

			float rightStickLeftRightAxisValue = Input.GetAxis("XBox RS Hor");
			// Strips a 0.3 dead zone and rescales the rest to 0..1, so 0.65 and -0.65 both give
			// 0.5; the sign picks the event.
			float rightStickLeftRightMappedValue = (Mathf.Abs(rightStickLeftRightAxisValue) - 0.3f) / 0.7f;
			if (rightStickLeftRightAxisValue > 0.3f)
			{
				FireEvent(InputEvent.EventType.ScrollRight, rightStickLeftRightMappedValue);
			}
			else if (rightStickLeftRightAxisValue < -0.3f)
			{
				FireEvent(InputEvent.EventType.ScrollLeft, rightStickLeftRightMappedValue);
			}

			float rightStickUpDownAxisValue = Input.GetAxis("XBox RS Vert");
			float rightStickUpDownMappedValue = (Mathf.Abs(rightStickUpDownAxisValue) - 0.3f) / 0.7f;
			// The vertical stick zooms in when positive and out when negative, with the same dead
			// zone.
			if (rightStickUpDownAxisValue > 0.3f)
			{
				FireEvent(InputEvent.EventType.ZoomIn, rightStickUpDownMappedValue);
			}
			else if (rightStickUpDownAxisValue < -0.3f)
			{
				FireEvent(InputEvent.EventType.ZoomOut, rightStickUpDownMappedValue);
			}
		}
	}

	/// <summary>
	/// Only the arrow keys repeat while held.
	/// </summary>
	private static bool IsRepeatingKey(KeyCode keyCode)
	{
		switch (keyCode)
		{
			case KeyCode.UpArrow:
			case KeyCode.DownArrow:
			case KeyCode.LeftArrow:
			case KeyCode.RightArrow:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Keys 0 to 8 select the general or a building; keys not listed fire nothing.
	/// </summary>
	private void OnKeyDownEvent(KeyCode keyCode)
	{
		switch (keyCode)
		{
			case KeyCode.Alpha0: FireEvent(InputEvent.EventType.SelectGeneral); break;
			case KeyCode.Alpha1: FireEvent(InputEvent.EventType.SelectHQ); break;
			case KeyCode.Alpha2: FireEvent(InputEvent.EventType.SelectMarket); break;
			case KeyCode.Alpha3: FireEvent(InputEvent.EventType.SelectBlacksmith); break;
			case KeyCode.Alpha4: FireEvent(InputEvent.EventType.SelectLumbercamp); break;
			case KeyCode.Alpha5: FireEvent(InputEvent.EventType.SelectShrine); break;
			case KeyCode.Alpha6: FireEvent(InputEvent.EventType.SelectBarracks); break;
			case KeyCode.Alpha7: FireEvent(InputEvent.EventType.SelectDojo); break;
			case KeyCode.Alpha8: FireEvent(InputEvent.EventType.SelectMonastery); break;
			case KeyCode.UpArrow: FireEvent(InputEvent.EventType.ZoomIn); break;
			case KeyCode.LeftArrow: FireEvent(InputEvent.EventType.ScrollLeft); break;
			case KeyCode.RightArrow: FireEvent(InputEvent.EventType.ScrollRight); break;
			case KeyCode.DownArrow: FireEvent(InputEvent.EventType.ZoomOut); break;
		}
	}

	/// <summary>
	/// Returns the label of the number key that OnKeyDownEvent maps to this type, or null when no
	/// key selects it.
	/// </summary>
	public static string GetKeyboardShortCut(UnitType unitType)
	{
		switch (unitType)
		{
			case UnitType.General: return "0";
			case UnitType.HQ: return "1";
			case UnitType.Market: return "2";
			case UnitType.Blacksmith: return "3";
			case UnitType.LumberCamp: return "4";
			case UnitType.Shrine: return "5";
			case UnitType.Barracks: return "6";
			case UnitType.Dojo: return "7";
			case UnitType.Monastery: return "8";
		}

		return null;
	}
}
