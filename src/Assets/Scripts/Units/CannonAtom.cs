/*
 * Runs a cannon atom's state machine: idle, combat idle, walk with in and out transitions, aim,
 * two fire variants, a counted reload loop, death and disband. CollectAnimations must run before
 * CollectStates, and both before any CannonAtom is built, because the states and the constructor
 * read the static indices they fill. During a range attack, UpdateRangeAttackState arms grape shot
 * when the first enemy is one column away. FireDecider then picks the grape-shot clip, and
 * OnAnimationEvent resolves hits directly instead of launching a cannonball. After one grape shot,
 * Fire orders are swallowed and range updates issue Wait until ResetGrapeShot clears the flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class CannonAtom : Atom
{
    private const float AnimationInitialRandomSize = 0.2f; // In seconds
    /// <summary>
    /// Clip indices filled by CollectAnimations and state indices filled by CollectStates. They are
    /// static, so every CannonAtom shares them.
    /// </summary>
    private static int m_idleToWalkAnimationIndex;
    private static int m_walkAnimationIndex;
    private static int m_walkToIdleAnimationIndex;
    private static int m_idleAnimationIndex;
    private static int m_combatIdleAnimationIndex;
    private static int m_idleToCombatIdleAnimationIndex;
    private static int m_combatIdleToIdleAnimationIndex;
    private static int m_fireUpAnimationIndex;
    private static int m_fireForwardAnimationIndex;
    private static int m_dieAnimationIndex;
    private static int m_reloadAnimationIndex;
    private static int m_disbandAnimationIndex;

    private static int m_idleStateIndex;
    private static int m_walkStateIndex;
    private static int m_combatIdleStateIndex;
    private static int m_idleToCombatIdleStateIndex;
    private static int m_combatIdleToIdleStateIndex;
    private static int m_idleToWalkStateIndex;
    private static int m_walkToIdleStateIndex;
    private static int m_aimStateIndex;
    private static int m_fireUpStateIndex;
    private static int m_fireGrapeShotStateIndex;
    private static int m_reloadStateIndex;
    private static int m_reloadCycleEndStateIndex;
    private static int m_dieStateIndex;
    private static int m_deadStateIndex;
    private static int m_disbandStateIndex;
    /// <summary>
    /// Reload loops left after a normal shot. ReloadLengthDecider sets it and ReloadDoneDecider
    /// counts it down.
    /// </summary>
    private int m_reloadCyclesToDo;

    /// <summary>
    /// m_grapeShot arms grape shot for the next fire, and m_grapeShotUsed records that it has
    /// fired. m_grapeshotEnemy is the unit it will hit. ResetGrapeShot clears all three.
    /// </summary>
    private bool m_grapeShotUsed;
    private bool m_grapeShot;
    private BattleFieldObject m_grapeshotEnemy;

    public CannonAtom(BattleUnit battleUnit, int id)
        : base(battleUnit, id)
    {
        m_initialStateIndex = m_idleStateIndex;
        // The shadow shifts sideways by 0.6 times the integer value of Side. A value of 1 gives
        // (0.6, 0, 0) and -1 gives (-0.6, 0, 0).
        m_shadowPositionOffset = new Vector3((int)this.Side * 0.6f, 0, 0);
        this.ProjectileType = ProjectileType.Cannonball;
    }

    public override bool IsIdle
    {
        get
        {
            // Combat idle counts as idle too, so IsIdle holds in either idle state.
            return (m_stateMachine.CurrentStateIndex == m_idleStateIndex || IsCombatIdle);
        }
    }

    public override bool IsWalking
    {
        get
        {
            return m_stateMachine.CurrentStateIndex == m_walkStateIndex;
        }
    }

    public override bool IsCombatIdle
    {
        get
        {
            return m_stateMachine.CurrentStateIndex == m_combatIdleStateIndex;
        }
    }

    protected override bool IsAiming
    {
        get
        {
            return m_stateMachine.CurrentStateIndex == m_aimStateIndex;
        }
    }

    /// <summary>
    /// Always true; the cannon's state machine has no weapon-swap states.
    /// </summary>
    public override bool IsRangeWeaponEquipped { get { return true; } }

    /// <summary>
    /// The setter discards every value, so no wanted rotation is stored for a cannon atom.
    /// </summary>
    protected override float LocalWantedRotation
    {
        set
        { }
    }

    public static int[] CollectAnimations(AnimationClipManager animationClipManager)
    {
        // Clears the added-clip list so the returned copy holds only the cannon clips.
        animationClipManager.ResetAddedClipList();
        m_idleAnimationIndex = animationClipManager.AddLayer0Animation("CAN_idle_001_copy");
        m_walkAnimationIndex = animationClipManager.AddLayer0Animation("CAN_move_loop_001_copy");
        m_combatIdleAnimationIndex = animationClipManager.AddLayer0Animation("CAN_cower_001_copy");
        m_idleToWalkAnimationIndex = animationClipManager.AddLayer1Animation("CAN_move_into_001_copy");
        m_walkToIdleAnimationIndex = animationClipManager.AddLayer1Animation("CAN_move_outof_001_copy");
        m_idleToCombatIdleAnimationIndex = animationClipManager.AddLayer1Animation("CAN_idle_to_cower_001_copy");
        m_combatIdleToIdleAnimationIndex = animationClipManager.AddLayer1Animation("CAN_cower_to_idle_001_copy");
        m_fireUpAnimationIndex = animationClipManager.AddLayer1Animation("CAN_fire_up_001_copy", 0);
        m_fireForwardAnimationIndex = animationClipManager.AddLayer1Animation("CAN_fire_fwd_001_copy", 0.5f);
        m_dieAnimationIndex = animationClipManager.AddLayer1Animation("CAN_death_up_001_copy");
        m_reloadAnimationIndex = animationClipManager.AddLayer1Animation("CAN_reload_001_copy");

        m_disbandAnimationIndex = animationClipManager.AddLayer1Animation("can_disband_bow_001_copy");

        return animationClipManager.GetAddedClipListCopy();
    }

    public static List<AtomStateMachine.State> CollectStates()
    {
        AtomStateCreationHelper helper = new AtomStateCreationHelper();

        m_idleStateIndex = helper.AddState("CAN idle", m_idleAnimationIndex, 0.0f, true, Orders.Wait);
        // Combat idle is registered for both CombatWait and Defend. Defend is resolved by
        // DefendDecider below.
        m_combatIdleStateIndex = helper.AddState("CAN combat idle", m_combatIdleAnimationIndex, 0.0f, true, Orders.CombatWait, Orders.Defend);
        m_idleToCombatIdleStateIndex = helper.AddState("CAN idle to combat idle", m_idleToCombatIdleAnimationIndex, 0.0f, false, Orders.None);
        m_combatIdleToIdleStateIndex = helper.AddState("CAN combat idle to idle", m_combatIdleToIdleAnimationIndex, 0.0f, false, Orders.None);
        m_walkStateIndex = helper.AddState("CAN walk", m_walkAnimationIndex, 0.0f, true, Orders.Walk);
        m_idleToWalkStateIndex = helper.AddState("CAN idle to walk", m_idleToWalkAnimationIndex, 0.0f, false, Orders.None);
        m_walkToIdleStateIndex = helper.AddState("CAN walk to idle", m_walkToIdleAnimationIndex, 0.0f, false, Orders.None);

        m_aimStateIndex = helper.AddState("CAN aim", -1, 0f, true, Orders.Aim);
        m_fireUpStateIndex = helper.AddState("CAN fire up", m_fireUpAnimationIndex, 0.0f, false, Orders.Fire);
        m_fireGrapeShotStateIndex = helper.AddState("CAN grape shot", m_fireForwardAnimationIndex, 0.0f, false, Orders.Fire);
        // The reload-cycle-end step sits between reload loops so ReloadDoneDecider can count them
        // down.
        m_reloadCycleEndStateIndex = helper.AddState("CAN reload cycle end", ArrowGroundOffset, Orders.None);
        m_reloadStateIndex = helper.AddState("CAN reload", m_reloadAnimationIndex, 0.0f, false, Orders.None);

        m_dieStateIndex = helper.AddState("CAN die", m_dieAnimationIndex, 0f, false, Orders.Die);
        m_deadStateIndex = helper.AddState("CAN dead", -1, 0.0f, false, Orders.Die);

        m_disbandStateIndex = helper.AddState("Wardrum die disband", m_disbandAnimationIndex, 0.2f, false, Orders.Die);

        helper.SetAnimationSpeed(m_fireUpStateIndex, 2f);
        helper.SetAnimationSpeed(m_fireGrapeShotStateIndex, 2f);

        // From idle, both Fire and Aim go to aim first. Fire is then resolved there by
        // FireDecider.
        helper.AddTransition(m_idleStateIndex, m_idleStateIndex, Orders.None);
        helper.AddTransition(m_idleStateIndex, m_idleToCombatIdleStateIndex, Orders.CombatWait);
        helper.AddTransition(m_idleStateIndex, m_idleToWalkStateIndex, Orders.Walk);
        helper.AddTransition(m_idleStateIndex, m_aimStateIndex, Orders.Fire);
        helper.AddTransition(m_idleStateIndex, m_aimStateIndex, Orders.Aim);
        AtomStateMachine.TransitionDecider dieDecider = new AtomStateMachine.TransitionDecider(DieDecider);
        helper.AddTransition(m_idleStateIndex, dieDecider, Orders.Die);

        helper.AddTransition(m_walkStateIndex, m_walkStateIndex, Orders.Walk);
        helper.AddTransition(m_walkStateIndex, m_walkToIdleStateIndex, Orders.None);

        helper.AddTransition(m_idleToCombatIdleStateIndex, m_combatIdleStateIndex, Orders.None);
        helper.AddTransition(m_combatIdleToIdleStateIndex, m_idleStateIndex, Orders.None);
        helper.AddTransition(m_idleToWalkStateIndex, m_walkStateIndex, Orders.None);
        helper.AddTransition(m_walkToIdleStateIndex, m_idleStateIndex, Orders.None);

        helper.AddTransition(m_combatIdleStateIndex, m_combatIdleStateIndex, Orders.CombatWait);

        AtomStateMachine.TransitionDecider defendDecider = new AtomStateMachine.TransitionDecider(DefendDecider);
        // Defend in combat idle either kills the atom or keeps it in combat idle, depending on the
        // order's battle action.
        helper.AddTransition(m_combatIdleStateIndex, defendDecider, Orders.Defend);
        helper.AddTransition(m_combatIdleStateIndex, dieDecider, Orders.Die);
        helper.AddTransition(m_combatIdleStateIndex, m_combatIdleToIdleStateIndex, Orders.None);

        helper.AddTransition(m_aimStateIndex, m_aimStateIndex, Orders.Aim);
        AtomStateMachine.TransitionDecider fireDecider = new AtomStateMachine.TransitionDecider(FireDecider);
        helper.AddTransition(m_aimStateIndex, fireDecider, Orders.Fire);
        helper.AddTransition(m_aimStateIndex, m_idleStateIndex, Orders.None);

        AtomStateMachine.TransitionDecider reloadLengthDecider = new AtomStateMachine.TransitionDecider(ReloadLengthDecider);
        // Only the normal shot leads into reload. The grape shot returns straight to idle.
        helper.AddTransition(m_fireUpStateIndex, reloadLengthDecider, Orders.None);
        helper.AddTransition(m_fireGrapeShotStateIndex, m_idleStateIndex, Orders.None);

        helper.AddTransition(m_reloadStateIndex, m_reloadCycleEndStateIndex, Orders.None);

        AtomStateMachine.TransitionDecider reloadDoneDecider = new AtomStateMachine.TransitionDecider(ReloadDoneDecider);
        helper.AddTransition(m_reloadCycleEndStateIndex, reloadDoneDecider, Orders.None);

        helper.AddTransition(m_dieStateIndex, m_deadStateIndex, Orders.None);
        helper.AddTransition(m_disbandStateIndex, m_deadStateIndex, Orders.None);

        return helper.States;
    }

    public override void ExecuteOrders(Orders orders)
    {
        // Jump, cheer and attack orders are dropped, and the current state keeps running.
        if (orders == Orders.VariableJump || orders == Orders.Cheer || orders == Orders.Attack)
        {
            // Cannon doesn't support these orders
        }
        else if (orders == Orders.Fire && m_grapeShot && m_grapeShotUsed)
        {
            // A Fire after grape shot has been used is swallowed and the stored target is cleared,
            // so one arming gives one grape shot.
            m_grapeshotEnemy = null;
        }
        else
        {
            base.ExecuteOrders(orders);
        }
    }

    public override void SetWalkAnimationSpeedFactor(float speedFactor)
    {
    }

    public void RangeAttackStarted()
    {
        // Clears grape shot so each new range attack checks again whether it applies.
        ResetGrapeShot();
    }

    public override void RangeAttackTargetChanged()
    {
        base.RangeAttackTargetChanged();
        // A new target also clears grape shot, so the next UpdateRangeAttackState decides again.
        ResetGrapeShot();
    }

    protected override void OnAnimationEvent(AnimationEventType eventType, Vector3 worldPosition, bool showParticleEffect)
    {
        if (eventType == AnimationEventType.CannonFire)
        {
            // Grape shot hits at once through ApplyGrapeShotOnEnemy and marks itself used.
            // Otherwise a cannonball is launched with the order's outcome and destroy callback.
            if (m_grapeShot)
            {
                m_grapeShotUsed = true;
                ApplyGrapeShotOnEnemy();
            }
            else
            {
                Projectile projectile = ShootOrderedProjectile(ProjectileType.Cannonball, worldPosition, m_ordersProjectileOutcome);
                projectile.OnDestroy += m_ordersProjectileDestroyCallback;
            }

            // The effect follows the same flag. A missing prefab in the tuning values simply skips
            // the effect.
            Transform effectPrefab = m_grapeShot ? Level.TroopTuningValues.CannonFireGrapeShotEffectPrefab : Level.TroopTuningValues.CannonFireEffectPrefab;
            if (effectPrefab != null)
            {
                MyUnit.BattleField.CreateOneShotParticleEffect(Side, worldPosition, effectPrefab, 5.0f, true);
            }
        }

        base.OnAnimationEvent (eventType, worldPosition, showParticleEffect);
    }

    protected override void UpdateRangeAttackState()
    {
        // Until grape shot has fired, it is armed if possible and the normal range attack runs.
        if (!m_grapeShotUsed)
        {
            if (MyUnit.HasSkill(SkillType.GrapeShot) && MyUnit.Enemies.Count > 0)
            {
                // Grape shot can be used only for the first target
                Unit target = MyUnit.Enemies[0];
                // Arms only at a column distance of exactly 1, e.g. X of 4 and 5. X of 4 and 6
                // gives 2, so the normal cannonball is used. Once set, m_grapeShot stays true
                // until ResetGrapeShot.
                float diff = Mathf.Abs(target.Cell.X - MyUnit.Cell.X);
                if (diff == 1)
                {
                    m_grapeShot = true;
                    m_grapeshotEnemy = target;
                }
            }

            // Called after arming, so m_grapeShot is already set when the base range logic runs.
            base.UpdateRangeAttackState();
        }
        else
        {
            // Instead of attacking do idle
            ExecuteOrders(Orders.Wait);
        }
    }

    private static int DefendDecider(Atom atom)
    {
        // A Kill battle action plays the death clip. Any other Defend stays in combat idle.
        return (atom.OrdersBattleAction == BattleAction.Kill) ? m_dieStateIndex : m_combatIdleStateIndex;
    }

    private static int DieDecider(Atom atom)
    {
        // A killing order with no weapon class plays disband; any other class plays the normal
        // death.
        return atom.OrdersWeaponClass == WeaponClass.None ? m_disbandStateIndex : m_dieStateIndex;
    }

    private static int FireDecider(Atom atom)
    {
        return (atom as CannonAtom).m_grapeShot ? m_fireGrapeShotStateIndex : m_fireUpStateIndex;
    }

    private static int ReloadLengthDecider(Atom atom)
    {
        // The count is stored per atom because deciders are static. Reload is always entered once,
        // whatever count is drawn.
        GameTuningValues values = Level.TheLevel.GameTuningValues;
        (atom as CannonAtom).m_reloadCyclesToDo = Level.GameStateRandom(values.CannonReloadCyclesMin, values.CannonReloadCyclesMax);
        return m_reloadStateIndex;
    }

    private static int ReloadDoneDecider(Atom atom)
    {
        CannonAtom cannonAtom = atom as CannonAtom;
        cannonAtom.m_reloadCyclesToDo--;
        // Decrements before testing, so a count of 2 reloads twice: the first leaves 1 and loops,
        // the second leaves 0 and ends. Grape shot or running out of enemies also ends the loop
        // and returns to idle.
        return !cannonAtom.m_grapeShot && cannonAtom.m_reloadCyclesToDo > 0 && atom.MyUnit.Enemies.Count > 0 ? m_reloadStateIndex : m_idleStateIndex;
    }

    private void ApplyGrapeShotOnEnemy()
    {
        // The stored target is taken and cleared first, so it is used up even when the unit is
        // already dead.
        BattleUnit grapeShotEnemy = m_grapeshotEnemy as BattleUnit;
        m_grapeshotEnemy = null;
        if (!grapeShotEnemy.IsAlive)
        {
            return;
        }

        // Four pellets. Each pass walks the atoms cyclically from just after the last pick to the
        // next Alive one. With atoms [alive, dead, alive], the passes pick 0, 2, 0, 2 while those
        // two stay Alive, so survivors can be hit more than once.
        int index = -1;
        for (int i = 0; i < 4; ++i)
        {
            for (int j = 0; j < grapeShotEnemy.AtomCount; ++j)
            {
                index++;
                if (index >= grapeShotEnemy.AtomCount)
                {
                    index = 0;
                }

                if (grapeShotEnemy.Atoms[index].HealthState == AtomHealthState.Alive)
                {
                    break;
                }
            }

            Atom atom = grapeShotEnemy.Atoms[index];
            // If a full cycle found no Alive atom, index lands on a non-alive one and this pellet
            // is skipped.
            if (atom.HealthState != AtomHealthState.Alive)
            {
                continue;
            }

            Vector3 targetOffset;
            ProjectileOutcome outcome;
            // Each pellet gets its own outcome, and only Kill acts. The death's projectile type is
            // a coin flip of Level.GameStateRandom() against 0.5, giving cannonball or arrow.
            CalculateRangeAttackOutcome(atom, out targetOffset, out outcome);
            if (outcome == ProjectileOutcome.Kill)
            {
                atom.SetDieOrdersTarget(Level.GameStateRandom() < 0.5f ? ProjectileType.Cannonball : ProjectileType.Arrow);
                atom.ExecuteOrders(Orders.Die);
            }
        }
    }

    private void ResetGrapeShot()
    {
        // Called when a range attack starts and when the target changes.
        m_grapeShotUsed = false;
        m_grapeShot = false;
        m_grapeshotEnemy = null;
    }
}
