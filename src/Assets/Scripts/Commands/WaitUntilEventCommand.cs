using System.Collections.Generic;

/// <summary>
/// Base class for the commands that hold the flow until the player does something on the campaign map's screens:
/// the command listens for the screen's event from its first update on, and meanwhile highlights the items the
/// player should use if the flow uses highlighting.
/// </summary>
public abstract class WaitUntilEventCommand : Command
{
    private bool m_listening;

    // Set by the subclass's event handler once the awaited event has come
    protected bool m_happened;

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        if (!m_listening)
        {
            m_listening = true;
            m_happened = false;
            Listen(true);
            if (gameFlowController.UseHighlighting)
            {
                gameFlowController.AddHighlightedItems(HighlightedItems());
            }
        }
        if (!m_happened)
        {
            return false;
        }

        Listen(false);
        gameFlowController.RemoveHighlightedItems(HighlightedItems());
        m_listening = false;
        return true;
    }

    /// <summary>
    /// Adds (true) or removes (false) the command's handler of the event.
    /// </summary>
    protected abstract void Listen(bool listen);

    /// <summary>
    /// The items highlighted while the command waits; none by default.
    /// </summary>
    protected virtual IEnumerable<UIElement> HighlightedItems()
    {
        return new UIElement[0];
    }
}
