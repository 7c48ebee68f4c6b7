/*
 * Defines the katana-wielding atom, a battle unit member whose behaviour is driven by a shared
 * animation state machine. Setup happens once, statically, and in order: CollectAnimations
 * registers clips with the AnimationClipManager and records their indices. CollectStates then
 * builds states from those indices and wires transitions between them, with decider callbacks
 * choosing attack, defend, jump and death states from the atom's current orders. Only after that
 * can instances be built, since the constructor reads the idle state index. All index fields are
 * static and shared by every KatanaAtom, so a second setup pass overwrites them for all atoms.
 */
using UnityEngine;
using System.Collections.Generic;

public class KatanaAtom : Atom
{
  /// <summary>
  /// Passed to AddState for idle, walk, cheer, torch, gun death and disband; the jump, bow and
  /// cannon death, dead and all attack and defend states pass 0 instead.
  /// </summary>
  protected const float  AnimationInitialRandomSize = 0.2f;

  /// <summary>
  /// One constant serves both the clip registration in CollectAnimations and the by-name call in
  /// ExecuteOrders, so the two cannot drift apart.
  /// </summary>
  private const string  DeflectAnimationClipName = "kat_v_bow_def_parry_001_copy";

  //	Animation indices (except for attack and defend, see m_attack/defendAnimationIndices)
  private	static  int		m_walkAnimationIndex;
  /// <summary>
  /// Base index that every idle variety clip is attached to in CollectAnimations.
  /// </summary>
  private	static  int		m_idleAnimationIndex;
  private	static  int		m_cheerAnimationIndex;
  private	static  int		m_disbandAnimationIndex;
  private	static  int		m_throwTorchAnimationIndex;
  private	static  int		m_battleJumpForwardAnimationIndex;
  private	static  int		m_rangeBowDieAnimationIndex;
  private	static  int		m_rangeCannonDieAnimationIndex;
  private	static  int		m_rangeGunDieAnimationIndex;
  private	static  int		m_deflectAnimationIndex;

  //	Atom's state indices (except for attack and defend, see m_attack/defendStateIndices)
  protected	static  int		m_idleStateIndex;
  /// <summary>
  /// Target of every death state and of the defend-kill states; CollectStates adds no transition
  /// out of it, so an atom that reaches it stays there.
  /// </summary>
  protected	static  int		m_deadStateIndex;
  private	static  int		m_walkStateIndex;
  private	static  int		m_cheerStateIndex;
  private	static  int		m_disbandStateIndex;
  private	static  int		m_throwTorchStateIndex;
  private	static  int		m_variableJumpStateIndex;
  private	static  int		m_rangeBowDieStateIndex;
  private	static  int		m_rangeCannonDieStateIndex;
  private	static  int		m_rangeGunDieStateIndex;

  //	For each target type stores a single static animation clip index. Might need a list of indices if more than one
  //	animation clip per target type. Note that we assume that samurai has one size that fits all (i.e. not like the archer atoms).

  private	static  readonly    int[]   m_attackMissAnimationIndices = new int[(int)WeaponClass.NumberWeaponClasses];
  /// <summary>
  /// Each array has one slot per WeaponClass value, but CollectAnimations fills only the Bow,
  /// Shuriken, Lance and Gun slots; any other slot keeps its default of 0.
  /// </summary>
  private	static  readonly    int[]   m_defendMissAnimationIndices = new int[(int)WeaponClass.NumberWeaponClasses];
  private	static  readonly    int[]   m_attackParryAnimationIndices = new int[(int)WeaponClass.NumberWeaponClasses];
  private	static  readonly    int[]   m_defendParryAnimationIndices = new int[(int)WeaponClass.NumberWeaponClasses];
  private	static  readonly    int[]   m_attackArmourAnimationIndices = new int[(int)WeaponClass.NumberWeaponClasses];
  private	static  readonly    int[]   m_defendArmourAnimationIndices = new int[(int)WeaponClass.NumberWeaponClasses];
  private	static  readonly    int[]   m_attackKillAnimationIndices = new int[(int)WeaponClass.NumberWeaponClasses];
  private	static  readonly    int[]   m_defendKillAnimationIndices = new int[(int)WeaponClass.NumberWeaponClasses];
  /// <summary>
  /// Keyed by Miss, Parry, Armour and Kill, each holding four state indices; filled by
  /// CollectStates and read by AttackDecider and DefendDecider.
  /// </summary>
  private	static  readonly    Dictionary<BattleAction, int[]>   m_attackStateIndices = new Dictionary<BattleAction, int[]>();
  private	static  readonly    Dictionary<BattleAction, int[]>   m_defendStateIndices = new Dictionary<BattleAction, int[]>();



