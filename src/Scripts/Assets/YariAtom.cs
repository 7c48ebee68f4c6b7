/*
 * Registers the animation clips for one kind of battle unit member, builds its animation state
 * machine, and supplies the decision functions that pick a state when an order arrives.
 * CollectAnimations registers clips with an AnimationClipManager and keeps their indices in static
 * fields. CollectStates must run after it, because it builds states from those clip indices and
 * stores the resulting state indices in more static fields. All instances share these static
 * tables, and the constructor, the Is* properties and the overrides only read or compare the
 * stored indices. At run time the state machine calls the private deciders to resolve orders that
 * depend on slot position, battle action or weapon class, while ExecuteOrders plays deflects
 * outside the state machine.
 */
using System.Collections.Generic;

/// <summary>
/// Every override in this class reads the static index tables, so none of them gives meaningful
/// results until CollectAnimations and then CollectStates have filled those tables.
/// </summary>
public class YariAtom : Atom
{
	/// <summary>
	/// The initial state is copied from the static idle state index, so CollectStates must have run
	/// before any instance is constructed; otherwise the static field still holds its default of 0
	/// and the atom starts in whatever state sits at index 0.
	/// </summary>
	public YariAtom(BattleUnit battleUnit, int id) : base(battleUnit, id)
	{
		m_initialStateIndex = m_idleStateIndex;
	}

	/// <summary>
	/// Passed as the last argument of every contact-fight clip registration in CollectAnimations,
	/// so changing it changes all thirty-two of those clips at once.
	/// </summary>
	private const float AnimationInitialRandomSize = 0.0f;

	/// <summary>
	/// Kept in one constant because the same name is passed both when the clip is registered in
	/// CollectAnimations and when ExecuteOrders plays it, and the two must match.
	/// </summary>
	private const string DeflectAnimationClipName = "kat_v_bow_def_parry_001_copy";

	/// <summary>
	/// Clip indices returned by the AnimationClipManager; they are static, written once by
	/// CollectAnimations and then read by CollectStates and by the instance overrides.
	/// </summary>
	private static int m_walkAnimationIndex;
	private static int m_idleAnimationIndex;
	private static int m_frontCombatIdleAnimationIndex;
	private static int m_rearCombatIdleAnimationIndex;
	private static int m_frontSpearwallIdleAnimationIndex;
	private static int m_cheerAnimationIndex;
	private static int m_disbandAnimationIndex;
	private static int m_throwTorchAnimationIndex;
	private static int m_idleToFrontCombatIdleAnimationIndex;
	private static int m_idleToRearCombatIdleAnimationIndex;
	private static int m_frontCombatIdleToIdleAnimationIndex;
	private static int m_rearCombatIdleToIdleAnimationIndex;
	private static int m_frontCombatIdleToSpearwallIdleAnimationIndex;
	private static int m_spearwallIdleToFrontCombatIdleAnimationIndex;
	private static int m_battleJumpForwardAnimationIndex;
	private static int m_frontJumpBackAnimationIndex;
	private static int m_rangeBowDieAnimationIndex;
	private static int m_rangeCannonDieAnimationIndex;
	private static int m_rangeGunDieAnimationIndex;
	private static int m_deflectAnimationIndex;


	/// <summary>
	/// Each array holds one clip per opponent weapon class; positions 0 to 3 line up with the KAT,
	/// NIN, YAR and CAV state names in CollectStates, and the deciders index the matching state
	/// arrays by the integer value of the weapon class, so the length of 4 must cover every weapon
	/// class used in contact fights.
	/// </summary>
	private static readonly int[] m_attackMissAnimationIndices = new int[4];
	private static readonly int[] m_defendMissAnimationIndices = new int[4];
	private static readonly int[] m_attackParryAnimationIndices = new int[4];
	private static readonly int[] m_defendParryAnimationIndices = new int[4];
	private static readonly int[] m_attackArmourAnimationIndices = new int[4];
	private static readonly int[] m_defendArmourAnimationIndices = new int[4];
	private static readonly int[] m_attackKillAnimationIndices = new int[4];
	private static readonly int[] m_defendKillAnimationIndices = new int[4];

	/// <summary>
	/// State indices returned by AtomStateCreationHelper.AddState in CollectStates; they identify
	/// states for transitions, for the Is* properties and for the values the deciders return.
	/// </summary>
	private static int m_idleStateIndex;
	private static int m_idleWalkStateIndex;
	private static int m_idleCheerStateIndex;
	private static int m_disbandStateIndex;

	/// <summary>
	/// Front and rear variants exist so that units in frontline slots and units behind them follow
	/// separate chains of states, chosen by the deciders from the slot index.
	/// </summary>
	private static int m_frontCombatIdleStateIndex;
	private static int m_rearCombatIdleStateIndex;
	private static int m_spearwallIdleStateIndex;
	private static int m_frontWalkStateIndex;
	private static int m_rearWalkStateIndex;
	private static int m_frontCheerStateIndex;
	private static int m_rearCheerStateIndex;
	private static int m_frontThrowTorchStateIndex;
	private static int m_rearThrowTorchStateIndex;
	private static int m_idleToFrontCombatIdleStateIndex;
	private static int m_idleToRearCombatIdleStateIndex;
	private static int m_frontCombatIdleToIdleStateIndex;
	private static int m_rearCombatIdleToIdleStateIndex;
	private static int m_frontCombatIdleToSpearwallIdleStateIndex;
	private static int m_spearwallIdleToFrontCombatIdleStateIndex;
	private static int m_frontVariableJumpStateIndex;
	private static int m_spearwallVariableJumpStateIndex;
	private static int m_rearVariableJumpStateIndex;
	private static int m_rangeBowDieStateIndex;
	private static int m_rangeCannonDieStateIndex;
	private static int m_rangeGunDieStateIndex;
	private static int m_deadStateIndex;

