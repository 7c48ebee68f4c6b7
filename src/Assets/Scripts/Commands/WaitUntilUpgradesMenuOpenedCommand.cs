/// <summary>
/// Holds the flow until the player opens the upgrades screen from the campaign map's HUD.
/// </summary>
public class WaitUntilUpgradesMenuOpenedCommand : WaitUntilEventCommand
{
    protected override void Listen(bool listen)
    {
        if (listen)
        {
            UpgradesHUDAbstractInterface.OnUpgradesMenuOpened += OnUpgradesMenuOpened;
        }
        else
        {
            UpgradesHUDAbstractInterface.OnUpgradesMenuOpened -= OnUpgradesMenuOpened;
        }
    }

    private bool OnUpgradesMenuOpened()
    {
        m_happened = true;
        return true;
    }
}