  /// <summary>
  /// Requires CollectStates to have run first; otherwise m_idleStateIndex is still its default 0
  /// and the atom starts in whatever state has that index.
  /// </summary>
  public KatanaAtom(BattleUnit battleUnit, int id) : base(battleUnit, id)
  {
    m_initialStateIndex = m_idleStateIndex;
  }

  public override bool IsIdle
  {
    // True only in the idle state itself, not in the cheer, torch or jump states that return to
    // idle.
    get { return (m_stateMachine.CurrentStateIndex == m_idleStateIndex); }
  }

  public override bool IsWalking
  {
    get { return (m_stateMachine.CurrentStateIndex == m_walkStateIndex); }
  }

  /// <summary>
  /// Registers every clip the katana atom uses and stores the returned indices in the static
  /// fields, which CollectStates reads, so this must run before it.
  /// </summary>
  public	static  int[]		CollectAnimations(AnimationClipManager animationClipManager)
  {
    // Resetting here and copying the added list at the end makes the returned array cover the
    // clips registered by this call.
    animationClipManager.ResetAddedClipList();
    m_walkAnimationIndex = animationClipManager.AddLayer0Animation("KAT_walk_001_copy");
    m_idleAnimationIndex = animationClipManager.AddLayer0Animation("KAT_cmbt_idle_004_copy");
    // Variety clips are tied to the idle base index rather than getting their own fields, so the
    // idle state refers to them only through m_idleAnimationIndex.
    animationClipManager.AddLayer0VarietyAnimation("KAT_cmbt_idle_001_copy", m_idleAnimationIndex);
    animationClipManager.AddLayer0VarietyAnimation("KAT_cmbt_idle_002_copy", m_idleAnimationIndex);
    animationClipManager.AddLayer0VarietyAnimation("KAT_cmbt_idle_003_copy", m_idleAnimationIndex);
    animationClipManager.AddLayer0VarietyAnimation("KAT_cmbt_idle_005_copy", m_idleAnimationIndex);
    animationClipManager.AddLayer0VarietyAnimation("KAT_cmbt_idle_008_copy", m_idleAnimationIndex);
    animationClipManager.AddLayer0VarietyAnimation("KAT_cmbt_idle_006_copy", m_idleAnimationIndex);
    animationClipManager.AddLayer0VarietyAnimation("KAT_cmbt_idle_007_copy", m_idleAnimationIndex);
    animationClipManager.AddLayer0VarietyAnimation("KAT_cmbt_idle_008_copy", m_idleAnimationIndex);
    animationClipManager.AddLayer0VarietyAnimation("KAT_cmbt_idle_009_copy", m_idleAnimationIndex);
    animationClipManager.AddLayer0VarietyAnimation("KAT_cmbt_idle_010_copy", m_idleAnimationIndex);
    animationClipManager.AddLayer0VarietyAnimation("KAT_cmbtidle_001_copy", m_idleAnimationIndex);
    animationClipManager.AddLayer0VarietyAnimation("KAT_cmbtidle_002_copy", m_idleAnimationIndex);
    m_cheerAnimationIndex = animationClipManager.AddLayer1Animation("KAT_cheer_001_copy");
    m_throwTorchAnimationIndex = animationClipManager.AddLayer1Animation("KAT_throw_torch_001_copy");
    m_disbandAnimationIndex = animationClipManager.AddLayer1Animation("KAT_disband_bow_001_copy");
    m_battleJumpForwardAnimationIndex = animationClipManager.AddLayer1Animation("KAT_fwd_001_copy", VariableJumpRotationSpeed);
    m_rangeBowDieAnimationIndex = animationClipManager.AddLayer1Animation("KAT_v_BOW_def_kill_001_copy");
    m_rangeCannonDieAnimationIndex = animationClipManager.AddLayer1Animation("KAT_v_CAN_death_004_copy");
    m_rangeGunDieAnimationIndex = animationClipManager.AddLayer1Animation("KAT_v_GUN_def_kill_001_copy");
    // This time scale applies to the clip, while CollectStates also sets a state speed of 2.0 on
    // the jump state that plays it.
    animationClipManager.SetTimeScale(m_battleJumpForwardAnimationIndex, 0.75f);

    // Katana-versus clips fill the Bow slot, ninja clips the Shuriken slot, cavalry clips the
    // Lance slot and yari clips the Gun slot; each pair of attack and defend clips per outcome
    // shares the same extra arguments.
    m_attackMissAnimationIndices[(int)WeaponClass.Bow] = animationClipManager.AddLayer1Animation("KAT_v_KAT_atk_miss_003_copy", 0.35f, 0.0f);
    m_defendMissAnimationIndices[(int)WeaponClass.Bow] = animationClipManager.AddLayer1Animation("KAT_v_KAT_def_miss_003_copy", 0.35f, 0.0f);
    m_attackParryAnimationIndices[(int)WeaponClass.Bow] = animationClipManager.AddLayer1Animation("KAT_v_KAT_atk_parry_001_copy", 0.35f, 0.0f);
    m_defendParryAnimationIndices[(int)WeaponClass.Bow] = animationClipManager.AddLayer1Animation("KAT_v_KAT_def_parry_001_copy", 0.35f, 0.0f);
    m_attackArmourAnimationIndices[(int)WeaponClass.Bow] = animationClipManager.AddLayer1Animation("KAT_v_KAT_atk_armorhit_001_copy", 0.35f, 0.0f);
    m_defendArmourAnimationIndices[(int)WeaponClass.Bow] = animationClipManager.AddLayer1Animation("KAT_v_KAT_def_armorhit_001_copy", 0.35f, 0.0f);
    m_attackKillAnimationIndices[(int)WeaponClass.Bow] = animationClipManager.AddLayer1Animation("KAT_v_KAT_atk_kill_001_copy", 0.35f, 0.0f);
    m_defendKillAnimationIndices[(int)WeaponClass.Bow] = animationClipManager.AddLayer1Animation("KAT_v_KAT_def_kill_001_copy", 0.35f, 0.0f);
    m_attackMissAnimationIndices[(int)WeaponClass.Shuriken] = animationClipManager.AddLayer1Animation("KAT_v_NIN_atk_miss_001_copy", 0.35f, 0.0f);
    m_defendMissAnimationIndices[(int)WeaponClass.Shuriken] = animationClipManager.AddLayer1Animation("KAT_v_NIN_def_miss_001_copy", 0.35f, 0.0f);
    m_attackParryAnimationIndices[(int)WeaponClass.Shuriken] = animationClipManager.AddLayer1Animation("KAT_v_NIN_atk_parry_001_copy", 0.35f, 0.0f);
    m_defendParryAnimationIndices[(int)WeaponClass.Shuriken] = animationClipManager.AddLayer1Animation("KAT_v_NIN_def_parry_001_copy", 0.35f, 0.0f);
    m_attackArmourAnimationIndices[(int)WeaponClass.Shuriken] = animationClipManager.AddLayer1Animation("KAT_v_NIN_atk_armorhit_001_copy", 0.35f, 0.0f);
    m_defendArmourAnimationIndices[(int)WeaponClass.Shuriken] = animationClipManager.AddLayer1Animation("KAT_v_NIN_def_armorhit_001_copy", 0.35f, 0.0f);
    m_attackKillAnimationIndices[(int)WeaponClass.Shuriken] = animationClipManager.AddLayer1Animation("KAT_v_NIN_atk_kill_001_copy", 0.35f, 0.0f);
    m_defendKillAnimationIndices[(int)WeaponClass.Shuriken] = animationClipManager.AddLayer1Animation("KAT_v_NIN_def_kill_001_copy", 0.35f, 0.0f);
    m_attackMissAnimationIndices[(int)WeaponClass.Lance] = animationClipManager.AddLayer1Animation("KAT_v_CAV_atk_miss_001_copy", 0.35f, 0.0f);
    m_defendMissAnimationIndices[(int)WeaponClass.Lance] = animationClipManager.AddLayer1Animation("KAT_v_CAV_def_miss_001_copy", 0.35f, 0.0f);
    m_attackParryAnimationIndices[(int)WeaponClass.Lance] = animationClipManager.AddLayer1Animation("KAT_v_CAV_atk_parry_001_copy", 0.35f, 0.0f);
    m_defendParryAnimationIndices[(int)WeaponClass.Lance] = animationClipManager.AddLayer1Animation("KAT_v_CAV_def_parry_001_copy", 0.35f, 0.0f);
    m_attackArmourAnimationIndices[(int)WeaponClass.Lance] = animationClipManager.AddLayer1Animation("KAT_v_CAV_atk_armorhit_001_copy", 0.35f, 0.0f);
    m_defendArmourAnimationIndices[(int)WeaponClass.Lance] = animationClipManager.AddLayer1Animation("KAT_v_CAV_def_armorhit_001_copy", 0.35f, 0.0f);
    m_attackKillAnimationIndices[(int)WeaponClass.Lance] = animationClipManager.AddLayer1Animation("KAT_v_CAV_atk_kill_001_copy", 0.35f, 0.0f);
    m_defendKillAnimationIndices[(int)WeaponClass.Lance] = animationClipManager.AddLayer1Animation("KAT_v_CAV_def_kill_001_copy", 0.35f, 0.0f);
    m_attackMissAnimationIndices[(int)WeaponClass.Gun] = animationClipManager.AddLayer1Animation("KAT_v_YAR_atk_miss_003_copy", 0.35f, 0.0f);
    m_defendMissAnimationIndices[(int)WeaponClass.Gun] = animationClipManager.AddLayer1Animation("KAT_v_YAR_def_miss_003_copy", 0.35f, 0.0f);
    m_attackParryAnimationIndices[(int)WeaponClass.Gun] = animationClipManager.AddLayer1Animation("KAT_v_YAR_atk_parry_001_copy", 0.35f, 0.0f);
    m_defendParryAnimationIndices[(int)WeaponClass.Gun] = animationClipManager.AddLayer1Animation("KAT_v_YAR_def_parry_001_copy", 0.35f, 0.0f);
    m_attackArmourAnimationIndices[(int)WeaponClass.Gun] = animationClipManager.AddLayer1Animation("KAT_v_YAR_atk_armorhit_001_copy", 0.35f, 0.0f);
    m_defendArmourAnimationIndices[(int)WeaponClass.Gun] = animationClipManager.AddLayer1Animation("KAT_v_YAR_def_armorhit_001_copy", 0.35f, 0.0f);
    m_attackKillAnimationIndices[(int)WeaponClass.Gun] = animationClipManager.AddLayer1Animation("KAT_v_YAR_atk_kill_001_copy", 0.35f, 0.0f);
    m_defendKillAnimationIndices[(int)WeaponClass.Gun] = animationClipManager.AddLayer1Animation("KAT_v_YAR_def_kill_001_copy", 0.35f, 0.0f);

    // Registered last and never given a state; ExecuteOrders plays it directly by name and index.
    m_deflectAnimationIndex = animationClipManager.AddLayer1Animation(DeflectAnimationClipName);

    // The returned array is what the caller receives as this atom type's clip list.
    return animationClipManager.GetAddedClipListCopy();
  }

