/*
 * Flies a projectile from a start point toward a unit, a building or nothing. TimeStepUpdate
 * advances progress from 0 to 1 and reports when to destroy the projectile; FrameStepUpdate places
 * the transform on a sine-lifted arc. On arrival it plays impact audio and hits a building target
 * once. Destroy raises OnDestroy and may spawn an impact effect. It then either frees the object
 * or hides it and hands it to the battlefield, so PostDestroyTimeStepUpdate can free it once its
 * sound ends.
 */
using System;
using UnityEngine;

public class Projectile
{
	public delegate void DestroyCallback(Projectile projectile, object targetObject);

	public readonly ProjectileType Type;

	private readonly BattleUnit m_firedByUnit;

	private readonly BattleField m_battleField;

	private readonly Vector3 m_startPosition;

	private readonly Vector3 m_targetOffset;

	private readonly object m_target;

	private readonly float m_normalizedSpeed;

	private readonly float m_totalDistance;

	private readonly float m_trajectoryCurvature;

	private readonly bool m_showImpactEffect;

	private readonly bool m_keepAfterImpact;

	private readonly float m_buildingHitDamage;

	private readonly float m_totalFlightTime;

	private float m_normalizedTime;

	private Transform m_transform;

	private Vector3 m_direction;

	public bool Destroyed;

	private bool m_hit;

	private float m_timeAfterImpact;

	private readonly ProjectileOutcome m_outcome;

	private AudioSource m_audioSource;

	public Vector3 DestroyedPosition;

	public Projectile(BattleUnit firedByUnit, ProjectileType type, BattleField battleField, Transform transform, Vector3 startPosition, object target, Vector3 targetOffset, float speed, float trajectoryCurvature, bool showImpactEffect, bool keepAfterImpact, float buildingHitDamage, ProjectileOutcome outcome)
	{
		Type = type;
		m_firedByUnit = firedByUnit;
		m_startPosition = startPosition;
		m_battleField = battleField;
		m_target = target;
		m_targetOffset = targetOffset;
		m_normalizedTime = 0f;
		m_transform = transform;
		m_showImpactEffect = showImpactEffect;
		m_keepAfterImpact = keepAfterImpact;
		m_trajectoryCurvature = trajectoryCurvature;
		// Distance and speed are fixed at launch from the target's position plus offset. For a
		// distance of 10 and a speed of 5, progress grows 0.5 per second and the flight takes 2
		// seconds.
		m_totalDistance = (TargetPosition + targetOffset - m_startPosition).magnitude;
		m_normalizedSpeed = speed / m_totalDistance;
		m_buildingHitDamage = buildingHitDamage;
		m_totalFlightTime = m_totalDistance / speed;
		Destroyed = false;
		m_outcome = outcome;
		m_audioSource = transform.gameObject.AddComponent<AudioSource>();
	}

	public event DestroyCallback OnDestroy;

	public float TimeToImpact
	{
		get
		{
			// At progress 0.25 of a 2-second flight this returns 1.5; it goes negative after
			// impact.
			return (1f - m_normalizedTime) * m_totalFlightTime;
		}
	}

	public UpdateResult TimeStepUpdate(float deltaTime)
	{
		m_normalizedTime += m_normalizedSpeed * deltaTime;
		if (m_normalizedTime >= 1f)
		{
			if (m_transform.particleEmitter != null)
			{
				m_transform.particleEmitter.minEmission = 0f;
				m_transform.particleEmitter.maxEmission = 0f;
			}
			// A unit target is removed as soon as the projectile arrives. A building or a missing
			// target may linger only if keepAfterImpact is set: up to 1 second for a building and
			// up to 40 seconds with no target.
			if (m_target != null && !(m_target is BuildingUnit))
			{
				return UpdateResult.DestroyMe;
			}
			// Converts the progress beyond 1 back into seconds since impact.
			float timeSinceImpact = (m_normalizedTime - 1f) / m_normalizedSpeed;
			m_timeAfterImpact = ((m_target != null) ? 1 : 40);
			if (!m_keepAfterImpact || timeSinceImpact > m_timeAfterImpact)
			{
				return UpdateResult.DestroyMe;
			}
			return UpdateResult.KeepMe;
		}
		return UpdateResult.KeepMe;
	}

	/// <summary>
	/// Keeps the object while its impact sound plays, then destroys it and drops its references.
	/// </summary>
	public UpdateResult PostDestroyTimeStepUpdate()
	{
		if (m_audioSource.isPlaying)
		{
			return UpdateResult.KeepMe;
		}
		m_audioSource = null;
		UnityEngine.Object.Destroy(m_transform.gameObject);
		m_transform = null;
		return UpdateResult.DestroyMe;
	}

