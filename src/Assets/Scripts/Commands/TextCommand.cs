/// <summary>
/// Shows a text bar with one or two localised strings. The text stays until a ClearUICommand. A waiting text holds
/// the next command back for the time it takes to read it; a skippable one can be tapped to move on at once.
/// </summary>
public class TextCommand : UICommand
{
    private readonly LocalizedStringID m_stringID1;
    private readonly LocalizedStringID m_stringID2;
    private readonly OriginType m_origin;
    private readonly int m_y;
    private readonly bool m_skippable;
    private readonly bool m_waitUntilRead;

    public TextCommand(LocalizedStringID stringID, OriginType origin, int y)
        : this(stringID, LocalizedStringID.DUMMY, origin, y, true, true)
    {
    }

    public TextCommand(LocalizedStringID stringID, OriginType origin, int y, bool waitUntilRead)
        : this(stringID, LocalizedStringID.DUMMY, origin, y, waitUntilRead, waitUntilRead)
    {
    }

    public TextCommand(LocalizedStringID stringID, OriginType origin, int y, bool skippable, bool waitUntilRead)
        : this(stringID, LocalizedStringID.DUMMY, origin, y, skippable, waitUntilRead)
    {
    }

    public TextCommand(LocalizedStringID stringID1, LocalizedStringID stringID2, OriginType origin, int y)
        : this(stringID1, stringID2, origin, y, true, true)
    {
    }

    public TextCommand(LocalizedStringID stringID1, LocalizedStringID stringID2, OriginType origin, int y, bool skippable, bool waitUntilRead)
    {
        m_stringID1 = stringID1;
        m_stringID2 = stringID2;
        m_origin = origin;
        m_y = y;
        m_skippable = skippable;
        m_waitUntilRead = waitUntilRead;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        float readTime = gameFlowController.ShowText(m_stringID1, m_stringID2, m_origin, m_y, m_skippable);
        if (m_waitUntilRead)
        {
            gameFlowController.Wait(readTime);
        }
        return true;
    }
}