	/// <summary>
	/// Maps a battle action to four state indices, one per weapon class, in the same positions as
	/// the clip arrays; AttackDecider and DefendDecider look up a state here with the order's
	/// action and weapon class.
	/// </summary>
	private static readonly Dictionary<BattleAction, int[]> m_attackStateIndices = new Dictionary<BattleAction, int[]>();
	private static readonly Dictionary<BattleAction, int[]> m_defendStateIndices = new Dictionary<BattleAction, int[]>();


	/// <summary>
	/// Counts the plain idle, the spearwall idle and both combat idles as idle, so a unit holding a
	/// spearwall also reports idle.
	/// </summary>
	public override bool IsIdle
	{
		get
		{
			return m_stateMachine.CurrentStateIndex == m_idleStateIndex
				   || m_stateMachine.CurrentStateIndex == m_spearwallIdleStateIndex
				   || IsCombatIdle;
		}
	}

	/// <summary>
	/// Only the front and rear combat idle states count; the spearwall idle is left out even though
	/// it is reached from front combat idle.
	/// </summary>
	public override bool IsCombatIdle
	{
		get
		{
			return m_stateMachine.CurrentStateIndex == m_frontCombatIdleStateIndex
				   || m_stateMachine.CurrentStateIndex == m_rearCombatIdleStateIndex;
		}
	}

	/// <summary>
	/// All three walk states share the one walk clip, so this is true whichever of them the unit
	/// walks in.
	/// </summary>
	public override bool IsWalking
	{
		get
		{
			return m_stateMachine.CurrentStateIndex == m_frontWalkStateIndex
				   || m_stateMachine.CurrentStateIndex == m_rearWalkStateIndex
				   || m_stateMachine.CurrentStateIndex == m_idleWalkStateIndex;
		}
	}


