using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Units fighting on the player's battle scene, with the unit models the atoms animate: contact fights, the
// skills' tuning, range attacks, and the animation clips the atoms' state machines play.
[Collection("Engine")]
public class UnitsTests
{
    // Runs `frames` frames and reports each clip an atom of `units` starts to play.
    private static void Watch(int frames, Action<Atom, string> clipStarted, params BattleUnit[] units)
    {
        Dictionary<Atom, string> playing = new Dictionary<Atom, string>();
        for (int frame = 0; frame < frames; frame++)
        {
            // The frame runs first, so clips are read as that frame left them.
            Host.RunFrame();
            foreach (BattleUnit unit in units)
            {
                for (int index = 0; index < unit.AtomCount; index++)
                {
                    Atom atom = unit.Atoms[index];
                    string clip;
                    // An atom's first sighting counts as a start, so each reports its opening
                    // clip. Replaying the same clip name is not reported again.
                    if (!playing.TryGetValue(atom, out clip) || clip != atom.AnimationName)
                    {
                        playing[atom] = atom.AnimationName;
                        clipStarted(atom, atom.AnimationName);
                    }
                }
            }
        }
    }

    private static BattleUnitDefinition.TuningParameters SamuraiTuning(Level level, float parry, float armour, float hit)
    {
        BattleUnitDefinition.TuningParameters tuning = level.GetBattleUnitDefinition(UnitType.Samurai).TuningValues;
        // Skills cleared: only the three chances below decide a round.
        Array.Clear(tuning.Skills, 0, tuning.Skills.Length);
        tuning.ContactAttackHitChance = hit;
        tuning.ContactDefendParryChance = parry;
        tuning.DefendArmourHitChance = armour;
        // One hit point per atom, so a single killing round takes an atom out.
        tuning.AtomHitPointCount = 1;
        return tuning;
    }

    // Two samurai units face to face: every round of their fights has the outcome their tuning leaves possible, both atoms
    // play that outcome's clips (a third atom at the fight may react with a miss), and only kills take atoms out of the
    // battle.
    [Theory]
    [InlineData(BattleAction.Miss, 0f, 0f, 1e-6f, "miss")]
    [InlineData(BattleAction.Parry, 1f, 0f, 1f, "parry")]
    [InlineData(BattleAction.Armour, 0f, 1f, 1f, "armorhit")]
    [InlineData(BattleAction.Kill, 0f, 0f, 1f, "kill")]
    public void SamuraiFightRoundsEndAsTheirTuningDecides(BattleAction outcome, float parry, float armour, float hit, string clipOutcome)
    {
        Level level = Play.Battle(null);
        SamuraiTuning(level, parry, armour, hit);
        BattleUnit left = level.CreateInitialBattleUnit(UnitType.Samurai, 11, 2, Side.Left, 1001, true);
        BattleUnit right = level.CreateInitialBattleUnit(UnitType.Samurai, 12, 2, Side.Right, 1002, true);
        left.Stop();    // the one left standing stays (the generals are not to join)
        right.Stop();

        int attacks = 0, defences = 0;
        Watch(1200, (atom, clip) =>
        {
            // a third atom at a fight reacts to a hit with a miss of its own (Tsk, OhYeah)
            if ((clip.Contains("_atk_") || clip.Contains("_def_")) && (outcome == BattleAction.Miss || !clip.Contains("_miss_")))
            {
                // The clip's name up to its last "_00": "KAT_v_KAT_atk_parry_001_copy" gives
                // "KAT_v_KAT_atk_parry".
                Assert.Equal("KAT_v_KAT_" + (clip.Contains("_atk_") ? "atk_" : "def_") + clipOutcome, clip.Substring(0, clip.LastIndexOf("_00")));
                Assert.Equal(outcome, atom.OrdersBattleAction);
                if (clip.Contains("_atk_"))
                    attacks++;
                else
                    defences++;
            }
        }, left, right);

        Assert.True(attacks >= 4, "rounds fought: " + attacks);
        // Each attack clip is answered by a defence clip.
        Assert.Equal(attacks, defences);
        if (outcome == BattleAction.Kill)
        {
            Assert.True(!left.IsAlive || !right.IsAlive);
        }
        else
        {
            // Without kills, both units keep all four atoms.
            Assert.Equal(4, left.AliveAtomCount);
            Assert.Equal(4, right.AliveAtomCount);
        }
    }

