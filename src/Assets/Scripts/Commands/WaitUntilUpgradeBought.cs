/// <summary>
/// Holds the flow until the player buys the upgrade at the given line and level on the upgrades screen;
/// meanwhile the upgrade and the purchase button are highlighted if the flow uses highlighting.
/// </summary>
public class WaitUntilUpgradeBought : Command
{
    private readonly int m_line;
    private readonly int m_level;
    private bool m_listening;
    private bool m_bought;

    public WaitUntilUpgradeBought(int line, int level)
    {
        m_line = line;
        m_level = level;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        if (!m_listening)
        {
            m_listening = true;
            m_bought = false;
            UpgradesScreenAbstractInterface.OnUpgradeBought += OnUpgradeBought;
            if (gameFlowController.UseHighlighting)
            {
                gameFlowController.AddHighlightedItems(UpgradesScreenAbstractInterface.GetUIElementsForPurchaseUpgrade(m_line, m_level));
            }
        }
        if (!m_bought)
        {
            return false;
        }

        UpgradesScreenAbstractInterface.OnUpgradeBought -= OnUpgradeBought;
        gameFlowController.RemoveHighlightedItems(UpgradesScreenAbstractInterface.GetUIElementsForPurchaseUpgrade(m_line, m_level));
        m_listening = false;
        return true;
    }

    private bool OnUpgradeBought(int line, int level)
    {
        m_bought |= (line == m_line) && (level == m_level);
        return true;
    }
}
