/*
 * Plays an atom's animation clips on its Unity Animation component, advancing each clip's time
 * itself rather than letting Unity run it. Two slots allow a crossfade: m_state1 is the current
 * clip and m_state2 the one fading in, and they are swapped when a fade finishes. Body-layer clips
 * run as a base loop, and after a random delay one of their Variations is played on top until it
 * ends. Each time step moves normalized time, moves the atom for translated clips, and fires
 * position and sound events the time passed over. TimeStepUpdate changes the bookkeeping, and
 * FrameStepUpdate then copies the times into the Unity states.
 */
using System.Collections.Generic;
using UnityEngine;

public class AtomAnimationPlayer  {
    /// <summary>
    /// Returned as the duration of body-layer clips, so the caller never runs out of time on them.
    /// </summary>
    public const float Forever = 1e+30f;

    private readonly List<AtomAnimation> m_infos;
    private readonly Atom m_atom;
    /// <summary>
    /// A speed multiplier for each clip, set by SetAnimationSpeedFactor and starting at 1. It is
    /// applied in TimeStepUpdateState but not counted in the duration PlayAnimation returns.
    /// </summary>
    private readonly float[] m_speedFactors;

    private AnimationState m_state1 = new AnimationState();
    private AnimationState m_state2 = new AnimationState();

    /// <summary>
    /// The index is -1 when no base (body) clip is set.
    /// </summary>
    private int m_layer0AnimationIndex = -1;
    /// <summary>
    /// The index is -1 when no overlay clip is active. In that case UpdatePlayingAnimation counts
    /// down to the next variation.
    /// </summary>
    private int m_layer1AnimationIndex = -1;
    private float m_crossfadeTime;
    private float m_crossfadeLength;
    private float m_layer0VarietyStartDelay;
    private float m_layer0NormalizedSpeed;
    private float m_layer1AnimationTimeLeft;
    /// <summary>
    /// Only when this is true does the overlay clip hand control back to the base clip once its
    /// time runs out.
    /// </summary>
    private bool m_layer1IsLayer0Variety;

    public AtomAnimationPlayer (List<AtomAnimation> animationClipInfos, Atom atom) {
        m_atom = atom;
        m_infos = animationClipInfos;
        m_speedFactors = new float[m_infos.Count];
        for (int clipIndex = 0; clipIndex < m_speedFactors.Length; clipIndex++) {
            m_speedFactors[clipIndex] = 1.0f;
        }
    }

    public delegate void AnimationEventHandler(AnimationEventType eventType, Vector3 worldPosition, bool showParticleEffect);
    public event AnimationEventHandler AnimationEventHappened;

    /// <summary>
    /// Reading ClipName needs the clip, so this loads every clip and adds it to the Animation
    /// component.
    /// </summary>
    public string[] AllClipNames {
		get {
            var result = new List<string>();
            for (int clipIndex = 0; clipIndex < m_infos.Count; clipIndex++) {
                var clipInfo = m_infos[clipIndex];
                EnsureClipIsLoaded(clipIndex);
                result.Add(clipInfo.ClipName);
            }
            return result.ToArray();
        }
    }

    public string PlayingClipName { get { return m_infos[m_state1.AnimationIndex].ClipName; } }
    /// <summary>
    /// For a looping clip the normalized time keeps growing past 1, so only its fractional part
    /// counts. For example, 2.25 on a 4 s clip gives 1.0 s. The setter turns seconds back into
    /// normalized time and jumps there.
    /// </summary>
    public float PlayingClipTime { get { return (m_state1.NormalizedTime > 1.0f ?  m_state1.NormalizedTime - (int)m_state1.NormalizedTime : m_state1.NormalizedTime) * m_infos[m_state1.AnimationIndex].Length; } set { ForceUpdateAnimationTime(value / m_infos[m_state1.AnimationIndex].Length); } }
    public float PlayingClipLength { get { return m_infos[m_state1.AnimationIndex].Length; } }
    public int PlayingClipIndex { get { return m_state1.AnimationIndex; } }
    public int NumberOfClips { get { return m_infos.Count; } }

