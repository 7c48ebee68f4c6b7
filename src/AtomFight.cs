/*
 * Runs a melee exchange between a left and a right atom, optionally joined by a third atom from
 * either side, and resolves one attack per round using the level's game-state random numbers. The
 * constructor seats the atoms and picks who strikes first, including free opening hits for the
 * FirstHit and SecondHit skills. Update is then called repeatedly. It waits while any atom is
 * still animating, dealing with a projectile or inside the short gap between rounds, swaps in the
 * third atom when a fighter falls, and rolls hit, parry, armour and kill for the chosen attacker.
 * It returns DestroyMe once a slot has no willing fighter.
 */
using UnityEngine;

public class AtomFight
{
    public int AtomCount
    {
        get { return m_atomCount; }
    }

    public bool RoundInProgress
    {
        get { return m_roundInProgress; }
    }

    /// <summary>
    /// Puts the atom in the third slot and sets the count to 3 even if a third atom was already
    /// there, then moves it onto the shared fight offset.
    /// </summary>
    public void AddThirdAtom(Atom atom)
    {
        m_atoms[2] = atom;
        atom.Fight = this;
        m_atomCount = 3;

        atom.JumpToSlot(atom.SlotIndex, m_fightOffset);
    }

    private static int m_debugRiggedFightRoundIndex = 0;
    private BattleAction[] m_debugRiggedFightOutcomes = new BattleAction[] { BattleAction.Armour, };
    private bool m_debugRiggedFight = false;

    public AtomFight(Atom first, Atom second)
    {
        // Slot 0 takes the left-side atom and slot 1 the right-side one, whichever order the
        // arguments come in.
        Atom left = (first.Side == Side.Left ? first : second);
        Atom right = (first.Side == Side.Right ? first : second);

        m_fightOffset = left.MyUnit.GetBattleOffset(right.MyUnit);
        m_atoms[0] = left;
        left.Fight = this;
        left.JumpToSlot(left.SlotIndex, m_fightOffset);
        m_atoms[1] = right;
        right.Fight = this;
        right.JumpToSlot(right.SlotIndex, m_fightOffset);

        m_atomCount = 2;

        // A unit with FirstHit or SecondHit also counts as a spear wall, so only one side can ever
        // earn free opening hits.
        bool leftFirstHit = left.MyUnit.HasSkill(SkillType.FirstHit);
        bool leftSecondHit = left.MyUnit.HasSkill(SkillType.SecondHit);
        bool rightFirstHit = right.MyUnit.HasSkill(SkillType.FirstHit);
        bool rightSecondHit = right.MyUnit.HasSkill(SkillType.SecondHit);
        bool leftSpearWall = leftFirstHit || leftSecondHit || left.MyUnit.HasSkill(SkillType.SpearWall);
        bool rightSpearWall = rightFirstHit || rightSecondHit || right.MyUnit.HasSkill(SkillType.SpearWall);

        // m_freeHitsLeft is how many consecutive rounds the side at m_roundIndex attacks.
        // SecondHit gives 3 and FirstHit gives 2, but only when the opponent has no spear wall.
        m_freeHitsLeft = 0;
        if (leftSecondHit)
        {
            if (!rightSpearWall)
            {
                m_freeHitsLeft = 3;
                m_roundIndex = 0;
            }
        }
        else if (leftFirstHit && !rightSpearWall)
        {
            m_freeHitsLeft = 2;
            m_roundIndex = 0;
        }

        if (rightSecondHit)
        {
            if (!leftSpearWall)
            {
                m_freeHitsLeft = 3;
                m_roundIndex = 1;
            }
        }
        else if (rightFirstHit && !leftSpearWall)
        {
            m_freeHitsLeft = 2;
            m_roundIndex = 1;
        }

        // With no free hits the opening side is chosen at random, 0 for left and 1 for right.
        if (m_freeHitsLeft <= 0)
        {
            if (Level.SoundTuning != null)
            {
                m_roundIndex = (left.Side == Side.Left ? 0 : 1);
            }
            else
            {
                m_roundIndex = Level.GameStateRandom(0, 2);            
            }
        }

        // A unit with a forced battle action strikes first, and the left one takes precedence;
        // sound tuning then forces the left side regardless.
        if (left.MyUnit.ForcedBattleAction != BattleAction.None)
        {
            m_roundIndex = 0;
        }
        else if (right.MyUnit.ForcedBattleAction != BattleAction.None)
        {
            m_roundIndex = 1;
        }

        if (Level.SoundTuning != null)
        {
            m_roundIndex = 0;
        }
    }

