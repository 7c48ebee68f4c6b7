using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A marker on the battle field: where a unit will be placed, where a power will strike, where a unit walks next.
/// It shows one model per colour; colour None hides it.
/// </summary>
public class CellIndicator
{
    public enum IndicatorColour
    {
        None,
        Normal,
        Red,
        White,
        Yellow,
        Green,
        Blue
    }

    private readonly float m_scale = 1f;
    private readonly List<Transform> m_models;
    private IndicatorColour m_colour = IndicatorColour.None;
    private Vector3 m_position;
    private Transform m_model;

    /// <summary>
    /// The cell indicator for placing a unit.
    /// </summary>
    public CellIndicator()
    {
        UITuningValues tuning = Level.TheLevel.UITuningValues;
        m_models = new List<Transform>
                   {
                       tuning.PlaceBattleUnitIndicatorWhite,
                       tuning.PlaceBattleUnitIndicatorRed,
                       tuning.PlaceBattleUnitIndicatorWhite,
                       tuning.PlaceBattleUnitIndicatorYellow,
                       tuning.PlaceBattleUnitIndicatorGreen,
                       tuning.NonMainBuildingCellIndicatorBlue
                   };
    }

    /// <summary>
    /// An indicator with its own models, one per colour from Normal on, shown at the given scale.
    /// </summary>
    public CellIndicator(float scale, List<Transform> models)
    {
        m_scale = scale;
        m_models = models;
    }

    public IndicatorColour Colour
    {
        get { return m_colour; }
        set
        {
            if (value == m_colour)
            {
                return;
            }
            m_colour = value;
            if (m_model != null)
            {
                Object.Destroy(m_model.gameObject);
                m_model = null;
            }
            int modelIndex = (int)value - 1;
            if (modelIndex >= 0 && modelIndex < m_models.Count && m_models[modelIndex] != null)
            {
                m_model = (Transform)Object.Instantiate(m_models[modelIndex], m_position, m_models[modelIndex].localRotation);
                m_model.localScale = m_scale * m_model.localScale;
            }
        }
    }

    public Vector3 Position
    {
        get { return m_position; }
        set
        {
            m_position = value;
            if (m_model != null)
            {
                m_model.position = value;
            }
        }
    }
}
