/// <summary>
/// Shows a picture (e.g. the portrait of the character speaking in a cutscene) until a ClearUICommand.
/// </summary>
public class BitmapCommand : UICommand
{
    private readonly ManagedTextureID m_textureID;
    private readonly OriginType m_origin;
    private readonly int m_x;
    private readonly int m_y;

    public BitmapCommand(ManagedTextureID textureID, OriginType origin, int x, int y)
    {
        m_textureID = textureID;
        m_origin = origin;
        m_x = x;
        m_y = y;
    }

    public override bool Execute(GameFlowController gameFlowController, float deltaTime)
    {
        gameFlowController.ShowBitmap(m_textureID, m_origin, m_x, m_y, null, this, false);
        return true;
    }
}