    public UpdateResult Update()
    {
        // Waiting while a still-healthy atom is not combat idle lets the previous attack and
        // defence animations finish before anything else changes.
        if ((!m_atoms[0].IsCombatIdle && m_atoms[0].HealthState == Atom.State.Idle) ||
           (!m_atoms[1].IsCombatIdle && m_atoms[1].HealthState == Atom.State.Idle) ||
           (m_atomCount > 2 && !m_atoms[2].IsCombatIdle && m_atoms[2].HealthState == Atom.State.Idle))
        {
            // Blocked, so just wait
            return UpdateResult.KeepMe;
        }

        // The first call after a round only clears the flag and arms the delay. With a counter of
        // 3, the next two calls return early and the third resolves a new round. On the very first
        // Update the counter goes from 0 to -1, so the opening round starts at once.
        if (m_roundInProgress)
        {
            m_roundInProgress = false;
            m_roundStartDelayCounter = 3;
            return UpdateResult.KeepMe;
        }

		m_roundStartDelayCounter--;
		if (m_roundStartDelayCounter > 0)
		{
			return UpdateResult.KeepMe;
		}

        // A third atom that is no longer healthy leaves the fight instead of being kept as a
        // replacement.
        if (m_atomCount == 3 && m_atoms[2].HealthState != Atom.State.Idle)
        {
            m_atoms[2].Fight = null;
            m_atomCount =2;
        }

        // ReplaceLoser(1) runs only when slot 0 still has a fighter; if either slot ends up
        // without a willing fighter, the whole fight ends.
        bool retainedLoser = ReplaceLoser(0);

        if (retainedLoser)
        {
            retainedLoser = ReplaceLoser(1);
        }

        if (!retainedLoser)
        {
            // Fight is over
            for (int i = 0; i < m_atomCount; ++i)
            {
                // Every seated atom is released, and only those still healthy get their rotation
                // reset.
                m_atoms[i].Fight = null;
                if (m_atoms[i].HealthState == Atom.State.Idle)
                {
                    m_atoms[i].ResetWantedRotation();
                }
            }

            return UpdateResult.DestroyMe;
        }

        // A pending ranged attack or incoming projectile on any atom postpones the melee round.
        for (int i = 0; i < m_atomCount; ++i)
        {
            if (m_atoms[i].RangeAttacker != null ||
                m_atoms[i].IncomingProjectile != null)
            {
                return UpdateResult.KeepMe;
            }
        }

        Atom attacker = null;
        Atom defender = null;
        Atom cheerer = null;

        // Chooses attacker and defender from m_roundIndex, retrying up to 10 times. Whenever the
        // defender has SlayThemAll or ButcherThemAll and the attacker does not, the index advances
        // so that the powered unit attacks instead. If every try fails, the last pair is used.
        for (int i = 0; i < 10; ++i)
        {
            if (m_atomCount == 2)
            {
                attacker = m_atoms[m_roundIndex % 2];
                defender = m_atoms[(m_roundIndex + 1) % 2];
            }
            else
            {
                // With three atoms the attacking side comes from slot m_roundIndex % 3. Because
                // slot 2 shares a side with slot 0 or 1, that side attacks two rounds out of
                // three. A third atom on the same side then replaces the attacker or the defender
                // with probability one half.
                Side attackingSide = m_atoms[m_roundIndex % 3].Side;

                attacker = (attackingSide == Side.Left ? m_atoms[0] : m_atoms[1]);
                defender = (attackingSide == Side.Left ? m_atoms[1] : m_atoms[0]);
                cheerer = m_atoms[2];

                if (cheerer.Side == attacker.Side && Level.GameStateRandom() < 0.5f)
                {
                    Atom temp = cheerer;
                    cheerer = attacker;
                    attacker = temp;
                }
                else if (cheerer.Side == defender.Side && Level.GameStateRandom() < 0.5f)
                {
                    Atom temp = cheerer;
                    cheerer = defender;
                    defender = temp;
                }
            }

            bool attackerSlaysAll = (attacker.MyUnit.ActivePower == PowerType.SlayThemAll || attacker.MyUnit.ActivePower == PowerType.ButcherThemAll);
            bool defenderSlaysAll = (defender.MyUnit.ActivePower == PowerType.SlayThemAll || defender.MyUnit.ActivePower == PowerType.ButcherThemAll);

            if (attackerSlaysAll || !defenderSlaysAll)
            {
                break;
            }

            m_roundIndex++;
        }           

        // A unit that cannot contact attack spends the round without orders and leaves
        // m_roundInProgress unset, so the next Update can start another round at once; the round
        // index still advances below.
        if (attacker.MyUnit.Definition.CanContactAttack)
        {
            m_roundInProgress = true;

            var attackParameters = attacker.MyUnit.Definition.TuningValues;
            var defendParameters = defender.MyUnit.Definition.TuningValues;

            BattleAction attackAction = BattleAction.None;

            if (attacker.MyUnit.CurrentState == BattleUnit.State.SoundTuning) 
            {
                attackAction = Level.SoundTuning.SoundTuningLeftUnitAction;
            }
            else
            {
                // The outcome ladder skips the hit roll for defenders that cannot be missed, then
                // checks parry, then armour. Each uncovered hit costs one hit point, and the
                // attack still counts as armour while any points remain. For example, a defender
                // with 3 points absorbs two such hits and the third kills.
                if (!defender.MyUnit.Definition.CanBeContactAttackMissed || Level.GameStateRandom() < GetAttackChance(attacker, defender, attackParameters))
                {
                    if (Level.GameStateRandom() <= GetParryChance(attacker, defender, defendParameters))
                    {
                        attackAction = BattleAction.Parry;
                    }
                    else
                    {
                        bool hitArmour = Level.GameStateRandom() < GetArmourHitChance(attacker, defender, defendParameters);

                        if (!hitArmour)
                        {
                            if (defender.HitPointsRemaining > 0)
                            {
                                defender.HitPointsRemaining--;
                            }

                            if (defender.HitPointsRemaining > 0)
                            {
                                hitArmour = true;
                            }
                        }

                        if (hitArmour)
                        {
                            attackAction = BattleAction.Armour;
                        }
                        else if (Level.GameStateRandom() < GetWoundChance())
                        {
                            attackAction = BattleAction.Armour;
                        }
                        else
                        {
                            attacker.LastAtomKilled = defender;
                            attackAction = BattleAction.Kill;
                        }
                    }
                }
                else
                {
                    attackAction = BattleAction.Miss;
                }
            }

            // A forced action replaces whatever was rolled, but the rolls and any hit point loss
            // above have already happened.
            if (attacker.MyUnit.ForcedBattleAction != BattleAction.None)
            {
                attackAction = attacker.MyUnit.ForcedBattleAction;
                if (attackAction == BattleAction.Kill)
                {
                    attacker.LastAtomKilled = defender;
                }
            }

            // Each side is told the outcome and the opponent's weapon class before the attack and
            // defend orders are executed.
            attacker.SetAttackDefendOrdersTarget(attackAction, defender.ContactWeaponClass);
            defender.SetAttackDefendOrdersTarget(attackAction, attacker.ContactWeaponClass);

            attacker.ExecuteOrders(Orders.Attack);
            defender.ExecuteOrders(Orders.Defend);

            Vector3 vectorToTarget = (defender.Position - attacker.Position);
            // 57.29578 converts radians to degrees. The angle is measured in the ground plane from
            // x towards z, and the defender is turned to face the opposite way.
            float rotationTowardsTarget = 57.29578f * Mathf.Atan2(vectorToTarget.z, vectorToTarget.x);

            attacker.WantedRotation = rotationTowardsTarget;
            defender.WantedRotation = rotationTowardsTarget + 180f;

            if (cheerer != null)
            {            
                Orders ordersForCheerer = Orders.None;

                // A single roll drives the third atom. Above 0.9, an atom on the attacker's side
                // cheers. Below 0.6, on any non-miss, it gets Tsk if it is on the attacker's side
                // or OhYeah if it is on the defender's. Between 0.6 and 0.9 it does nothing.
                float cheererFactor = Level.GameStateRandom();

                if (attacker.Side == cheerer.Side && cheererFactor > 0.9f)
                {
                    ordersForCheerer = Orders.Cheer;
                }

                if (attackAction != BattleAction.Miss && cheererFactor < 0.6f)
                {
                    ordersForCheerer = (cheerer.Side == attacker.Side ? Orders.Tsk : Orders.OhYeah);

                    cheerer.SetAttackDefendOrdersTarget(BattleAction.Miss, cheerer.Side == attacker.Side ? defender.ContactWeaponClass : attacker.ContactWeaponClass);
                }

                if (ordersForCheerer != Orders.None)
                {
                    cheerer.ExecuteOrders(ordersForCheerer);
                }
            }
        }

        // Free hits are counted down here. With none granted, the count drops below zero and the
        // attacker alternates every round. With 2 granted, the opener attacks twice before the
        // index moves on. Under sound tuning the index stays fixed.
        if (Level.SoundTuning == null)
        {
            m_freeHitsLeft--;
            if (m_freeHitsLeft <= 0)
            {
                m_roundIndex++;
            }
        }

        m_debugRiggedFightRoundIndex = (m_debugRiggedFightRoundIndex + 1) % m_debugRiggedFightOutcomes.Length;

        return UpdateResult.KeepMe;
    }

