/// <summary>
/// Holds the flow until the player clicks the back button of the campaign map's HUD; meanwhile the button is
/// highlighted if the flow uses highlighting.
/// </summary>
public class WaitUntilBackButtonClicked : Command
{
    private bool m_listening;
    private bool m_clicked;

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        if (!m_listening)
        {
            m_listening = true;
            m_clicked = false;
            UpgradesHUDAbstractInterface.OnBackButtonClicked += OnBackButtonClicked;
            if (gameFlowController.UseHighlighting)
            {
                gameFlowController.AddHighlightedItems(UpgradesHUDAbstractInterface.GetUIElementsForBackButton());
            }
        }
        if (!m_clicked)
        {
            return false;
        }

        UpgradesHUDAbstractInterface.OnBackButtonClicked -= OnBackButtonClicked;
        gameFlowController.RemoveHighlightedItems(UpgradesHUDAbstractInterface.GetUIElementsForBackButton());
        m_listening = false;
        return true;
    }

    private bool OnBackButtonClicked()
    {
        m_clicked = true;
        return true;
    }
}
