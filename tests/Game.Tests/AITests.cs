using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The AI opponent (AIDirector and its actions) playing the right side of the player's battle scene: its
// headquarters, barracks and general in its camp, two defence points in front of it.
[Collection("Engine")]
public class AITests
{
    // The battle with the director idle (the tests run its actions), given two attacking patterns, one defensive
    // pattern and an authored command power (its buildings do not restrict its units); `setup` adjusts the director
    // before the level starts.
    private static AIDirector LoadBattle(Action<AIDirector> setup)
    {
        // The director is set inside the callback, so Play.Battle must have run it before
        // returning; every test reads the director straight away.
        AIDirector director = null;
        Play.Battle(level =>
        {
            director = level.GetComponent<AIDirector>();
            director.BuildingsRestrictAvailableUnits = false;
            director.TurnTime = 1.0f;
            director.AttackingPatternNames = new[] { "SamuraiCharge", "SpearAdvance" };
            director.DefensivePatternNames = new[] { "SpearWall" };
            // All the weight sits on the first entry. With { 0, 100 } the wave count becomes 2, as
            // the attack test shows.
            director.AttackPatternSizeWeights = new[] { 100 };
            if (setup != null)
                setup(director);
        });
        return director;
    }

    // The job: left to itself, the AI builds the barracks its scene leaves unbuilt, fills its bar and sends its units
    // across the field.
    [Fact]
    public void TheAISideBuildsDeploysAndAttacks()
    {
        AIDirector director = LoadBattle(ai =>
        {
            ai.IsActive = true;
            // With the scene's barracks left unbuilt, only the headquarters stands at the start. A
            // barracks found later must have been built by the AI.
            GameObject.FindGameObjectsWithTag("Barracks")[0].GetComponent<BuildingTemplate>().IsInitiallyDeployed = false;
        });
        Assert.NotNull(director.HeadQuarters);
        Assert.Equal(2, director.MaxBuildings);
        Assert.Single(director.BuildingsDeployed);

        Host.RunFrames(1200);
        Play.AssertNoException();
        Assert.Contains(director.BuildingsDeployed, building => building.Type == UnitType.Barracks);
        List<BattleUnit> units = new List<BattleUnit>(director.UnitsOnField);
        Assert.Contains(units, unit => unit.Cell.X < 15);   // marched out of the camp, whose spawn limit is 15
    }

    // A pattern name that a level's director names but the game does not know is skipped (the tuning loader's
    // part is in DataTests); a name keeps its exact spelling.
    [Fact]
    public void UnknownPatternNamesAreSkipped()
    {
        Assert.Equal(AttackingPatternType.SamuraiCharge, Pattern.GetAttackingType("SamuraiCharge"));
        // A name with a space is not matched, and neither is a number such as "3", which
        // Enum.Parse would accept.
        Assert.Equal(AttackingPatternType.None, Pattern.GetAttackingType("Samurai Charge"));
        Assert.Equal(AttackingPatternType.None, Pattern.GetAttackingType("3"));
        Assert.Equal(DefensivePatternType.None, Pattern.GetDefensiveType("Phalanx"));

        AIDirector director = LoadBattle(ai =>
        {
            // The unknown initial name is dropped and the known one still produces its pattern.
            // With only an unknown name to choose from, no next pattern is picked.
            ai.InitialAttackingPatterns = new[] { "NoSuchPattern", "SamuraiCharge" };
            ai.InitialDefensivePatterns = new[] { "Spear Wall" };
            ai.AttackingPatternNames = new[] { "NoSuchPattern" };
        });
        Play.AssertNoException();
        Pattern produced = Assert.Single(director.AvailableAttackingPatterns);
        Assert.Equal(AttackingPatternType.SamuraiCharge, produced.AttackingType);
        Assert.Empty(director.AvailableDefensivePatterns);
        Assert.Null(director.GetNextAttackingPattern());
    }

    private static Pattern Definition(AttackingPatternType type)
    {
        return Level.TheLevel.AttackingPatternDefinitions[type];
    }

