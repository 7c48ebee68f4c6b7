using System.Collections.Generic;

/// <summary>
/// Holds the flow until the player buys the upgrade at the given line and level on the upgrades screen;
/// meanwhile the upgrade and the purchase button are highlighted if the flow uses highlighting.
/// </summary>
public class WaitUntilUpgradeBought : WaitUntilEventCommand
{
    private readonly int m_line;
    private readonly int m_level;

    public WaitUntilUpgradeBought(int line, int level)
    {
        m_line = line;
        m_level = level;
    }

    protected override void Listen(bool listen)
    {
        if (listen)
        {
            UpgradesScreenAbstractInterface.OnUpgradeBought += OnUpgradeBought;
        }
        else
        {
            UpgradesScreenAbstractInterface.OnUpgradeBought -= OnUpgradeBought;
        }
    }

    protected override IEnumerable<UIElement> HighlightedItems()
    {
        return UpgradesScreenAbstractInterface.GetUIElementsForPurchaseUpgrade(m_line, m_level);
    }

    private bool OnUpgradeBought(int line, int level)
    {
        m_happened |= (line == m_line) && (level == m_level);
        return true;
    }
}
