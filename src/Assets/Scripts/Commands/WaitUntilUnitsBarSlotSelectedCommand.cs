/// <summary>
/// Holds the flow until the player has selected the given slot of their units bar.
/// </summary>
public class WaitUntilUnitsBarSlotSelectedCommand : Command
{
    private readonly int m_slotIndex;

    public WaitUntilUnitsBarSlotSelectedCommand(int slotIndex)
    {
        m_slotIndex = slotIndex;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        return Level.TheLevel.UnitsMenuBarForSide(Side.Left).IsSlotSelected(m_slotIndex);
    }
}
