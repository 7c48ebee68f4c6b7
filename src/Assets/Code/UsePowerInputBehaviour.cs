/*
 * This input phase applies the selected power from a menu bar slot to a unit on that bar's side.
 * In drag mode, each frame moves a cell indicator that snaps onto a nearby unit able to take the
 * power. When the finger lifts, the power goes to the closest unit, which can clear the slot and
 * end the phase, and a TooltipInputBehaviour follows.
 */
using UnityEngine;
using System.Collections.Generic;

public class UsePowerInputBehaviour : InputBehaviour
{
	BattleField m_battleField;
	UnitsMenuBar m_unitsMenuBar;	
	UnitPowerButton m_slot;
	CellIndicator m_cellIndicator;

	private bool m_usePowerByDragging = false;
	private Vector2 m_fingerDownPosition;
	private bool m_quitPhase = false;
		
	public UsePowerInputBehaviour(Level level, BattleField battleField, UnitsMenuBar unitsMenuBar, UnitPowerButton slot) : base(level)
	{
		m_battleField = battleField;
		m_unitsMenuBar = unitsMenuBar;	
		m_slot = slot;
	
		List<Transform> yellowTime = new List<Transform>()
		{
			Level.TheLevel.UITuningValues.PlacePowerIndicatorGrey,
			Level.TheLevel.UITuningValues.PlacePowerIndicatorGrey,
			Level.TheLevel.UITuningValues.PlacePowerIndicatorGreen,
			Level.TheLevel.UITuningValues.PlacePowerIndicatorBlack,
			Level.TheLevel.UITuningValues.PlacePowerIndicatorGreen
		};

		m_cellIndicator = new CellIndicator(1.15f, yellowTime);

		// Drag mode is true only when this side's tracked finger is already down at construction,
		// and it never changes after that.
		FingerID fingerID = m_unitsMenuBar.Side == Side.Left ? m_level.TrackingFingerPlayer1 : m_level.TrackingFingerPlayer2;
		bool alreadyActive = m_level.FingerDown(fingerID);
		m_usePowerByDragging = alreadyActive;	

		// The tooltip phase is queued as the follow-up from the start.
		SetNextInputBehaviour(new TooltipInputBehaviour(level, battleField, unitsMenuBar));
	}
	
	protected override void OnInitialize()
	{
		m_unitsMenuBar.SelectSlot(m_slot);
	}
	
	public override UpdateResult FrameStepUpdate(float deltaGameTime, float deltaRealTime)
	{	
		// The return value still comes from m_quitPhase below.
		if (base.FrameStepUpdate(deltaGameTime, deltaRealTime) == UpdateResult.DestroyMe)
		{
			SetNextInputBehaviour(new TooltipInputBehaviour(m_level, m_battleField, m_unitsMenuBar));
		}

		if (m_usePowerByDragging)
		{
			Vector3 position = m_level.WorldPositionOnGround(m_fingerPosition);
			Unit unitInRange = m_battleField.GetClosestUnit(m_fingerPosition, m_unitsMenuBar.Side);

			bool valid = false;
			if( unitInRange != null)
			{
				float distanceToUnit = (position - unitInRange.Position).magnitude;
				// A unit snaps the indicator only if it is closer than 3 and accepts the power;
				// for example, at a distance of 2.5, the indicator takes that unit's position.
				if( distanceToUnit < 3)
				{
					valid = unitInRange.CanApplyPower(m_slot.PowerType);
					if(valid)
					{
						position = unitInRange.Position;
					}
				}
			}


			// Red means there is no valid target. A valid target shows yellow for a legendary
			// power and white otherwise.
			m_cellIndicator.Colour = CellIndicator.IndicatorColour.Red;
			if(valid)
			{
				m_cellIndicator.Colour = Unit.IsLegendaryPower(m_slot.PowerType) ? CellIndicator.IndicatorColour.Yellow : CellIndicator.IndicatorColour.White;
			}
			m_cellIndicator.Position = position;
		}
		return m_quitPhase ? UpdateResult.DestroyMe : UpdateResult.Normal;
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		m_unitsMenuBar.SelectSlot(null);		
		m_cellIndicator.Colour = CellIndicator.IndicatorColour.None;
	}
		
	protected override bool HandleFingerDown()
	{			
		// Stores where the touch began, so that finger up can measure how far the finger moved.
		m_fingerDownPosition = m_fingerPosition;	
		return false;
	}
	
	protected override bool HandleFingerUp()
	{	
		float distanceFromDown = (m_fingerPosition - m_fingerDownPosition).magnitude;
		// Outside multiplayer, a move shorter than 20 counts as a tap; in drag mode, a release
		// always targets a unit. For example, a 35-unit move outside drag mode applies nothing.
		bool useToSelf = (!m_level.Multiplayer && distanceFromDown < 20) || m_usePowerByDragging;
		if (useToSelf)
        {
			Unit unit = m_battleField.GetClosestUnit(m_fingerPosition, m_unitsMenuBar.Side);
            if (unit != null)
            {
				if (unit.CanApplyPower(m_slot.PowerType))
				{
					m_level.PlayUISound(AudioHelper2D.GetApplyPowerClip(m_slot.PowerType), AudioHelper2D.GetApplyPowerClipVolume(m_slot.PowerType));
					unit.ApplyPower(m_slot.PowerType, true);
					
					// Destroy this slot (only if allowed to do so)
					if (!Level.TheLevel.KeepSlotOnDeployUnit)
                    {
						m_slot.Clear();
						m_unitsMenuBar.Compact();
					}
					m_quitPhase = true;
					return true;	
				}
			}
		}
		
		// No power was applied: the phase ends if deselecting is allowed, and otherwise the slot
		// stays selected.
		if (m_level.AllowDeselectMenuBarOptions)
		{
			m_quitPhase = true;	
			return false;
		}
		else
		{
			return true;
		}
	}
	
	protected override bool HandleFingerMove()
	{		
		// Finger moves report true only in drag mode.
		return m_usePowerByDragging;
	}
}