    /// <summary>
    /// Returns how long the clip will run in seconds. Body clips start the base loop and return
    /// Forever. Other clips start at a random offset and return their remaining time.
    /// </summary>
    public float Play(int animationIndex, float initialTimeRandomSize, float normalizedSpeed, Vector3 translation, bool reverseAnimation) {
        AtomAnimation info = m_infos[animationIndex];
        if (info.Layer == AnimationLayer.Body) {
            m_layer0AnimationIndex = animationIndex;
            // When idle is frozen, the base index is recorded but no clip is started.
            if (Level.TheLevel.GameTuningValues.FrozenAtomIdle) {
                
                return Forever;
            }
            StartLayer0Animation(normalizedSpeed);
            return Forever;
        }
        // For example, a random size of 0.5 starts the clip up to half a second in. Zero skips the
        // random draw.
        var initialTime = initialTimeRandomSize == 0 ? 0 : (Level.GameStateRandom() * initialTimeRandomSize);
        m_layer1AnimationIndex = animationIndex;
        m_layer1AnimationTimeLeft = PlayAnimation(animationIndex, initialTime, normalizedSpeed, translation, reverseAnimation);
        m_layer1IsLayer0Variety = false;
        return m_layer1AnimationTimeLeft;
    }

    /// <summary>
    /// UpdatePlayingAnimation runs first, so a variation started here is already advanced in the
    /// same step.
    /// </summary>
    public void TimeStepUpdate(float deltaTime) {
        UpdatePlayingAnimation(deltaTime);
        TimeStepUpdateState(m_state1, deltaTime);
        if (m_crossfadeLength > 0) {
            m_crossfadeTime += deltaTime;
            // Once the fade is done, the faded-in state becomes m_state1 and the old clip is
            // switched off.
            if (m_crossfadeTime >= m_crossfadeLength) {
                m_crossfadeLength = 0;
                // Swap them
                var tmp = m_state1;
                m_state1 = m_state2;
                m_state2 = tmp;
                m_state1.UnityAnimationState.weight = 1;
                m_state2.UnityAnimationState.enabled = false;
            } else {
                TimeStepUpdateState(m_state2, deltaTime);
                // The weights move in a straight line. For example, 0.1 s into a 0.4 s fade gives
                // the old clip 0.75 and the new one 0.25.
                var progress = m_crossfadeTime / m_crossfadeLength;
                m_state1.UnityAnimationState.weight = 1f - progress;
                m_state2.UnityAnimationState.weight = progress;
            }
        }
    }

    public void FrameStepUpdate() {
        if (m_state1.AnimationIndex >= 0) {
            FrameStepUpdateState(m_state1);
        }
        if (m_state2.AnimationIndex >= 0) {
            FrameStepUpdateState(m_state2);
        }
    }

    private void FrameStepUpdateState(AnimationState state) {
        var info = m_infos[state.AnimationIndex];
        // TimeScale maps the player's time onto the Unity clip. Unity's own speed is 0, so this is
        // the only thing that moves the pose.
        state.UnityAnimationState.normalizedTime = state.NormalizedTime * info.TimeScale;
    }

	private void UpdatePlayingAnimation(float deltaTime) {
		if (m_layer1AnimationIndex >= 0) {
			// An overlay clip that is not a variation just counts down here. It keeps new
			// variations from starting until another call resets the overlay index.
			m_layer1AnimationTimeLeft -= deltaTime;
			if (m_layer1AnimationTimeLeft <= 0 && m_layer1IsLayer0Variety) {
				m_layer1AnimationIndex = -1;
                StartLayer0Animation(m_layer0NormalizedSpeed);
            }
			return;
		}

		// With no overlay active, the delay set in StartLayer0Animation counts down before a
		// variation is picked.
		m_layer0VarietyStartDelay -= deltaTime;
		if (m_layer0VarietyStartDelay > 0) {
			return;
		}

		// Layer 1 is used for animation variety
		if (m_layer0AnimationIndex >= 0) {
			var layer0 = m_infos[m_layer0AnimationIndex];
			if (layer0.Variations != null) {
				// Picks a random entry from the base clip's Variations and plays it at normal
				// speed with no translation.
				m_layer1AnimationIndex = layer0.Variations[Level.GameStateRandom(0, layer0.Variations.Count)];
				m_layer1AnimationTimeLeft = PlayAnimation(m_layer1AnimationIndex, 0, 1.0f, Vector3.zero, false);
				m_layer1IsLayer0Variety = true;
			}
		}
	}

