/*
 * Lookups for named skeleton children and recursive layer assignment on a transform hierarchy.
 */
using UnityEngine;

public static class TransformExtensions
{
	public static Transform GetRootNode(this Transform transform)
	{
		// Tries "Root" first, then "root"; returns null if neither child exists.
		return transform.Find("Root") ?? transform.Find("root");
	}

	public static Transform GetHipsNode(this Transform transform)
	{
		return transform.Find("Root/Hips");
	}

	/// <summary>
	/// Sets the layer depth first on this transform and every descendant.
	/// </summary>
	public static void SetLayerRecursively(this Transform transform, int layer)
	{
		transform.gameObject.layer = layer;

		for (int childIndex = 0; childIndex < transform.childCount; ++childIndex)
		{
			SetLayerRecursively(transform.GetChild(childIndex), layer);
		}
	}
}