  /// <summary>
  /// Builds the state list from the animation indices set by CollectAnimations, so it must run
  /// after that method and before any KatanaAtom is constructed. It also reads Level.TheLevel,
  /// which must exist at that point.
  /// </summary>
  public	static  List<AtomStateMachine.State>    CollectStates()
  {
    AtomStateCreationHelper   helper = new AtomStateCreationHelper();

    // The idle state accepts both Wait and CombatWait, and idle is the hub from which every other
    // order is reached.
    m_idleStateIndex = helper.AddState("KAT idle", m_idleAnimationIndex, AnimationInitialRandomSize, true, Orders.Wait, Orders.CombatWait);
    m_walkStateIndex = helper.AddState("KAT walk", m_walkAnimationIndex, AnimationInitialRandomSize, true, Orders.Walk);
    m_cheerStateIndex = helper.AddState("KAT cheer", m_cheerAnimationIndex, AnimationInitialRandomSize, false, Orders.Cheer);
    m_throwTorchStateIndex = helper.AddState("KAT torch", m_throwTorchAnimationIndex, AnimationInitialRandomSize, true, Orders.ThrowTorch);
    // The jump, bow death and cannon death states pass 0 instead of AnimationInitialRandomSize.
    m_variableJumpStateIndex = helper.AddState("KAT var jump", m_battleJumpForwardAnimationIndex, 0, false, Orders.VariableJump);
    m_rangeBowDieStateIndex = helper.AddState("KAT die bow", m_rangeBowDieAnimationIndex, 0, false, Orders.Die);
    m_rangeCannonDieStateIndex = helper.AddState("KAT die cannon", m_rangeCannonDieAnimationIndex, 0, false, Orders.Die);
    m_rangeGunDieStateIndex = helper.AddState("KAT die gun", m_rangeGunDieAnimationIndex, AnimationInitialRandomSize, false, Orders.Die);
    // The dead state passes -1 as its animation index, so no clip is attached to it.
    m_deadStateIndex = helper.AddState("KAT dead", -1, 0, false, Orders.Die);
    m_disbandStateIndex = helper.AddState("KAT die disband", m_disbandAnimationIndex, AnimationInitialRandomSize, false, Orders.Die);

    helper.SetAnimationSpeed(m_variableJumpStateIndex, 2.0f);

    // Dictionary.Add throws on a duplicate key, so clearing first lets this method run again
    // without failing; the old state indices are simply replaced.
    m_attackStateIndices.Clear();
    m_defendStateIndices.Clear();
    // Each array is ordered Bow, Shuriken, Gun, Lance, and the deciders pick an entry by
    // (int)OrdersWeaponClass. The position in these arrays, not the slot in the animation arrays,
    // decides which state a weapon class value selects, so reordering entries changes that choice.
    m_attackStateIndices.Add(BattleAction.Miss, new int[]
      {
        helper.AddState("KAT v KAT attack miss", m_attackMissAnimationIndices[(int)WeaponClass.Bow], 0.0f, false, Orders.Attack),
        helper.AddState("KAT v NIN attack miss", m_attackMissAnimationIndices[(int)WeaponClass.Shuriken], 0.0f, false, Orders.Attack),
        helper.AddState("KAT v YAR attack miss", m_attackMissAnimationIndices[(int)WeaponClass.Gun], 0.0f, false, Orders.Attack),
        helper.AddState("KAT v CAV attack miss", m_attackMissAnimationIndices[(int)WeaponClass.Lance], 0.0f, false, Orders.Attack)
      });
    m_attackStateIndices.Add(BattleAction.Parry, new int[]
      {
        helper.AddState("KAT v KAT attack parry", m_attackParryAnimationIndices[(int)WeaponClass.Bow], 0.0f, false, Orders.Attack),
        helper.AddState("KAT v NIN attack parry", m_attackParryAnimationIndices[(int)WeaponClass.Shuriken], 0.0f, false, Orders.Attack),
        helper.AddState("KAT v YAR attack parry", m_attackParryAnimationIndices[(int)WeaponClass.Gun], 0.0f, false, Orders.Attack),
        helper.AddState("KAT v CAV attack parry", m_attackParryAnimationIndices[(int)WeaponClass.Lance], 0.0f, false, Orders.Attack)
      });
    m_attackStateIndices.Add(BattleAction.Armour, new int[]
      {
        helper.AddState("KAT v KAT attack armour", m_attackArmourAnimationIndices[(int)WeaponClass.Bow], 0.0f, false, Orders.Attack),
        helper.AddState("KAT v NIN attack armour", m_attackArmourAnimationIndices[(int)WeaponClass.Shuriken], 0.0f, false, Orders.Attack),
        helper.AddState("KAT v YAR attack armour", m_attackArmourAnimationIndices[(int)WeaponClass.Gun], 0.0f, false, Orders.Attack),
        helper.AddState("KAT v CAV attack armour", m_attackArmourAnimationIndices[(int)WeaponClass.Lance], 0.0f, false, Orders.Attack)
      });
    m_attackStateIndices.Add(BattleAction.Kill, new int[]
      {
        helper.AddState("KAT v KAT attack kill", m_attackKillAnimationIndices[(int)WeaponClass.Bow], 0.0f, false, Orders.Attack),
        helper.AddState("KAT v NIN attack kill", m_attackKillAnimationIndices[(int)WeaponClass.Shuriken], 0.0f, false, Orders.Attack),
        helper.AddState("KAT v YAR attack kill", m_attackKillAnimationIndices[(int)WeaponClass.Gun], 0.0f, false, Orders.Attack),
        helper.AddState("KAT v CAV attack kill", m_attackKillAnimationIndices[(int)WeaponClass.Lance], 0.0f, false, Orders.Attack)
      });
    m_defendStateIndices.Add(BattleAction.Miss, new int[]
      {
        helper.AddState("KAT v KAT defend miss", m_defendMissAnimationIndices[(int)WeaponClass.Bow], 0.0f, false, Orders.Defend),
        helper.AddState("KAT v NIN defend miss", m_defendMissAnimationIndices[(int)WeaponClass.Shuriken], 0.0f, false, Orders.Defend),
        helper.AddState("KAT v YAR defend miss", m_defendMissAnimationIndices[(int)WeaponClass.Gun], 0.0f, false, Orders.Defend),
        helper.AddState("KAT v CAV defend miss", m_defendMissAnimationIndices[(int)WeaponClass.Lance], 0.0f, false, Orders.Defend)
      });
    m_defendStateIndices.Add(BattleAction.Parry, new int[]
      {
        helper.AddState("KAT v KAT defend parry", m_defendParryAnimationIndices[(int)WeaponClass.Bow], 0.0f, false, Orders.Defend),
        helper.AddState("KAT v NIN defend parry", m_defendParryAnimationIndices[(int)WeaponClass.Shuriken], 0.0f, false, Orders.Defend),
        helper.AddState("KAT v YAR defend parry", m_defendParryAnimationIndices[(int)WeaponClass.Gun], 0.0f, false, Orders.Defend),
        helper.AddState("KAT v CAV defend parry", m_defendParryAnimationIndices[(int)WeaponClass.Lance], 0.0f, false, Orders.Defend)
      });
    m_defendStateIndices.Add(BattleAction.Armour, new int[]
      {
        helper.AddState("KAT v KAT defend armour", m_defendArmourAnimationIndices[(int)WeaponClass.Bow], 0.0f, false, Orders.Defend),
        helper.AddState("KAT v NIN defend armour", m_defendArmourAnimationIndices[(int)WeaponClass.Shuriken], 0.0f, false, Orders.Defend),
        helper.AddState("KAT v YAR defend armour", m_defendArmourAnimationIndices[(int)WeaponClass.Gun], 0.0f, false, Orders.Defend),
        helper.AddState("KAT v CAV defend armour", m_defendArmourAnimationIndices[(int)WeaponClass.Lance], 0.0f, false, Orders.Defend)
      });
    // Defend-kill states also accept Orders.Die, since they end in the dead state rather than back
    // in idle.
    m_defendStateIndices.Add(BattleAction.Kill, new int[]
      {
        helper.AddState("KAT v KAT defend kill", m_defendKillAnimationIndices[(int)WeaponClass.Bow], 0.0f, false, Orders.Die, Orders.Defend),
        helper.AddState("KAT v NIN defend kill", m_defendKillAnimationIndices[(int)WeaponClass.Shuriken], 0.0f, false, Orders.Die, Orders.Defend),
        helper.AddState("KAT v YAR defend kill", m_defendKillAnimationIndices[(int)WeaponClass.Gun], 0.0f, false, Orders.Die, Orders.Defend),
        helper.AddState("KAT v CAV defend kill", m_defendKillAnimationIndices[(int)WeaponClass.Lance], 0.0f, false, Orders.Die, Orders.Defend)
      });

    // Self-transitions on Wait and CombatWait keep a waiting atom in idle rather than leaving the
    // order unmatched.
    helper.AddTransition(m_idleStateIndex, m_idleStateIndex, Orders.Wait);
    helper.AddTransition(m_idleStateIndex, m_idleStateIndex, Orders.CombatWait);
    helper.AddTransition(m_idleStateIndex, m_walkStateIndex, Orders.Walk);
    helper.AddTransition(m_idleStateIndex, m_throwTorchStateIndex, Orders.ThrowTorch);
    helper.AddTransition(m_idleStateIndex, m_cheerStateIndex, Orders.Cheer);
    // These four orders go through decider callbacks instead of fixed targets, because the target
    // state depends on the atom's battle action or weapon class at the moment the order arrives.
    helper.AddTransition(m_idleStateIndex, AttackDecider, Orders.Attack);
    helper.AddTransition(m_idleStateIndex, DefendDecider, Orders.Defend);
    helper.AddTransition(m_idleStateIndex, VariableJumpDecider, Orders.VariableJump);
    helper.AddTransition(m_idleStateIndex, DieDecider, Orders.Die);

    // One-shot states return to idle on Orders.None, while walk stays in walk as long as Walk
    // orders keep arriving.
    helper.AddTransition(m_variableJumpStateIndex, m_idleStateIndex, Orders.None);
    helper.AddTransition(m_walkStateIndex, m_walkStateIndex, Orders.Walk);
    helper.AddTransition(m_walkStateIndex, m_idleStateIndex, Orders.None);
    helper.AddTransition(m_cheerStateIndex, m_idleStateIndex, Orders.None);
    helper.AddTransition(m_throwTorchStateIndex, m_idleStateIndex, Orders.None);
    // Every death animation, including disband, hands over to the terminal dead state.
    helper.AddTransition(m_rangeBowDieStateIndex, m_deadStateIndex, Orders.None);
    helper.AddTransition(m_rangeCannonDieStateIndex, m_deadStateIndex, Orders.None);
    helper.AddTransition(m_rangeGunDieStateIndex, m_deadStateIndex, Orders.None);
    helper.AddTransition(m_disbandStateIndex, m_deadStateIndex, Orders.None);

    // Every attack outcome, whatever the weapon class, returns to idle when finished.
    foreach (BattleAction   battleAction in m_attackStateIndices.Keys)
    {
      for (WeaponClass weaponClass = 0; (int)weaponClass < m_attackStateIndices[battleAction].Length; weaponClass++)
      {
        helper.AddTransition(m_attackStateIndices[battleAction][(int)weaponClass], m_idleStateIndex, Orders.None);
      }
    }
    foreach (BattleAction battleAction in m_defendStateIndices.Keys)
    {
      for (WeaponClass weaponClass = 0; (int)weaponClass < m_defendStateIndices[battleAction].Length; weaponClass++)
      {
        // A defend that ends in Kill leads to the dead state; Miss, Parry and Armour go back to
        // idle.
        int   restoreState = (battleAction == BattleAction.Kill) ? m_deadStateIndex : m_idleStateIndex;
        helper.AddTransition(m_defendStateIndices[battleAction][(int)weaponClass], restoreState, Orders.None);
      }
    }

    // Contact-fight speed comes from the level's tuning values at the moment this runs, so
    // changing that value later does not affect states already built.
    foreach (int[] stateIndices in m_attackStateIndices.Values)
    {
      foreach (int stateIndex in stateIndices)
      {
        helper.SetAnimationSpeed(stateIndex, Level.TheLevel.GameTuningValues.ContactFightAnimationSpeedFactor);
      }
    }
    foreach (int[] stateIndices in m_defendStateIndices.Values)
    {
      foreach (int stateIndex in stateIndices)
      {
        helper.SetAnimationSpeed(stateIndex, Level.TheLevel.GameTuningValues.ContactFightAnimationSpeedFactor);
      }
    }
    return helper.States;
  }