    /// <summary>
    /// Returns true when the slot still holds an atom willing to fight the other slot. A slot whose
    /// atom is no longer healthy is released and refilled by the third atom only if that atom is on
    /// the same side and wants to fight the opponent, which drops the count back to 2.
    /// </summary>
    private bool ReplaceLoser(int index)
    {
        Atom loser = m_atoms[index];

        if (loser.HealthState == Atom.State.Idle)
        {
            return loser.WantsToFight(m_atoms[1 - index]);
        }

        loser.Fight = null;

        if (m_atomCount == 3 && (m_atoms[2].Side == loser.Side))
        {
            if (m_atoms[2].WantsToFight(m_atoms[0] == loser ? m_atoms[1] : m_atoms[0]))
            {
                m_atoms[index] = m_atoms[2];
                m_atomCount = 2;
                return true;
            }
        }
        return false;
    }

    private float GetAttackChance(Atom attacker, Atom defender, BattleUnitDefinition.TuningParameters attackParameters)
    {
        if (m_debugRiggedFight)
        {
            return (m_debugRiggedFightOutcomes[m_debugRiggedFightRoundIndex] == BattleAction.Miss) ? 0 : 1;
        }

        // The tuning value is used as the hit chance, and buffs scale down the miss chance 1 -
        // hit. For example, hit 0.7 with a reduction factor of 0.5 becomes 1 - 0.3 * 0.5 = 0.85. A
        // focused buff divides the factor by FocusBuffIncreaseFactor, and a zero hit chance stays
        // zero.
        float inputMissChance = attackParameters.ContactAttackHitChance;

        if (inputMissChance == 0)
        {
            return inputMissChance;
        }

        float missChance = 1 - inputMissChance;

        bool buffIsFocused = false;
        if (attacker.MyUnit.IsBuffed(SkillType.ContactAttackBuff, out buffIsFocused))
        {
            missChance *= (Level.SkillTuningParameters.ContactAttackMissChanceReduction / (buffIsFocused ? Level.SkillTuningParameters.FocusBuffIncreaseFactor : 1f));
        }


        if (attacker.MyUnit.IsBuffed(SkillType.Taiko, out buffIsFocused))
        {
            missChance *= (Level.SkillTuningParameters.AttackMissChanceReduction / (buffIsFocused ? Level.SkillTuningParameters.FocusBuffIncreaseFactor : 1f));
        }

        return 1 - missChance;
    }

