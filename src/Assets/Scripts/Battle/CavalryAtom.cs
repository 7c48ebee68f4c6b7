/*
 * Builds the animation and state tables shared by every mounted atom, then drives each instance
 * through them. CollectAnimations must run before CollectStates, because the states are built from
 * the animation indices it stores in static fields, and CollectStates must run before any atom is
 * constructed, since the constructor reads the idle state index. Both methods fill static
 * dictionaries keyed by battle action, each holding an array indexed by the enemy's weapon class.
 * At run time the deciders choose the target state from the atom's current orders.
 */
using System.Collections.Generic;

/// <summary>A mounted samurai (cavalry and naginata cavalry).
///
/// He fights like a samurai (attack and defend states for each enemy contact weapon), and moves at two
/// paces: a gallop (Orders.Walk) and a trot (Orders.WalkSlow) behind slower friends. The horse turns
/// slower than a man on foot and its long shadow turns with it.
/// </summary>
public class CavalryAtom : Atom
{
    /// <summary>
    /// Passed to AddState only for idle, gallop, trot, cheer, torch and disband; the jump, fight
    /// and death states pass 0 instead.
    /// </summary>
    private const float AnimationInitialRandomSize = 0.2f;
    /// <summary>
    /// Multiplies the atom's turning speed, so the horse turns at half the rate a man on foot
    /// would.
    /// </summary>
    private const float HorseRotationSpeedFactor = 0.5f;
    /// <summary>
    /// This clip is not part of any state; ExecuteOrders plays it directly when a Deflect order
    /// arrives.
    /// </summary>
    private const string DeflectAnimationClipName = "CAV_v_BOW_def_parry_001_copy";

    // The fight animations and states, indexed by the enemy's contact weapon class (Katana, DualKatana, Yari, Cavalry).
    private static readonly string[] ms_enemyClipNames = { "KAT", "NIN", "YAR", "CAV" };
    /// <summary>
    /// Parallel to ms_fightActionClipNames: entry i pairs a battle action with its clip suffix
    /// (Parry with "parry"), so the two arrays must keep the same order and length.
    /// </summary>
    private static readonly BattleAction[] ms_fightActions = { BattleAction.Miss, BattleAction.Parry, BattleAction.Armour, BattleAction.Kill };
    private static readonly string[] ms_fightActionClipNames = { "miss", "parry", "armorhit", "kill" };

    /// <summary>
    /// Clip indices set by CollectAnimations and shared by all instances; they stay 0 until it
    /// runs.
    /// </summary>
    private static int m_idleAnimationIndex;
    private static int m_gallopAnimationIndex;
    private static int m_trotAnimationIndex;
    private static int m_cheerAnimationIndex;
    private static int m_throwTorchAnimationIndex;
    private static int m_disbandAnimationIndex;
    private static int m_battleJumpForwardAnimationIndex;
    private static int m_rangeBowDieAnimationIndex;
    private static int m_rangeCannonDieAnimationIndex;
    private static int m_rangeGunDieAnimationIndex;
    private static int m_deflectAnimationIndex;
    /// <summary>
    /// Each array has one clip index per entry of ms_enemyClipNames, in the same order.
    /// </summary>
    private static readonly Dictionary<BattleAction, int[]> m_attackAnimationIndices = new Dictionary<BattleAction, int[]>();
    private static readonly Dictionary<BattleAction, int[]> m_defendAnimationIndices = new Dictionary<BattleAction, int[]>();

    /// <summary>
    /// State machine indices set by CollectStates and read by the constructor, the Is* properties
    /// and the deciders.
    /// </summary>
    private static int m_idleStateIndex;
    private static int m_gallopStateIndex;
    private static int m_trotStateIndex;
    private static int m_cheerStateIndex;
    private static int m_throwTorchStateIndex;
    private static int m_variableJumpStateIndex;
    private static int m_rangeBowDieStateIndex;
    private static int m_rangeCannonDieStateIndex;
    private static int m_rangeGunDieStateIndex;
    private static int m_deadStateIndex;
    private static int m_disbandStateIndex;
    private static readonly Dictionary<BattleAction, int[]> m_attackStateIndices = new Dictionary<BattleAction, int[]>();
    private static readonly Dictionary<BattleAction, int[]> m_defendStateIndices = new Dictionary<BattleAction, int[]>();

