/*
 * Exposes a write-only Position that sets the transform's x and z but keeps its y.
 */
using UnityEngine;

public class Avatar : MonoBehaviour
{
	private Avatar()
	{
	}

	private void Update()
	{
	}

	public Vector3 Position
	{
		set { base.transform.position = new Vector3(value.x, base.transform.position.y, value.z); }
	}
}