    // Kenmaster leaves the enemy its parry chance times the skill's factor: the tuning's "Kenmaster,30" is a 0.7
    // factor, so a defender who always parries fails about three rounds in ten.
    [Fact]
    public void KenmasterCutsTheEnemysParryChanceByItsTuningFactor()
    {
        Level level = Play.Battle(null);
        // Checked first: the expected failure rate rests on these factors.
        Assert.Equal(0.7f, Level.SkillTuningParameters.KenMasterParryReductionFactor, 3);
        Assert.Equal(0.5f, Level.SkillTuningParameters.HeavyArmourHitReductionFactor, 3);
        // Parry, armour and hit are all 1, so only Kenmaster can make a parry fail.
        SamuraiTuning(level, 1f, 1f, 1f).Skills[(int)SkillType.Kenmaster] = true;
        BattleUnit left = level.CreateInitialBattleUnit(UnitType.Samurai, 11, 2, Side.Left, 1001, true);
        BattleUnit right = level.CreateInitialBattleUnit(UnitType.Samurai, 12, 2, Side.Right, 1002, true);

        int rounds = 0, parried = 0;
        Watch(9000, (atom, clip) =>
        {
            if (clip.Contains("_atk_"))
            {
                rounds++;
                if (atom.OrdersBattleAction == BattleAction.Parry)
                    parried++;
            }
        }, left, right);

        Assert.True(rounds >= 100, "rounds fought: " + rounds);
        float failed = 1f - (float)parried / rounds;
        // 1 − 0.7 = 0.3 expected. The 0.15-0.45 band allows for chance over 100 or more rounds.
        Assert.InRange(failed, 0.15f, 0.45f);
    }

    // Archers whose arrows always hit shoot down samurai walking at them before the samurai reach them: the bow's
    // fire clip launches the arrows, and an arrow's kill plays the samurai's death by the bow.
    [Fact]
    public void ArchersShootDownSamuraiComingAtThem()
    {
        Level level = Play.Battle(null);
        // No deflection, so every arrow lands on the samurai.
        SamuraiTuning(level, 0f, 0f, 1f).RangeDefendDeflectChance = 0f;
        level.GetBattleUnitDefinition(UnitType.Archer).TuningValues.RangeAttackHitChance = 1f;
        BattleUnit archers = level.CreateInitialBattleUnit(UnitType.Archer, 8, 2, Side.Left, 1001, true);
        BattleUnit samurai = level.CreateInitialBattleUnit(UnitType.Samurai, 14, 2, Side.Right, 1002, true);
        archers.RangeAttackEnabled = true;

        bool contact = false;
        int shotDown = 0;
        Watch(1500, (atom, clip) =>
        {
            // Latches at the first attack clip; only deaths by the bow before any contact count.
            contact |= clip.Contains("_atk_");
            if (!contact && atom.MyUnit == samurai && clip == "KAT_v_BOW_def_kill_001_copy")
                shotDown++;
        }, archers, samurai);

        Assert.True(shotDown > 0);
    }

    // Arrows that always miss a samurai fighting in contact do not hold his fight: the misses fly at once, and the
    // fight goes on to its end.
    [Fact]
    public void ArrowsMissingAFighterLeaveHisFightToEnd()
    {
        Level level = Play.Battle(null);
        SamuraiTuning(level, 0f, 0f, 0.5f);
        level.GetBattleUnitDefinition(UnitType.Archer).TuningValues.RangeAttackHitChance = 0f;
        BattleUnit left = level.CreateInitialBattleUnit(UnitType.Samurai, 11, 2, Side.Left, 1001, true);
        BattleUnit right = level.CreateInitialBattleUnit(UnitType.Samurai, 12, 2, Side.Right, 1002, true);
        // Same side as the right samurai: its arrows fly at the left one while he fights.
        BattleUnit archers = level.CreateInitialBattleUnit(UnitType.Archer, 15, 2, Side.Right, 1003, true);
        left.Stop();
        right.Stop();
        archers.RangeAttackEnabled = true;

        // 3600 frames for one side of the fight to fall.
        Assert.True(Play.RunUntil(() => !left.IsAlive || !right.IsAlive, 3600));
        Play.AssertNoException();
    }

    // A unit marching along its row fights an enemy it passes in the next row, unless a flow has switched diagonal
    // battles off (as the tutorials do).
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void UnitsFightAcrossRowsWhileDiagonalBattlesAreOn(bool diagonal)
    {
        Level level = Play.Battle(null);
        SamuraiTuning(level, 1f, 1f, 1f);
        if (!diagonal)
            new SetEnabledCommand(SetEnabledCommand.OptionType.DiagonalBattle, false).Execute(null, 0f);
        BattleUnit standing = level.CreateInitialBattleUnit(UnitType.Samurai, 12, 2, Side.Right, 1002, true);
        // Row 1 against the standing unit's row 2: only a diagonal battle brings them together.
        BattleUnit marching = level.CreateInitialBattleUnit(UnitType.Samurai, 8, 1, Side.Left, 1001, true);
        standing.Stop();
        marching.Go();
        bool fought = false;
        Watch(900, (atom, clip) => fought |= clip.Contains("_atk_"), standing, marching);
        Assert.Equal(diagonal, fought);
    }

