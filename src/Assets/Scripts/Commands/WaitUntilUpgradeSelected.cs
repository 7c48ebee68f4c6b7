/// <summary>
/// Holds the flow until the player selects the upgrade at the given line and level on the upgrades screen;
/// meanwhile its button is highlighted if the flow uses highlighting.
/// </summary>
public class WaitUntilUpgradeSelected : Command
{
    private readonly int m_line;
    private readonly int m_level;
    private bool m_listening;
    private bool m_selected;

    public WaitUntilUpgradeSelected(int line, int level)
    {
        m_line = line;
        m_level = level;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        if (!m_listening)
        {
            m_listening = true;
            m_selected = false;
            UpgradesScreenAbstractInterface.OnUpgradeSelected += OnUpgradeSelected;
            if (gameFlowController.UseHighlighting)
            {
                gameFlowController.AddHighlightedItems(UpgradesScreenAbstractInterface.GetUIElementsForUpgrade(m_line, m_level));
            }
        }
        if (!m_selected)
        {
            return false;
        }

        UpgradesScreenAbstractInterface.OnUpgradeSelected -= OnUpgradeSelected;
        gameFlowController.RemoveHighlightedItems(UpgradesScreenAbstractInterface.GetUIElementsForUpgrade(m_line, m_level));
        m_listening = false;
        return true;
    }

    private bool OnUpgradeSelected(int line, int level)
    {
        m_selected |= (line == m_line) && (level == m_level);
        return true;
    }
}
