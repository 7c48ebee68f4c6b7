/*
 * Builds the list of states for an AtomStateMachine, where each state is identified by its
 * position in the list and every other method addresses states by that index. A state must be
 * added before any transition that starts from it, since AddTransitionToState indexes into the
 * list directly. A transition with Orders.None becomes the state's single default transition, and
 * any other transition is appended to the state's Transitions list.
 */
using System.Collections.Generic;

public class AtomStateCreationHelper
{
 readonly List<AtomStateMachine.State> m_states = new List<AtomStateMachine.State>();

 public List<AtomStateMachine.State> States => m_states;

 /// <summary>
 /// Creates a non-interruptible state with animation index -1000, storing the duration as
 /// InitialTimeRandom and Orders.None as the second order set.
 /// </summary>
 public int AddState(string name, float duration, Orders executedOrders) => AddState(name, -1000, duration, false, executedOrders);

 public int AddState(string name, int animationIndex, float initialTimeRandom, bool interruptible, Orders executedOrders) => AddState(name, animationIndex, initialTimeRandom, interruptible, executedOrders, Orders.None);

 public int AddState(string name, int animationIndex, float initialTimeRandom, bool interruptible, Orders executedOrders1, Orders executedOrders2)
 {
  var state = new AtomStateMachine.State
  {
   Name = name,
   AnimationIndex = animationIndex,
   InitialTimeRandom = initialTimeRandom,
   Interruptible = interruptible,
   ExecutedOrders1 = executedOrders1,
   ExecutedOrders2 = executedOrders2
  };
  // The count taken before Add is the new state's index, so with three states already present the
  // new one gets 2.
  int index = m_states.Count;
  m_states.Add(state);
  return index;
 }

 public void SetAnimationSpeed(int stateIndex, float normalizedSpeed)
 {
  AtomStateMachine.State state = m_states[stateIndex];
  state.AnimationSpeed = normalizedSpeed;
 }

 public void AddTransition(int fromStateIndex, AtomStateMachine.TransitionDecider transitionDecider, Orders orders)
 {
  // NewStateIndex -1 means no fixed target state, and the decider is stored instead.
  var transition = new AtomStateMachine.Transition
  {
   Decider = transitionDecider,
   NewStateIndex = -1,
   Orders = orders
  };
  AddTransitionToState(orders, fromStateIndex, transition);
 }

 public void AddTransition(int fromStateIndex, int toStateIndex, Orders orders)
 {
  var transition = new AtomStateMachine.Transition
  {
   NewStateIndex = toStateIndex,
   Orders = orders
  };
  AddTransitionToState(orders, fromStateIndex, transition);
 }

 /// <summary>
 /// Copies are appended after the existing states, so their indices continue from the current
 /// count.
 /// </summary>
 public void AddStates(IEnumerable<AtomStateMachine.State> states)
 {
  foreach (var state in states)
   m_states.Add(AtomStateMachine.State.Copy(state));
 }

 void AddTransitionToState(Orders orders, int fromStateIndex, AtomStateMachine.Transition transition)
 {
  var state = m_states[fromStateIndex];
  // A second call with Orders.None replaces the earlier default transition, while other orders are
  // appended with no duplicate check.
  if (orders == Orders.None)
  {
   state.DefaultTransition = transition;
  } else
  {
   state.Transitions.Add(transition);
  }
 }

 public void RemoveTransition(int stateIndex, Orders orders)
 {
  var state = m_states[stateIndex];
  state.RemoveTransition(orders);
 }
}