    /// <summary>
    /// The atom starts in whatever idle index CollectStates stored, so the tables must be built
    /// first.
    /// </summary>
    public CavalryAtom(BattleUnit battleUnit, int id) : base(battleUnit, id)
    {
        m_initialStateIndex = m_idleStateIndex;
        m_rotationSpeedMultiplier = HorseRotationSpeedFactor;
        m_rotateShadow = true;
    }

    public override bool IsIdle
    {
        get { return m_stateMachine.CurrentStateIndex == m_idleStateIndex; }
    }

    public override bool IsWalking
    {
        get { return m_stateMachine.CurrentStateIndex == m_gallopStateIndex; }
    }

    public override bool IsWalkingSlow
    {
        get { return m_stateMachine.CurrentStateIndex == m_trotStateIndex; }
    }

    /// <summary>
    /// Returns a copy of the clip list added since ResetAddedClipList, which keeps earlier clips
    /// out of it. Idle, gallop and trot go on layer 0; every other clip goes on layer 1.
    /// </summary>
    public static int[] CollectAnimations(AnimationClipManager animationClipManager)
    {
        animationClipManager.ResetAddedClipList();
        m_idleAnimationIndex = animationClipManager.AddLayer0Animation("CAV_idle_001_copy");
        m_gallopAnimationIndex = animationClipManager.AddLayer0Animation("CAV_gallop_001_copy");
        m_trotAnimationIndex = animationClipManager.AddLayer0Animation("CAV_trot_001_copy");
        m_cheerAnimationIndex = animationClipManager.AddLayer1Animation("CAV_cheer_001_copy");
        m_throwTorchAnimationIndex = animationClipManager.AddLayer1Animation("CAV_throw_torch_001_copy");
        m_disbandAnimationIndex = animationClipManager.AddLayer1Animation("CAV_disband_bow_001_copy");
        m_battleJumpForwardAnimationIndex = animationClipManager.AddLayer1Animation("CAV_fwd_001_copy", VariableJumpRotationSpeed);
        m_rangeBowDieAnimationIndex = animationClipManager.AddLayer1Animation("CAV_v_BOW_def_kill_001_copy");
        m_rangeCannonDieAnimationIndex = animationClipManager.AddLayer1Animation("CAV_v_CAN_death_001_copy");
        m_rangeGunDieAnimationIndex = animationClipManager.AddLayer1Animation("CAV_v_GUN_def_kill_001_copy");
        animationClipManager.SetTimeScale(m_battleJumpForwardAnimationIndex, 0.75f);

        // Clearing first lets the method run again, since Dictionary.Add throws when a key is
        // already present.
        m_attackAnimationIndices.Clear();
        m_defendAnimationIndices.Clear();
        for (int actionIndex = 0; actionIndex < ms_fightActions.Length; actionIndex++)
        {
            int[] attackIndices = new int[ms_enemyClipNames.Length];
            int[] defendIndices = new int[ms_enemyClipNames.Length];
            for (int enemyIndex = 0; enemyIndex < ms_enemyClipNames.Length; enemyIndex++)
            {
                string enemy = ms_enemyClipNames[enemyIndex];
                string action = ms_fightActionClipNames[actionIndex];
                // For example, actionIndex 1 and enemyIndex 2 give "CAV_v_YAR_atk_parry_001_copy".
                // The loops add 4 × 4 attack clips and 16 defend clips.
                attackIndices[enemyIndex] = animationClipManager.AddLayer1Animation("CAV_v_" + enemy + "_atk_" + action + "_001_copy", 0.35f, 0.0f);
                defendIndices[enemyIndex] = animationClipManager.AddLayer1Animation("CAV_v_" + enemy + "_def_" + action + "_001_copy", 0.35f, 0.0f);
            }
            m_attackAnimationIndices.Add(ms_fightActions[actionIndex], attackIndices);
            m_defendAnimationIndices.Add(ms_fightActions[actionIndex], defendIndices);
        }

        m_deflectAnimationIndex = animationClipManager.AddLayer1Animation(DeflectAnimationClipName);

        return animationClipManager.GetAddedClipListCopy();
    }

