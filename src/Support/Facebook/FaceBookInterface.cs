#region Using Statements
using UnityEngine;
#endregion


/// <summary>
/// Wall posts and callback removal are both no-ops.
/// </summary>
public class FaceBookInterface : AsynchronousInterface
{
	public override void RemoveCallbacks()
	{
	}

	public static void PostToWall()
	{
	}

}
