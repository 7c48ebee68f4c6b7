/*
 * Runs the animation state machine of a war drum that cannot move, turn or attack.
 * CollectAnimations stores the idle, death and disband clip indices, and CollectStates, called
 * after it, builds the states that the constructor and both deciders read. A Kill during a defend,
 * or a Die order, ends in the dead state through either the dying or the disband animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class WardrumAtom: Atom
{
    /// The maximal random size of a display of a random animation.
    private const float AnimationInitialRandomSize = 0.2f;

    private static int m_idleAnimationIndex;
    private static int m_dieAnimationIndex;
    private static int m_disbandAnimationIndex;

    /// <summary>
    /// These are shared by every drum and set by CollectStates.
    /// </summary>
    private static int m_idleStateIndex;
    private static int m_defendStateIndex;
    private static int m_dyingStateIndex;
    private static int m_deadStateIndex;
    private static int m_disbandStateIndex;

    public WardrumAtom(BattleUnit battleUnit, int id)
        : base(battleUnit, id)
    {
        m_initialStateIndex = m_idleStateIndex;
        // Moves the drum model 0.9 units along the negative x axis.
        m_modelOffset = new Vector3(-0.9f, 0.0f, 0.0f);
    }

    public override bool IsIdle
    {
        get
        {
            return m_stateMachine.CurrentStateIndex==m_idleStateIndex;
        }
    }

    /// <summary>
    /// Rotation requests are dropped, so the drum keeps its facing.
    /// </summary>
    protected override float LocalWantedRotation
    {
        set { }
    }

    /// <summary>
    /// Resets the manager's added-clip list first so that the returned copy holds only the three
    /// drum clips.
    /// </summary>
    public static int[] CollectAnimations(AnimationClipManager animationClipManager)
    {
        animationClipManager.ResetAddedClipList();
        m_idleAnimationIndex = animationClipManager.AddLayer0Animation("drum_idle_001_copy");
        m_dieAnimationIndex = animationClipManager.AddLayer1Animation("drum_death_001_copy");
        m_disbandAnimationIndex = animationClipManager.AddLayer1Animation("drum_disband_bow_001_copy");
        return animationClipManager.GetAddedClipListCopy();
    }

    public static List<AtomStateMachine.State> CollectStates()
    {
        AtomStateCreationHelper stateCreationHelper=new AtomStateCreationHelper();
        m_idleStateIndex = stateCreationHelper.AddState("Wardrum idle", m_idleAnimationIndex, 0.0f, true, Orders.Wait, Orders.CombatWait);
        // Uses a different AddState overload with no clip index.
        m_defendStateIndex = stateCreationHelper.AddState("Wardrum defend", 0.1f, Orders.Defend);
        m_dyingStateIndex = stateCreationHelper.AddState("Wardrum dying", m_dieAnimationIndex, 0.0f, false, Orders.Die);
        m_deadStateIndex = stateCreationHelper.AddState("Wardrum dead", -1, 0.0f, false, Orders.Die);
        m_disbandStateIndex = stateCreationHelper.AddState("Wardrum die disband", m_disbandAnimationIndex, AnimationInitialRandomSize, false, Orders.Die);

        stateCreationHelper.AddTransition(m_idleStateIndex, m_idleStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_idleStateIndex, DefendDecider, Orders.Defend);
        // Die goes through DieDecider, so the death animation depends on the weapon recorded in
        // the orders.
        stateCreationHelper.AddTransition(m_idleStateIndex, DieDecider, Orders.Die);
        stateCreationHelper.AddTransition(m_defendStateIndex, m_idleStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_dyingStateIndex, m_deadStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_disbandStateIndex, m_deadStateIndex, Orders.None);

        return stateCreationHelper.States;
    }

    /// <summary>
    /// Ignores jump, cheer and attack orders, which the drum has no states for, and passes all
    /// other orders to the base class.
    /// </summary>
    override public void ExecuteOrders(Orders orders)
    {
        switch(orders)
        {
            case Orders.VariableJump:
            case Orders.Cheer:
            case Orders.Attack:
                break;
            default:
                base.ExecuteOrders(orders);
                break;
        }
    }

    /// <summary>
    /// The drum never walks, so walk speed changes are ignored.
    /// </summary>
    public override void SetWalkAnimationSpeedFactor(float speedFactor) {}

    /// <summary>
    /// A defend that ends in a Kill goes to dying; other outcomes play the short defend state and
    /// then return to idle.
    /// </summary>
    private static int DefendDecider(Atom atom)
    {
        return atom.OrdersBattleAction == BattleAction.Kill ? m_dyingStateIndex : m_defendStateIndex;
    }

    /// <summary>
    /// No weapon means disbanding; any weapon class at all gives the normal death animation.
    /// </summary>
    private static int DieDecider(Atom atom)
    {
        return atom.OrdersWeaponClass == WeaponClass.None ? m_disbandStateIndex : m_dyingStateIndex;
    }
}
