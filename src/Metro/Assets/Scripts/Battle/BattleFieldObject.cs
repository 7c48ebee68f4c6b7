using UnityEngine;

/// <summary>
/// Anything that stands in a cell of the battle field: units and clutter.
/// </summary>
public abstract class BattleFieldObject
{
	protected BattleFieldObject(Side side)
	{
		Side = side;
	}

	public Side Side { get; private set; }

	public Side EnemySide
	{
		get { return (Side == Side.Left) ? Side.Right : (Side == Side.Right) ? Side.Left : Side.None; }
	}

	public GridCell Cell { get; set; }

	/// <summary>
	/// Where the object rests in its cell, and the angle it faces (0 towards the right, 180 towards the left).
	/// </summary>
	public void CalculatePositionAndRotation(out Vector3 position, out float rotation)
	{
		position = Cell.WorldPosition;
		rotation = (Side == Side.Right) ? 180f : 0f;
	}

	protected static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
	{
		return Object.Instantiate(original, position, rotation);
	}
}
