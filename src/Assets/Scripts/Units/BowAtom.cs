/*
 * Builds and drives the animation state machine for a bow-carrying soldier atom that also keeps
 * every inherited katana state. CollectAnimations registers the bow clips and stores their indices
 * in static fields. CollectStates must run after it, because it appends the bow states after the
 * katana states and wires the transitions using those indices. Both must finish before any BowAtom
 * is constructed, since the constructor starts in the static bow idle state. At run time the
 * static decider methods pick the next state from per-atom data such as the order's weapon class
 * and the remaining pre-aim cycles. OnAnimationEvent launches the arrow when the fire clip reaches
 * its event.
 */
using System.Collections.Generic;
using UnityEngine;

public class BowAtom : KatanaAtom
{
    /// <summary>
    /// Clip indices returned by the AnimationClipManager in CollectAnimations. They are static, so
    /// every BowAtom shares them, and they only hold real values after that call.
    /// </summary>
    private static int m_bowIdleAnimationIndex;
    private static int m_bowWalkAnimationIndex;
    private static int m_bowCheerAnimationIndex;
    private static int m_bowJumpAnimationIndex;
    private static int m_bowDisbandAnimationIndex;
    private static int m_aimAnimationIndex;
    private static int m_preAimAnimationIndex;
    private static int m_preAimEndStateIndex;
    private static int m_startAimAnimationIndex;
    private static int m_fireAnimationIndex;
    private static int m_stopAimAnimationIndex;
    private static int m_sheathBowAnimationIndex;
    private static int m_equipBowAnimationIndex;
    private static int m_sheathKatanaAnimationIndex;
    private static int m_equipKatanaAnimationIndex;
    private static int m_rangeBowIdleDieAnimationIndex;
    private static int m_rangeCannonIdleDieAnimationIndex;
    private static int m_rangeGunIdleDieAnimationIndex;
    private static int m_rangeBowAimDieAnimationIndex;
    private static int m_rangeCannonAimDieAnimationIndex;
    private static int m_rangeGunAimDieAnimationIndex;

    /// <summary>
    /// State indices filled by CollectStates. m_firstBowStateIndex marks where the bow states begin
    /// in the combined list, and every index from it upward belongs to a bow state.
    /// </summary>
    private static int m_firstBowStateIndex;
    private static int m_bowIdleStateIndex;
    private static int m_bowWalkStateIndex;
    private static int m_bowCheerStateIndex;
    private static int m_bowJumpStateIndex;
    private static int m_bowDisbandStateIndex;
    private static int m_sheathKatanaStateIndex;
    private static int m_equipKatanaStateIndex;
    private static int m_sheathBowStateIndex;
    private static int m_equipBowStateIndex;
    private static int m_startAimStateIndex;
    private static int m_preAimStateIndex;
    private static int m_aimStateIndex;
    private static int m_stopAimStateIndex;
    private static int m_fireStateIndex;
    private static int m_rangeBowIdleDieStateIndex;
    private static int m_rangeCannonIdleDieStateIndex;
    private static int m_rangeGunIdleDieStateIndex;
    private static int m_rangeBowAimDieStateIndex;
    private static int m_rangeCannonAimDieStateIndex;
    private static int m_rangeGunAimDieStateIndex;

    /// <summary>
    /// Number of pre-aim loops this atom still has to play. PreAimLengthDecider sets it and
    /// PreAimDoneDecider counts it down.
    /// </summary>
    private int m_preAimCyclesToDo;

    public BowAtom(BattleUnit battleUnit, int id)
        : base(battleUnit, id)
    {
        // This needs CollectStates to have run first; otherwise m_bowIdleStateIndex is still 0.
        m_initialStateIndex = m_bowIdleStateIndex;
        // Plain arrows are used until EquipRangeAttackAmmo or EquipBuildingAttackAmmo picks
        // another type.
        this.ProjectileType = ProjectileType.Arrow;
    }

