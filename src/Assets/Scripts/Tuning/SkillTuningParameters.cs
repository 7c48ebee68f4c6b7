using System;

/// <summary>The skills' tuning values, read from the skill table of the unit tuning parameters.
///
/// The chance factors multiply a chance (a miss, parry or armour chance); left at 1 a skill that the table
/// does not tune changes nothing. The ranges are in cells.
/// </summary>
public class SkillTuningParameters
{
    // Contact fights
    public float ContactAttackMissChanceReduction = 1;
    public float ContactDefendMissChanceReduction = 1;
    public float AttackMissChanceReduction = 1;
    public float FocusBuffIncreaseFactor = 1;
    public float KenMasterParryReductionFactor = 1;
    public float KensaiParryReductionFactor = 1;
    public float MountedSwordDefendReductionFactor = 1;
    public float SwordSpearDefendChanceReduction = 1;
    public float SpearMountedDefendChanceReduction = 1;
    public float TwoContactEnemiesDebuff = 1;
    public float ThreeContactEnemiesDebuff = 1;

    // Range attacks
    public float RangeAttackMissChanceReduction = 1;
    public float RangeDefendMissChanceReduction = 1;
    public float PiercingArrowsArmourMissChanceReductionFactor = 1;
    public float HeavyArmourHitReductionFactor = 1;
    public int ArrowsRangeMax;
    public int GunRangeMax;
    public int ShurikensRangeMax;
    public int CannonRangeMax;
    public int TaikoRangeMax;

    // Other skills
    public float ExpendableDisbandCostFactor;
    public float SlowProdUnitProductionTime;
    public float StealthBuildingAttackChance;

    /// <summary>The skill a tuning table names; case, spaces, hyphens and underscores do not matter.
    /// SkillType.None for a name that is no skill.</summary>
    public static SkillType GetType(string skillName)
    {
        string name = skillName.Trim().Replace(" ", string.Empty).Replace("-", string.Empty).Replace("_", string.Empty);

        foreach (SkillType skillType in Enum.GetValues(typeof(SkillType)))
        {
            if (string.Equals(skillType.ToString(), name, StringComparison.OrdinalIgnoreCase))
            {
                return skillType;
            }
        }

        return SkillType.None;
    }
}
