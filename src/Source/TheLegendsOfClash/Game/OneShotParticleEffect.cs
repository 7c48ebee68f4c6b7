/*
 * Spawns a copy of a particle prefab at a position, turned 180 degrees about Y for sides other
 * than Left. The timed constructor schedules Out with the level, which destroys the copy after the
 * given duration and marks the effect out.
 */
using System;
using UnityEngine;

public class OneShotParticleEffect : ParticleEffect
{
	/// <summary>
	/// Turns the copy for every side except Left and schedules no removal.
	/// </summary>
	public OneShotParticleEffect(Side side, Vector3 position, Transform particleSystem, bool zread)
		: base((Transform)UnityEngine.Object.Instantiate(particleSystem, position, (side != Side.Left) ? Quaternion.Euler(0f, 180f, 0f) : Quaternion.identity), zread)
	{
	}

	/// <summary>
	/// Turns the copy only when the side is not Left and rotateForRightSide is set.
	/// </summary>
	public OneShotParticleEffect(Side side, Vector3 position, Transform particleSystem, float duration, bool zread, bool rotateForRightSide)
		: base((Transform)UnityEngine.Object.Instantiate(particleSystem, position, (side != Side.Left && rotateForRightSide) ? Quaternion.Euler(0f, 180f, 0f) : Quaternion.identity), zread)
	{
		Level.TheLevel.AddDelayedCallback(Out, null, duration);
	}

	public override Vector3 Position
	{
		set
		{
			m_transform.position = value;
		}
	}

	private void Out(object parameter)
	{
		// The spawned object may already be gone by the time the delayed callback runs.
		if (m_transform != null)
		{
			UnityEngine.Object.Destroy(m_transform.gameObject);
		}
		base.IsOut = true;
	}
}
