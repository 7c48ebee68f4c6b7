/// <summary>
/// Shows one of two label meshes for a button: up when enabled and selected, down when enabled and
/// unselected. Both are hidden when disabled, which is also the starting state.
/// </summary>
public class ButtonShadow
{
	private readonly UILabelMesh m_up;
	private readonly UILabelMesh m_down;

	public ButtonShadow(UILabelMesh up, UILabelMesh down)
	{
		this.m_up = up;
		this.m_down = down;
		this.SetState(false, false);
	}

	public void SetState(bool enabled, bool selected)
	{
		if (enabled)
		{
			this.m_up.Enabled = selected;
			this.m_down.Enabled = !selected;
		}
		else
		{
			this.m_up.Enabled = (this.m_down.Enabled = false);
		}
	}
}