	public void FrameStepUpdate()
	{
		// Aims at the target's current hips each frame, so the path bends toward a target that
		// moves.
		Vector3 aimPosition = TargetHipsPosition + m_targetOffset;
		Vector3 position;
		if (m_normalizedTime < 1f)
		{
			position = m_startPosition + m_normalizedTime * (aimPosition - m_startPosition);
			// The arc peaks mid-flight. With distance 10 and curvature 1, it lifts the projectile
			// 2 units at progress 0.5.
			position.y += 0.2f * m_totalDistance * m_trajectoryCurvature * Mathf.Sin(Mathf.PI * m_normalizedTime);
			m_direction = aimPosition - m_startPosition;
			// 0.6 is close to 0.2·π, the slope factor of the arc. The projectile therefore points
			// nose-up at launch, level at the peak and nose-down on landing.
			m_direction.y += 0.6f * m_totalDistance * m_trajectoryCurvature * Mathf.Cos(Mathf.PI * m_normalizedTime);
			m_direction.Normalize();
		}
		else
		{
			float time = (m_normalizedTime - 1f) / m_normalizedSpeed;
			// After impact, the projectile rests at the aim point for 20 seconds, then sinks 0.01
			// units per second. At 30 seconds it is 0.1 units down.
			float sinkDistance = ((!(time < 20f)) ? (0.01f * (time - 20f)) : 0f);
			position = new Vector3(aimPosition.x, aimPosition.y - sinkDistance, aimPosition.z);
			// m_hit makes the sound and building damage happen only once.
			if (!m_hit)
			{
				if (m_audioSource != null)
				{
					PlayImpactAudio(m_audioSource, Type, m_outcome, m_battleField);
				}
				// The achievement counts only in single player, for a Left-side cannon or elite
				// cannon whose building hit returns true.
				if (m_target != null && m_target is BuildingUnit && (m_target as BuildingUnit).Hit(m_buildingHitDamage) && !Level.TheLevel.Multiplayer && m_firedByUnit.Side == Side.Left && (m_firedByUnit.Type == UnitType.Cannon || m_firedByUnit.Type == UnitType.EliteCannon))
				{
					ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Cannon_Ball, 100);
				}
				m_hit = true;
			}
		}
		m_transform.localPosition = position;
		// The model's +X axis is turned along the flight direction. After impact, the last flight
		// direction is kept.
		m_transform.localRotation = Quaternion.FromToRotation(Vector3.right, m_direction);
	}

	private Vector3 TargetHipsPosition
	{
		get
		{
			// Falls back from the hips node to the atom's position, then to the building's
			// position. A null target yields the origin.
			if (m_target == null)
			{
				return Vector3.zero;
			}
			if (m_target is Atom)
			{
				Atom atom = m_target as Atom;
				if (atom.Model != null)
				{
					Transform hipsNode = TransformExtensions.GetHipsNode(atom.Model);
					if (hipsNode != null)
					{
						return hipsNode.position;
					}
				}
				return atom.Position;
			}
			return (m_target as BuildingUnit).Position;
		}
	}

	private Vector3 TargetPosition
	{
		get
		{
			if (m_target == null)
			{
				return Vector3.zero;
			}
			if (m_target is Atom)
			{
				return (m_target as Atom).Position;
			}
			return (m_target as BuildingUnit).Position;
		}
	}

	public void Destroy()
	{
		// Refreshes the position and runs any pending impact handling before recording where the
		// projectile ended.
		FrameStepUpdate();
		DestroyedPosition = m_transform.localPosition;
		if (this.OnDestroy != null)
		{
			this.OnDestroy(this, m_target);
		}
		if (m_showImpactEffect)
		{
			m_battleField.CreateOneShotParticleEffect(Side.None, m_transform.localPosition, Level.TroopTuningValues.CannonballImpactEffectPrefab, 3f, true);
		}
		// While the impact sound still plays, the object is only hidden and left with the
		// battlefield.
		if (m_audioSource != null && m_audioSource.isPlaying)
		{
			DisableRenderers(m_transform);
			m_battleField.AddNoisyDestroyedProjectile(this);
		}
		else
		{
			UnityEngine.Object.Destroy(m_transform.gameObject);
			m_audioSource = null;
			m_transform = null;
		}
		Destroyed = true;
	}

	/// <summary>
	/// Works depth-first. Objects with a particle renderer are deactivated entirely; other objects
	/// only have their renderer turned off.
	/// </summary>
	private static void DisableRenderers(Transform transform)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			DisableRenderers(transform.GetChild(i));
		}
		GameObject gameObject = transform.gameObject;
		if (gameObject.GetComponent<ParticleRenderer>() != null)
		{
			gameObject.active = false;
		}
		else if (gameObject.renderer != null)
		{
			gameObject.renderer.enabled = false;
		}
	}

	public void PauseAudio(bool paused)
	{
		if (m_audioSource != null && m_audioSource.clip != null && m_audioSource.isPlaying)
		{
			if (paused)
			{
				m_audioSource.Pause();
			}
			else
			{
				m_audioSource.Play();
			}
		}
	}

	/// <summary>
	/// Does nothing before the level starts or when no clip variation exists. The surface is always
	/// Earth.
	/// </summary>
	private static void PlayImpactAudio(AudioSource audioSource, ProjectileType type, ProjectileOutcome outcome, BattleField battleField)
	{
		if (!Level.TheLevel.LevelStarted)
		{
			return;
		}
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		AudioClip projectileImpactSoundVariation = Level.TheLevel.DynamicAudioSystem.GetProjectileImpactSoundVariation(type, SurfaceType.Earth, outcome);
		if (projectileImpactSoundVariation == null)
		{
			return;
		}
		Level.TheLevel.DynamicAudioSystem.ConfigureAudioSource(audioSource, type, SurfaceType.Earth, outcome);
		audioSource.clip = projectileImpactSoundVariation;
		audioSource.Play();
	}
}
