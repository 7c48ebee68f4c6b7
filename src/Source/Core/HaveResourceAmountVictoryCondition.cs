/*
 * A victory condition whose progress is the side's current amount of one resource divided by a
 * target, read from the level on each query; it provides no progress message and no focal point.
 */
using UnityEngine;

public class HaveResourceAmountVictoryCondition : VictoryCondition
{
    private readonly ResourceType m_resourceType;
    private readonly int m_resourceAmount;
    private readonly Level m_level;

    public HaveResourceAmountVictoryCondition(Side side, ResourceType resourceType, int resourceAmount, Level level) : base(side, null, 0)
    {
        m_resourceType = resourceType;
        m_resourceAmount = resourceAmount;
        m_level = level;
    }

    public override float FractionComplete
    {
        // Example: 150 of a 200 target gives 0.75; 300 is capped at 1.
        get { return Mathf.Min(1f, (float)m_level.GetResourceAmount(m_side, m_resourceType) / m_resourceAmount); }
    }

    public override string ProgressMessage
    {
        get { return null; }
    }

    public override Vector3 FocalPoint
    {
        get { return Vector3.zero; }
    }
}
