/// <summary>
/// Holds the flow until the player opens the upgrades screen from the campaign map's HUD.
/// </summary>
public class WaitUntilUpgradesMenuOpenedCommand : Command
{
    private bool m_listening;
    private bool m_opened;

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        if (!m_listening)
        {
            m_listening = true;
            m_opened = false;
            UpgradesHUDAbstractInterface.OnUpgradesMenuOpened += OnUpgradesMenuOpened;
        }
        if (!m_opened)
        {
            return false;
        }

        UpgradesHUDAbstractInterface.OnUpgradesMenuOpened -= OnUpgradesMenuOpened;
        m_listening = false;
        return true;
    }

    private bool OnUpgradesMenuOpened()
    {
        m_opened = true;
        return true;
    }
}
