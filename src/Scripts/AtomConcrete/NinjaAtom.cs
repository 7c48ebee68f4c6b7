/*
 * Sets up and drives the animation state machine for one ninja soldier in battle.
 * CollectAnimations registers the clips and stores their indices in static fields; CollectStates
 * then turns those indices into states and transitions, so it must run after CollectAnimations and
 * before any NinjaAtom is built. All ninja atoms share these static tables, while each instance
 * keeps its own state machine, projectile type and cloaking shader state. Orders reach the state
 * machine through ExecuteOrders, and the decider functions pick contact-fight, death and jump
 * states from the atom's current order parameters.
 */
using System.Collections.Generic;
using UnityEngine;

public class NinjaAtom: Atom
{
    /// The drawing opacity of the ninja while invisible.
    private const float HiddenNinjaOpacity = 0.35f;
    /// The maximal random size of a display of a random animation.
    private const float AnimationInitialRandomSize = 0.2f;

    /// <summary>
    /// Clip indices returned by the AnimationClipManager; they are shared by every ninja and stay
    /// zero until CollectAnimations runs.
    /// </summary>
    private static int m_walkAnimationIndex;
    private static int m_idleAnimationIndex;
    private static int m_fireAnimationIndex;
    private static int m_disbandAnimationIndex;
    private static int m_cloakAnimationIndex;
    private static int m_battleJumpForwardAnimationIndex;
    private static int m_rangeBowDieAnimationIndex;
    private static int m_rangeCannonDieAnimationIndex;
    private static int m_rangeGunDieAnimationIndex;
    /// <summary>
    /// Used both to register the deflect clip and to play it in ExecuteOrders, so the clip name and
    /// its stored index always refer to the same clip.
    /// </summary>
    private const string DeflectAnimationClipName="kat_v_bow_def_parry_001_copy";
    private static int m_deflectAnimationIndex;

    /// <summary>
    /// Contact-fight clip indices, one slot per opponent kind, using the slot numbers declared as
    /// local constants in CollectAnimations.
    /// </summary>
    private readonly static int[] m_attackMissAnimationIndices = new int[4];
    private readonly static int[] m_defendMissAnimationIndices = new int[4];
    private readonly static int[] m_attackParryAnimationIndices = new int[4];
    private readonly static int[] m_defendParryAnimationIndices = new int[4];
    private readonly static int[] m_attackArmourAnimationIndices = new int[4];
    private readonly static int[] m_defendArmourAnimationIndices = new int[4];
    private readonly static int[] m_attackKillAnimationIndices = new int[4];
    private readonly static int[] m_defendKillAnimationIndices = new int[4];

    /// <summary>
    /// Maps each battle outcome to four state indices in the same slot order as the clip arrays;
    /// AttackDecider and DefendDecider look states up here.
    /// </summary>
    private readonly static Dictionary<BattleAction,int[]> m_attackStateIndices = new Dictionary<BattleAction,int[]>();
    private readonly static Dictionary<BattleAction,int[]> m_defendStateIndices = new Dictionary<BattleAction,int[]>();

    /// <summary>
    /// State indices produced by CollectStates; the constructor and the state-checking properties
    /// compare against them.
    /// </summary>
    private static int m_idleStateIndex;
    private static int m_walkStateIndex;
    private static int m_fireStateIndex;
    private static int m_aimStateIndex;
    private static int m_variableJumpStateIndex;
    private static int m_throwTorchStateIndex;
    private static int m_deadStateIndex;
    private static int m_rangeBowDieStateIndex;
    private static int m_rangeCannonDieStateIndex;
    private static int m_rangeGunDieStateIndex;
    private static int m_disbandStateIndex;
    private static int m_cloakStateIndex; // smoke bomb
	
	/// <summary>
	/// Reads the static idle index, so CollectStates must already have run or the machine starts at
	/// whatever index the field held.
	/// </summary>
	public NinjaAtom(BattleUnit battleUnit, int id)
		: base(battleUnit, id)
	{
		m_initialStateIndex = m_idleStateIndex;
		ProjectileType = ProjectileType.Shuriken;
	}
	
