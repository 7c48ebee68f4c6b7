using UnityEngine;

public class WindMill : MonoBehaviour
{
	private Transform m_bladesTransform;

	public float BladesSpeed = 100f;

	public void Awake()
	{
		m_bladesTransform = base.transform.FindChild("windmill_blades");
	}

	public void Update()
	{
		// The angle comes from absolute time, so the blades turn BladesSpeed degrees per second
		// about local X.
		m_bladesTransform.localRotation = Quaternion.Euler(Time.time * BladesSpeed, 90f, 270f);
	}
}
