using UnityEngine;

/// <summary>
/// A particle effect that runs until it is destroyed, e.g. the resources rising from a producing building.
/// </summary>
public class ConstantParticleEffect : ParticleEffect
{
	public ConstantParticleEffect(Side side, Vector3 position, Transform particleSystem, bool zread)
		: base((Transform)Object.Instantiate(particleSystem, position, (side != Side.Left) ? Quaternion.Euler(0f, 180f, 0f) : Quaternion.identity), zread)
	{
	}

	public override Vector3 Position
	{
		set
		{
			m_transform.position = value;
		}
	}

	public void Destroy()
	{
		if (m_transform != null)
		{
			Object.Destroy(m_transform.gameObject);
		}
		IsOut = true;
	}
}
