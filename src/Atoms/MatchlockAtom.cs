/*
 * Defines a matchlock gunner soldier that adds a gun stance to the katana soldier it extends, and
 * the animation state machine that drives it. CollectAnimations registers the gun clips and stores
 * their indices in static fields. CollectStates then builds the shared state list: the katana
 * states come first, the gun states are added after them, and transitions link them, some of them
 * through static decider functions that pick the next state per atom at runtime. Instances read
 * these static indices, so both collectors must run before any MatchlockAtom is constructed. At
 * runtime the class filters fire orders by slot position, spawns bullets and muzzle effects from
 * animation events, and counts reload cycles in a per-instance field.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchlockAtom : KatanaAtom
{
  // Animations
  static protected int m_gunIdleAnimationIndex;
  static protected int m_gunWalkAnimationIndex;
  static protected int m_gunCheerAnimationIndex;
  static protected int m_gunJumpAnimationIndex;
  static protected int m_gunDisbandAnimationIndex;

  static protected int m_sheathGunAnimationIndex;
  static protected int m_equipGunAnimationIndex;
  static protected int m_startAimAnimationIndex;
  static protected int m_preReloadAnimationIndex;
  static protected int m_crouchPreReloadAnimationIndex;
  static protected int m_stopAimAnimationIndex;
  static protected int m_aimAnimationIndex;
  static protected int m_fireAnimationIndex;
  static protected int m_misfireAnimationIndex;
  static protected int m_startReloadAnimationIndex;
  static protected int m_reloadAnimationIndex;
  static protected int m_endReloadAnimationIndex;
  static protected int m_sheathKatanaAnimationIndex;
  static protected int m_equipKatanaAnimationIndex;

  static protected int m_crouchAimAnimationIndex;
  static protected int m_crouchStartAimAnimationIndex;
  static protected int m_crouchStopAimAnimationIndex;
  static protected int m_crouchFireAnimationIndex;
  static protected int m_crouchMisfireAnimationIndex;
  static protected int m_crouchStartReloadAnimationIndex;
  static protected int m_crouchEndReloadAnimationIndex;
  static protected int m_crouchReloadAnimationIndex;

  static protected int m_rangeBowIdleDieAnimationIndex;
  static protected int m_rangeCannonIdleDieAnimationIndex;
  static protected int m_rangeGunIdleDieAnimationIndex;
  static protected int m_rangeBowAimDieAnimationIndex;
  static protected int m_rangeCannonAimDieAnimationIndex;
  static protected int m_rangeGunAimDieAnimationIndex;
  static protected int m_rangeCrouchDieAnimationIndex;
  static protected int m_rangeCrouchCannonDieAnimationIndex;

  // State machine states.
  static protected int m_gunIdleStateIndex;
  static protected int m_gunWalkStateIndex;
  static protected int m_gunCheerStateIndex;
  static protected int m_gunJumpStateIndex;
  static protected int m_gunDisbandStateIndex;

  static protected int m_sheathKatanaStateIndex;
  static protected int m_equipKatanaStateIndex;
  static protected int m_sheathGunStateIndex;
  static protected int m_equipGunStateIndex;
  static protected int m_startAimStateIndex;
  static protected int m_stopAimStateIndex;
  static protected int m_preReloadStateIndex;
  static protected int m_preReloadEndStateIndex;
  static protected int m_crouchPreReloadStateIndex;
  static protected int m_crouchPreReloadEndStateIndex;
  static protected int m_aimStateIndex;
  static protected int m_fireStateIndex;
  static protected int m_misfireStateIndex;
  static protected int m_startReloadStateIndex;
  static protected int m_reloadStateIndex;
  static protected int m_endReloadStateIndex;
  static protected int m_crouchStartAimStateIndex;
  static protected int m_crouchStopAimStateIndex;
  static protected int m_crouchAimStateIndex;
  static protected int m_crouchFireStateIndex;
  static protected int m_crouchMisfireStateIndex;
  static protected int m_crouchStartReloadStateIndex;
  static protected int m_crouchReloadStateIndex;
  static protected int m_crouchEndReloadStateIndex;

  /// <summary>
  /// Count of katana states, taken before any gun state is added. Every gun state index is at or
  /// above it, and IsRangeWeaponEquipped relies on that ordering.
  /// </summary>
  static protected int m_firstMatchlockStateIndex;

  static protected int m_rangeBowIdleDieStateIndex;
  static protected int m_rangeCannonIdleDieStateIndex;
  static protected int m_rangeGunIdleDieStateIndex;
  static protected int m_rangeBowAimDieStateIndex;
  static protected int m_rangeCannonAimDieStateIndex;
  static protected int m_rangeGunAimDieStateIndex;
  static protected int m_rangeCrouchDieStateIndex;
  static protected int m_rangeCrouchCannonDieStateIndex;

  /// <summary>
  /// Per-instance count of remaining pre-reload loops. SetReloadCycles sets it, and both the
  /// standing and the crouching done-deciders decrement it, so the two reload paths share one
  /// counter.
  /// </summary>
  protected int m_preReloadCyclesToDo;

  public MatchlockAtom(BattleUnit battleUnit,
                       int id) :
    base(battleUnit, id)
  {
    // This reads a static index that CollectStates fills. If an atom is built before CollectStates
    // has run, its initial state would be index 0.
    m_initialStateIndex = m_gunIdleStateIndex;

    ProjectileType = ProjectileType.Bullet;
  }

  public override bool IsWalking
  {
    get
    {
      // The atom counts as walking in either the gun walk state or any walking state the katana
      // base reports.
      return m_stateMachine.CurrentStateIndex == m_gunWalkStateIndex || base.IsWalking;
    }
  }

  public override bool IsIdle
  {
    get
    {
      // Idle covers both the gun idle state and the katana idle state(s) the base reports.
      return m_stateMachine.CurrentStateIndex == m_gunIdleStateIndex || base.IsIdle;
    }
  }

  public override bool IsCombatIdle
  {
    get
    {
      // True when the atom is idle by IsIdle but not in gun idle, for example while idle in the
      // katana stance.
      return m_stateMachine.CurrentStateIndex != m_gunIdleStateIndex  &&
             IsIdle;
    }
  }
  
  // Must match with the call to CollectStates
  static public int[] CollectAnimations(AnimationClipManager animationClipManager)
  {
    // The added-clip list is cleared first, so the copy returned at the end holds only the clips
    // registered here.
    animationClipManager.ResetAddedClipList();

    // Walk, idle and the two aim loops go on layer 0. The one-off actions, transitions and deaths
    // below go on layer 1.
    m_gunWalkAnimationIndex      = animationClipManager.AddLayer0Animation("GUN_walk_001_copy");
    m_gunIdleAnimationIndex      = animationClipManager.AddLayer0Animation("GUN_idle_001_copy");
    m_aimAnimationIndex          = animationClipManager.AddLayer0Animation("GUN_aim_loop_001_copy");
    m_crouchAimAnimationIndex    = animationClipManager.AddLayer0Animation("GUN_crouch_aim_loop_001_copy");

    m_gunCheerAnimationIndex     = animationClipManager.AddLayer1Animation("GUN_cheer_001_copy");
    m_gunJumpAnimationIndex      = animationClipManager.AddLayer1Animation("GUN_fwd_001_copy");

    m_gunDisbandAnimationIndex   = animationClipManager.AddLayer1Animation("GUN_disband_bow_001_copy");

    m_sheathGunAnimationIndex    = animationClipManager.AddLayer1Animation("GUN_stand_to_swap_copy");
    m_equipGunAnimationIndex     = animationClipManager.AddLayer1Animation("GUN_swap_to_aim_copy");

    m_sheathKatanaAnimationIndex = animationClipManager.AddLayer1Animation("GUN_cqc_to_gunswap_copy");
    m_equipKatanaAnimationIndex  = animationClipManager.AddLayer1Animation("GUN_gunswap_to_cqc_copy");

    m_startAimAnimationIndex     = animationClipManager.AddLayer1Animation("GUN_stand_to_aim_001_copy");
    m_stopAimAnimationIndex      = animationClipManager.AddLayer1Animation("GUN_aim_to_stand_001_copy");
    // Fire, misfire and the reload clips are the only ones given the extra 0.0f argument.
    m_fireAnimationIndex         = animationClipManager.AddLayer1Animation("GUN_fire_001_copy", 0.0f);
    m_misfireAnimationIndex      = animationClipManager.AddLayer1Animation("GUN_misfire_001_copy", 0.0f);
    m_startReloadAnimationIndex  = animationClipManager.AddLayer1Animation("GUN_to_reload_copy");
    m_endReloadAnimationIndex    = animationClipManager.AddLayer1Animation("GUN_reload_to_aim_copy");
    // Pre-reload and reload both register the same clip, which gives two separate indices, one per
    // state, for one clip.
    m_preReloadAnimationIndex    = animationClipManager.AddLayer1Animation("GUN_reload_copy", 0.0f);
    m_reloadAnimationIndex       = animationClipManager.AddLayer1Animation("GUN_reload_copy", 0.0f);

    m_crouchStartAimAnimationIndex     = animationClipManager.AddLayer1Animation("GUN_stand_to_crouch_aim_001_copy");
    m_crouchStopAimAnimationIndex      = animationClipManager.AddLayer1Animation("GUN_crouch_aim_to_stand_aim_001_copy");
    m_crouchFireAnimationIndex         = animationClipManager.AddLayer1Animation("GUN_crouch_fire_001_copy", 0.0f);
    m_crouchMisfireAnimationIndex      = animationClipManager.AddLayer1Animation("GUN_crouch_misfire_001_copy", 0.0f);
    m_crouchStartReloadAnimationIndex  = animationClipManager.AddLayer1Animation("GUN_crouch_to_reload_001_copy");
    m_crouchEndReloadAnimationIndex    = animationClipManager.AddLayer1Animation("GUN_crouch_reload_to_crouch_001_copy");
    m_crouchPreReloadAnimationIndex    = animationClipManager.AddLayer1Animation("GUN_crouch_reload_001_copy", 0.0f);
    m_crouchReloadAnimationIndex       = animationClipManager.AddLayer1Animation("GUN_crouch_reload_001_copy", 0.0f);

    m_rangeBowIdleDieAnimationIndex    = animationClipManager.AddLayer1Animation("GUN_v_BOW_def_kill_stand_001_copy");
    m_rangeCannonIdleDieAnimationIndex = animationClipManager.AddLayer1Animation("GUN_v_CAN_stand_death_001_copy");
    m_rangeGunIdleDieAnimationIndex    = animationClipManager.AddLayer1Animation("GUN_v_GUN_def_kill_stand_001_copy");
    m_rangeBowAimDieAnimationIndex     = animationClipManager.AddLayer1Animation("GUN_v_BOW_def_kill_aim_001_copy");
    m_rangeCannonAimDieAnimationIndex  = animationClipManager.AddLayer1Animation("GUN_v_CAN_aim_death_001_copy");
    m_rangeGunAimDieAnimationIndex     = animationClipManager.AddLayer1Animation("GUN_v_GUN_def_kill_aim_001_copy");
    m_rangeCrouchDieAnimationIndex     = animationClipManager.AddLayer1Animation("GUN_crouch_death_001_copy");
    m_rangeCrouchCannonDieAnimationIndex= animationClipManager.AddLayer1Animation("GUN_v_CAN_crouch_death_001_copy");

    // Two combat-idle clips are registered as variations of the gun idle index rather than with
    // indices of their own.
    animationClipManager.AddLayer0VarietyAnimation("GUN_cmbt_idle_005_copy", m_gunIdleAnimationIndex);
    animationClipManager.AddLayer0VarietyAnimation("GUN_cmbt_idle_006_copy", m_gunIdleAnimationIndex);

    // The jump clip's time scale is set here, and CollectStates also sets a speed of 2.0 on the
    // jump state. Both values apply to the jump.
    animationClipManager.SetTimeScale(m_gunJumpAnimationIndex, 0.75f);

    return animationClipManager.GetAddedClipListCopy();
  }

  /// <summary>
  /// Reads the animation indices, so CollectAnimations must run first. The katana states passed in
  /// are copied first, so they keep their original indices and the gun states follow them.
  /// </summary>
  static public List<AtomStateMachine.State> CollectStates(IEnumerable<AtomStateMachine.State> katanaStates)
  {
    AtomStateCreationHelper atomStateCreationHelper = new AtomStateCreationHelper();

    atomStateCreationHelper.AddStates(katanaStates);

    // For example, if the katana list holds 20 states, gun idle becomes index 20 and every later
    // gun state is above it.
    m_firstMatchlockStateIndex = atomStateCreationHelper.States.Count;

    // Each state is given a name, a clip index, a 0.2f or 0.0f value, a flag, and the order it
    // serves. Its index is the position at which it was added.
    m_gunIdleStateIndex       = atomStateCreationHelper.AddState("GUN idle", m_gunIdleAnimationIndex, 0.2f, true, Orders.Wait);
    m_gunWalkStateIndex       = atomStateCreationHelper.AddState("GUN walk", m_gunWalkAnimationIndex, 0.2f, true, Orders.Walk);
    m_gunCheerStateIndex      = atomStateCreationHelper.AddState("GUN cheer", m_gunCheerAnimationIndex, 0.2f, false, Orders.Cheer);
    m_gunJumpStateIndex       = atomStateCreationHelper.AddState("GUN var jump", m_gunJumpAnimationIndex, 0.0f, false, Orders.VariableJump);

    m_equipGunStateIndex      = atomStateCreationHelper.AddState("GUN equip", m_equipGunAnimationIndex, 0.0f, false, Orders.None);
    m_sheathGunStateIndex     = atomStateCreationHelper.AddState("GUN sheath", m_sheathGunAnimationIndex, 0.0f, false, Orders.None);

    m_sheathKatanaStateIndex  = atomStateCreationHelper.AddState("GUN sheath katana", m_sheathKatanaAnimationIndex, 0.0f, false, Orders.EquipRangeWeapon);
    m_equipKatanaStateIndex   = atomStateCreationHelper.AddState("GUN equip katana", m_equipKatanaAnimationIndex, 0.0f, false, Orders.EquipContactWeapon);

    m_startAimStateIndex      = atomStateCreationHelper.AddState("GUN start aim", m_startAimAnimationIndex, 0.2f, false, Orders.None);
    m_stopAimStateIndex       = atomStateCreationHelper.AddState("GUN stop aim", m_stopAimAnimationIndex, 0.2f, false, Orders.None); 
    m_aimStateIndex           = atomStateCreationHelper.AddState("GUN aim", m_aimAnimationIndex, 0.2f, true, Orders.Aim);
    m_fireStateIndex          = atomStateCreationHelper.AddState("GUN fire", m_fireAnimationIndex, 0.0f, false, Orders.Fire);
    m_misfireStateIndex       = atomStateCreationHelper.AddState("GUN misfire", m_misfireAnimationIndex, 0.0f, false, Orders.Misfire);
    m_startReloadStateIndex   = atomStateCreationHelper.AddState("GUN start reload", m_startReloadAnimationIndex, 0.2f, false, Orders.None);
	m_preReloadStateIndex     = atomStateCreationHelper.AddState("GUN pre-reload", m_preReloadAnimationIndex, 0.0f, false, Orders.None);
	m_preReloadEndStateIndex  = atomStateCreationHelper.AddState("GUN pre-reload-end", ArrowGroundOffset, Orders.None);
    m_reloadStateIndex        = atomStateCreationHelper.AddState("GUN reload", m_reloadAnimationIndex, 0.2f, true, Orders.None);
    m_endReloadStateIndex     = atomStateCreationHelper.AddState("GUN end reload", m_endReloadAnimationIndex, 0.2f, false, Orders.None);

    m_crouchStartAimStateIndex     = atomStateCreationHelper.AddState("GUN crouch start aim", m_crouchStartAimAnimationIndex, 0.2f, false, Orders.None);
    m_crouchStopAimStateIndex      = atomStateCreationHelper.AddState("GUN crouch stop aim", m_crouchStopAimAnimationIndex, 0.2f, false, Orders.None); 
    m_crouchAimStateIndex          = atomStateCreationHelper.AddState("GUN crouch aim", m_crouchAimAnimationIndex, 0.2f, true, Orders.Aim);
    m_crouchFireStateIndex         = atomStateCreationHelper.AddState("GUN crouch fire", m_crouchFireAnimationIndex, 0.0f, false, Orders.Fire);
    m_crouchMisfireStateIndex      = atomStateCreationHelper.AddState("GUN crouch misfire", m_crouchMisfireAnimationIndex, 0.0f, false, Orders.Misfire);
    m_crouchStartReloadStateIndex  = atomStateCreationHelper.AddState("GUN crouch start reload", m_crouchStartReloadAnimationIndex, 0.2f, false, Orders.None);
	m_crouchPreReloadStateIndex    = atomStateCreationHelper.AddState("GUN crouch pre-reload", m_crouchPreReloadAnimationIndex, 0.0f, false, Orders.None);
	m_crouchPreReloadEndStateIndex = atomStateCreationHelper.AddState("GUN crouch pre-reload-end", ArrowGroundOffset, Orders.None);
    m_crouchReloadStateIndex       = atomStateCreationHelper.AddState("GUN crouch reload", m_crouchReloadAnimationIndex, 0.2f, true, Orders.None);
    m_crouchEndReloadStateIndex    = atomStateCreationHelper.AddState("GUN crouch end reload", m_crouchEndReloadAnimationIndex, 0.2f, false, Orders.None);

    m_rangeBowIdleDieStateIndex    = atomStateCreationHelper.AddState("GUN idle die bow", m_rangeBowIdleDieAnimationIndex, 0.2f, false, Orders.Die);
    m_rangeCannonIdleDieStateIndex = atomStateCreationHelper.AddState("GUN idle die cannon", m_rangeCannonIdleDieAnimationIndex, 0.2f, false, Orders.Die);
    m_rangeGunIdleDieStateIndex    = atomStateCreationHelper.AddState("GUN idle die gun", m_rangeGunIdleDieAnimationIndex, 0.2f, false, Orders.Die);
    m_rangeBowAimDieStateIndex     = atomStateCreationHelper.AddState("GUN aim die bow", m_rangeBowAimDieAnimationIndex, 0.2f, false, Orders.Die);
    m_rangeCannonAimDieStateIndex  = atomStateCreationHelper.AddState("GUN aim die cannon", m_rangeCannonAimDieAnimationIndex, 0.2f, false, Orders.Die);
    m_rangeGunAimDieStateIndex     = atomStateCreationHelper.AddState("GUN aim die gun", m_rangeGunAimDieAnimationIndex, 0.2f, false, Orders.Die);
    m_rangeCrouchDieStateIndex     = atomStateCreationHelper.AddState("GUN crouch die cannon", m_rangeCrouchDieAnimationIndex, 0.2f, false, Orders.Die);
    m_rangeCrouchCannonDieStateIndex=atomStateCreationHelper.AddState("GUN crouch die", m_rangeCrouchCannonDieAnimationIndex,0.2f,false,Orders.Die);

    m_gunDisbandStateIndex    = atomStateCreationHelper.AddState("GUN die disband", m_gunDisbandAnimationIndex, 0.2f, false, Orders.Die);

    // Sets the speed on the state, separately from the time scale given to the jump clip in
    // CollectAnimations.
    atomStateCreationHelper.SetAnimationSpeed(m_gunJumpStateIndex, 2.0f);

    // Transitions

    atomStateCreationHelper.AddTransition(m_idleStateIndex, m_sheathKatanaStateIndex, Orders.None);
    // Switching to the gun runs sheath katana, then equip gun. From there an Aim order goes
    // straight to aim, and otherwise stop aim leads to gun idle.
    atomStateCreationHelper.AddTransition(m_sheathKatanaStateIndex, m_equipGunStateIndex, Orders.None);
    atomStateCreationHelper.AddTransition(m_equipKatanaStateIndex, m_idleStateIndex, Orders.None);

    atomStateCreationHelper.AddTransition(m_equipGunStateIndex, m_aimStateIndex, Orders.Aim);
    atomStateCreationHelper.AddTransition(m_equipGunStateIndex, m_stopAimStateIndex, Orders.None);

    // Switching back runs from gun idle through sheath gun, then equip katana, then the katana
    // idle state.
    atomStateCreationHelper.AddTransition(m_sheathGunStateIndex, m_equipKatanaStateIndex, Orders.None);

    atomStateCreationHelper.AddTransition(m_gunIdleStateIndex, m_gunIdleStateIndex, Orders.Wait);
    atomStateCreationHelper.AddTransition(m_gunIdleStateIndex, m_gunWalkStateIndex, Orders.Walk);
    atomStateCreationHelper.AddTransition(m_gunIdleStateIndex, m_gunCheerStateIndex, Orders.Cheer);
    atomStateCreationHelper.AddTransition(m_gunIdleStateIndex, m_sheathGunStateIndex, Orders.None);
    // Aim, Fire and Misfire in gun idle all go through the decider, so the atom first chooses
    // between a standing and a crouching aim.
    atomStateCreationHelper.AddTransition(m_gunIdleStateIndex, AimOrCrouchAimDecider, Orders.Aim);
    atomStateCreationHelper.AddTransition(m_gunIdleStateIndex, AimOrCrouchAimDecider, Orders.Fire);
    atomStateCreationHelper.AddTransition(m_gunIdleStateIndex, AimOrCrouchAimDecider, Orders.Misfire);
    // A Die order from gun idle picks a standing death that matches the weapon class behind the
    // order.
    atomStateCreationHelper.AddTransition(m_gunIdleStateIndex, IdleDieDecider, Orders.Die);
    atomStateCreationHelper.AddTransition(m_gunIdleStateIndex, VariableJumpDecider, Orders.VariableJump);

    atomStateCreationHelper.AddTransition(m_gunWalkStateIndex, m_gunWalkStateIndex, Orders.Walk);
    atomStateCreationHelper.AddTransition(m_gunWalkStateIndex, m_gunIdleStateIndex, Orders.None);

    atomStateCreationHelper.AddTransition(m_gunCheerStateIndex, m_gunIdleStateIndex, Orders.None);

    atomStateCreationHelper.AddTransition(m_gunJumpStateIndex, m_gunIdleStateIndex, Orders.None);

    atomStateCreationHelper.AddTransition(m_startAimStateIndex, m_aimStateIndex, Orders.None);

    atomStateCreationHelper.AddTransition(m_aimStateIndex, m_aimStateIndex, Orders.Aim);
    // From aim, Fire and Misfire lead to their own states. A None order lowers the gun through
    // stop aim back to gun idle.
    atomStateCreationHelper.AddTransition(m_aimStateIndex, m_fireStateIndex, Orders.Fire);
    atomStateCreationHelper.AddTransition(m_aimStateIndex, m_misfireStateIndex, Orders.Misfire);
    atomStateCreationHelper.AddTransition(m_aimStateIndex, m_stopAimStateIndex, Orders.None);
    atomStateCreationHelper.AddTransition(m_aimStateIndex, AimDieDecider, Orders.Die);

    // After a shot the decider chooses reload or aim. A misfire always goes to the reload-length
    // decider.
    atomStateCreationHelper.AddTransition(m_fireStateIndex, PostFireStateDecider, Orders.None);

    atomStateCreationHelper.AddTransition(m_misfireStateIndex, PreReloadLengthDecider, Orders.None);

    atomStateCreationHelper.AddTransition(m_startReloadStateIndex, PreReloadLengthDecider, Orders.None);

	// Pre-reload plays the clip once, and pre-reload-end then asks the decider whether to loop
	// again or move on to the reload state.
	atomStateCreationHelper.AddTransition(m_preReloadStateIndex, m_preReloadEndStateIndex, Orders.None);
	atomStateCreationHelper.AddTransition(m_preReloadStateIndex, m_reloadStateIndex, Orders.Die);

	atomStateCreationHelper.AddTransition(m_preReloadEndStateIndex, PreReloadDoneDecider, Orders.None);
	
    // The reload chain ends in aim, not idle, so the atom stays ready to fire.
    atomStateCreationHelper.AddTransition(m_reloadStateIndex, m_endReloadStateIndex, Orders.None);

    atomStateCreationHelper.AddTransition(m_endReloadStateIndex, m_aimStateIndex, Orders.None);

    atomStateCreationHelper.AddTransition(m_stopAimStateIndex, m_gunIdleStateIndex, Orders.None);

    atomStateCreationHelper.AddTransition(m_crouchStartAimStateIndex, m_crouchAimStateIndex, Orders.None);

    atomStateCreationHelper.AddTransition(m_crouchAimStateIndex, m_crouchAimStateIndex, Orders.Aim);
    atomStateCreationHelper.AddTransition(m_crouchAimStateIndex, m_crouchFireStateIndex, Orders.Fire);
    atomStateCreationHelper.AddTransition(m_crouchAimStateIndex, m_crouchMisfireStateIndex, Orders.Misfire);
    atomStateCreationHelper.AddTransition(m_crouchAimStateIndex, m_crouchStopAimStateIndex, Orders.None);
    atomStateCreationHelper.AddTransition(m_crouchAimStateIndex, CrouchDieDecider, Orders.Die);
    
    atomStateCreationHelper.AddTransition(m_crouchMisfireStateIndex, CrouchPreReloadLengthDecider, Orders.None);

    atomStateCreationHelper.AddTransition(m_crouchStartReloadStateIndex, CrouchPreReloadLengthDecider, Orders.None);

	atomStateCreationHelper.AddTransition(m_crouchPreReloadStateIndex, m_crouchPreReloadEndStateIndex, Orders.None);
	atomStateCreationHelper.AddTransition(m_crouchPreReloadStateIndex, m_crouchReloadStateIndex, Orders.Die);
	
	atomStateCreationHelper.AddTransition(m_crouchPreReloadEndStateIndex, CrouchPreReloadDoneDecider, Orders.None);

    atomStateCreationHelper.AddTransition(m_crouchFireStateIndex, PostFireCrouchedStateDecider, Orders.None);

    atomStateCreationHelper.AddTransition(m_crouchReloadStateIndex, m_crouchEndReloadStateIndex, Orders.None);

    atomStateCreationHelper.AddTransition(m_crouchEndReloadStateIndex, m_crouchAimStateIndex, Orders.None);

    // Stopping the crouched aim leads to the standing aim state, not to gun idle.
    atomStateCreationHelper.AddTransition(m_crouchStopAimStateIndex, m_aimStateIndex, Orders.None);

    // Every gun death state, including disband, ends in the dead state.
    atomStateCreationHelper.AddTransition(m_rangeBowIdleDieStateIndex, m_deadStateIndex, Orders.None);
    atomStateCreationHelper.AddTransition(m_rangeCannonIdleDieStateIndex, m_deadStateIndex, Orders.None);
    atomStateCreationHelper.AddTransition(m_rangeGunIdleDieStateIndex, m_deadStateIndex, Orders.None);
    atomStateCreationHelper.AddTransition(m_rangeBowAimDieStateIndex, m_deadStateIndex, Orders.None);
    atomStateCreationHelper.AddTransition(m_rangeCannonAimDieStateIndex, m_deadStateIndex, Orders.None);
    atomStateCreationHelper.AddTransition(m_rangeGunAimDieStateIndex, m_deadStateIndex, Orders.None);
    atomStateCreationHelper.AddTransition(m_rangeCrouchDieStateIndex, m_deadStateIndex, Orders.None);
    atomStateCreationHelper.AddTransition(m_rangeCrouchCannonDieStateIndex, m_deadStateIndex, Orders.None);
    atomStateCreationHelper.AddTransition(m_gunDisbandStateIndex, m_deadStateIndex, Orders.None);

    return atomStateCreationHelper.States;
  }

  public override void ExecuteOrders(Orders orders) 
  {
    // A Fire order is dropped without effect when this slot cannot shoot. Every other order goes
    // to the base.
    if (orders == Orders.Fire && !CanRangeAttackFromCurrentPosition)
    {
      return;
    }
    base.ExecuteOrders(orders);
  }

  // Returns true if weapon for range attack is equipped.
  public override bool IsRangeWeaponEquipped
  {
    get
    {
      // Works only because CollectStates adds all gun states after the katana states. A katana
      // state never reaches this index.
      return m_stateMachine.CurrentStateIndex >= m_firstMatchlockStateIndex;
    }
  }

  protected override bool IsAiming
  {
    get
    {
      // Only the two looping aim states count. The start, stop, fire and reload states do not.
      return m_stateMachine.CurrentStateIndex == m_aimStateIndex ||
             m_stateMachine.CurrentStateIndex == m_crouchAimStateIndex;
    }
  }

  protected override bool CanRangeAttackFromCurrentPosition
  {
    get
    {
      // A unit with the TwoLines skill can fire from every slot. Without it, only frontline slots
      // can fire, apart from the cases checked below.
      bool canAttack = (MyUnit.HasSkill(SkillType.TwoLines) ||
                        BattleUnit.IsFrontlineSlotIndex(SlotIndex));

      if (false == canAttack)
      {
        // Slot 9 can also fire once atom 3 of the unit is no longer alive, and slot 10 once atom 5
        // is no longer alive. Every other slot stays unable.
        canAttack = (SlotIndex == 9 && MyUnit.GetAliveAtom(3) == null) ||
                    (SlotIndex == 10 && MyUnit.GetAliveAtom(5) == null);
      }

      return canAttack;
    }
  }

  protected override void OnAnimationEvent(AnimationEventType eventType, Vector3 worldPosition, bool showParticleEffect)
  {
    if (eventType == AnimationEventType.FireGun)
    {
      // When the target is not an atom, such as a ground point, a random amount in the range -0.05
      // to 0.05 is added to the target offset on x and z before each shot.
      if (m_ordersTargetObject == null || false == m_ordersTargetObject is Atom)
      {
        m_ordersTargetOffset.x += Level.GameStateRandom( -0.05f, 0.05f );
        m_ordersTargetOffset.z += Level.GameStateRandom( -0.05f, 0.05f );
      }

      // The bullet goes out with the outcome stored for the current order, and the order's destroy
      // callback is attached so the order is notified when the projectile is destroyed.
      Projectile projectile = ShootOrderedProjectile(ProjectileType.Bullet, worldPosition, m_ordersProjectileOutcome);

      projectile.OnDestroy += m_ordersProjectileDestroyCallback;

      // The muzzle effect prefab depends on the unit's side. The misfire effect below uses one
      // prefab for both sides.
      MyUnit.BattleField.CreateOneShotParticleEffect(
          Side, 
          worldPosition, 
          MyUnit.Side == global::Side.Left ?
              Level.TroopTuningValues.MatchlockFireEffectPrefabLeft :
              Level.TroopTuningValues.MatchlockFireEffectPrefabRight,
          5f,
          true);
    }
    else if (eventType == AnimationEventType.GunMisfire)
    {
      MyUnit.BattleField.CreateOneShotParticleEffect(
                                                    Side, 
                                                    worldPosition, 
                                                    Level.TroopTuningValues.MatchlockMisfireEffectPrefab,
                                                    5f,
                                                    true);
    }

    // The base handler still runs for every event, including the two handled above.
    base.OnAnimationEvent(eventType, worldPosition, showParticleEffect);
  }

  public override void SetWalkAnimationSpeedFactor(float speedFactor)
  {
    // Scales only the gun walk clip.
    m_stateMachine.AnimationPlayer.SetAnimationSpeedFactor(m_gunWalkAnimationIndex, speedFactor);
  }

  protected override void EquipRangeAttackAmmo(UnitType enemyType)
  {
    // The enemy type is not used. A matchlock always loads bullets.
    ProjectileType = ProjectileType.Bullet;
  }

  static int PostFireStateDecider(Atom atom)
  {
    // When range attack is enabled, a shot leads into the reload chain. Otherwise the atom goes
    // straight back to aiming without reloading.
    return atom.MyUnit.RangeAttackEnabled ? m_startReloadStateIndex : m_aimStateIndex;
  }

  static int PostFireCrouchedStateDecider(Atom atom)
  {
    return (atom.MyUnit.RangeAttackEnabled) ? m_crouchStartReloadStateIndex : m_crouchAimStateIndex;
  }

  static int AimOrCrouchAimDecider(Atom atom)
  {
    // Looks at the grid cell directly in front of the unit.
    GridCell cell = atom.MyUnit.Cell.GetCell(atom.MyUnit.ForwardDirection);

    // A visible friendly unit that really stands in that cell forces a standing aim, whatever the
    // skill.
    if (cell != null && 
        cell.VisibleBattleUnit != null && 
        cell.VisibleBattleUnit.Side == atom.Side &&
        cell.VisibleBattleUnit.Cell == cell)
    {
      return m_startAimStateIndex;
    }

    // With no friendly unit ahead, a frontline atom of a TwoLines unit crouches, so a second line
    // can fire over it. Every other case stands.
    return (atom.MyUnit.HasSkill(SkillType.TwoLines) &&
            BattleUnit.IsFrontlineSlotIndex(atom.SlotIndex)) ? m_crouchStartAimStateIndex :m_startAimStateIndex;
  }

  static int PreReloadLengthDecider(Atom atom)
  {
    // With range attack disabled, the atom skips reloading and returns to aiming.
    if (!atom.MyUnit.RangeAttackEnabled)
    {
      return m_aimStateIndex;
    }

	// The cycle count has to be set before pre-reload starts, because PreReloadDoneDecider
	// decrements it after every pass.
	SetReloadCycles(atom);

	return m_preReloadStateIndex;
  }

  static int PreReloadDoneDecider(Atom atom)
  {
    if (!atom.MyUnit.RangeAttackEnabled)
    {
      return m_aimStateIndex;
    }

    MatchlockAtom myAtom = atom as MatchlockAtom;
	// Decrements before the check. With a count of 3, it drops to 2, then 1, so pre-reload plays
	// again twice, and at 0 it moves on to reload. That gives three pre-reload passes in all.
	myAtom.m_preReloadCyclesToDo--;

	// The loop also stops early when the unit has no enemies left and goes straight to the final
	// reload.
	if (myAtom.m_preReloadCyclesToDo > 0 && atom.MyUnit.Enemies.Count > 0)
	{
	  return m_preReloadStateIndex;
	}
	else
	{
      return m_reloadStateIndex;
	}
  }

  static int CrouchPreReloadLengthDecider(Atom atom)
  {
    if (!atom.MyUnit.RangeAttackEnabled)
    {
      // Same as PreReloadLengthDecider, but it returns the crouched aim and crouched pre-reload
      // states.
      return m_crouchAimStateIndex;
    }

	SetReloadCycles(atom);

	return m_crouchPreReloadStateIndex;
  }

  static void SetReloadCycles(Atom atom)
  {
	GameTuningValues tuningValues = Level.TheLevel.GameTuningValues;

    // Draws the count from the tuning minimum up to the maximum plus one, so the tuning maximum is
    // meant to be a reachable count.
    int  reloadTimes = Level.GameStateRandom(tuningValues.GunReloadCyclesMin, tuningValues.GunReloadCyclesMax + 1);
    MatchlockAtom myAtom = atom as MatchlockAtom;
	// Stored on the instance, so each atom reloads for its own number of cycles even though the
	// states are shared.
	myAtom.m_preReloadCyclesToDo = reloadTimes;
  }

  static int CrouchPreReloadDoneDecider(Atom atom)
  {
    // The crouched twin of PreReloadDoneDecider: it decrements the same counter and loops back to
    // crouched pre-reload.
    if (!atom.MyUnit.RangeAttackEnabled)
    {
      return m_crouchAimStateIndex;
    }

    MatchlockAtom myAtom = atom as MatchlockAtom;
	myAtom.m_preReloadCyclesToDo--;

	if (myAtom.m_preReloadCyclesToDo > 0 && atom.MyUnit.Enemies.Count > 0)
	{
	  return m_crouchPreReloadStateIndex;
	}
	else
	{
      return m_crouchReloadStateIndex;
	}
  }

  static int IdleDieDecider(Atom atom)
  {
    // Picks a standing death animation from the weapon class of the order that killed the atom.
    WeaponClass weaponClass = atom.OrdersWeaponClass;

    switch (weaponClass)
    {
      case WeaponClass.Bow:
        return m_rangeBowIdleDieStateIndex;
      case WeaponClass.Cannon:
        return m_rangeCannonIdleDieStateIndex;
      case WeaponClass.Gun:
        return m_rangeGunIdleDieStateIndex;
      // Shuriken has no clip of its own and uses the bow death. Any class not listed falls back to
      // the bow death as well.
      case WeaponClass.Shuriken:
        return m_rangeBowIdleDieStateIndex;
      case WeaponClass.None:
        // A None weapon class plays disband instead of a weapon death.
        return m_gunDisbandStateIndex;
      default:
        break;
    }

    return m_rangeBowIdleDieStateIndex;
  }

  static int AimDieDecider(Atom atom)
  {
    // Same mapping as IdleDieDecider, but with the deaths played from the aiming pose.
    WeaponClass weaponClass = atom.OrdersWeaponClass;

    switch (weaponClass)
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
        return m_gunDisbandStateIndex;
      default:
        break;
    }

    return m_rangeBowAimDieStateIndex;
  }
  
  static int CrouchDieDecider(Atom atom)
  {
    WeaponClass weaponClass = atom.OrdersWeaponClass;

    // Only cannon has its own crouched death. None disbands, and every other class uses the
    // general crouched death.
    switch (weaponClass)
    {
      case WeaponClass.Cannon:
        return m_rangeCrouchCannonDieStateIndex;
      case WeaponClass.None:
        return m_gunDisbandStateIndex;
      default:
        break;
    }

    return m_rangeCrouchDieStateIndex;
  }

  static int VariableJumpDecider(Atom atom)
  {
    // The jump parameters are set for the atom before the jump state is entered.
    atom.SetVariableJumpOrderParameters();
    return m_gunJumpStateIndex;
  }
}
