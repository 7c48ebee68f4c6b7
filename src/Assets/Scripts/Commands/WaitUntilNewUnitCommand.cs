using System.Collections.Generic;

/// <summary>
/// Base class for the commands that hold the flow until a unit joins a list of the player's units that it was not in
/// on the previous update (a new deployment, a unit given a power). The first update only takes the list.
/// </summary>
public abstract class WaitUntilNewUnitCommand : Command
{
    private List<Unit> m_unitsBefore;

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        List<Unit> units = Units(gameFlowController);
        if (m_unitsBefore != null)
        {
            foreach (Unit unit in units)
            {
                if (!m_unitsBefore.Contains(unit))
                {
                    m_unitsBefore = null;
                    return true;
                }
            }
        }
        m_unitsBefore = units;
        return false;
    }

    /// <summary>
    /// The units of the list the command watches, as they are now.
    /// </summary>
    protected abstract List<Unit> Units(GameFlowController gameFlowController);
}
