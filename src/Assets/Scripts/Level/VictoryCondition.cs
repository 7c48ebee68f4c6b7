/*
 * Base class for a level objective that one side must meet. The static Create factory reads a
 * target string, picking one entry from a comma list by difficulty, and builds the concrete
 * subclass for the objective type. The base class holds an optional progress label and icon label
 * for that objective. Subclasses supply FractionComplete and ProgressMessage, and FrameStepUpdate
 * copies ProgressMessage into the background label whenever it is called. EnableUI shows or hides
 * both labels together, and Destroy releases them. CreateIconLabel places the icon relative to the
 * background label, so it does nothing until that label exists.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = System.Object;

public abstract class VictoryCondition
{
    protected readonly Side m_side;
    protected UILabel m_backgroundLabel;
    private UILabel m_iconLabel;
    /// <summary>
    /// Kept so CreateIconLabel can subtract the shift again and recover the label's X from before
    /// the constructor moved it.
    /// </summary>
    private readonly int m_backgroundLabelOffsetX;

    protected VictoryCondition(Side side, UILabel backgroundLabel, int backgroundLabelOffsetX)
    {
        Enabled = true;
        m_side = side;
        m_backgroundLabel = backgroundLabel;
        m_backgroundLabelOffsetX = backgroundLabelOffsetX;
        if (m_backgroundLabel != null)
        {
            // The label is shifted once, here, by the offset. Only the label's X changes; the
            // stored offset is what lets the icon position undo this shift.
            m_backgroundLabel.X += backgroundLabelOffsetX;
        }
    }

    /// <summary>
    /// Only subclasses can read this flag, but anyone can set it. It starts true.
    /// </summary>
    public bool Enabled { protected get; set; }

    /// <summary>
    /// Reads FocalPoint, so the virtual getter runs here too. A zero vector means there is no focus
    /// point and gives 0; otherwise the current real time since startup is returned.
    /// </summary>
    public float FocalPointTime { get { return (FocalPoint == Vector3.zero) ? 0.0f : Time.realtimeSinceStartup; } }

    public virtual Vector3 FocalPoint
    {
        get
        {
            Debug.Log("FocalPoint Base GetGeneralPosition = "+Level.TheLevel.BattleField.GetGeneralPosition(m_side));
            return Level.TheLevel.BattleField.GetGeneralPosition(m_side);
        }
    }

    public bool CanShowProgress { get { return m_backgroundLabel != null; } }
    public bool EnableUI
    {
        set
        {
            // The sound plays only when showing the UI while at least one existing label is
            // hidden. Enabling labels that are already visible stays silent, and hiding never
            // plays it.
            if ( ((m_backgroundLabel != null) && !m_backgroundLabel.Enabled) ||
                 ((m_iconLabel != null) && !m_iconLabel.Enabled) )
            {
                if (value)
                {
                    Level.TheLevel.PlayUISound(Level.SoundTuningValues2D.ObjectiveAssignedIcon, Level.SoundTuningValues2D.ObjectiveAssignedIconVolume);
                }
            }
            
            if (m_backgroundLabel != null) {m_backgroundLabel.Enabled = value;}
            if (m_iconLabel != null) {m_iconLabel.Enabled = value;}
            
            
        }
    }

    public static VictoryCondition Create(VictoryConditionType type, Side side, UnitType unitType, ResourceType resourceType,
                                          string target, Level level, UILabel backgroundLabel)
    {
        // A single value is used as it is. With several values, the difficulty cast to int selects
        // one, clamped below at 0. For example, "30,45,60" at difficulty 1 gives "45".
        string[] targets = target.Split(new char[] { ',' });
        if (targets.Length > 1)     
        {
            target = targets[Mathf.Max(0, (int)Level.Difficulty)];          // pick the target value for the current difficulty
        }
        switch (type)
        {
            case VictoryConditionType.TimedSurvival:
                return new TimeVictoryCondition(side, int.Parse(target), backgroundLabel);

            case VictoryConditionType.CommandNumberOfTroops:
                return new CommandTroopsVictoryCondition(side, unitType, int.Parse(target), level, backgroundLabel);

            case VictoryConditionType.HaveNumberOfBuildings:
                return new HaveBuildingsVictoryCondition(side, unitType, int.Parse(target), level, backgroundLabel);

            case VictoryConditionType.KillNumberOfUnits:
                return new KillUnitsVictoryCondition(side, unitType, int.Parse(target), level, backgroundLabel);

            case VictoryConditionType.KillNumberOfAnyBuildings:
                return new KillBuildingsVictoryCondition(side, int.Parse(target), level, backgroundLabel);

            case VictoryConditionType.KillNumberOfAnyTroops:
                return new KillBattleUnitsVictoryCondition(side, int.Parse(target), level, backgroundLabel);

            case VictoryConditionType.BattleUnitOccupiesCell:
                return new OccupyCellVictoryCondition(side, target, level, backgroundLabel);

            case VictoryConditionType.HaveAmountOfResource:
                // Unlike the other cases, the background label is not passed to this constructor.
                return new HaveResourceAmountVictoryCondition(side, resourceType, int.Parse(target), level);
        }

        // Reached for any type without a case above, so callers can get null.
        return null;
    }

    public virtual void TimeStepUpdate(float deltaTime) {}

    /// <summary>
    /// The fields are nulled after each destroy, so a second call does nothing. CanShowProgress is
    /// false afterwards.
    /// </summary>
    public virtual void Destroy()
    {
        if (m_backgroundLabel != null)
        {
            m_backgroundLabel.Destroy();
            m_backgroundLabel = null;
        }

        if (m_iconLabel != null)
        {
            m_iconLabel.Destroy();
            m_iconLabel = null;
        }
    }

    public abstract float FractionComplete { get; }

    public virtual void FrameStepUpdate()
    {
        if (m_backgroundLabel != null)
        {
            m_backgroundLabel.Text = ProgressMessage;
        }
    }

    public abstract string ProgressMessage { get; }

    /// <summary>
    /// Without a background label, no icon is created and m_iconLabel stays null, so EnableUI and
    /// Destroy skip it.
    /// </summary>
    protected void CreateIconLabel(UnitType unitType, Side sideForIcon)
    {
        if (m_backgroundLabel == null)
        {
            return;
        }

        ManagedTextureID iconTexture = TextureIDPicker.UnitObjectiveIcon(unitType, sideForIcon);
        CreateIconLabel(iconTexture);
    }

    protected void CreateIconLabel(ManagedTextureID textureID)
    {
        if (m_backgroundLabel == null)
        {
            return;
        }

        // create an icon on the left of the background label,
        //  icon vertical position is center of the label
        int padding = Level.TheLevel.UIManager.GetTextureWidth(ManagedTextureID.level_pause);
        // Adding the pause texture's width minus 1 to the original label X gives the icon's right
        // edge. The edge is used because the origin is TopRight. The icon shares the label's group
        // mask so both are shown and hidden together.
        m_iconLabel = new UILabel(m_backgroundLabel.X - m_backgroundLabelOffsetX + padding - 1.0f, 0.0f, 69.0f,
                                  textureID, Level.TheLevel.UIManager) {Origin = OriginType.TopRight, UIGroupMask = m_backgroundLabel.UIGroupMask};
        // For example, a label half-height of 40 and an icon half-height of 30 give Y = 10.
        m_iconLabel.Y = Mathf.RoundToInt(m_backgroundLabel.HalfSize.y - m_iconLabel.HalfSize.y);      //top align the icon
    }
}