  /// <summary>
  /// Deflect bypasses the state machine and plays its clip directly, leaving the current state
  /// unchanged; every other order goes to the base class.
  /// </summary>
  public override void ExecuteOrders(Orders orders)
  {
    if (orders == Orders.Deflect)
    {
      PlayDeflectAnimation(DeflectAnimationClipName, m_deflectAnimationIndex);
      return;
    }
    base.ExecuteOrders(orders);
  }

  public override void SetWalkAnimationSpeedFactor(float speedFactor)
  {
    // Scales only the walk clip, and does so on this atom's own animation player.
    m_stateMachine.AnimationPlayer.SetAnimationSpeedFactor(m_walkAnimationIndex, speedFactor);
  }

  /// <summary>
  /// Looks up the battle action first, then the weapon class as an array position. An action with
  /// no entry throws KeyNotFoundException, and a weapon class value of 4 or more is out of range.
  /// </summary>
  static private int AttackDecider(Atom atom)
  {
    return m_attackStateIndices[atom.OrdersBattleAction][(int)atom.OrdersWeaponClass];
  }
  /// <summary>
  /// Same two-step lookup as AttackDecider, with the same limits, but in the defend table.
  /// </summary>
  static private int DefendDecider(Atom atom)
  {
    return m_defendStateIndices[atom.OrdersBattleAction][(int)atom.OrdersWeaponClass];
  }
  /// <summary>
  /// Sets the jump parameters on the atom before the state machine enters the jump state.
  /// </summary>
  static private int VariableJumpDecider(Atom atom)
  {
    atom.SetVariableJumpOrderParameters();
    return m_variableJumpStateIndex;
  }
  /// <summary>
  /// Chooses a death animation from the weapon class that caused it; None, used for disbanding,
  /// picks the disband state.
  /// </summary>
  static private int DieDecider(Atom atom)
  {
    switch (atom.OrdersWeaponClass)
    {
      case WeaponClass.Bow:       return m_rangeBowDieStateIndex;
      case WeaponClass.Cannon:    return m_rangeCannonDieStateIndex;
      case WeaponClass.Gun:       return m_rangeGunDieStateIndex;
      // Shuriken deaths reuse the bow death state.
      case WeaponClass.Shuriken:  return m_rangeBowDieStateIndex;
      case WeaponClass.None:      return m_disbandStateIndex;
    }
    // Any weapon class not listed above, such as Lance, also falls back to the bow death state.
    return m_rangeBowDieStateIndex;
  }
}
