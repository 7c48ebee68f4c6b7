using System.Collections.Generic;

/// <summary>
/// Holds the flow until the player selects the given category on the upgrades screen; meanwhile its button is
/// highlighted if the flow uses highlighting.
/// </summary>
public class WaitUntilUpgradesCategorySelected : WaitUntilEventCommand
{
    private readonly UpgradesCatalog.Category m_category;

    public WaitUntilUpgradesCategorySelected(UpgradesCatalog.Category category)
    {
        m_category = category;
    }

    protected override void Listen(bool listen)
    {
        if (listen)
        {
            UpgradesScreenAbstractInterface.OnCategorySelected += OnCategorySelected;
        }
        else
        {
            UpgradesScreenAbstractInterface.OnCategorySelected -= OnCategorySelected;
        }
    }

    protected override IEnumerable<UIElement> HighlightedItems()
    {
        return UpgradesScreenAbstractInterface.GetUIElementsForCategory(m_category);
    }

    private bool OnCategorySelected(UpgradesCatalog.Category category)
    {
        m_happened |= category == m_category;
        return true;
    }
}