	/// <summary>
	/// Must run before CollectStates, which reads the indices stored here. Base poses go on layer 0
	/// and one-shot actions on layer 1; the returned array is the list of clips added since the
	/// reset at the start.
	/// </summary>
	public static int[] CollectAnimations(AnimationClipManager animationClipManager)
	{
		// Clearing first makes the returned copy contain only the clips registered in this call,
		// not those of an earlier caller of the same manager.
		animationClipManager.ResetAddedClipList();
		// The base clips on layer 0 are registered before their varieties, because each variety
		// call needs the index returned here.
		m_idleAnimationIndex               = animationClipManager.AddLayer0Animation("YAR_stand_idle_001_copy");
		m_walkAnimationIndex               = animationClipManager.AddLayer0Animation("YAR_walk_001_copy");
		m_frontCombatIdleAnimationIndex    = animationClipManager.AddLayer0Animation("YAR_cmbtidle_001_copy");
		m_rearCombatIdleAnimationIndex     = animationClipManager.AddLayer0Animation("YAR_idle_002_copy");
		m_frontSpearwallIdleAnimationIndex = animationClipManager.AddLayer0Animation("YAR_spearwall_idle_001_copy");

		// Variety clips are attached to an existing base index rather than given their own index,
		// so no state refers to them directly; only the plain idle and front combat idle get
		// varieties.
		animationClipManager.AddLayer0VarietyAnimation("YAR_stand_idle_002_copy", m_idleAnimationIndex);
		animationClipManager.AddLayer0VarietyAnimation("YAR_stand_idle_003_copy", m_idleAnimationIndex);
		animationClipManager.AddLayer0VarietyAnimation("YAR_stand_idle_004_copy", m_idleAnimationIndex);
		animationClipManager.AddLayer0VarietyAnimation("YAR_cmbt_idle_002_copy",  m_frontCombatIdleAnimationIndex);
		animationClipManager.AddLayer0VarietyAnimation("YAR_cmbt_idle_003_copy",  m_frontCombatIdleAnimationIndex);
		animationClipManager.AddLayer0VarietyAnimation("YAR_cmbt_idle_004_copy",  m_frontCombatIdleAnimationIndex);

		// Layer 1 holds the one-shot clips: disband, cheer, torch throw, the transitions between
		// idle poses, jumps and ranged deaths.
		m_disbandAnimationIndex      = animationClipManager.AddLayer1Animation("YAR_disband_bow_001_copy");
		m_cheerAnimationIndex        = animationClipManager.AddLayer1Animation("YAR_cheer_001_copy");
		m_throwTorchAnimationIndex   = animationClipManager.AddLayer1Animation("YAR_throw_torch_001_copy");

		m_idleToFrontCombatIdleAnimationIndex         = animationClipManager.AddLayer1Animation("YAR_stand_to_cmbt_001_copy");
		m_idleToRearCombatIdleAnimationIndex          = animationClipManager.AddLayer1Animation("YAR_stand_to_cmbt_002_copy");
		m_frontCombatIdleToIdleAnimationIndex         = animationClipManager.AddLayer1Animation("YAR_cmbt_to_stand_001_copy");
		m_rearCombatIdleToIdleAnimationIndex          = animationClipManager.AddLayer1Animation("YAR_cmbt_to_stand_002_copy");
		m_frontCombatIdleToSpearwallIdleAnimationIndex          = animationClipManager.AddLayer1Animation("YAR_cmbt_to_spearwall_001_copy");
		m_spearwallIdleToFrontCombatIdleAnimationIndex          = animationClipManager.AddLayer1Animation("YAR_spearwall_to_cmbt_001_copy");
		// Only the forward jump clip gets the extra VariableJumpRotationSpeed argument; the same
		// clip is used by both the front and the rear jump states.
		m_battleJumpForwardAnimationIndex             = animationClipManager.AddLayer1Animation("YAR_fwd_001_copy", VariableJumpRotationSpeed);
		m_frontJumpBackAnimationIndex            = animationClipManager.AddLayer1Animation("YAR_jumpback_001_copy");
		m_rangeBowDieAnimationIndex                   = animationClipManager.AddLayer1Animation("YAR_v_BOW_def_kill_001_copy");
		m_rangeCannonDieAnimationIndex                = animationClipManager.AddLayer1Animation("YAR_v_CAN_death_003_copy");
		m_rangeGunDieAnimationIndex     = animationClipManager.AddLayer1Animation("YAR_v_GUN_def_kill_001_copy");

		// Each contact-fight clip is registered with 0.35f and AnimationInitialRandomSize as extra
		// arguments; the array position, not the order of these calls, decides which weapon class
		// a clip serves.
		m_attackMissAnimationIndices [0]    = animationClipManager.AddLayer1Animation("YAR_v_KAT_atk_miss_003_copy",     0.35f, AnimationInitialRandomSize);
		m_defendMissAnimationIndices [0]    = animationClipManager.AddLayer1Animation("YAR_v_KAT_def_miss_003_copy",     0.35f, AnimationInitialRandomSize);
		m_attackParryAnimationIndices [0]   = animationClipManager.AddLayer1Animation("YAR_v_KAT_atk_parry_001_copy",    0.35f, AnimationInitialRandomSize);
		m_defendParryAnimationIndices [0]   = animationClipManager.AddLayer1Animation("YAR_v_KAT_def_parry_001_copy",    0.35f, AnimationInitialRandomSize);
		m_attackArmourAnimationIndices [0]  = animationClipManager.AddLayer1Animation("YAR_v_KAT_atk_armorhit_001_copy", 0.35f, AnimationInitialRandomSize);
		m_defendArmourAnimationIndices [0]  = animationClipManager.AddLayer1Animation("YAR_v_KAT_def_armorhit_001_copy", 0.35f, AnimationInitialRandomSize);
		m_attackKillAnimationIndices [0]    = animationClipManager.AddLayer1Animation("YAR_v_KAT_atk_kill_001_copy",     0.35f, AnimationInitialRandomSize);
		m_defendKillAnimationIndices [0]    = animationClipManager.AddLayer1Animation("YAR_v_KAT_def_kill_001_copy",     0.35f, AnimationInitialRandomSize);

		m_attackMissAnimationIndices [1]    = animationClipManager.AddLayer1Animation("YAR_v_NIN_atk_miss_001_copy",     0.35f, AnimationInitialRandomSize);
		m_defendMissAnimationIndices [1]    = animationClipManager.AddLayer1Animation("YAR_v_YAR_def_miss_003_copy",     0.35f, AnimationInitialRandomSize);
		m_attackParryAnimationIndices [1]   = animationClipManager.AddLayer1Animation("YAR_v_NIN_atk_parry_001_copy",    0.35f, AnimationInitialRandomSize);
		m_defendParryAnimationIndices [1]   = animationClipManager.AddLayer1Animation("YAR_v_NIN_def_parry_001_copy",    0.35f, AnimationInitialRandomSize);
		m_attackArmourAnimationIndices [1]  = animationClipManager.AddLayer1Animation("YAR_v_NIN_atk_armorhit_001_copy", 0.35f, AnimationInitialRandomSize);
		m_defendArmourAnimationIndices [1]  = animationClipManager.AddLayer1Animation("YAR_v_NIN_def_armorhit_001_copy", 0.35f, AnimationInitialRandomSize);
		m_attackKillAnimationIndices [1]    = animationClipManager.AddLayer1Animation("YAR_v_NIN_atk_kill_001_copy",     0.35f, AnimationInitialRandomSize);
		m_defendKillAnimationIndices [1]    = animationClipManager.AddLayer1Animation("YAR_v_NIN_def_kill_001_copy",     0.35f, AnimationInitialRandomSize);

		// Position 3 is filled before position 2; this is harmless because each array slot is
		// written by explicit index.
		m_attackMissAnimationIndices [3]    = animationClipManager.AddLayer1Animation("YAR_v_CAV_atk_miss_001_copy",     0.35f, AnimationInitialRandomSize);
		m_defendMissAnimationIndices [3]    = animationClipManager.AddLayer1Animation("YAR_v_CAV_def_miss_001_copy",     0.35f, AnimationInitialRandomSize);
		m_attackParryAnimationIndices [3]   = animationClipManager.AddLayer1Animation("YAR_v_CAV_atk_parry_001_copy",    0.35f, AnimationInitialRandomSize);
		m_defendParryAnimationIndices [3]   = animationClipManager.AddLayer1Animation("YAR_v_CAV_def_parry_001_copy",    0.35f, AnimationInitialRandomSize);
		m_attackArmourAnimationIndices [3]  = animationClipManager.AddLayer1Animation("YAR_v_CAV_atk_armorhit_001_copy", 0.35f, AnimationInitialRandomSize);
		m_defendArmourAnimationIndices [3]  = animationClipManager.AddLayer1Animation("YAR_v_CAV_def_armorhit_001_copy", 0.35f, AnimationInitialRandomSize);
		m_attackKillAnimationIndices [3]    = animationClipManager.AddLayer1Animation("YAR_v_CAV_atk_kill_001_copy",     0.35f, AnimationInitialRandomSize);
		m_defendKillAnimationIndices [3]    = animationClipManager.AddLayer1Animation("YAR_v_CAV_def_kill_001_copy",     0.35f, AnimationInitialRandomSize);

		m_attackMissAnimationIndices [2]    = animationClipManager.AddLayer1Animation("YAR_v_YAR_atk_miss_003_copy",     0.35f, AnimationInitialRandomSize);
		m_defendMissAnimationIndices [2]    = animationClipManager.AddLayer1Animation("YAR_v_YAR_def_miss_003_copy",     0.35f, AnimationInitialRandomSize);
		m_attackParryAnimationIndices [2]   = animationClipManager.AddLayer1Animation("YAR_v_YAR_atk_parry_001_copy",    0.35f, AnimationInitialRandomSize);
		m_defendParryAnimationIndices [2]   = animationClipManager.AddLayer1Animation("YAR_v_YAR_def_parry_001_copy",    0.35f, AnimationInitialRandomSize);
		m_attackArmourAnimationIndices [2]  = animationClipManager.AddLayer1Animation("YAR_v_YAR_atk_armorhit_001_copy", 0.35f, AnimationInitialRandomSize);
		m_defendArmourAnimationIndices [2]  = animationClipManager.AddLayer1Animation("YAR_v_YAR_def_armorhit_001_copy", 0.35f, AnimationInitialRandomSize);
		m_attackKillAnimationIndices [2]    = animationClipManager.AddLayer1Animation("YAR_v_YAR_atk_kill_001_copy",     0.35f, AnimationInitialRandomSize);
		m_defendKillAnimationIndices [2]    = animationClipManager.AddLayer1Animation("YAR_v_YAR_def_kill_001_copy",     0.35f, AnimationInitialRandomSize);

		// Registered through the shared constant so the index and the name ExecuteOrders passes
		// refer to the same clip.
		m_deflectAnimationIndex = animationClipManager.AddLayer1Animation(DeflectAnimationClipName);

		// Returns a copy of the added list, so the caller may keep or change it without affecting
		// the manager.
		return animationClipManager.GetAddedClipListCopy();
	}

