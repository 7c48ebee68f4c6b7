/*
 * Moves an atom through a table of states. Each state plays an animation clip, waits a fixed time,
 * or waits forever. Orders from ExecuteOrders pick transitions. TimeStepUpdate moves on when the
 * state's time runs out, or at once when an unhandled order is pending and the state can be
 * interrupted. Transitions chain until a state is reached that carries out the pending order,
 * which then clears it. Start must be called before either update or ExecuteOrders, because the
 * current state is unset until then.
 */
using System.Collections.Generic;
using UnityEngine;

public class AtomStateMachine {
    /// <summary>
    /// A state with this AnimationIndex plays nothing and lasts exactly InitialTimeRandom seconds.
    /// </summary>
    public const int FixedDurationIndicator = -1000;

    private readonly Atom m_atom;
    private readonly AtomAnimationPlayer m_animationPlayer;
    private readonly State[] m_states;
    private readonly bool m_executesSpecialOrders;

    private int m_currentStateIndex = -1;
    private float m_timeToStateChange;
    private Orders m_orders;
    private State m_currentState;
    /// <summary>
    /// A one-shot setting that only the next state to play a clip uses, after which it is reset.
    /// The same applies to m_animationReversed.
    /// </summary>
    private Vector3 m_animationTranslation = Vector3.zero;
    private bool m_animationReversed;

    public AtomStateMachine (Atom atom, List<AtomAnimation> animationClipInfos, State[] states, bool executesSpecialOrders) {
        m_states = states;
        m_atom = atom;
        m_executesSpecialOrders = executesSpecialOrders;

        m_animationPlayer = new AtomAnimationPlayer(animationClipInfos, atom);
    }

    public int CurrentStateIndex { get { return m_currentStateIndex; }}
    public Orders Orders { get { return m_orders; } }

	public Vector3 CustomTranslation { set { m_animationTranslation = value; } }
    public bool PlayAnimationReversed { set { m_animationReversed = value; } }

    public AtomAnimationPlayer AnimationPlayer { get { return m_animationPlayer; } }
    public float TimeToStateChange { get { return m_timeToStateChange; } }

    /// <summary>
    /// Adds the handler to the player's event and does not replace earlier handlers.
    /// </summary>
    public AtomAnimationPlayer.AnimationEventHandler AnimationEventHandler {
        set { 
            if (m_animationPlayer != null) {
                m_animationPlayer.AnimationEventHappened += value;                
            }
        }
    }

    public void Start(int initialStateIndex) {
        TransitionState(new Transition { NewStateIndex = initialStateIndex });
    }

    #region Time and Frame step

    public void TimeStepUpdate(float deltaTime) {
        // The state logic is skipped only when sound tuning is active with no right unit type. The
        // animation still advances.
        if (Level.SoundTuning == null || Level.SoundTuning.SoundTuningRightUnitType != UnitType.None) {
            // A pending order that the state does not carry out, while the state can be
            // interrupted, forces a transition now. Otherwise the state's own time counts down.
            if (m_orders != m_currentState.ExecutedOrders1 &&
                m_orders != Orders.None &&
                m_orders != m_currentState.ExecutedOrders2 &&
                m_currentState.Interruptible) {
                    TransitionState(0);
            } else {
                m_timeToStateChange -= deltaTime;
                if (m_timeToStateChange <= 0) {
                    TransitionState(0);
                }
            }
        }

        if (m_animationPlayer != null) {
            m_animationPlayer.TimeStepUpdate(deltaTime);
        }
    }

    public void FrameStepUpdate() {
        if (m_animationPlayer != null) {
            m_animationPlayer.FrameStepUpdate();
        }
    }

    #endregion

    #region Execute Orders

    public void ExecuteOrders(Orders orders) {
        if (m_atom.HealthState == Atom.Health.Dead) {
            return;
        }
        // Special orders are dropped unless this machine was built to carry them out.
        if (orders == Orders.Special && !m_executesSpecialOrders) {
            return;
        }

        if (orders != m_orders) {
            if (Level.Debugging.DebugLogAtomStates && Level.Debugging.DebugActiveAtomID != 0 && Level.Debugging.DebugActiveAtomID == m_atom.ID) {
            }
            m_orders = orders;    
            // A state that cannot be interrupted keeps the order pending until its time runs out,
            // but Die always acts at once.
            if (m_currentState.Interruptible || orders == Orders.Die) {
                TransitionState(0);
            }
        }
    }

    public void SoundTuningPlayAnimation(int animationIndex){
        // Plays a clip directly and takes its duration as the state time, without changing the
        // current state.
        m_timeToStateChange = m_animationPlayer.PlayAnimation(animationIndex);
    }

    #endregion

    #region State and transitions

    /// <summary>
    /// Returns the index of the next state for the given atom. It is used in place of
    /// NewStateIndex.
    /// </summary>
    public delegate int TransitionDecider(Atom atom);