    private float GetParryChance(Atom attacker, Atom defender, BattleUnitDefinition.TuningParameters defendParameters)
    {
        if (m_debugRiggedFight)
        {
            return m_debugRiggedFightOutcomes[m_debugRiggedFightRoundIndex] == BattleAction.Parry ? 1 : 0;
        }

        // Multiplies in reductions: one weapon matchup chosen by the attacker's first matching
        // skill among Mounted, Sword and Spear, then Kenmaster, Kensai, an active slay power and
        // the defender's multiple-enemy factor.
        float parryChance = defendParameters.ContactDefendParryChance;
        SkillTuningParameters skillTuning = Level.SkillTuningParameters;

        if (attacker.MyUnit.HasSkill(SkillType.Mounted))
        {
            if (defender.MyUnit.HasSkill(SkillType.Sword))
            {
                parryChance *= skillTuning.MountedSwordDefendReductionFactor;
            }
        }
        else if (attacker.MyUnit.HasSkill(SkillType.Sword))
        {
            if (defender.MyUnit.HasSkill(SkillType.Spear))
            {
                parryChance *= Level.SkillTuningParameters.SwordSpearDefendChanceReduction;
            }
        }
        else if (attacker.MyUnit.HasSkill(SkillType.Spear))
        {
            if (defender.MyUnit.HasSkill(SkillType.Mounted))
            {
                parryChance *= Level.SkillTuningParameters.SpearMountedDefendChanceReduction;
            }
        }

        if (attacker.MyUnit.HasSkill(SkillType.Kenmaster))
        {
            parryChance *= skillTuning.KenMasterParryReductionFactor;
        }

        if (attacker.MyUnit.HasSkill(SkillType.Kensai))
        {
            parryChance *= skillTuning.KensaiParryReductionFactor;
        }

        if (attacker.MyUnit.ActivePower == PowerType.SlayThemAll || attacker.MyUnit.ActivePower == PowerType.ButcherThemAll)
        {
            parryChance *= Level.TheLevel.PowerTuningParameters[attacker.MyUnit.ActivePower].Value;
        }

        parryChance *= defender.MyUnit.GetMutipleEnemyDefenseReductionFactor();

        // A zero chance is returned as is, so the defend buff cannot create a parry. Otherwise the
        // buff shrinks the non-parry chance the same way attack buffs shrink misses.
        if (parryChance == 0)
        {
            return parryChance;
        }

        float anyParryChance = 1 - parryChance;

        bool buffIsFocused = false;
        if (defender.MyUnit.IsBuffed(SkillType.ContactDefendBuff, out buffIsFocused))
        {
            anyParryChance *= (skillTuning.ContactDefendMissChanceReduction / (buffIsFocused ? Level.SkillTuningParameters.FocusBuffIncreaseFactor : 1f));
        }

        return 1 - anyParryChance;
    }

