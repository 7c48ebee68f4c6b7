/// <summary>
/// A named cell of the battle field ("HexTag1" to "HexTag10"), marked in the scene by an object with that tag.
/// </summary>
public class HexTag
{
	public HexTag(int cellX, int cellY, string name)
	{
		CellX = cellX;
		CellY = cellY;
		Name = name;
	}

	public int CellX { get; private set; }

	public int CellY { get; private set; }

	public string Name { get; private set; }
}