    // An attack waits for a whole wave on the bar and the command power to deploy it; short of either it
    // names the action that would help. Sent, the wave leaves the bar and its units march.
    [Fact]
    public void AttackScoreFollowsTheWaveAndTheCommandPower()
    {
        AIDirector director = LoadBattle(ai => ai.AttackPatternSizeWeights = new[] { 0, 100 });
        AITuningValues aitv = director.GetComponent<AITuningValues>();
        AttackAction attack = new AttackAction(director, aitv);
        // Each wave takes two patterns, from the size weights { 0, 100 }.
        Assert.Equal(2, director.CurrentAttackWaveCount);
        Assert.Equal(9, director.CommandPowerAvailable);  // the authored 9 (the general costs none)

        bool reevaluate;
        // The score follows the patterns on the bar against the wave count here: 0 of 2 gives 0, 1
        // of 2 gives half, and 2 of 2 gives the full AttackScore.
        Assert.Equal(0f, attack.CalculateScore());
        Assert.Equal(AIAction.Status.NoPatternAvailable, attack.ExecuteAction());
        Assert.Equal(AIActionType.CreateAttackingPattern, attack.NextActionType(AIAction.Status.NoPatternAvailable, out reevaluate));
        Assert.True(reevaluate);

        director.ProduceAttackingPattern(Definition(AttackingPatternType.SamuraiCharge));
        Assert.Equal(aitv.AttackScore / 2, attack.CalculateScore());
        director.ProduceAttackingPattern(Definition(AttackingPatternType.SpearAdvance));
        Assert.Equal(aitv.AttackScore, attack.CalculateScore());

        Assert.Equal(AIAction.Status.Success, attack.ExecuteAction());
        Assert.Empty(director.AvailableAttackingPatterns);
        List<BattleUnit> wave = new List<BattleUnit>(director.UnitsOnField);
        Assert.Equal(4, wave.Count);
        Assert.All(wave, unit => Assert.True(unit.Cell.X >= 15 && unit.Side == Side.Right));
        // Each of the four units takes one command power: 9 - 4 = 5.
        Assert.Equal(5, director.CommandPowerAvailable);

        // one unit of command power left for a wave of four: the marching units may not be disbanded, so the
        // director picks another wave; a unit standing still may, and is disbanded first
        director.ProduceAttackingPattern(Definition(AttackingPatternType.SamuraiCharge));
        director.ProduceAttackingPattern(Definition(AttackingPatternType.SpearAdvance));
        BattleUnit[] samurai = new BattleUnit[4];
        for (int y = 0; y < 4; y++)
            samurai[y] = director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(18, y < 2 ? y : y + 1));
        Host.RunFrames(120);
        // The four samurai take one each, so 5 - 4 = 1 is left against the four the next wave
        // needs, and the score drops to a quarter.
        Assert.Equal(1, director.CommandPowerAvailable);
        Assert.Equal(aitv.AttackScore / 4, attack.CalculateScore());
        Assert.Equal(AIAction.Status.InsufficientCommandPower, attack.ExecuteAction());
        // Four needed less one available leaves three to disband.
        Assert.Equal(3, attack.NumUnitsNeedingDisband);
        Assert.Equal(AIActionType.None, attack.NextActionType(AIAction.Status.InsufficientCommandPower, out reevaluate));
        Assert.False(reevaluate);
        // A wave that cannot be sent stays on the bar.
        Assert.Equal(2, director.AvailableAttackingPatterns.Length);
        foreach (BattleUnit unit in samurai)
            unit.Stop();
        Host.RunFrames(120);
        // Standing still, the samurai can be disbanded, so the command power no longer falls short
        // and the score is whole again.
        Assert.Equal(aitv.AttackScore, attack.CalculateScore());
        Assert.Equal(AIActionType.DisbandUnit, attack.NextActionType(AIAction.Status.InsufficientCommandPower, out reevaluate));
        Assert.True(reevaluate);