	/// <summary>
	/// Builds every state, then sets speeds, then adds transitions, and returns the helper's state
	/// list. States must exist before a transition can name them, and the clip indices from
	/// CollectAnimations must already be set.
	/// </summary>
	public static List<AtomStateMachine.State> CollectStates()
	{
		// A fresh helper each call means state indices start again from the helper's first index,
		// overwriting the static fields from any earlier call.
		var stateCreationHelper = new AtomStateCreationHelper();

		//  Create states
		m_idleStateIndex = stateCreationHelper.AddState("YAR idle", m_idleAnimationIndex, 0.0f, true, Orders.Wait);
		m_idleWalkStateIndex = stateCreationHelper.AddState("YAR idle walk", m_walkAnimationIndex, 0.0f, true, Orders.Walk);
		m_frontWalkStateIndex = stateCreationHelper.AddState("YAR front walk", m_walkAnimationIndex, 0.0f, true, Orders.Walk);
		m_rearWalkStateIndex = stateCreationHelper.AddState("YAR rear walk", m_walkAnimationIndex, 0.0f, true, Orders.Walk);

		m_frontCombatIdleStateIndex = stateCreationHelper.AddState("YAR front combat idle", m_frontCombatIdleAnimationIndex, 0.0f, true, Orders.CombatWait);
		m_rearCombatIdleStateIndex = stateCreationHelper.AddState("YAR rear combat idle", m_rearCombatIdleAnimationIndex, 0.0f, true, Orders.CombatWait);
		m_spearwallIdleStateIndex = stateCreationHelper.AddState("YAR spearwall idle", m_frontSpearwallIdleAnimationIndex, 0.0f, true, Orders.Special);

		m_idleCheerStateIndex = stateCreationHelper.AddState("YAR idle cheer", m_cheerAnimationIndex, 0.0f, false, Orders.Cheer);
		m_frontCheerStateIndex = stateCreationHelper.AddState("YAR front cheer", m_cheerAnimationIndex, 0.0f, false, Orders.Cheer);
		m_rearCheerStateIndex = stateCreationHelper.AddState("YAR rear cheer", m_cheerAnimationIndex, 0.0f, false, Orders.Cheer);

		m_frontThrowTorchStateIndex = stateCreationHelper.AddState("YAR front torch", m_throwTorchAnimationIndex, 0.0f, true, Orders.ThrowTorch);
		m_rearThrowTorchStateIndex = stateCreationHelper.AddState("YAR rear torch", m_throwTorchAnimationIndex, 0.0f, true, Orders.ThrowTorch);

		m_idleToFrontCombatIdleStateIndex = stateCreationHelper.AddState("YAR front idle to combat idle", m_idleToFrontCombatIdleAnimationIndex, 0.0f, false, Orders.None);
		m_idleToRearCombatIdleStateIndex = stateCreationHelper.AddState("YAR rear idle to combat idle", m_idleToRearCombatIdleAnimationIndex, 0.0f, false, Orders.None);
		m_frontCombatIdleToIdleStateIndex = stateCreationHelper.AddState("YAR front combat idle to idle", m_frontCombatIdleToIdleAnimationIndex, 0.0f, false, Orders.None);
		m_rearCombatIdleToIdleStateIndex = stateCreationHelper.AddState("YAR rear combat idle to idle", m_rearCombatIdleToIdleAnimationIndex, 0.0f, false, Orders.None);
		m_frontCombatIdleToSpearwallIdleStateIndex =  stateCreationHelper.AddState("YAR front combat idle to spearwall idle", m_frontCombatIdleToSpearwallIdleAnimationIndex, 0.0f, false, Orders.Special);
		m_spearwallIdleToFrontCombatIdleStateIndex = stateCreationHelper.AddState("YAR spearwall idle to front combat idle", m_spearwallIdleToFrontCombatIdleAnimationIndex, 0.0f, false, Orders.None);

		m_frontVariableJumpStateIndex = stateCreationHelper.AddState("YAR front var jump", m_battleJumpForwardAnimationIndex, 0.0f, false, Orders.VariableJump);
		m_rearVariableJumpStateIndex = stateCreationHelper.AddState("YAR rear var jump", m_battleJumpForwardAnimationIndex, 0.0f, false, Orders.VariableJump);
		m_spearwallVariableJumpStateIndex = stateCreationHelper.AddState("YAR spearwall var jump", m_frontJumpBackAnimationIndex, 0.0f, false, Orders.VariableJump);

		m_rangeBowDieStateIndex = stateCreationHelper.AddState("YAR die bow", m_rangeBowDieAnimationIndex, 0.0f, false, Orders.Die);
		m_rangeCannonDieStateIndex = stateCreationHelper.AddState("YAR die cannon", m_rangeCannonDieAnimationIndex, 0.0f, false, Orders.Die);
		m_rangeGunDieStateIndex = stateCreationHelper.AddState("YAR die gun", m_rangeGunDieAnimationIndex, 0.0f, false, Orders.Die);

		// The dead state has clip index -1 and no outgoing transition, so once entered the state
		// machine stays in it.
		m_deadStateIndex = stateCreationHelper.AddState("YAR dead", -1, 0.0f, false, Orders.Die);
		m_disbandStateIndex = stateCreationHelper.AddState("YAR die disband", m_disbandAnimationIndex, 0.0f, false, Orders.Die);

		//  Modify states
		stateCreationHelper.SetAnimationSpeed(m_idleCheerStateIndex, 1.8f);
		// Jumps run at double speed and walks at 0.8; only the idle cheer is sped up to 1.8, while
		// the front and rear cheers keep normal speed.
		stateCreationHelper.SetAnimationSpeed(m_frontVariableJumpStateIndex, 2.0f);
		stateCreationHelper.SetAnimationSpeed(m_spearwallVariableJumpStateIndex, 2.0f);
		stateCreationHelper.SetAnimationSpeed(m_rearVariableJumpStateIndex, 2.0f);
		stateCreationHelper.SetAnimationSpeed(m_idleWalkStateIndex, 0.8f);
		stateCreationHelper.SetAnimationSpeed(m_frontWalkStateIndex, 0.8f);
		stateCreationHelper.SetAnimationSpeed(m_rearWalkStateIndex, 0.8f);

		// Clearing is needed because Dictionary.Add throws on a duplicate key, so a second call to
		// CollectStates would otherwise fail on the first Add.
		m_attackStateIndices.Clear();
		m_defendStateIndices.Clear();
		// Each array holds four new states built in KAT, NIN, YAR, CAV order, matching positions 0
		// to 3 of the clip arrays and the weapon class values the deciders cast to int.
		m_attackStateIndices.Add(BattleAction.Miss,  new [] { stateCreationHelper.AddState("YAR v KAT attack miss",     m_attackMissAnimationIndices [0],     0.0f, false, Orders.Attack), stateCreationHelper.AddState("YAR v NIN attack miss",     m_attackMissAnimationIndices [1],     0.0f, false, Orders.Attack), stateCreationHelper.AddState("YAR v YAR attack miss", m_attackMissAnimationIndices [2], 0.0f, false, Orders.Attack), stateCreationHelper.AddState("YAR v CAV attack miss", m_attackMissAnimationIndices [3], 0.0f, false, Orders.Attack) });
		m_attackStateIndices.Add(BattleAction.Parry, new [] { stateCreationHelper.AddState("YAR v KAT attack parry",    m_attackParryAnimationIndices [0],    0.0f, false, Orders.Attack), stateCreationHelper.AddState("YAR v NIN attack parry",    m_attackParryAnimationIndices [1],    0.0f, false, Orders.Attack), stateCreationHelper.AddState("YAR v YAR attack parry", m_attackParryAnimationIndices [2], 0.0f, false, Orders.Attack), stateCreationHelper.AddState("YAR v CAV attack parry", m_attackParryAnimationIndices [3], 0.0f, false, Orders.Attack) });
		m_attackStateIndices.Add(BattleAction.Armour, new [] { stateCreationHelper.AddState("YAR v KAT attack armour",   m_attackArmourAnimationIndices [0],  0.0f, false, Orders.Attack), stateCreationHelper.AddState("YAR v NIN attack armour",   m_attackArmourAnimationIndices [1],  0.0f, false, Orders.Attack), stateCreationHelper.AddState("YAR v YAR attack armour", m_attackArmourAnimationIndices [2], 0.0f, false, Orders.Attack), stateCreationHelper.AddState("YAR v CAV attack armour", m_attackArmourAnimationIndices [3], 0.0f, false, Orders.Attack) });
		m_attackStateIndices.Add(BattleAction.Kill, new [] { stateCreationHelper.AddState("YAR v KAT attack kill",     m_attackKillAnimationIndices [0],     0.0f, false, Orders.Attack), stateCreationHelper.AddState("YAR v NIN attack kill",     m_attackKillAnimationIndices [1],     0.0f, false, Orders.Attack), stateCreationHelper.AddState("YAR v YAR attack kill", m_attackKillAnimationIndices [2], 0.0f, false, Orders.Attack), stateCreationHelper.AddState("YAR v CAV attack kill", m_attackKillAnimationIndices [3], 0.0f, false, Orders.Attack) });

		m_defendStateIndices.Add(BattleAction.Miss,  new [] { stateCreationHelper.AddState("YAR v KAT defend miss",     m_defendMissAnimationIndices [0],     0.0f, false, Orders.Defend), stateCreationHelper.AddState("YAR v NIN defend miss",     m_defendMissAnimationIndices [1],     0.0f, false, Orders.Defend), stateCreationHelper.AddState("YAR v YAR defend miss", m_defendMissAnimationIndices [2], 0.0f, false, Orders.Defend), stateCreationHelper.AddState("YAR v CAV defend miss", m_defendMissAnimationIndices [3], 0.0f, false, Orders.Defend) });
		m_defendStateIndices.Add(BattleAction.Parry, new [] { stateCreationHelper.AddState("YAR v KAT defend parry",    m_defendParryAnimationIndices [0],    0.0f, false, Orders.Defend), stateCreationHelper.AddState("YAR v NIN defend parry",    m_defendParryAnimationIndices [1],    0.0f, false, Orders.Defend), stateCreationHelper.AddState("YAR v YAR defend parry", m_defendParryAnimationIndices [2], 0.0f, false, Orders.Defend), stateCreationHelper.AddState("YAR v CAV defend parry", m_defendParryAnimationIndices [3], 0.0f, false, Orders.Defend) });
		m_defendStateIndices.Add(BattleAction.Armour, new [] { stateCreationHelper.AddState("YAR v KAT defend armour",   m_defendArmourAnimationIndices [0],  0.0f, false, Orders.Defend), stateCreationHelper.AddState("YAR v NIN defend armour",   m_defendArmourAnimationIndices [1],  0.0f, false, Orders.Defend), stateCreationHelper.AddState("YAR v YAR defend armour", m_defendArmourAnimationIndices [2], 0.0f, false, Orders.Defend), stateCreationHelper.AddState("YAR v CAV defend armour", m_defendArmourAnimationIndices [3], 0.0f, false, Orders.Defend) });
		// Defend kill states are the only contact-fight states that carry both Orders.Die and
		// Orders.Defend, and they lead to the dead state instead of back to combat idle.
		m_defendStateIndices.Add(BattleAction.Kill, new [] { stateCreationHelper.AddState("YAR v KAT defend kill",     m_defendKillAnimationIndices [0],     0.0f, false, Orders.Die, Orders.Defend), stateCreationHelper.AddState("YAR v NIN defend kill",     m_defendKillAnimationIndices [1],     0.0f, false, Orders.Die, Orders.Defend), stateCreationHelper.AddState("YAR v YAR defend kill", m_defendKillAnimationIndices [2], 0.0f, false, Orders.Die, Orders.Defend), stateCreationHelper.AddState("YAR v CAV defend kill", m_defendKillAnimationIndices [3], 0.0f, false, Orders.Die, Orders.Defend) });

		// Each AddTransition names a source state, a target state or a decider function, and the
		// order that triggers it; Orders.None entries are the paths taken when no other order
		// applies.
		stateCreationHelper.AddTransition(m_idleStateIndex, m_idleStateIndex, Orders.Wait);
		stateCreationHelper.AddTransition(m_idleStateIndex, m_idleWalkStateIndex, Orders.Walk);
		// Leaving idle with no order goes through a decider, which picks the front or rear
		// idle-to-combat transition state from the atom's slot.
		stateCreationHelper.AddTransition(m_idleStateIndex, IdleToCombatIdleDecider, Orders.None);
		stateCreationHelper.AddTransition(m_idleStateIndex, m_idleCheerStateIndex, Orders.Cheer);
		stateCreationHelper.AddTransition(m_idleWalkStateIndex, m_idleWalkStateIndex, Orders.Walk);
		// A walking unit given CombatWait goes straight to combat idle through its decider,
		// skipping the transition animations that the path from plain idle plays.
		stateCreationHelper.AddTransition(m_idleWalkStateIndex, IdleWalkToCombatIdleDecider, Orders.CombatWait);
		stateCreationHelper.AddTransition(m_idleWalkStateIndex, m_idleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_idleCheerStateIndex, m_idleStateIndex, Orders.None);

		stateCreationHelper.AddTransition(m_idleToFrontCombatIdleStateIndex, m_frontCombatIdleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_idleToRearCombatIdleStateIndex, m_rearCombatIdleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_frontCombatIdleStateIndex, m_frontCombatIdleStateIndex, Orders.CombatWait);
		stateCreationHelper.AddTransition(m_frontCombatIdleStateIndex, m_frontWalkStateIndex, Orders.Walk);
		stateCreationHelper.AddTransition(m_frontCombatIdleStateIndex, m_frontThrowTorchStateIndex, Orders.ThrowTorch);
		stateCreationHelper.AddTransition(m_frontCombatIdleStateIndex, m_frontCheerStateIndex, Orders.Cheer);
		// Jump orders go through a decider because it must set the jump parameters on the atom
		// before the jump state starts.
		stateCreationHelper.AddTransition(m_frontCombatIdleStateIndex, FrontVariableJumpDecider, Orders.VariableJump);
		// Only front combat idle has Attack and Defend transitions; a unit in rear combat idle has
		// no path to any contact-fight state, though both idles can reach a death through
		// DieDecider.
		stateCreationHelper.AddTransition(m_frontCombatIdleStateIndex, AttackDecider, Orders.Attack);
		stateCreationHelper.AddTransition(m_frontCombatIdleStateIndex, DefendDecider, Orders.Defend);
		stateCreationHelper.AddTransition(m_frontCombatIdleStateIndex, DieDecider, Orders.Die);
		// A Special order from front combat idle starts the spearwall chain: transition state,
		// then spearwall idle, which loops while Special persists and otherwise returns through
		// its own transition to front combat idle.
		stateCreationHelper.AddTransition(m_frontCombatIdleStateIndex, m_frontCombatIdleToSpearwallIdleStateIndex, Orders.Special);
		stateCreationHelper.AddTransition(m_frontCombatIdleStateIndex, m_frontCombatIdleToIdleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_rearCombatIdleStateIndex, m_rearCombatIdleStateIndex, Orders.CombatWait);
		stateCreationHelper.AddTransition(m_rearCombatIdleStateIndex, m_rearWalkStateIndex, Orders.Walk);
		stateCreationHelper.AddTransition(m_rearCombatIdleStateIndex, m_rearThrowTorchStateIndex, Orders.ThrowTorch);
		stateCreationHelper.AddTransition(m_rearCombatIdleStateIndex, m_rearCheerStateIndex, Orders.Cheer);
		stateCreationHelper.AddTransition(m_rearCombatIdleStateIndex, RearVariableJumpDecider, Orders.VariableJump);
		stateCreationHelper.AddTransition(m_rearCombatIdleStateIndex, DieDecider, Orders.Die);
		stateCreationHelper.AddTransition(m_rearCombatIdleStateIndex, m_rearCombatIdleToIdleStateIndex, Orders.None);

		// Both jump states return to front combat idle, so a rear unit that jumps ends up in the
		// front chain.
		stateCreationHelper.AddTransition(m_frontVariableJumpStateIndex, m_frontCombatIdleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_rearVariableJumpStateIndex, m_frontCombatIdleStateIndex, Orders.None);

		stateCreationHelper.AddTransition(m_frontThrowTorchStateIndex, m_frontCombatIdleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_rearThrowTorchStateIndex, m_rearCombatIdleStateIndex, Orders.None);

		stateCreationHelper.AddTransition(m_frontCombatIdleToSpearwallIdleStateIndex,  m_spearwallIdleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_spearwallIdleStateIndex,  m_spearwallIdleStateIndex, Orders.Special);
		stateCreationHelper.AddTransition(m_spearwallIdleStateIndex,  m_spearwallIdleToFrontCombatIdleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_spearwallIdleStateIndex,  SpearwallVariableJumpDecider, Orders.VariableJump);
		stateCreationHelper.AddTransition(m_spearwallVariableJumpStateIndex,  m_frontCombatIdleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_spearwallIdleToFrontCombatIdleStateIndex,  m_frontCombatIdleStateIndex, Orders.None);

		stateCreationHelper.AddTransition(m_frontCombatIdleToIdleStateIndex, m_idleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_rearCombatIdleToIdleStateIndex, m_idleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_frontCheerStateIndex, m_frontCombatIdleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_rearCheerStateIndex, m_rearCombatIdleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_frontWalkStateIndex, m_frontWalkStateIndex, Orders.Walk);
		stateCreationHelper.AddTransition(m_frontWalkStateIndex, m_frontCombatIdleStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_rearWalkStateIndex, m_rearWalkStateIndex, Orders.Walk);
		stateCreationHelper.AddTransition(m_rearWalkStateIndex, m_rearCombatIdleStateIndex, Orders.None);

		// Every attack state, whatever its action or weapon class, returns to front combat idle
		// when it ends; the bound of 4 must match the array length built above.
		foreach (BattleAction attackBattleAction in m_attackStateIndices.Keys)
		{
			for (uint weaponClassIndex = 0; weaponClassIndex < 4; ++weaponClassIndex)
			{
				stateCreationHelper.AddTransition(m_attackStateIndices[attackBattleAction][weaponClassIndex], m_frontCombatIdleStateIndex, Orders.None);
			}
		}

		foreach (BattleAction defendBattleAction in m_defendStateIndices.Keys)
		{
			for (uint defendWeaponClassIndex = 0; defendWeaponClassIndex < 4; ++defendWeaponClassIndex)
			{
				// Example: the defend state for a Kill action leads to the dead state, while Miss,
				// Parry and Armour defend states return to front combat idle.
				int destination = defendBattleAction == BattleAction.Kill ? m_deadStateIndex : m_frontCombatIdleStateIndex;
				stateCreationHelper.AddTransition(m_defendStateIndices[defendBattleAction][defendWeaponClassIndex], destination, Orders.None);
			}
		}

		foreach (int[] attackStateIndices in m_attackStateIndices.Values)
		{
			foreach (int attackStateIndex in attackStateIndices)
			{
				// The speed factor is read from the current level once, when states are built, so
				// Level.TheLevel must exist at this point and later changes to the tuning value do
				// not reach these states.
				stateCreationHelper.SetAnimationSpeed(attackStateIndex, Level.TheLevel.GameTuningValues.ContactFightAnimationSpeedFactor);
			}
		}

		foreach (int[] defendStateIndices in m_defendStateIndices.Values)
		{
			foreach (int defendStateIndex in defendStateIndices)
			{
				stateCreationHelper.SetAnimationSpeed(defendStateIndex, Level.TheLevel.GameTuningValues.ContactFightAnimationSpeedFactor);
			}
		}

		// All three ranged deaths and the disband lead to the dead state, the same final state the
		// defend kill states reach.
		stateCreationHelper.AddTransition(m_rangeBowDieStateIndex, m_deadStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_rangeCannonDieStateIndex, m_deadStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_rangeGunDieStateIndex, m_deadStateIndex, Orders.None);
		stateCreationHelper.AddTransition(m_disbandStateIndex, m_deadStateIndex, Orders.None);

		return stateCreationHelper.States;
	}