    public override bool IsIdle
    {
        get
        {
            // Bow idle counts as idle, and so does anything the inherited IsIdle accepts.
            return m_stateMachine.CurrentStateIndex == m_bowIdleStateIndex || base.IsIdle;
        }
    }

    protected override bool IsAiming
    {
        get
        {
            return m_stateMachine.CurrentStateIndex == m_aimStateIndex;
        }
    }

    public override bool IsWalking
    {
        get
        {
            return m_stateMachine.CurrentStateIndex == m_bowWalkStateIndex;
        }
    }

    public override bool IsCombatIdle
    {
        get
        {
            // Because bow idle is ruled out first, this equals base.IsIdle while the atom is in
            // any state other than bow idle.
            return m_stateMachine.CurrentStateIndex != m_bowIdleStateIndex && IsIdle;
        }
    }

    /// <summary>
    /// Relies on CollectStates appending every bow state after all the katana states. The
    /// sheath-katana and equip-katana transition states are also at or above m_firstBowStateIndex,
    /// so they count as range-equipped.
    /// </summary>
    public override bool IsRangeWeaponEquipped { get { return m_stateMachine.CurrentStateIndex >= m_firstBowStateIndex; } }

    public static int[] CollectAnimations(AnimationClipManager animationClipManager)
    {
        // Clears the manager's added-clip list so the copy returned at the end holds only the
        // clips registered here.
        animationClipManager.ResetAddedClipList();
        // The three layer-0 clips back the looping states in CollectStates. Every layer-1 clip
        // backs a one-shot state.
        m_bowWalkAnimationIndex = animationClipManager.AddLayer0Animation("BOW_walk_001_copy");
        m_bowIdleAnimationIndex = animationClipManager.AddLayer0Animation("BOW_idle_001_copy");
        m_aimAnimationIndex = animationClipManager.AddLayer0Animation("BOW_aim_loop_001_copy");
        m_preAimAnimationIndex = animationClipManager.AddLayer1Animation("BOW_preaim_001_copy");
        m_startAimAnimationIndex = animationClipManager.AddLayer1Animation("BOW_stand_to_aim_001_copy");
        m_fireAnimationIndex = animationClipManager.AddLayer1Animation("BOW_fire_to_stand_001_copy", 0.0f);
        m_stopAimAnimationIndex = animationClipManager.AddLayer1Animation("BOW_aim_to_stand_001_copy");

        m_bowCheerAnimationIndex = animationClipManager.AddLayer1Animation("BOW_cheer_001_copy");
        m_bowJumpAnimationIndex = animationClipManager.AddLayer1Animation("BOW_fwd_001_copy");
        m_bowDisbandAnimationIndex = animationClipManager.AddLayer1Animation("BOW_disband_bow_001_copy");

        m_sheathBowAnimationIndex = animationClipManager.AddLayer1Animation("BOW_ranged_to_swap_copy");
        m_equipBowAnimationIndex = animationClipManager.AddLayer1Animation("BOW_swap_to_ranged_copy");
        m_sheathKatanaAnimationIndex = animationClipManager.AddLayer1Animation("BOW_cqc_to_swap_copy");
        m_equipKatanaAnimationIndex = animationClipManager.AddLayer1Animation("BOW_swap_to_cqc_copy");

        // Death clips, chosen by the weapon class of the killing order. They come in two sets, hit
        // while standing and hit while aiming; IdleDieDecider and AimDieDecider pick from them.
        m_rangeBowIdleDieAnimationIndex = animationClipManager.AddLayer1Animation("BOW_v_BOW_def_kill_stand_001_copy");
        m_rangeCannonIdleDieAnimationIndex = animationClipManager.AddLayer1Animation("BOW_v_CAN_stand_death_001_copy");
        m_rangeGunIdleDieAnimationIndex = animationClipManager.AddLayer1Animation("BOW_v_GUN_def_kill_stand_001_copy");

        m_rangeBowAimDieAnimationIndex = animationClipManager.AddLayer1Animation("BOW_v_BOW_def_kill_aim_001_copy");
        m_rangeCannonAimDieAnimationIndex = animationClipManager.AddLayer1Animation("BOW_v_CAN_aim_death_001_copy");
        m_rangeGunAimDieAnimationIndex = animationClipManager.AddLayer1Animation("BOW_v_GUN_def_kill_aim_001_copy");

        // Add variety animations
        animationClipManager.AddLayer0VarietyAnimation("BOW_cmbt_idle_002_copy", m_bowIdleAnimationIndex);
        animationClipManager.AddLayer0VarietyAnimation("BOW_cmbt_idle_003_copy", m_bowIdleAnimationIndex);
        animationClipManager.AddLayer0VarietyAnimation("BOW_cmbt_idle_004_copy", m_bowIdleAnimationIndex);
        animationClipManager.AddLayer0VarietyAnimation("BOW_cmbt_idle_005_copy", m_bowIdleAnimationIndex);

        // Only the jump clip gets a time scale here. Its state is separately given speed 2 in
        // CollectStates.
        animationClipManager.SetTimeScale(m_bowJumpAnimationIndex, 0.75f);

        return animationClipManager.GetAddedClipListCopy();
    }