    private void TimeStepUpdateState(AnimationState state, float deltaTime) {
        if (state.AnimationIndex < 0) {
            return;
        }
        var prevTime = state.NormalizedTime;
        // NormalizedSpeed is in clip lengths per second. For example, speed 0.5 and factor 2 over
        // 0.1 s add 0.1.
        var newTime = prevTime + deltaTime * state.NormalizedSpeed * m_speedFactors[state.AnimationIndex];
        var atomInfo = m_infos[state.AnimationIndex];
        // Clips that do not loop are held at their first or last frame.
        if (!atomInfo.Looping) {
            if (newTime > 1.0f) {
                newTime = 1.0f;
            } else if (newTime < 0) {
                newTime = 0;
            }
        }
        state.NormalizedTime = newTime;
        if (state.DoTranslation) {
            // The position moves by the change in normalized time, so a full pass of the clip
            // moves the atom by LocalTranslation. Reverse play moves it back.
            m_atom.LocalPosition += (newTime - prevTime) * state.LocalTranslation;
        }

        // Only trigger events while time goes forward
        if (state.NormalizedSpeed > 0) {
            if (atomInfo.Events != null || atomInfo.SoundEvents != null) {
                // Events are matched on the fractional part. When the time wraps, for example from
                // 0.9 to 1.1, the windows [0.9,1) and [0,0.1) are checked. A clamped end at
                // exactly 1.0 gives 0, so the wrap branch still fires events up to the end.
                var normalizedTime1 = prevTime - (int)prevTime;
                var normalizedTime2 = newTime - (int)newTime;

                if (atomInfo.Events != null) {
                    if (normalizedTime1 < normalizedTime2) {
                        TriggerEvents(atomInfo.Events, normalizedTime1, normalizedTime2);
                    } else if (normalizedTime1 > normalizedTime2) {
                        TriggerEvents(atomInfo.Events, normalizedTime1, 1.0f);
                        TriggerEvents(atomInfo.Events, 0.0f, normalizedTime2);
                    }
                }

                if (atomInfo.SoundEvents != null) {
                    if (normalizedTime1 < normalizedTime2) {
                        TriggerSoundEvents(atomInfo.SoundEvents, normalizedTime1, normalizedTime2);
                    } else if (normalizedTime1 > normalizedTime2) {
                        TriggerSoundEvents(atomInfo.SoundEvents, normalizedTime1, 1.0f);
                        TriggerSoundEvents(atomInfo.SoundEvents, 0.0f, normalizedTime2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sound tuning can mute one side. Events fire when their time is in the half-open window
    /// [startTime, endTime).
    /// </summary>
    private void TriggerSoundEvents(AnimationEvent[] soundEvents, float startTime, float endTime) {
        if (Level.SoundTuning != null) {
            if ((m_atom.Side == Side.Left && !Level.SoundTuning.SoundTuningPlayLeftSounds) ||
                (m_atom.Side == Side.Right && !Level.SoundTuning.SoundTuningPlayRightSounds)) {
                return;
            }
        }

        foreach (var ev in soundEvents) {
            if (startTime <= ev.NormalizedTime && ev.NormalizedTime < endTime) {
                m_atom.MyUnit.AnimationSoundEvent(ev.Type);
            }
        }
    }

    private void TriggerEvents(AnimationEvent[] events, float startTime, float endTime) {
        foreach (var ev in events) {
            if (startTime <= ev.NormalizedTime && ev.NormalizedTime < endTime) {
                // The world position is the event offset plus the model offset signed by the
                // side's integer value. It is rotated by the atom's and the unit's rotation,
                // scaled by the model's scale, and added to the atom position.
                var modelScale = m_atom.Model != null ? m_atom.Model.localScale : Vector3.one;
                var worldPosition = m_atom.Position + Vector3.Scale(modelScale, MathHelpers.Rotate(ev.Position + (int)m_atom.Side * m_atom.ModelOffset, m_atom.LocalRotation + m_atom.MyUnit.Rotation));
                if (AnimationEventHappened != null) {
                    // Particle effects are shown for every event type except ArrowHit and GunHit.
                    AnimationEventHappened(ev.Type, worldPosition, ev.Type != AnimationEventType.ArrowHit && ev.Type != AnimationEventType.GunHit);
                }
            }
        }
    }

    public void SetAnimationSpeedFactor(int animationIndex, float speedFactor) {
        m_speedFactors[animationIndex] = speedFactor;
    }

    #region Layer 0 variety

    /// <summary>
    /// The delay is 0.4 s plus one GameStateRandom() draw, spent with no overlay before a variation
    /// starts.
    /// </summary>
    private static float Layer0AnimationVarietyDelay { get { return 0.4f + Level.GameStateRandom(); } }

    /// <summary>
    /// Clears any overlay and restarts the base clip from time 0. It also resets the delay before
    /// the next variation.
    /// </summary>
    private void StartLayer0Animation(float normalizedSpeed) {
        m_layer0VarietyStartDelay = Layer0AnimationVarietyDelay;
        m_layer0NormalizedSpeed = normalizedSpeed;
        m_layer1AnimationIndex = -1;
        PlayAnimation(m_layer0AnimationIndex, 0, normalizedSpeed, Vector3.zero, false);
    }

    #endregion

    /// <summary>
    /// The player's own timing for one slot. NormalizedTime 0 to 1 covers one clip length and keeps
    /// growing while a clip loops.
    /// </summary>
    private class AnimationState {
        public int AnimationIndex = -1;
        public float NormalizedTime;
        public float NormalizedSpeed = 1;
        public UnityEngine.AnimationState UnityAnimationState;
        public bool DoTranslation;
        public Vector3 LocalTranslation;
    }

    #region Unity Animation

    /// <summary>
    /// Plays a clip with default settings and stores its duration as overlay time left.
    /// m_layer1AnimationIndex is not changed.
    /// </summary>
    public float PlayAnimation(int animationIndex) {
        m_layer1AnimationTimeLeft = PlayAnimation(animationIndex, 0, 1.0f, Vector3.zero, false);
        return m_layer1AnimationTimeLeft;
    }

    /// <summary>
    /// Sets up the clip in a slot and returns the seconds until it ends. For example, a 2 s clip at
    /// speed 1 with initialTime 0.5 gets NormalizedSpeed 0.5 and starts at 0.25, and the call
    /// returns 1.5.
    /// </summary>
    private float PlayAnimation(int animationIndex, float initialTime, float speed, Vector3 localTranslation, bool reverseAnimation) {
        var atomInfo = m_infos[animationIndex];
        EnsureClipIsLoaded(animationIndex);
        // The speed is scaled by 1 plus a random draw between minus and plus half of
        // RandomSpeedVariation.
        speed *= 1.0f + Level.GameStateRandom(-0.5f * atomInfo.RandomSpeedVariation, 0.5f * atomInfo.RandomSpeedVariation);

        // An explicit translation takes priority over the clip's own.
        if (localTranslation == Vector3.zero) {
            if (atomInfo.Translation != null) {
                localTranslation = atomInfo.Translation.Value;
            }
        }

        // A clip that moves the atom never crossfades.
        var crossfade = atomInfo.CrossfadeTime > 0 && m_state1.AnimationIndex >= 0 && localTranslation == Vector3.zero;
        if (crossfade && m_crossfadeLength > 0) {
            var progress = m_crossfadeTime / m_crossfadeLength;
            // If a fade is past halfway, the clip fading in is treated as current. The new clip
            // then replaces the one that was fading out.
            if (progress > 0.5f) {
                // Swap them
                var tmp = m_state1;
                m_state1 = m_state2;
                m_state2 = tmp;
            }
        }
        
        // If we don't have anything to cross fade with
        // Or the animation to play is the same as the one we are already playing
        // Then don't crossfade.
        if (animationIndex == m_state1.AnimationIndex) {
            crossfade = false;
        }

        var clipState = m_atom.Model.GetComponent<Animation>()[atomInfo.ClipName];

        AnimationState state;
        if (crossfade) {
            // Crossfade, using s2 as the new state
            state = m_state2;
            m_crossfadeTime = 0;
            m_crossfadeLength = atomInfo.CrossfadeTime;
            // The weight starts at 0 and TimeStepUpdate raises it over CrossfadeTime.
            clipState.weight = 0;
        } else { 
            // No crossfade, replace existing animation s1 and kill s2 if active.
            state = m_state1;
            m_crossfadeLength = 0;
            clipState.weight = 1.0f;
            if (m_state2.AnimationIndex >= 0) {
                m_state2.UnityAnimationState.enabled = false;
                m_state2.AnimationIndex = -1;
            }
        }

        if (state.AnimationIndex >= 0 && state.AnimationIndex != animationIndex) {
            state.UnityAnimationState.enabled = false;
        }

        state.AnimationIndex = animationIndex;
        state.UnityAnimationState = clipState;
        // Unity's speed is 0 because time is driven by TimeStepUpdateState and
        // FrameStepUpdateState.
        state.UnityAnimationState.speed = 0;
        state.UnityAnimationState.enabled = true;
        // Reverse play starts at the end and runs with negative speed. The translation is flipped
        // so the motion undoes itself.
        state.NormalizedTime = reverseAnimation ? 1 : 0;
        state.NormalizedSpeed = (reverseAnimation ? -speed  : speed) / atomInfo.Length;
        state.NormalizedTime += state.NormalizedSpeed * initialTime;
        state.LocalTranslation = (float)(reverseAnimation ? -1 : 1) * localTranslation;
        state.DoTranslation = state.LocalTranslation != Vector3.zero;
            
		m_atom.RotationSpeed = atomInfo.RotationSpeed;

        if (Level.Debugging.DebugLogAtomStates && Level.Debugging.DebugActiveAtomID != 0 && Level.Debugging.DebugActiveAtomID == m_atom.ID) {
        }

        // The duration uses the absolute speed even when the clip is reversed.
        return atomInfo.Length / speed - initialTime;
    }

    /// <summary>
    /// Loads the clip from Resources the first time it is needed and sets its wrap mode from
    /// Looping. It also registers the clip under its name on the model's Animation component if it
    /// is not there yet.
    /// </summary>
    public void EnsureClipIsLoaded(int animationIndex) {
        var info = m_infos[animationIndex];
        if (info.Clip == null) {
            var clip = (AnimationClip)Resources.Load(info.ClipFileName, typeof(AnimationClip));
            clip.wrapMode = info.Looping ? WrapMode.Loop : WrapMode.Once;
            info.Clip = clip;
        }
        if (m_atom.Model.GetComponent<Animation>()[info.ClipName] == null) {
            m_atom.Model.GetComponent<Animation>().AddClip(info.Clip, info.ClipName);
        }
    }

    /// <summary>
    /// Jumps m_state1 to a normalized time, syncs Unity straight away and fires the events skipped
    /// over in between. The new time is not wrapped into 0 to 1 here.
    /// </summary>
    private void ForceUpdateAnimationTime(float newNormalizedTime) {
        var prevNormalizedTime = m_state1.NormalizedTime;
        m_state1.NormalizedTime = newNormalizedTime;
        var info = m_infos[m_state1.AnimationIndex];
        m_state1.UnityAnimationState.normalizedTime = m_state1.NormalizedTime * info.TimeScale;

        // Only fire events if going forward
        if (prevNormalizedTime < newNormalizedTime) {
            if (info.Events != null) {
                TriggerEvents(info.Events, prevNormalizedTime, newNormalizedTime);
            }
            if (info.SoundEvents != null) {
                TriggerSoundEvents(info.SoundEvents, prevNormalizedTime, newNormalizedTime);
            }
        } else if (newNormalizedTime > prevNormalizedTime) {
            if (info.Events != null) {
                TriggerEvents(info.Events, newNormalizedTime, prevNormalizedTime);
            }
            if (info.SoundEvents != null) {
                TriggerSoundEvents(info.SoundEvents, newNormalizedTime, prevNormalizedTime);
            }
        }
    }
    
    private void DebugLogPlayingAnimations() {
        foreach (UnityEngine.AnimationState state in m_atom.Model.GetComponent<Animation>()) {
            if (state.enabled) {
            }
        }
    }

    #endregion
}
