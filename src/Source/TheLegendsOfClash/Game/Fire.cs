using UnityEngine;

/// <summary>
/// A fire burning on a damaged building until the building is repaired or gone.
/// </summary>
public class Fire : ParticleEffect
{
	public Fire(Transform prefab, Vector3 position)
		: base((Transform)Object.Instantiate(prefab, position, Quaternion.identity), true)
	{
	}

	public override Vector3 Position
	{
		set
		{
			m_transform.position = value;
		}
	}

	/// <summary>
	/// Stops feeding the fire: it goes out once its last particles have died.
	/// </summary>
	public void End()
	{
		ParticleEmitter particleEmitter = m_transform.particleEmitter;
		float burnOut = 0f;
		if (particleEmitter != null)
		{
			particleEmitter.emit = false;
			burnOut = particleEmitter.maxEnergy;
		}
		Level.TheLevel.AddDelayedCallback(Out, null, burnOut);
	}

	private void Out(object parameter)
	{
		if (m_transform != null)
		{
			Object.Destroy(m_transform.gameObject);
		}
		IsOut = true;
	}
}
