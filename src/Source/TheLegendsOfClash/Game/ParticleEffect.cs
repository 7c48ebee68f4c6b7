/*
 * Base for effects that wrap a particle transform. When z-read is off, it gives the material the
 * level's no-z-read shader and render queue 3001. It also caches the emitter's normal energy,
 * emission and vertical world velocity, so Speed can rescale them later.
 */
using UnityEngine;

public abstract class ParticleEffect
{
	protected readonly Transform m_transform;

	private float m_speed = 1f;

	private readonly float m_normalParticleEnergyMin;

	private readonly float m_normalParticleEnergyMax;

	private readonly float m_normalParticleEmissionMin;

	private readonly float m_normalParticleEmissionMax;

	private readonly float m_normalParticleWorldVelocityY;

	protected ParticleEffect(Transform transform, bool zread)
	{
		IsOut = false;
		m_transform = transform;
		if (!zread)
		{
			m_transform.renderer.material.shader = Level.LevelTypeTuningValues.ParticleNoZReadShader;
			m_transform.renderer.material.renderQueue = 3001;
		}
		ParticleEmitter particleEmitter = m_transform.particleEmitter;
		// Without an emitter, the cached values stay at zero.
		if (particleEmitter != null)
		{
			m_normalParticleEnergyMin = particleEmitter.minEnergy;
			m_normalParticleEnergyMax = particleEmitter.maxEnergy;
			m_normalParticleEmissionMin = particleEmitter.minEmission;
			m_normalParticleEmissionMax = particleEmitter.maxEmission;
			m_normalParticleWorldVelocityY = particleEmitter.worldVelocity.y;
		}
	}

	public bool IsOut { get; set; }

	public abstract Vector3 Position { set; }

	/// <summary>
	/// Rescales from the cached normal values, not the current ones, so repeated sets do not
	/// compound. For example, Speed 2 halves particle energy and doubles emission and vertical
	/// velocity. The world velocity's X and Z are set to zero.
	/// </summary>
	public float Speed
	{
		set
		{
			// m_speed starts at 1, which matches the unscaled cached values, so setting 1 first
			// changes nothing.
			if (value != m_speed)
			{
				m_speed = value;
				ParticleEmitter particleEmitter = m_transform.particleEmitter;
				particleEmitter.minEnergy = m_normalParticleEnergyMin / value;
				particleEmitter.maxEnergy = m_normalParticleEnergyMax / value;
				particleEmitter.worldVelocity = new Vector3(0f, m_normalParticleWorldVelocityY * value, 0f);
				particleEmitter.minEmission = m_normalParticleEmissionMin * value;
				particleEmitter.maxEmission = m_normalParticleEmissionMax * value;
			}
		}
	}
}