	/// <summary>
	/// A Deflect order plays the deflect clip directly and never reaches the state machine, so the
	/// current state is left as it was; all other orders go to the base class.
	/// </summary>
	public override void ExecuteOrders(Orders orders)
	{
		if (orders == Orders.Deflect)
		{
			PlayDeflectAnimation(DeflectAnimationClipName, m_deflectAnimationIndex);
		}
		else
		{
			base.ExecuteOrders(orders);
		}
	}

	/// <summary>
	/// The factor is set on the shared walk clip, so it changes the speed of all three walk states
	/// at once, on top of the 0.8 set for them in CollectStates.
	/// </summary>
	public override void SetWalkAnimationSpeedFactor(float speedFactor)
	{
		m_stateMachine.AnimationPlayer.SetAnimationSpeedFactor(m_walkAnimationIndex, speedFactor);
	}


	/// <summary>
	/// Frontline slots get the front transition and all other slots the rear one; the chosen state
	/// then moves on to the matching combat idle.
	/// </summary>
	private static int IdleToCombatIdleDecider(Atom atom)
	{
		return BattleUnit.IsFrontlineSlotIndex(atom.SlotIndex) ? m_idleToFrontCombatIdleStateIndex : m_idleToRearCombatIdleStateIndex;
	}
	