	public override bool IsIdle
	{
		get
		{
			return m_stateMachine.CurrentStateIndex==m_idleStateIndex;
		}
	}
	
	public override bool IsWalking
	{
		get
		{
			return m_stateMachine.CurrentStateIndex==m_walkStateIndex;
		}
	}

    /// <summary>
    /// Registers every ninja clip and returns a copy of the clips added in this call. Besides
    /// filling the clip index fields, it empties the state dictionaries so that a later
    /// CollectStates can add its keys again.
    /// </summary>
    public static int[] CollectAnimations(AnimationClipManager animationClipManager)
    {
        // Starts a fresh added-clip list so the copy returned at the end holds only this atom
        // type's clips.
        animationClipManager.ResetAddedClipList();
        m_walkAnimationIndex = animationClipManager.AddLayer0Animation("NIN_walk_001_copy");
        m_idleAnimationIndex = animationClipManager.AddLayer0Animation("NIN_idle_001_copy");
        m_disbandAnimationIndex = animationClipManager.AddLayer1Animation("KAT_disband_bow_001_copy");
        m_cloakAnimationIndex = animationClipManager.AddLayer1Animation("NIN_smokebomb_001_copy");
        m_battleJumpForwardAnimationIndex = animationClipManager.AddLayer1Animation("NIN_fwd_001_copy", VariableJumpRotationSpeed);
        m_fireAnimationIndex = animationClipManager.AddLayer1Animation("NIN_shuriken_001_copy", 0.0f);
        m_rangeBowDieAnimationIndex = animationClipManager.AddLayer1Animation("NIN_v_BOW_def_kill_001_copy");
        m_rangeCannonDieAnimationIndex = animationClipManager.AddLayer1Animation("NIN_v_CAN_death_001_copy");
        m_rangeGunDieAnimationIndex = animationClipManager.AddLayer1Animation("NIN_v_GUN_def_kill_001_copy");
        // CollectStates uses Dictionary.Add, which throws on a duplicate key, so clearing here is
        // what allows the clip and state collection to run more than once.
        m_attackStateIndices.Clear();
        m_defendStateIndices.Clear();

        // Slot numbers shared by the four clip arrays and, through the casts in the deciders, by
        // OrdersWeaponClass; slot 2 is Sea and slot 3 is Cavalry, which matches the KAT, NIN, YAR,
        // CAV order of the state arrays built in CollectStates.
        const int Katapractes = 0;
        const int Ninja = 1;
        const int Cavalry = 3;
        const int Sea = 2;

        //Ninja vs. Katapractes
        m_attackMissAnimationIndices[Katapractes] = animationClipManager.AddLayer1Animation("NIN_v_KAT_atk_miss_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendMissAnimationIndices[Katapractes] = animationClipManager.AddLayer1Animation("NIN_v_KAT_def_miss_001_copy", HiddenNinjaOpacity, 0.0f);
        m_attackParryAnimationIndices[Katapractes] = animationClipManager.AddLayer1Animation("NIN_v_KAT_atk_parry_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendParryAnimationIndices[Katapractes] = animationClipManager.AddLayer1Animation("NIN_v_KAT_def_parry_001_copy", HiddenNinjaOpacity, 0.0f);
        m_attackArmourAnimationIndices[Katapractes] = animationClipManager.AddLayer1Animation("NIN_v_KAT_atk_armorhit_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendArmourAnimationIndices[Katapractes] = animationClipManager.AddLayer1Animation("NIN_v_KAT_def_armorhit_001_copy", HiddenNinjaOpacity, 0.0f);
        m_attackKillAnimationIndices[Katapractes] = animationClipManager.AddLayer1Animation("NIN_v_KAT_atk_kill_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendKillAnimationIndices[Katapractes] = animationClipManager.AddLayer1Animation("NIN_v_KAT_def_kill_001_copy", HiddenNinjaOpacity, 0.0f);

        // Ninja vs. Ninja
        m_attackMissAnimationIndices[Ninja] = animationClipManager.AddLayer1Animation("NIN_v_NIN_atk_miss_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendMissAnimationIndices[Ninja] = animationClipManager.AddLayer1Animation("NIN_v_NIN_def_miss_001_copy", HiddenNinjaOpacity, 0.0f);
        m_attackParryAnimationIndices[Ninja] = animationClipManager.AddLayer1Animation("NIN_v_NIN_atk_parry_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendParryAnimationIndices[Ninja] = animationClipManager.AddLayer1Animation("NIN_v_NIN_def_parry_001_copy", HiddenNinjaOpacity, 0.0f);
        m_attackArmourAnimationIndices[Ninja] = animationClipManager.AddLayer1Animation("NIN_v_NIN_atk_armorhit_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendArmourAnimationIndices[Ninja] = animationClipManager.AddLayer1Animation("NIN_v_NIN_def_armorhit_001_copy", HiddenNinjaOpacity, 0.0f);
        m_attackKillAnimationIndices[Ninja] = animationClipManager.AddLayer1Animation("NIN_v_NIN_atk_kill_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendKillAnimationIndices[Ninja] = animationClipManager.AddLayer1Animation("NIN_v_NIN_def_kill_001_copy", HiddenNinjaOpacity, 0.0f);

        // Ninja vs. Cavalry
        m_attackMissAnimationIndices[Cavalry] = animationClipManager.AddLayer1Animation("NIN_v_KAT_atk_miss_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendMissAnimationIndices[Cavalry] = animationClipManager.AddLayer1Animation("NIN_v_CAV_def_miss_001_copy", HiddenNinjaOpacity, 0.0f);
        m_attackParryAnimationIndices[Cavalry] = animationClipManager.AddLayer1Animation("NIN_v_CAV_atk_parry_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendParryAnimationIndices[Cavalry] = animationClipManager.AddLayer1Animation("NIN_v_CAV_def_parry_001_copy", HiddenNinjaOpacity, 0.0f);
        m_attackArmourAnimationIndices[Cavalry] = animationClipManager.AddLayer1Animation("NIN_v_CAV_atk_armorhit_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendArmourAnimationIndices[Cavalry] = animationClipManager.AddLayer1Animation("NIN_v_CAV_def_armorhit_001_copy", HiddenNinjaOpacity, 0.0f);
        m_attackKillAnimationIndices[Cavalry] = animationClipManager.AddLayer1Animation("NIN_v_CAV_atk_kill_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendKillAnimationIndices[Cavalry] = animationClipManager.AddLayer1Animation("NIN_v_CAV_def_kill_001_copy", HiddenNinjaOpacity, 0.0f);

        // Ninja vs. Sea
        m_attackMissAnimationIndices[Sea] = animationClipManager.AddLayer1Animation("NIN_v_YAR_atk_miss_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendMissAnimationIndices[Sea] = animationClipManager.AddLayer1Animation("NIN_v_YAR_def_miss_001_copy", HiddenNinjaOpacity, 0.0f);
        m_attackParryAnimationIndices[Sea] = animationClipManager.AddLayer1Animation("NIN_v_YAR_atk_parry_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendParryAnimationIndices[Sea] = animationClipManager.AddLayer1Animation("NIN_v_YAR_def_parry_001_copy", HiddenNinjaOpacity, 0.0f);
        m_attackArmourAnimationIndices[Sea] = animationClipManager.AddLayer1Animation("NIN_v_YAR_atk_armorhit_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendArmourAnimationIndices[Sea] = animationClipManager.AddLayer1Animation("NIN_v_YAR_def_armorhit_001_copy", HiddenNinjaOpacity, 0.0f);
        m_attackKillAnimationIndices[Sea] = animationClipManager.AddLayer1Animation("NIN_v_YAR_atk_kill_001_copy", HiddenNinjaOpacity, 0.0f);
        m_defendKillAnimationIndices[Sea] = animationClipManager.AddLayer1Animation("NIN_v_YAR_def_kill_001_copy", HiddenNinjaOpacity, 0.0f);

        // The deflect clip is not a state; ExecuteOrders plays it directly.
        m_deflectAnimationIndex = animationClipManager.AddLayer1Animation(DeflectAnimationClipName);
        return animationClipManager.GetAddedClipListCopy();
    }

    /// <summary>
    /// Builds the ninja state list from the clip indices set by CollectAnimations and fills the
    /// static state index fields and dictionaries. It reads Level.TheLevel tuning values, so a
    /// level must be loaded when it is called.
    /// </summary>
    public static List<AtomStateMachine.State> CollectStates()
    {
        AtomStateCreationHelper stateCreationHelper=new AtomStateCreationHelper();
        // Idle is entered for both Wait and CombatWait. It shares the idle clip with the aim
        // state.
        m_idleStateIndex = stateCreationHelper.AddState("NIN idle", m_idleAnimationIndex, AnimationInitialRandomSize, true, Orders.Wait, Orders.CombatWait);
        m_walkStateIndex = stateCreationHelper.AddState("NIN walk", m_walkAnimationIndex, AnimationInitialRandomSize, true, Orders.Walk);
        m_fireStateIndex = stateCreationHelper.AddState("NIN fire", m_fireAnimationIndex, 0.0f, false, Orders.Fire);
        m_aimStateIndex = stateCreationHelper.AddState("NIN aim", m_idleAnimationIndex, AnimationInitialRandomSize, true, Orders.Aim);
        // Torch throwing reuses the shuriken clip; OnAnimationEvent tells the two apart by
        // ProjectileType.
        m_throwTorchStateIndex = stateCreationHelper.AddState("NIN throw torch", m_fireAnimationIndex, 0.0f, true, Orders.ThrowTorch);
        m_variableJumpStateIndex = stateCreationHelper.AddState("NIN var jump", m_battleJumpForwardAnimationIndex, 0.0f, false, Orders.VariableJump);
        m_rangeBowDieStateIndex = stateCreationHelper.AddState("NIN die bow", m_rangeBowDieAnimationIndex, 0.0f, false, Orders.Die);
        m_rangeCannonDieStateIndex = stateCreationHelper.AddState("NIN die cannon", m_rangeCannonDieAnimationIndex, 0.0f, false, Orders.Die);
        m_rangeGunDieStateIndex = stateCreationHelper.AddState("NIN die gun", m_rangeGunDieAnimationIndex, 0.0f, false, Orders.Die);
        // Passes -1 where the other states pass a clip index; every dying state leads into this
        // dead state.
        m_deadStateIndex = stateCreationHelper.AddState("NIN dead", -1, 0.0f, false, Orders.Die);
        m_disbandStateIndex = stateCreationHelper.AddState("NIN die disband", m_disbandAnimationIndex, AnimationInitialRandomSize, false, Orders.Die);
        m_cloakStateIndex = stateCreationHelper.AddState("NIN cloak", m_cloakAnimationIndex, AnimationInitialRandomSize, false, Orders.Special);
        
        // These two states play their clips at double speed.
        stateCreationHelper.SetAnimationSpeed(m_cloakStateIndex, 2.0f);
        stateCreationHelper.SetAnimationSpeed(m_variableJumpStateIndex, 2.0f);

        // Each array lists its states in slot order 0 to 3, so AttackDecider can index the array
        // directly with the weapon class.
        m_attackStateIndices.Add(BattleAction.Miss, new int[]{
            stateCreationHelper.AddState("NIN v KAT attack miss", m_attackMissAnimationIndices[0], 0.0f, false, Orders.Attack),
            stateCreationHelper.AddState("NIN v NIN attack miss", m_attackMissAnimationIndices[1], 0.0f, false, Orders.Attack),
            stateCreationHelper.AddState("NIN v YAR attack miss", m_attackMissAnimationIndices[2], 0.0f, false, Orders.Attack),
            stateCreationHelper.AddState("NIN v CAV attack miss", m_attackMissAnimationIndices[3], 0.0f, false, Orders.Attack)
        });
        m_attackStateIndices.Add(BattleAction.Parry, new int[]{
            stateCreationHelper.AddState("NIN v KAT attack parry", m_attackParryAnimationIndices[0], 0.0f, false, Orders.Attack),
            stateCreationHelper.AddState("NIN v NIN attack parry", m_attackParryAnimationIndices[1], 0.0f, false, Orders.Attack),
            stateCreationHelper.AddState("NIN v YAR attack parry", m_attackParryAnimationIndices[2], 0.0f, false, Orders.Attack),
            stateCreationHelper.AddState("NIN v CAV attack parry", m_attackParryAnimationIndices[3], 0.0f, false, Orders.Attack)
        });
        m_attackStateIndices.Add(BattleAction.Armour, new int[]{
            stateCreationHelper.AddState("NIN v KAT attack armour", m_attackArmourAnimationIndices[0], 0.0f, false, Orders.Attack),
            stateCreationHelper.AddState("NIN v NIN attack armour", m_attackArmourAnimationIndices[1], 0.0f, false, Orders.Attack),
            stateCreationHelper.AddState("NIN v YAR attack armour", m_attackArmourAnimationIndices[2], 0.0f, false, Orders.Attack),
            stateCreationHelper.AddState("NIN v CAV attack armour", m_attackArmourAnimationIndices[3], 0.0f, false, Orders.Attack)
        });
        m_attackStateIndices.Add(BattleAction.Kill, new int[]{
            stateCreationHelper.AddState("NIN v KAT attack kill", m_attackKillAnimationIndices[0], 0.0f, false, Orders.Attack),
            stateCreationHelper.AddState("NIN v NIN attack kill", m_attackKillAnimationIndices[1], 0.0f, false, Orders.Attack),
            stateCreationHelper.AddState("NIN v YAR attack kill", m_attackKillAnimationIndices[2], 0.0f, false, Orders.Attack),
            stateCreationHelper.AddState("NIN v CAV attack kill", m_attackKillAnimationIndices[3], 0.0f, false, Orders.Attack)
        });

        m_defendStateIndices.Add(BattleAction.Miss, new int[]{
            stateCreationHelper.AddState("NIN v KAT defend miss", m_defendMissAnimationIndices[0], 0.0f, false, Orders.Defend),
            stateCreationHelper.AddState("NIN v NIN defend miss", m_defendMissAnimationIndices[1], 0.0f, false, Orders.Defend),
            stateCreationHelper.AddState("NIN v YAR defend miss", m_defendMissAnimationIndices[2], 0.0f, false, Orders.Defend),
            stateCreationHelper.AddState("NIN v CAV defend miss", m_defendMissAnimationIndices[3], 0.0f, false, Orders.Defend)
        });
        m_defendStateIndices.Add(BattleAction.Parry, new int[]{
            stateCreationHelper.AddState("NIN v KAT defend parry", m_defendParryAnimationIndices[0], 0.0f, false, Orders.Defend),
            stateCreationHelper.AddState("NIN v NIN defend parry", m_defendParryAnimationIndices[1], 0.0f, false, Orders.Defend),
            stateCreationHelper.AddState("NIN v YAR defend parry", m_defendParryAnimationIndices[2], 0.0f, false, Orders.Defend),
            stateCreationHelper.AddState("NIN v CAV defend parry", m_defendParryAnimationIndices[3], 0.0f, false, Orders.Defend)
        });
        m_defendStateIndices.Add(BattleAction.Armour, new int[]{
            stateCreationHelper.AddState("NIN v KAT defend armour", m_defendArmourAnimationIndices[0], 0.0f, false, Orders.Defend),
            stateCreationHelper.AddState("NIN v NIN defend armour", m_defendArmourAnimationIndices[1], 0.0f, false, Orders.Defend),
            stateCreationHelper.AddState("NIN v YAR defend armour", m_defendArmourAnimationIndices[2], 0.0f, false, Orders.Defend),
            stateCreationHelper.AddState("NIN v CAV defend armour", m_defendArmourAnimationIndices[3], 0.0f, false, Orders.Defend)
        });
        // Kill outcomes for a defender carry both Die and Defend, unlike the other defend states.
        m_defendStateIndices.Add(BattleAction.Kill, new int[]{
            stateCreationHelper.AddState("NIN v KAT defend kill", m_defendKillAnimationIndices[0], 0.0f, false, Orders.Die, Orders.Defend),
            stateCreationHelper.AddState("NIN v NIN defend kill", m_defendKillAnimationIndices[1], 0.0f, false, Orders.Die, Orders.Defend),
            stateCreationHelper.AddState("NIN v YAR defend kill", m_defendKillAnimationIndices[2], 0.0f, false, Orders.Die, Orders.Defend),
            stateCreationHelper.AddState("NIN v CAV defend kill", m_defendKillAnimationIndices[3], 0.0f, false, Orders.Die, Orders.Defend)
        });

        // With no order the ninja stays idle; idle is the hub that leads to every other activity.
        stateCreationHelper.AddTransition(m_idleStateIndex, m_idleStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_idleStateIndex, m_idleStateIndex, Orders.Wait);
        stateCreationHelper.AddTransition(m_idleStateIndex, m_idleStateIndex, Orders.CombatWait);
        // Aim and Fire from idle both enter aim, so firing always passes through aim, and the aim
        // state's Fire transition then starts the throw.
        stateCreationHelper.AddTransition(m_idleStateIndex, m_aimStateIndex, Orders.Aim);
        stateCreationHelper.AddTransition(m_idleStateIndex, m_aimStateIndex, Orders.Fire);
        stateCreationHelper.AddTransition(m_idleStateIndex, m_walkStateIndex, Orders.Walk);
        stateCreationHelper.AddTransition(m_idleStateIndex, m_throwTorchStateIndex, Orders.ThrowTorch);
        // Deciders pick the target state when the transition is taken, reading the atom's current
        // order parameters.
        stateCreationHelper.AddTransition(m_idleStateIndex, AttackDecider, Orders.Attack);
        stateCreationHelper.AddTransition(m_idleStateIndex, DefendDecider, Orders.Defend);
        stateCreationHelper.AddTransition(m_idleStateIndex, DieDecider, Orders.Die);
        stateCreationHelper.AddTransition(m_idleStateIndex, VariableJumpDecider, Orders.VariableJump);
        stateCreationHelper.AddTransition(m_idleStateIndex, m_cloakStateIndex, Orders.Special);
        // Cloak, jump, fire, torch and walk all return to idle once no order is pending.
        stateCreationHelper.AddTransition(m_cloakStateIndex, m_idleStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_variableJumpStateIndex, m_idleStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_aimStateIndex, m_aimStateIndex, Orders.Aim);
        stateCreationHelper.AddTransition(m_aimStateIndex, m_fireStateIndex, Orders.Fire);
        stateCreationHelper.AddTransition(m_aimStateIndex, m_idleStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_walkStateIndex, m_walkStateIndex, Orders.Walk);
        stateCreationHelper.AddTransition(m_walkStateIndex, m_idleStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_fireStateIndex, m_idleStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_throwTorchStateIndex, m_idleStateIndex, Orders.None);
        // Each death state ends in the shared dead state, which has no way back out.
        stateCreationHelper.AddTransition(m_rangeBowDieStateIndex, m_deadStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_rangeCannonDieStateIndex, m_deadStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_rangeGunDieStateIndex, m_deadStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_disbandStateIndex, m_deadStateIndex, Orders.None);

        // Every attack outcome, including a kill, returns to idle afterwards.
        foreach (BattleAction action in m_attackStateIndices.Keys)
        {
            for (uint i = 0; i != 4; ++i)
            {
                stateCreationHelper.AddTransition(m_attackStateIndices[action][i], m_idleStateIndex, Orders.None);
            }
        }
        // Defend states normally return to idle, but a defend kill goes straight to dead.
        foreach (BattleAction action in m_defendStateIndices.Keys)
        {
            for (uint i = 0; i != 4; ++i)
            {
                // We don't need to return to idle to die
                int stateIndex=action==BattleAction.Kill ? m_deadStateIndex : m_idleStateIndex;
                stateCreationHelper.AddTransition(m_defendStateIndices[action][i], stateIndex, Orders.None);
            }
        }
        // Contact-fight states all play at the tuning factor from the current level, so changing
        // that value changes all 32 of them.
        foreach (KeyValuePair<BattleAction,int[]> kvp in m_attackStateIndices)
        {
            foreach (int index in kvp.Value)
            {
                stateCreationHelper.SetAnimationSpeed(index,Level.TheLevel.GameTuningValues.ContactFightAnimationSpeedFactor);
            }
        }
        foreach (KeyValuePair<BattleAction,int[]> kvp in m_defendStateIndices)
        {
            foreach (int index in kvp.Value)
            {
                stateCreationHelper.SetAnimationSpeed(index,Level.TheLevel.GameTuningValues.ContactFightAnimationSpeedFactor);
            }
        }

        return stateCreationHelper.States;
    }

    /// <summary>
    /// Ninjas ignore weapon-equip and cheer orders, play the deflect clip on Deflect, and pass
    /// every other order to the base class.
    /// </summary>
    override public void ExecuteOrders(Orders orders)
    {
        switch (orders)
        {
            case Orders.EquipRangeWeapon:
            case Orders.EquipContactWeapon:
            case Orders.Cheer:
                break;
            case Orders.Deflect:
                PlayDeflectAnimation(DeflectAnimationClipName, m_deflectAnimationIndex);
                break;
            default:
                base.ExecuteOrders(orders);
                break;
        }
    }

    /// <summary>
    /// The base setup has to finish first, because Cloak changes the shader on the model it
    /// prepares.
    /// </summary>
    public override void Initialize(List<AtomAnimation> animationClipInfos,int slotIndex,Transform model)
    {
        base.Initialize(animationClipInfos,slotIndex,model);
        // A unit that is already hidden when it spawns starts cloaked.
        if (!MyUnit.IsVisible)
        {
            Cloak();
        }
    }

    /// <summary>
    /// Switches to the transparent shader first, and only then sets its opacity and offset through
    /// SetTransparency.
    /// </summary>
    public void Cloak ()
    {
        DoShaderSwitch(true);
        SetTransparency();
    }

    /// <summary>
    /// Picks how visible a cloaked ninja is and moves the model to match.
    /// </summary>
    public void SetTransparency ()
    {
        // Friendly ninjas, or enemies while the debug flag is set, draw at 0.35 opacity; other
        // enemies get 0.
        float opacity = MyUnit.IsPlayerControlled || Level.TheLevel.DebugVisibleEnemyNinjas
            ? HiddenNinjaOpacity : 0.0f;
        ShaderOpacity = opacity;
        // Below the threshold the shadow is turned off and the model is lowered by two units, so
        // no trace of it shows.
        if (opacity < ArrowGroundOffset)
        {
            EnableShadow (false);
            m_positionOffset = new Vector3 (0, -2, 0);
        }
        else
        {
            m_positionOffset = Vector3.zero;
        }
    }

    /// <summary>
    /// Reverses Cloak: restores the normal shader and shadow, and clears the offset that
    /// SetTransparency may have set.
    /// </summary>
    public void Uncloak()
    {
        DoShaderSwitch(false);
        EnableShadow(true);
        m_positionOffset = Vector3.zero;
    }

    /// <summary>
    /// Only the walk clip's speed is scaled.
    /// </summary>
    public override void SetWalkAnimationSpeedFactor(float speedFactor)
    {
        m_stateMachine.AnimationPlayer.SetAnimationSpeedFactor(m_walkAnimationIndex,speedFactor);
    }

    protected override bool IsAiming
	{
		get
		{
			return m_stateMachine.CurrentStateIndex==m_aimStateIndex;
		}
	}
	
	/// <summary>
	/// While the unit is hidden, the base opacity is replaced with the fixed 0.35 cloaked value.
	/// </summary>
	protected override float Opacity
	{
		get
		{
		    return MyUnit.IsVisible ? base.Opacity : HiddenNinjaOpacity;
		}
	}
	
	/// <summary>
	/// Turns the shared throw event into either a torch throw or a shuriken shot, depending on the
	/// ammo chosen by the Equip methods.
	/// </summary>
	protected override void OnAnimationEvent(AnimationEventType eventType,Vector3 worldPosition,bool showParticleEffect)
	{
		if (eventType==AnimationEventType.ThrowShuriken)
		{
            // For a torch the event is renamed and the base class handles the throw.
            if (ProjectileType == ProjectileType.Torch)
            {
                eventType = AnimationEventType.ThrowTorch;
            }
            else
            {
                // Ninjas don't have fire arrows, make sure they fire shurikens.
                Projectile projectile = ShootOrderedProjectile(ProjectileType.Shuriken, worldPosition, m_ordersProjectileOutcome);
                // The destroy callback from the orders is attached so whoever gave the fire order
                // learns when the shuriken is gone.
                projectile.OnDestroy += m_ordersProjectileDestroyCallback;
            }
		}
        // Runs for both cases; in the shuriken case the base class still receives the original
        // ThrowShuriken event.
        base.OnAnimationEvent(eventType, worldPosition, showParticleEffect);
	}

	/// <summary>
	/// Sets the jump parameters on the atom before the jump state is entered.
	/// </summary>
	private static int VariableJumpDecider(Atom atom)
	{
        atom.SetVariableJumpOrderParameters();
		return m_variableJumpStateIndex;
	}

	/// <summary>
	/// Needs OrdersBattleAction to be Miss, Parry, Armour or Kill and the weapon class to cast to 0
	/// through 3. Any other action throws KeyNotFoundException, and any other class throws
	/// IndexOutOfRangeException.
	/// </summary>
	private static int AttackDecider(Atom atom)
	{
		return m_attackStateIndices[atom.OrdersBattleAction][(int)atom.OrdersWeaponClass];
	}

	private static int DefendDecider(Atom atom)
	{
		return m_defendStateIndices[atom.OrdersBattleAction][(int)atom.OrdersWeaponClass];
	}
	
	/// <summary>
	/// Chooses a death animation from the weapon that caused it; no weapon means disbanding.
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
	        // Shuriken deaths reuse the bow death.
	        case WeaponClass.Shuriken:
	            return m_rangeBowDieStateIndex;
	        case WeaponClass.None:
	            return m_disbandStateIndex;
        }
		// Weapon classes not listed above also fall back to the bow death.
		return m_rangeBowDieStateIndex;
	}

    /// <summary>
    /// Always switches to shurikens, whatever the enemy type.
    /// </summary>
    protected override void EquipRangeAttackAmmo(UnitType enemyType)
    {
        ProjectileType = ProjectileType.Shuriken;
    }

    /// <summary>
    /// Building attacks switch to torches, which sends the next throw event down the torch branch
    /// in OnAnimationEvent.
    /// </summary>
    protected override void EquipBuildingAttackAmmo()
    {
        ProjectileType = ProjectileType.Torch;
    }
}