    private float GetArmourHitChance(Atom attacker, Atom defender, BattleUnitDefinition.TuningParameters defendParameters)
    {
        if (m_debugRiggedFight)
        {
            return m_debugRiggedFightOutcomes[m_debugRiggedFightRoundIndex] == BattleAction.Armour ? 1 : 0;
        }

        // An invulnerable defender turns every rolled attack that gets past the parry into an
        // armour result, so it loses no hit points that way.
        if (defender.IsInvulnerable)
        {
            return 1f;
        }

        float armourHitChance = defendParameters.DefendArmourHitChance;

        if (attacker.MyUnit.ActivePower == PowerType.SlayThemAll || attacker.MyUnit.ActivePower == PowerType.ButcherThemAll)
        {
            armourHitChance *= Level.TheLevel.PowerTuningParameters[attacker.MyUnit.ActivePower].Value;
        }

        armourHitChance *= defender.MyUnit.GetMutipleEnemyDefenseReductionFactor();

        return armourHitChance;
    }

    private float GetWoundChance()
    {
        if (m_debugRiggedFight)
        {
            return m_debugRiggedFightOutcomes[m_debugRiggedFightRoundIndex] == BattleAction.Kill ? 0 : 1;
        }
        return 0;
    }

    /// <summary>
    /// Compares sides with slot 0, so for a third atom it returns the opposing fighter in slot 0 or
    /// 1.
    /// </summary>
    public Atom GetEnemyAtom(Atom atom)
    {
        return (atom.MyUnit.Side == m_atoms[0].MyUnit.Side ? m_atoms[1] : m_atoms[0]);
    }

    /// <summary>
    /// Slots 0 and 1 hold the two active fighters, and slot 2 holds the optional third atom, which
    /// is valid only while m_atomCount is 3.
    /// </summary>
    private readonly Atom[] m_atoms = new Atom[3];
    private int m_atomCount;
    /// <summary>
    /// Selects the attacking slot or side. It only ever increases and is used modulo 2 or 3.
    /// </summary>
    private int m_roundIndex;
    private bool m_roundInProgress;
    private int m_roundStartDelayCounter;
    private int m_freeHitsLeft;
    private float m_fightOffset;
}