    public static List<AtomStateMachine.State> CollectStates(IEnumerable<AtomStateMachine.State> katanaStates)
    {
        AtomStateCreationHelper helper = new AtomStateCreationHelper();
        // Transitions below use KatanaAtom's static state indices directly, so this list must keep
        // the katana states at their original positions ahead of the bow states.
        helper.AddStates(katanaStates);
        helper.RemoveTransition(KatanaAtom.m_idleStateIndex, Orders.Walk); // katana state idle doesn't handle walking

        // Taken before the first bow state is added, so it equals the number of katana states;
        // IsRangeWeaponEquipped compares against it.
        m_firstBowStateIndex = helper.States.Count;
        m_bowIdleStateIndex = helper.AddState("BOW idle", m_bowIdleAnimationIndex, 0.2f, true, Orders.Wait);
        m_bowWalkStateIndex = helper.AddState("BOW walk", m_bowWalkAnimationIndex, 0.2f, true, Orders.Walk);
        m_bowCheerStateIndex = helper.AddState("BOW cheer", m_bowCheerAnimationIndex, 0.2f, false, Orders.Cheer);
        m_bowJumpStateIndex = helper.AddState("BOW var jump", m_bowJumpAnimationIndex, 0.0f, false, Orders.VariableJump);
        m_sheathKatanaStateIndex = helper.AddState("BOW sheath katana", m_sheathKatanaAnimationIndex, 0.2f, false, Orders.EquipRangeWeapon);
        m_equipKatanaStateIndex = helper.AddState("BOW equip katana", m_equipKatanaAnimationIndex, 0.2f, false, Orders.EquipContactWeapon);
        m_sheathBowStateIndex = helper.AddState("BOW sheath bow", m_sheathBowAnimationIndex, 0.2f, false, Orders.None);
        m_equipBowStateIndex = helper.AddState("BOW equip bow", m_equipBowAnimationIndex, 0.2f, false, Orders.None);
        m_startAimStateIndex = helper.AddState("BOW start aim", m_startAimAnimationIndex, 0.0f, false, Orders.None);
        m_preAimStateIndex = helper.AddState("BOW pre-aim", m_preAimAnimationIndex, 0.0f, false, Orders.None);
        // Pre-aim-end is the step between pre-aim loops where PreAimDoneDecider counts down. It
        // uses a different AddState overload from the clip-backed states.
        m_preAimEndStateIndex = helper.AddState("BOW pre-aim-end", ArrowGroundOffset, Orders.None);
        m_aimStateIndex = helper.AddState("BOW aim", m_aimAnimationIndex, 0.0f, true, Orders.Aim);
        m_stopAimStateIndex = helper.AddState("BOW stop aim", m_stopAimAnimationIndex, 0.0f, false, Orders.None);
        m_fireStateIndex = helper.AddState("BOW fire", m_fireAnimationIndex, 0.0f, false, Orders.Fire);

        // There are six weapon-specific deaths plus disband. All of them lead to the inherited
        // dead state, as wired below.
        m_rangeBowIdleDieStateIndex = helper.AddState("BOW idle die bow", m_rangeBowIdleDieAnimationIndex, 0.2f, false, Orders.Die);
        m_rangeCannonIdleDieStateIndex = helper.AddState("BOW idle die cannon", m_rangeCannonIdleDieAnimationIndex, 0.2f, false, Orders.Die);
        m_rangeGunIdleDieStateIndex = helper.AddState("BOW idle die gun", m_rangeGunIdleDieAnimationIndex, 0.2f, false, Orders.Die);
        m_rangeBowAimDieStateIndex = helper.AddState("BOW aim die bow", m_rangeBowAimDieAnimationIndex, 0.2f, false, Orders.Die);
        m_rangeCannonAimDieStateIndex = helper.AddState("BOW aim die cannon", m_rangeCannonAimDieAnimationIndex, 0.2f, false, Orders.Die);
        m_rangeGunAimDieStateIndex = helper.AddState("BOW aim die gun", m_rangeGunAimDieAnimationIndex, 0.2f, false, Orders.Die);

        m_bowDisbandStateIndex = helper.AddState("BOW die disband", m_bowDisbandAnimationIndex, 0.2f, false, Orders.Die);

        helper.SetAnimationSpeed(m_bowJumpStateIndex, 2f);

        helper.AddTransition(m_equipBowStateIndex, m_bowIdleStateIndex, Orders.None);

        AtomStateMachine.TransitionDecider idleDieDecider = new AtomStateMachine.TransitionDecider(IdleDieDecider);
        AtomStateMachine.TransitionDecider varJumpDecider = new AtomStateMachine.TransitionDecider(VariableJumpDecider);
        // Bow idle answers both Aim and Fire by starting the aim sequence, so a Fire order never
        // shoots straight from idle. Death and variable jump go through deciders.
        helper.AddTransition(m_bowIdleStateIndex, m_bowIdleStateIndex, Orders.Wait);
        helper.AddTransition(m_bowIdleStateIndex, m_bowWalkStateIndex, Orders.Walk);
        helper.AddTransition(m_bowIdleStateIndex, m_bowCheerStateIndex, Orders.Cheer);
        helper.AddTransition(m_bowIdleStateIndex, m_sheathBowStateIndex, Orders.None);
        helper.AddTransition(m_bowIdleStateIndex, m_startAimStateIndex, Orders.Aim);
        helper.AddTransition(m_bowIdleStateIndex, m_startAimStateIndex, Orders.Fire);
        helper.AddTransition(m_bowIdleStateIndex, idleDieDecider, Orders.Die);
        helper.AddTransition(m_bowIdleStateIndex, varJumpDecider, Orders.VariableJump);

        helper.AddTransition(m_bowWalkStateIndex, m_bowWalkStateIndex, Orders.Walk);
        helper.AddTransition(m_bowWalkStateIndex, m_bowIdleStateIndex, Orders.None);

        AtomStateMachine.TransitionDecider preAimLengthDecider = new AtomStateMachine.TransitionDecider(PreAimLengthDecider);
        // After the stand-to-aim clip, PreAimLengthDecider either goes straight to the aim loop or
        // starts the counted loop: pre-aim, then pre-aim-end, then PreAimDoneDecider, then pre-aim
        // again or aim.
        helper.AddTransition(m_startAimStateIndex, preAimLengthDecider, Orders.None);

        helper.AddTransition(m_preAimStateIndex, m_preAimEndStateIndex, Orders.None);

        AtomStateMachine.TransitionDecider preAimDoneDecider = new AtomStateMachine.TransitionDecider(PreAimDoneDecider);
        helper.AddTransition(m_preAimEndStateIndex, preAimDoneDecider, Orders.None);

        AtomStateMachine.TransitionDecider aimDieDecider = new AtomStateMachine.TransitionDecider(AimDieDecider);
        // From the aim loop, Fire plays the fire clip, which returns to bow idle. With no order
        // the atom plays stop aim and then returns to idle.
        helper.AddTransition(m_aimStateIndex, m_aimStateIndex, Orders.Aim);
        helper.AddTransition(m_aimStateIndex, m_fireStateIndex, Orders.Fire);
        helper.AddTransition(m_aimStateIndex, m_stopAimStateIndex, Orders.None);
        helper.AddTransition(m_aimStateIndex, aimDieDecider, Orders.Die);

        helper.AddTransition(m_stopAimStateIndex, m_bowIdleStateIndex, Orders.None);

        helper.AddTransition(m_bowJumpStateIndex, m_bowIdleStateIndex, Orders.None);
        helper.AddTransition(m_fireStateIndex, m_bowIdleStateIndex, Orders.None);

        // Weapon swaps advance on Orders.None. Bow idle goes to sheath bow, then equip katana,
        // then katana idle. Katana idle goes to sheath katana, then equip bow, then bow idle.
        helper.AddTransition(m_sheathBowStateIndex, m_equipKatanaStateIndex, Orders.None);
        helper.AddTransition(m_equipKatanaStateIndex, KatanaAtom.m_idleStateIndex, Orders.None);
        helper.AddTransition(KatanaAtom.m_idleStateIndex, m_sheathKatanaStateIndex, Orders.None);
        helper.AddTransition(m_sheathKatanaStateIndex, m_equipBowStateIndex, Orders.None);

        helper.AddTransition(m_bowCheerStateIndex, m_bowIdleStateIndex, Orders.None);

        helper.AddTransition(m_rangeBowIdleDieStateIndex, KatanaAtom.m_deadStateIndex, Orders.None);
        helper.AddTransition(m_rangeCannonIdleDieStateIndex, KatanaAtom.m_deadStateIndex, Orders.None);
        helper.AddTransition(m_rangeGunIdleDieStateIndex, KatanaAtom.m_deadStateIndex, Orders.None);
        helper.AddTransition(m_rangeBowAimDieStateIndex, KatanaAtom.m_deadStateIndex, Orders.None);
        helper.AddTransition(m_rangeCannonAimDieStateIndex, KatanaAtom.m_deadStateIndex, Orders.None);
        helper.AddTransition(m_rangeGunAimDieStateIndex, KatanaAtom.m_deadStateIndex, Orders.None);

        helper.AddTransition(m_bowDisbandStateIndex, KatanaAtom.m_deadStateIndex, Orders.None);

        return helper.States;
    }