	/// <summary>
	/// Same slot test as IdleToCombatIdleDecider, but it returns the combat idle state itself,
	/// skipping the transition animation.
	/// </summary>
	private static int IdleWalkToCombatIdleDecider(Atom atom)
	{
		return BattleUnit.IsFrontlineSlotIndex(atom.SlotIndex) ? m_frontCombatIdleStateIndex : m_rearCombatIdleStateIndex;
	}

	/// <summary>
	/// Looks up the order's battle action, then indexes by the weapon class as an int; an action
	/// missing from the dictionary throws KeyNotFoundException, and a weapon class whose integer
	/// value is 4 or more throws IndexOutOfRangeException.
	/// </summary>
	private static int AttackDecider(Atom atom)
	{
		return m_attackStateIndices[atom.OrdersBattleAction][(int)atom.OrdersWeaponClass];
	}

	/// <summary>
	/// Same lookup as AttackDecider on the defend table; for a Kill action the returned state later
	/// leads to the dead state.
	/// </summary>
	private static int DefendDecider(Atom atom)
	{
		return m_defendStateIndices[atom.OrdersBattleAction][(int)atom.OrdersWeaponClass];
	}

	/// <summary>
	/// Sets the atom's jump parameters as a side effect before returning the state, so the values
	/// are in place when the state machine enters the jump.
	/// </summary>
	private static int FrontVariableJumpDecider(Atom atom)
	{
		atom.SetVariableJumpOrderParameters();
		return m_frontVariableJumpStateIndex;
	}
	