    /// <summary>
    /// Reads the animation indices and dictionaries filled by CollectAnimations; a missing battle
    /// action key would throw here.
    /// </summary>
    public static List<AtomStateMachine.State> CollectStates()
    {
        AtomStateCreationHelper helper = new AtomStateCreationHelper();

        m_idleStateIndex = helper.AddState("CAV idle", m_idleAnimationIndex, AnimationInitialRandomSize, true, Orders.Wait, Orders.CombatWait);
        m_gallopStateIndex = helper.AddState("CAV gallop", m_gallopAnimationIndex, AnimationInitialRandomSize, true, Orders.Walk);
        m_trotStateIndex = helper.AddState("CAV trot", m_trotAnimationIndex, AnimationInitialRandomSize, true, Orders.WalkSlow);
        m_cheerStateIndex = helper.AddState("CAV cheer", m_cheerAnimationIndex, AnimationInitialRandomSize, false, Orders.Cheer);
        m_throwTorchStateIndex = helper.AddState("CAV torch", m_throwTorchAnimationIndex, AnimationInitialRandomSize, true, Orders.ThrowTorch);
        m_variableJumpStateIndex = helper.AddState("CAV var jump", m_battleJumpForwardAnimationIndex, 0, false, Orders.VariableJump);
        m_rangeBowDieStateIndex = helper.AddState("CAV die bow", m_rangeBowDieAnimationIndex, 0, false, Orders.Die);
        m_rangeCannonDieStateIndex = helper.AddState("CAV die cannon", m_rangeCannonDieAnimationIndex, 0, false, Orders.Die);
        m_rangeGunDieStateIndex = helper.AddState("CAV die gun", m_rangeGunDieAnimationIndex, 0, false, Orders.Die);
        // Has no animation (-1) and no outgoing transitions; the death states, disbanding and a
        // killing defence all end in it.
        m_deadStateIndex = helper.AddState("CAV dead", -1, 0, false, Orders.Die);
        m_disbandStateIndex = helper.AddState("CAV die disband", m_disbandAnimationIndex, AnimationInitialRandomSize, false, Orders.Die);

        // This state speed is set separately from the 0.75 time scale given to its clip in
        // CollectAnimations.
        helper.SetAnimationSpeed(m_variableJumpStateIndex, 2.0f);

        m_attackStateIndices.Clear();
        m_defendStateIndices.Clear();
        foreach (BattleAction battleAction in ms_fightActions)
        {
            int[] attackStates = new int[ms_enemyClipNames.Length];
            int[] defendStates = new int[ms_enemyClipNames.Length];
            for (int enemyIndex = 0; enemyIndex < ms_enemyClipNames.Length; enemyIndex++)
            {
                string name = "CAV v " + ms_enemyClipNames[enemyIndex] + " ";
                attackStates[enemyIndex] = helper.AddState(name + "attack " + battleAction, m_attackAnimationIndices[battleAction][enemyIndex], 0.0f, false, Orders.Attack);
                // Losing a fight with Kill also accepts Orders.Die, and its exit below leads to
                // the dead state rather than back to idle.
                defendStates[enemyIndex] = battleAction == BattleAction.Kill
                    ? helper.AddState(name + "defend " + battleAction, m_defendAnimationIndices[battleAction][enemyIndex], 0.0f, false, Orders.Die, Orders.Defend)
                    : helper.AddState(name + "defend " + battleAction, m_defendAnimationIndices[battleAction][enemyIndex], 0.0f, false, Orders.Defend);

                helper.AddTransition(attackStates[enemyIndex], m_idleStateIndex, Orders.None);
                helper.AddTransition(defendStates[enemyIndex], battleAction == BattleAction.Kill ? m_deadStateIndex : m_idleStateIndex, Orders.None);
                // Needs a loaded Level, because the factor is read from Level.TheLevel's tuning
                // values while the table is built.
                helper.SetAnimationSpeed(attackStates[enemyIndex], Level.TheLevel.GameTuningValues.ContactFightAnimationSpeedFactor);
                helper.SetAnimationSpeed(defendStates[enemyIndex], Level.TheLevel.GameTuningValues.ContactFightAnimationSpeedFactor);
            }
            m_attackStateIndices.Add(battleAction, attackStates);
            m_defendStateIndices.Add(battleAction, defendStates);
        }

        // Only idle accepts these orders. Attack, Defend, VariableJump and Die go through deciders
        // that pick the state from the atom's orders when the transition happens.
        helper.AddTransition(m_idleStateIndex, m_idleStateIndex, Orders.Wait);
        helper.AddTransition(m_idleStateIndex, m_idleStateIndex, Orders.CombatWait);
        helper.AddTransition(m_idleStateIndex, m_gallopStateIndex, Orders.Walk);
        helper.AddTransition(m_idleStateIndex, m_trotStateIndex, Orders.WalkSlow);
        helper.AddTransition(m_idleStateIndex, m_throwTorchStateIndex, Orders.ThrowTorch);
        helper.AddTransition(m_idleStateIndex, m_cheerStateIndex, Orders.Cheer);
        helper.AddTransition(m_idleStateIndex, AttackDecider, Orders.Attack);
        helper.AddTransition(m_idleStateIndex, DefendDecider, Orders.Defend);
        helper.AddTransition(m_idleStateIndex, VariableJumpDecider, Orders.VariableJump);
        helper.AddTransition(m_idleStateIndex, DieDecider, Orders.Die);

        // Gallop and trot switch directly into each other without passing through idle;
        // Orders.None returns either of them to idle.
        helper.AddTransition(m_gallopStateIndex, m_gallopStateIndex, Orders.Walk);
        helper.AddTransition(m_gallopStateIndex, m_trotStateIndex, Orders.WalkSlow);
        helper.AddTransition(m_gallopStateIndex, m_idleStateIndex, Orders.None);
        helper.AddTransition(m_trotStateIndex, m_trotStateIndex, Orders.WalkSlow);
        helper.AddTransition(m_trotStateIndex, m_gallopStateIndex, Orders.Walk);
        helper.AddTransition(m_trotStateIndex, m_idleStateIndex, Orders.None);

        // One-shot states drop back to idle once they end with no new order, and the death states
        // move on to dead.
        helper.AddTransition(m_variableJumpStateIndex, m_idleStateIndex, Orders.None);
        helper.AddTransition(m_cheerStateIndex, m_idleStateIndex, Orders.None);
        helper.AddTransition(m_throwTorchStateIndex, m_idleStateIndex, Orders.None);
        helper.AddTransition(m_rangeBowDieStateIndex, m_deadStateIndex, Orders.None);
        helper.AddTransition(m_rangeCannonDieStateIndex, m_deadStateIndex, Orders.None);
        helper.AddTransition(m_rangeGunDieStateIndex, m_deadStateIndex, Orders.None);
        helper.AddTransition(m_disbandStateIndex, m_deadStateIndex, Orders.None);

        return helper.States;
    }

