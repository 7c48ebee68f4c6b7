/// <summary>
/// Holds the flow until the player selects the given category on the upgrades screen; meanwhile its button is
/// highlighted if the flow uses highlighting.
/// </summary>
public class WaitUntilUpgradesCategorySelected : Command
{
    private readonly UpgradesCatalog.Category m_category;
    private bool m_listening;
    private bool m_selected;

    public WaitUntilUpgradesCategorySelected(UpgradesCatalog.Category category)
    {
        m_category = category;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        if (!m_listening)
        {
            m_listening = true;
            m_selected = false;
            UpgradesScreenAbstractInterface.OnCategorySelected += OnCategorySelected;
            if (gameFlowController.UseHighlighting)
            {
                gameFlowController.AddHighlightedItems(UpgradesScreenAbstractInterface.GetUIElementsForCategory(m_category));
            }
        }
        if (!m_selected)
        {
            return false;
        }

        UpgradesScreenAbstractInterface.OnCategorySelected -= OnCategorySelected;
        gameFlowController.RemoveHighlightedItems(UpgradesScreenAbstractInterface.GetUIElementsForCategory(m_category));
        m_listening = false;
        return true;
    }

    private bool OnCategorySelected(UpgradesCatalog.Category category)
    {
        m_selected |= category == m_category;
        return true;
    }
}