    public override void SetWalkAnimationSpeedFactor(float speedFactor)
    {
        // Overrides the inherited version, so the factor reaches only the bow walk clip.
        m_stateMachine.AnimationPlayer.SetAnimationSpeedFactor(m_bowWalkAnimationIndex, speedFactor);
    }

    protected override void EquipRangeAttackAmmo(UnitType enemyType)
    {
        // CrimsonFeathers units always shoot their own arrow type whatever the enemy. Other units
        // use fire arrows against a Watchtower and plain arrows against anything else.
        if (MyUnit.Type == UnitType.CrimsonFeathers)
        {
            ProjectileType = ProjectileType.CrimsonFeathersArrow;
        }
        else
        {
            this.ProjectileType = (enemyType == UnitType.Watchtower) ? global::ProjectileType.FireArrow : global::ProjectileType.Arrow;
        }
    }

    protected override void EquipBuildingAttackAmmo()
    {
        // Building attacks use fire arrows, except for CrimsonFeathers, which keep their own arrow
        // type.
        this.ProjectileType = (MyUnit.Type == UnitType.CrimsonFeathers) ? global::ProjectileType.CrimsonFeathersArrow : global::ProjectileType.FireArrow;
    }

    protected override void OnAnimationEvent(AnimationEventType eventType, Vector3 worldPosition, bool showParticleEffect)
    {
        if (eventType == AnimationEventType.FireArrow)
        {
            // Spread applies only when the target is null or not an Atom, so shots at an
            // individual atom keep their exact offset. For example, rolls of 0.1 and -0.25 move
            // the aim point by (+0.1, 0, -0.25), and y never changes.
            if (m_ordersTargetObject == null || !(m_ordersTargetObject is Atom))
            {
                // Add spread to to fire direction
                m_ordersTargetOffset.x += Level.GameStateRandom(-0.3f, 0.3f);
                m_ordersTargetOffset.z += Level.GameStateRandom(-0.3f, 0.3f);
            }

            // The order's precomputed outcome travels with the projectile. The order's destroy
            // callback is attached so the caller is told when the arrow is gone.
            Projectile projectile = ShootOrderedProjectile(ProjectileType, worldPosition, m_ordersProjectileOutcome);
            projectile.OnDestroy += m_ordersProjectileDestroyCallback;
        }

        // Runs for every event, FireArrow included, so the base handling still happens after the
        // shot.
        base.OnAnimationEvent(eventType, worldPosition, showParticleEffect);
    }

