/// <summary>
/// Shows the level's objective in the text bar until a ClearUICommand. Skirmishes give one objective per
/// difficulty (easy, medium, hard), picked by the difficulty being played.
/// </summary>
public class ObjectiveCommand : UICommand
{
    private readonly LocalizedStringID m_easyStringID;
    private readonly LocalizedStringID m_mediumStringID;
    private readonly LocalizedStringID m_hardStringID;
    private readonly OriginType m_origin;
    private readonly int m_y;

    public ObjectiveCommand(LocalizedStringID stringID, OriginType origin, int y)
        : this(stringID, stringID, stringID, origin, y)
    {
    }

    public ObjectiveCommand(LocalizedStringID easyStringID, LocalizedStringID mediumStringID, LocalizedStringID hardStringID, OriginType origin, int y)
    {
        m_easyStringID = easyStringID;
        m_mediumStringID = mediumStringID;
        m_hardStringID = hardStringID;
        m_origin = origin;
        m_y = y;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        gameFlowController.ShowText(ObjectiveStringID, LocalizedStringID.DUMMY, m_origin, m_y, false);
        return true;
    }

    private LocalizedStringID ObjectiveStringID
    {
        get
        {
            switch (Level.Difficulty)
            {
                case Difficulty.Hard: return m_mediumStringID;
                case Difficulty.Shogun: return m_hardStringID;
                default: return m_easyStringID;
            }
        }
    }
}
