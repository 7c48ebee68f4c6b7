/*
 * Runs the state machine of a war banner that cannot move or attack: it idles, reacts to defend
 * orders and dies. CollectStates fills the static state indices that the constructor and
 * DefendDecider read, so it must run before any banner is built.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarbannerAtom: Atom
{
	private static int m_idleStateIndex;
	private static int m_defendStateIndex;
	private static int m_dyingStateIndex;
	private static int m_deadStateIndex;

	public WarbannerAtom(BattleUnit battleUnit, int id)
		: base(battleUnit, id)
	{
		m_initialStateIndex = m_idleStateIndex;
	    m_modelOffset = new Vector3(0.0f, 0.0f, -0.3f);
    }
	
	public override bool IsIdle
	{
		get
		{
			return m_stateMachine.CurrentStateIndex==m_idleStateIndex;
		}
	}

	/// <summary>
	/// The empty setter throws away every rotation request, so the banner never turns.
	/// </summary>
	protected override float LocalWantedRotation
	{
		set { }
    }

    public static List<AtomStateMachine.State> CollectStates()
    {
        AtomStateCreationHelper stateCreationHelper = new AtomStateCreationHelper();
        // Idle passes -1 where other atoms pass a clip index.
        m_idleStateIndex = stateCreationHelper.AddState("Warbanner idle", -1, 0.0f, true, Orders.Wait, Orders.CombatWait);
        m_defendStateIndex = stateCreationHelper.AddState("Warbanner defend", 0.1f, Orders.Defend);
        m_dyingStateIndex = stateCreationHelper.AddState("Warbanner dying", ArrowGroundOffset, Orders.Die);
        m_deadStateIndex = stateCreationHelper.AddState("Warbanner dead", -1, 0.0f, false, Orders.Die);

        stateCreationHelper.AddTransition(m_idleStateIndex, m_idleStateIndex, Orders.None);
        // Die from idle always goes to the dying state; unlike the drum, there is no disband
        // variant.
        stateCreationHelper.AddTransition(m_idleStateIndex, m_dyingStateIndex, Orders.Die);
        stateCreationHelper.AddTransition(m_idleStateIndex, DefendDecider, Orders.Defend);
        stateCreationHelper.AddTransition(m_defendStateIndex, m_idleStateIndex, Orders.None);
        stateCreationHelper.AddTransition(m_dyingStateIndex, m_deadStateIndex, Orders.None);

        return stateCreationHelper.States;
    }

    /// <summary>
    /// Jump, cheer and attack orders do nothing; all other orders go to the base class.
    /// </summary>
    override public void ExecuteOrders(Orders orders)
    {
        switch(orders)
        {
            case Orders.VariableJump:
            case Orders.Cheer:
            case Orders.Attack:
                break;
            default:
                base.ExecuteOrders(orders);
                break;
        }
    }

    public override void SetWalkAnimationSpeedFactor(float speedFactor) {}

    /// <summary>
    /// A Kill outcome sends a defending banner straight into dying; any other outcome gives a brief
    /// defend state.
    /// </summary>
    private static int DefendDecider(Atom atom)
    {
        return atom.OrdersBattleAction == BattleAction.Kill ? m_dyingStateIndex : m_defendStateIndex;
    }
}
