/*
 * Plain holder for three tuning numbers of a power: focus time, duration and a value.
 */
using UnityEngine;

public class PowerTuningParameters
{
	public float TimeToFocus;

	public float Duration;

	public float Value;
}
