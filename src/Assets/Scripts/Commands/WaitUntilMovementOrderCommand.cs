/*
 * Holds the flow until the player gives a movement order from the accepted list. The first update
 * only records how many orders the player has given. Each later update checks whether the count
 * has changed and whether the latest order is in the list.
 */
using System.Collections.Generic;

/// <summary>
/// Holds the flow until the player gives a selected battle unit one of the given movement orders.
/// </summary>
public class WaitUntilMovementOrderCommand : Command
{
    private readonly List<MovementOrder> m_orders;
    private int m_ordersIssuedBefore = -1;

    public WaitUntilMovementOrderCommand(MovementOrder order)
        : this(new MovementOrder[] { order })
    {
    }

    public WaitUntilMovementOrderCommand(MovementOrder[] orders)
    {
        m_orders = new List<MovementOrder>(orders);
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        Level level = Level.TheLevel;
        // -1 means no count has been taken yet; success resets it to -1, so the command starts
        // over if it is run again.
        if (m_ordersIssuedBefore < 0)
        {
            m_ordersIssuedBefore = level.PlayerMovementOrderCount;
            return false;
        }
        if ((level.PlayerMovementOrderCount != m_ordersIssuedBefore) && m_orders.Contains(level.LastPlayerMovementOrder))
        {
            m_ordersIssuedBefore = -1;
            return true;
        }
        // The new count is taken even when the order did not match, so only a later matching order
        // ends the wait.
        m_ordersIssuedBefore = level.PlayerMovementOrderCount;
        return false;
    }
}
