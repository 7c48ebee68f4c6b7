using System.Collections.Generic;

/// <summary>
/// Holds the flow until the player clicks the back button of the campaign map's HUD; meanwhile the button is
/// highlighted if the flow uses highlighting.
/// </summary>
public class WaitUntilBackButtonClicked : WaitUntilEventCommand
{
    protected override void Listen(bool listen)
    {
        if (listen)
        {
            UpgradesHUDAbstractInterface.OnBackButtonClicked += OnBackButtonClicked;
        }
        else
        {
            UpgradesHUDAbstractInterface.OnBackButtonClicked -= OnBackButtonClicked;
        }
    }

    protected override IEnumerable<UIElement> HighlightedItems()
    {
        return UpgradesHUDAbstractInterface.GetUIElementsForBackButton();
    }

    private bool OnBackButtonClicked()
    {
        m_happened = true;
        return true;
    }
}