    private static int VariableJumpDecider(Atom atom)
    {
        // The jump parameters are set on the atom before the state switch, so they are ready when
        // bow jump starts.
        atom.SetVariableJumpOrderParameters();
        return m_bowJumpStateIndex;
    }

    private static int PreAimLengthDecider(Atom atom)
    {
        // When FirstRangeAttackFire is true, the pre-aim loop is skipped and the atom goes
        // straight into the aim loop.
        if (atom.FirstRangeAttackFire)
        {
            return m_aimStateIndex;
        }

        // The drawn count is stored on the atom because this decider is static and shared by every
        // BowAtom.
        GameTuningValues values = Level.TheLevel.GameTuningValues;
        int aimCycles = Level.GameStateRandom(values.BowAimCyclesMin, values.BowAimCycleMax + 1);
        (atom as BowAtom).m_preAimCyclesToDo = aimCycles;
        return m_preAimStateIndex;
    }

    private static int PreAimDoneDecider(Atom atom)
    {
        BowAtom bowAtom = atom as BowAtom;
        // Decrements before testing. A count of 3 plays pre-aim three times: after the first it is
        // 2 and loops, after the second 1 and loops, after the third 0 and goes to aim. A count of
        // 1 or less gives a single pre-aim, and the loop also ends early once the unit has no
        // enemies.
        bowAtom.m_preAimCyclesToDo--;
        return bowAtom.m_preAimCyclesToDo > 0 && atom.MyUnit.Enemies.Count > 0 ? m_preAimStateIndex : m_aimStateIndex;
    }