    public override void ExecuteOrders(Orders orders)
    {
        // Deflect bypasses the state machine transitions and returns without handing the order to
        // base.ExecuteOrders.
        if (orders == Orders.Deflect)
        {
            PlayDeflectAnimation(DeflectAnimationClipName, m_deflectAnimationIndex);
            return;
        }
        base.ExecuteOrders(orders);
    }

    public override void SetWalkAnimationSpeedFactor(float speedFactor)
    {
        // Both paces get the same factor, so switching between gallop and trot keeps the scaled
        // speed.
        m_stateMachine.AnimationPlayer.SetAnimationSpeedFactor(m_gallopAnimationIndex, speedFactor);
        m_stateMachine.AnimationPlayer.SetAnimationSpeedFactor(m_trotAnimationIndex, speedFactor);
    }

    private static int AttackDecider(Atom atom)
    {
        // The cast must yield 0 to 3 in the order of ms_enemyClipNames. A battle action outside
        // ms_fightActions has no key and throws.
        return m_attackStateIndices[atom.OrdersBattleAction][(int)atom.OrdersWeaponClass];
    }

    private static int DefendDecider(Atom atom)
    {
        return m_defendStateIndices[atom.OrdersBattleAction][(int)atom.OrdersWeaponClass];
    }

    private static int VariableJumpDecider(Atom atom)
    {
        // The jump parameters are set here, as the transition is taken, before the jump state
        // begins playing.
        atom.SetVariableJumpOrderParameters();
        return m_variableJumpStateIndex;
    }

    private static int DieDecider(Atom atom)
    {
        // Bow, cannon and gun hits each have their own death, and WeaponClass.None means
        // disbanding. Any other class, including contact weapons, falls back to the bow death.
        switch (atom.OrdersWeaponClass)
        {
            case WeaponClass.Bow:
                return m_rangeBowDieStateIndex;
            case WeaponClass.Cannon:
                return m_rangeCannonDieStateIndex;
            case WeaponClass.Gun:
                return m_rangeGunDieStateIndex;
            case WeaponClass.None:
                return m_disbandStateIndex;
        }
        return m_rangeBowDieStateIndex;
    }
}
