using System.Collections.Generic;

/// <summary>
/// Holds the flow until the player selects the upgrade at the given line and level on the upgrades screen;
/// meanwhile its button is highlighted if the flow uses highlighting.
/// </summary>
public class WaitUntilUpgradeSelected : WaitUntilEventCommand
{
    private readonly int m_line;
    private readonly int m_level;

    public WaitUntilUpgradeSelected(int line, int level)
    {
        m_line = line;
        m_level = level;
    }

    protected override void Listen(bool listen)
    {
        if (listen)
        {
            UpgradesScreenAbstractInterface.OnUpgradeSelected += OnUpgradeSelected;
        }
        else
        {
            UpgradesScreenAbstractInterface.OnUpgradeSelected -= OnUpgradeSelected;
        }
    }

    protected override IEnumerable<UIElement> HighlightedItems()
    {
        return UpgradesScreenAbstractInterface.GetUIElementsForUpgrade(m_line, m_level);
    }

    private bool OnUpgradeSelected(int line, int level)
    {
        m_happened |= (line == m_line) && (level == m_level);
        return true;
    }
}
