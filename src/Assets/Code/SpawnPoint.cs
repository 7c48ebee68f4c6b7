/// <summary>
/// Pairs a spawn point name with the GridCell it refers to.
/// </summary>
public class SpawnPoint 
{
	public string Name; 
	public GridCell Cell;
}