    private static int IdleDieDecider(Atom atom)
    {
        // Picks the standing death by the weapon class of the killing order. Shuriken and unlisted
        // classes reuse the bow death, and None plays the disband clip instead.
        switch (atom.OrdersWeaponClass)
        {
            case WeaponClass.Bow:
                return m_rangeBowIdleDieStateIndex;
            case WeaponClass.Cannon:
                return m_rangeCannonIdleDieStateIndex;
            case WeaponClass.Gun:
                return m_rangeGunIdleDieStateIndex;
            case WeaponClass.Shuriken:
                return m_rangeBowIdleDieStateIndex;
            case WeaponClass.None:
                return m_bowDisbandStateIndex;

            default:
                return m_rangeBowIdleDieStateIndex;
        }
    }

    private static int AimDieDecider(Atom atom)
    {
        // Same mapping as IdleDieDecider, but using the clips for dying mid-aim.
        switch (atom.OrdersWeaponClass)
        {
            case WeaponClass.Bow:
                return m_rangeBowAimDieStateIndex;
            case WeaponClass.Cannon:
                return m_rangeCannonAimDieStateIndex;
            case WeaponClass.Gun:
                return m_rangeGunAimDieStateIndex;
            case WeaponClass.Shuriken:
                return m_rangeBowAimDieStateIndex;
            case WeaponClass.None:
                return m_bowDisbandStateIndex;

            default:
                return m_rangeBowAimDieStateIndex;
        }
    }
}
