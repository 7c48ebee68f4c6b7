/*
 * Base type for interfaces whose callbacks UnityMessageInterface clears in bulk.
 */
#region Using Statements

using UnityEngine;
#endregion

public abstract class AsynchronousInterface
{
	public abstract void RemoveCallbacks();
}