    public struct Transition {
        public Orders Orders;
        public int NewStateIndex;
        public TransitionDecider Decider;
    }


    /// <summary>
    /// A state in the table. AnimationIndex is a clip index, FixedDurationIndicator, or another
    /// negative value meaning the state lasts forever.
    /// </summary>
    public class State {
        public string Name;
        public int AnimationIndex;
        public float AnimationSpeed = 1.0f;
        public float InitialTimeRandom;
        public bool Interruptible;
        public List<Transition> Transitions = new List<Transition>();
        public Orders ExecutedOrders1;
        public Orders ExecutedOrders2;
        public Transition? DefaultTransition;

        public static State Copy(State source) {
            var result = new State {
              Name = source.Name,
              AnimationIndex = source.AnimationIndex,
                AnimationSpeed = source.AnimationSpeed,
              InitialTimeRandom = source.InitialTimeRandom,
              Interruptible = source.Interruptible,
              ExecutedOrders1 = source.ExecutedOrders1,
              ExecutedOrders2 = source.ExecutedOrders2,
              Transitions = new List<Transition>(source.Transitions),
              DefaultTransition = source.DefaultTransition,
            };
            return result;
        }

        /// <summary>
        /// Only the first transition for the given order is removed.
        /// </summary>
        public void RemoveTransition(Orders orders) {
            for (int index = 0; index < Transitions.Count; index++) {
                if (Transitions[index].Orders == orders) {
                    Transitions.RemoveAt(index);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Takes the first transition matching the pending order, or else the default one. If the
    /// resulting state carries out the order, the order is cleared. If not, and the state can be
    /// interrupted or the order is Die, it tries again, so a chain like A to B to C can run in one
    /// call. The depth limit of 50 stops the chain when no state ever takes the order.
    /// </summary>
    private void TransitionState(int recursionDepth) {
        Transition? transition = default(Transition?);
        foreach (var t in m_currentState.Transitions) {
            if (t.Orders == m_orders) {
                transition = t;
                break;
            }
        }
        if (transition == null) {
            if (m_currentState.DefaultTransition != null) {
                transition = m_currentState.DefaultTransition;
            }
        }

        if (transition != null) {
            TransitionState((Transition)transition);
        }

        if (m_currentState.ExecutedOrders1 == m_orders || m_currentState.ExecutedOrders2 == m_orders) {
            if (Level.Debugging.DebugLogAtomStates &&
                (Level.Debugging.DebugActiveAtomID == 0 || Level.Debugging.DebugActiveAtomID == m_atom.ID) &&
                m_orders != Orders.None) {
            }
            m_orders = Orders.None;
        } else if (
            m_currentState.Interruptible && m_orders != Orders.None || 
            m_orders == Orders.Die) {
            if (recursionDepth < 50) {
                if (recursionDepth > 40) {
                    recursionDepth++;
                    recursionDepth--;
                }
                TransitionState(recursionDepth + 1);
            }
        }
    }

    private void TransitionState(Transition transition) {
        // A Decider, if set, chooses the next state instead of NewStateIndex.
        var nextStateIndex = transition.Decider != null ? transition.Decider(m_atom) : transition.NewStateIndex;
        var nextState = m_states[nextStateIndex];

        // Moving to the same state does not restart its clip.
        if (nextStateIndex == m_currentStateIndex) {
            // Allow different states with same animation
            // If new state has fixed duration don't reset it... just reset the fixed delay time.
            if (nextState.AnimationIndex == FixedDurationIndicator) {
                m_timeToStateChange = nextState.InitialTimeRandom;
            }
            return;
        }

        if (Level.Debugging.DebugLogAtomStates && Level.Debugging.DebugActiveAtomID != 0 && Level.Debugging.DebugActiveAtomID == m_atom.ID) {
        }

        // A Die state with no way out calls Dead. One that still has transitions calls Die.
        if (nextState.ExecutedOrders1 == Orders.Die) {
            if (nextState.Transitions.Count == 0 && nextState.DefaultTransition == null) {
                m_atom.Dead();
            } else {
                m_atom.Die();
            }
        }

        if (nextState.AnimationIndex >= 0) {
            // The state time becomes the clip's duration, or Forever for body clips, so when the
            // clip ends the state moves on.
            m_timeToStateChange = m_animationPlayer.Play(nextState.AnimationIndex, nextState.InitialTimeRandom, nextState.AnimationSpeed, m_animationTranslation, m_animationReversed);
            m_animationTranslation = Vector3.zero;
            m_animationReversed = false;
        }
        else if (nextState.AnimationIndex == FixedDurationIndicator) {
            m_timeToStateChange = nextState.InitialTimeRandom;
        }
        else {
            // With no clip and no fixed time, only an order can leave this state.
            m_timeToStateChange = AtomAnimationPlayer.Forever;
        }
        m_currentState = nextState;
        m_currentStateIndex = nextStateIndex;
    }
    
    #endregion

}