	/// <summary>
	/// Reached only from spearwall idle; the state it returns uses the jump-back clip rather than
	/// the forward jump clip.
	/// </summary>
	private static int SpearwallVariableJumpDecider(Atom atom)
	{
		atom.SetVariableJumpOrderParameters();
		return m_spearwallVariableJumpStateIndex;
	}

	/// <summary>
	/// Returns the rear jump state, which uses the forward jump clip and ends in front combat idle.
	/// </summary>
	private static int RearVariableJumpDecider(Atom atom)
	{
		atom.SetVariableJumpOrderParameters();
		return m_rearVariableJumpStateIndex;
	}

	/// <summary>
	/// Picks a death by the weapon class that caused it: bow, cannon and gun each have their own
	/// state, a shuriken reuses the bow death, and no weapon class means a disband.
	/// </summary>
	private static int DieDecider(Atom atom)
	{
		switch (atom.OrdersWeaponClass)
		{
		case WeaponClass.Bow:
			return m_rangeBowDieStateIndex;
		case WeaponClass.Cannon:
			return m_rangeCannonDieStateIndex;
		case WeaponClass.Gun:
			return m_rangeGunDieStateIndex;
		case WeaponClass.Shuriken:
			return m_rangeBowDieStateIndex;
		// WeaponClass.None leads to the disband state, which plays the disband clip before moving
		// to the dead state.
		case WeaponClass.None:
			return m_disbandStateIndex;
		}
		// Any weapon class not listed in the switch falls back to the bow death rather than
		// failing.
		return m_rangeBowDieStateIndex;
	}
}