        Host.RunFrames(600);
        Assert.Contains(wave, unit => unit.Cell.X < 15);
    }

    // Disbanding takes the units standing still (not the general), the weakest first, and all or nothing.
    [Fact]
    public void DisbandingTakesTheWeakestStandingUnits()
    {
        AIDirector director = LoadBattle(null);
        DisbandUnitAction disband = new DisbandUnitAction(director, director.GetComponent<AITuningValues>());
        BattleUnit intact = director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(19, 0));
        BattleUnit weak = director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(19, 3));
        BattleUnit weaker = director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(19, 4));
        BattleUnit marching = director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(17, 1));
        intact.Stop();
        weak.Stop();
        weaker.Stop();
        Host.RunFrames(120);
        // The atom counts are set after the frames have run. Weaker (2) ranks below weak (3), and
        // intact keeps its full count.
        weak.SetAtomCount(3);
        weaker.SetAtomCount(2);
        Assert.Equal(0f, disband.CalculateScore());

        // Only three units stand still, so asking for four fails and marks none of them.
        Assert.Equal(AIAction.Status.Failed, disband.ExecuteAction(4));
        Assert.False(weak.IsDisbanding || weaker.IsDisbanding || intact.IsDisbanding);
        // The default count is one, and the weakest unit goes first.
        Assert.Equal(AIAction.Status.Success, disband.ExecuteAction());
        Assert.True(weaker.IsDisbanding);
        Assert.False(weak.IsDisbanding);
        Assert.Equal(AIAction.Status.Success, disband.ExecuteAction(2));
        Assert.True(weak.IsDisbanding && intact.IsDisbanding);
        // Only the marching unit is left, and a moving unit is not taken.
        Assert.Equal(AIAction.Status.Failed, disband.ExecuteAction(1));
        Assert.False(marching.IsDisbanding);
    }

    // A reactive defence scores by the enemies closing on its point (the closer, the more) less the defenders
    // there, and holds the point with a defensive pattern, or asks for one.
    [Fact]
    public void ReactiveDefenceAnswersEnemiesClosingOnThePoint()
    {
        AIDirector director = LoadBattle(null);
        AITuningValues aitv = director.GetComponent<AITuningValues>();
        Assert.Equal(2, director.DefencePoints.Count);
        GridCell point = director.DefencePoints[0];
        ReactivePointDefenceAction defence = new ReactivePointDefenceAction(director, aitv, point);
        Assert.Equal(0f, defence.CalculateScore());

        // An enemy one cell beyond ReactiveDefenceRange adds nothing to the score.
        Level.TheLevel.CreateInitialBattleUnit(UnitType.Samurai, point.X - aitv.ReactiveDefenceRange - 1, point.Y, Side.Left, -1, true);
        Assert.Equal(0f, defence.CalculateScore());
        Level.TheLevel.CreateInitialBattleUnit(UnitType.Samurai, point.X - 2, point.Y - 1, Side.Left, -1, true);
        float oneEnemy = defence.CalculateScore();
        Assert.True(oneEnemy > 0f);
        // This enemy is one cell from the point, against two for the first.
        Level.TheLevel.CreateInitialBattleUnit(UnitType.Samurai, point.X - 1, point.Y, Side.Left, -1, true);
        float twoEnemies = defence.CalculateScore();
        Assert.True(twoEnemies - oneEnemy > oneEnemy);   // the closer enemy weighs more

        bool reevaluate;
        // With no defensive pattern on the bar, the defence cannot run and asks for one.
        Assert.Equal(AIAction.Status.NoPatternAvailable, defence.ExecuteAction(false));
        Assert.Equal(AIActionType.CreateDefensivePattern, defence.NextActionType(AIAction.Status.NoPatternAvailable, out reevaluate));
        Assert.True(reevaluate);
        director.ProduceDefensivePattern(Level.TheLevel.DefensivePatternDefinitions[DefensivePatternType.SpearWall]);
        Assert.Equal(AIAction.Status.Success, defence.ExecuteAction());
        Assert.Empty(director.AvailableDefensivePatterns);
        List<BattleUnit> defenders = new List<BattleUnit>(director.UnitsOnField);
        // SpearWall deploys two Yari, and defenders at the point lower the score.
        Assert.Equal(2, defenders.Count);
        Assert.All(defenders, unit => Assert.Equal(UnitType.Yari, unit.Type));
        Assert.True(defence.CalculateScore() < twoEnemies);
    }

    // Powers go where they help most (reinforce: the unit that lost most men), only while the AI is losing
    // units, and not again before the minimum time between two powers.
    [Fact]
    public void PowersHelpTheUnitInNeedAfterLosses()
    {
        // The unknown power name is dropped, leaving only Reinforce.
        AIDirector director = LoadBattle(ai => ai.AllowedPowers = new[] { "Reinforce", "NoSuchPower" });
        AITuningValues aitv = director.GetComponent<AITuningValues>();
        CastPowerAction cast = new CastPowerAction(director, aitv);
        BattleUnit hurt = director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(19, 0));
        BattleUnit badlyHurt = director.TryDeployBattleUnit(UnitType.Samurai, Level.TheLevel.BattleField.GetGridCell(19, 2));
        Host.RunFrames(2);
        hurt.SetAtomCount(3);
        badlyHurt.SetAtomCount(1);
        Assert.Equal(new[] { PowerType.Reinforce }, director.PowersAvailable);
        Assert.Equal(0f, cast.CalculateScore());

        // Each reported loss adds one CastPowerScore, so two losses give twice the score.
        director.UnitLost();
        director.UnitLost();
        Assert.Equal(2 * aitv.CastPowerScore, cast.CalculateScore());
        Assert.Equal(AIAction.Status.Success, cast.ExecuteAction());
        // Reinforce goes to the unit with fewer atoms left (1 against 3) and fills it back to its
        // initial count. The other unit is untouched.
        Assert.Equal(badlyHurt.InitialAtomCount, badlyHurt.AliveAtomCount);
        Assert.Equal(3, hurt.AliveAtomCount);

        // A power cast at the current decision time is within the minimum gap, so the action
        // scores nothing.
        cast.LastDecisionTime = director.CurrentDecisionTime;
        Assert.Equal(0f, cast.CalculateScore());
    }

    // The enemy's deployments make the patterns that beat them likelier (spear beats mounted, sword beats
    // spear, mounted beats sword), up to a cap; the others drift back to their base weight.
    [Fact]
    public void PatternWeightsFollowTheEnemysDeployments()
    {
        LoadBattle(null);
        Pattern spears = Level.TheLevel.DefensivePatternDefinitions[DefensivePatternType.SpearWall].Copy();
        Pattern cavalry = Definition(AttackingPatternType.CavalryRaid).Copy();
        Assert.Equal(Pattern.BaseWeight, spears.Weight);

        // A deployment the pattern beats adds 2 to its weight. Cavalry against cavalry leaves the
        // weight at BaseWeight and does not drop below it.
        spears.RecalculateWeight(UnitType.Cavalry);
        cavalry.RecalculateWeight(UnitType.Cavalry);
        Assert.Equal(Pattern.BaseWeight + 2, spears.Weight);
        Assert.Equal(Pattern.BaseWeight, cavalry.Weight);
        // A copy keeps the current weight, not the base weight.
        Assert.Equal(spears.Weight, spears.Copy().Weight);
        // NaginataCavalry counts as mounted, and ten rises stop at MaxWeight.
        for (int i = 0; i < 10; i++)
            spears.RecalculateWeight(UnitType.NaginataCavalry);
        Assert.Equal(Pattern.MaxWeight, spears.Weight);
        // A deployment the pattern does not beat takes 1 back toward BaseWeight.
        spears.RecalculateWeight(UnitType.Archer);
        Assert.Equal(Pattern.MaxWeight - 1, spears.Weight);
        // Samurai count as swords, which cavalry beats, so the weight rises by 2. Warbanner then
        // takes 1 back.
        cavalry.RecalculateWeight(UnitType.Samurai);
        Assert.Equal(Pattern.BaseWeight + 2, cavalry.Weight);
        cavalry.RecalculateWeight(UnitType.Warbanner);
        Assert.Equal(Pattern.BaseWeight + 1, cavalry.Weight);
    }
}