    // An enemy beside the general's meditation cell does not keep him from fighting: when enemies stand in his fight
    // cells he jumps out and fights them.
    [Fact]
    public void AnEnemyBesideTheMeditatingGeneralDoesNotStopHisFight()
    {
        Level level = Play.Battle(null);
        // Only the right side's general is watched; the samurai at (20, 1) and (18, 2) come from
        // the left.
        BattleUnit general = (BattleUnit)level.BattleField.Units.First(unit => unit.Type == UnitType.General && unit.Side == Side.Right);
        BattleUnit beside = level.CreateInitialBattleUnit(UnitType.Samurai, 20, 1, Side.Left, 1001, true);
        BattleUnit facing = level.CreateInitialBattleUnit(UnitType.Samurai, 18, 2, Side.Left, 1002, true);
        beside.Stop();
        facing.Stop();
        bool fought = false;
        // Only the general's own attack clips count, not those of the samurai beside him.
        Watch(1800, (atom, clip) => fought |= atom.MyUnit == general && clip.Contains("_atk_"), general);
        Assert.True(fought);
    }

    // Yari standing before an enemy raise their spear wall in front and hold in the rear, and still fight the samurai
    // who comes at them to the end.
    [Fact]
    public void YariRaiseTheirSpearWallAndFightToTheEnd()
    {
        Level level = Play.Battle(null);
        SamuraiTuning(level, 0f, 0f, 0.5f);
        BattleUnit yari = level.CreateInitialBattleUnit(UnitType.Yari, 12, 2, Side.Right, 1002, true);
        BattleUnit samurai = level.CreateInitialBattleUnit(UnitType.Samurai, 8, 2, Side.Left, 1001, true);
        yari.Stop();
        samurai.Stop();
        bool spearWall = false;
        // Watched while both units stand, within 120 frames.
        Watch(120, (atom, clip) => spearWall |= clip.StartsWith("YAR_cmbt_to_spearwall"), yari);
        Assert.True(spearWall);

        // Only now does the samurai advance to fight.
        samurai.Go();
        Assert.True(Play.RunUntil(() => !yari.IsAlive || !samurai.IsAlive, 3600));
        Play.AssertNoException();
    }

    // The camp's general waits on his stool in the meditate cell, stands up and jumps to the battle cell (the next one) when
    // an enemy comes, and fights there; a cavalry unit gallops in and fights samurai. Each atom only plays the clips
    // its atom type registered, and the rider's fight clips are the ones against a samurai.
    [Fact]
    public void GeneralAndCavalryPlayTheClipsTheirAtomsRegistered()
    {
        Level level = Play.Battle(null);
        SamuraiTuning(level, 0.3f, 0.3f, 0.7f);
        BattleUnit general = (BattleUnit)level.BattleField.Units.First(unit => unit.Type == UnitType.General && unit.Side == Side.Left);
        BattleUnit cavalry = level.CreateInitialBattleUnit(UnitType.Cavalry, 9, 4, Side.Right, 1002, true);
        BattleUnit samurai = level.CreateInitialBattleUnit(UnitType.Samurai, 9, 2, Side.Right, 1003, true);
        BattleUnit defender = level.CreateInitialBattleUnit(UnitType.Samurai, 3, 4, Side.Left, 1004, true);

        List<int> generalClips = new List<int>(level.GetAnimationClipIndices(UnitType.General));
        // The general's atoms also play samurai clips (KAT_fwd, KAT_v_KAT), so both index lists
        // are allowed.
        generalClips.AddRange(level.GetAnimationClipIndices(UnitType.Samurai));
        List<int> cavalryClips = new List<int>(level.GetAnimationClipIndices(UnitType.Cavalry));
        List<string> generalPlayed = new List<string>();
        List<string> cavalryPlayed = new List<string>();
        Watch(2400, (atom, clip) =>
        {
            if (atom.MyUnit == general)
            {
                Assert.Contains(atom.AnimationIndex, generalClips);
                // He attacks only from column 4, the battle cell next to his meditate cell.
                Assert.True(!clip.Contains("_atk_") || general.Cell.X == 4);
                generalPlayed.Add(clip);
            }
            else if (atom.MyUnit == cavalry)
            {
                Assert.Contains(atom.AnimationIndex, cavalryClips);
                cavalryPlayed.Add(clip);
            }
        }, general, cavalry, samurai, defender);

        // Watch reports each atom's first clip, so the stool's idle clip comes first.
        Assert.Equal("GEN_sit_idle_001_copy", generalPlayed[0]);
        // The two clips right after: standing up, then the step forward.
        Assert.Equal(new[] { "GEN_sit_to_stand_001_copy", "KAT_fwd_001_copy" }, generalPlayed.GetRange(1, 2));
        Assert.Contains(generalPlayed, clip => clip.StartsWith("KAT_v_KAT_atk_"));
        Assert.Equal("CAV_gallop_001_copy", cavalryPlayed[0]);
        Assert.Contains(cavalryPlayed, clip => clip.StartsWith("CAV_v_KAT_"));
    }
}
