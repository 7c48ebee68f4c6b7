using System.Collections.Generic;

/// <summary>The general: a samurai who waits on his stool in the meditate cell.
///
/// He fights with the samurai states (KatanaAtom). Orders.Special sits him down on the stool; any order
/// the stool does not stay for (jumping into battle, a blow, death) makes him stand up first.
/// </summary>
public class GeneralAtom : KatanaAtom
{
    private static int m_sitAnimationIndex;
    private static int m_standUpAnimationIndex;

    private static int m_sitStateIndex;
    private static int m_standUpStateIndex;

    public GeneralAtom(BattleUnit battleUnit, int id) : base(battleUnit, id)
    {
    }

    /// Sitting on the stool counts as idle: the general waits there for enemies.
    public override bool IsIdle
    {
        get { return IsSitting || base.IsIdle; }
    }

    private bool IsSitting
    {
        get { return m_stateMachine.CurrentStateIndex == m_sitStateIndex; }
    }

    // Must match with the call to CollectStates
    public static int[] CollectAnimations(AnimationClipManager animationClipManager)
    {
        animationClipManager.ResetAddedClipList();
        m_sitAnimationIndex = animationClipManager.AddLayer0Animation("GEN_sit_idle_001_copy");
        m_standUpAnimationIndex = animationClipManager.AddLayer1Animation("GEN_sit_to_stand_001_copy");
        return animationClipManager.GetAddedClipListCopy();
    }

    public static List<AtomStateMachine.State> CollectStates(IEnumerable<AtomStateMachine.State> katanaStates)
    {
        AtomStateCreationHelper helper = new AtomStateCreationHelper();
        helper.AddStates(katanaStates);

        m_sitStateIndex = helper.AddState("GEN sit", m_sitAnimationIndex, AnimationInitialRandomSize, true, Orders.Special);
        m_standUpStateIndex = helper.AddState("GEN stand up", m_standUpAnimationIndex, 0.0f, false, Orders.None);

        helper.AddTransition(m_idleStateIndex, m_sitStateIndex, Orders.Special);
        helper.AddTransition(m_sitStateIndex, m_sitStateIndex, Orders.Special);
        helper.AddTransition(m_sitStateIndex, m_standUpStateIndex, Orders.None);
        helper.AddTransition(m_standUpStateIndex, m_idleStateIndex, Orders.None);

        return helper.States;
    }

    public override void ExecuteOrders(Orders orders)
    {
        if (IsSitting && (orders == Orders.Wait || orders == Orders.CombatWait || orders == Orders.Cheer))
        {
            // He stays on the stool.
            return;
        }
        base.ExecuteOrders(orders);
    }
}
