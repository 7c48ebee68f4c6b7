/*
 * Makes an object bob up and down and rock about its starting rotation, both driven by one cosine
 * wave with a period of Interval seconds.
 */
using UnityEngine;

public class BoatBobbing : MonoBehaviour
{
	public float Interval = 7f;

	public float Amplitude = 0.05f;

	public float TiltDegrees = 20f;

	public float AxisScaleX = 1f;

	public float AxisScaleY = 1f;

	public float AxisScaleZ = 1f;

	private float m_time;

	private float m_yStart;

	private Vector3 m_rotations;

	protected virtual void Awake()
	{
		// The start height and rotation are captured once, and every frame sets absolute values
		// from them, so the motion never drifts.
		m_yStart = base.gameObject.transform.position.y;
		m_rotations = base.gameObject.transform.rotation.eulerAngles;
	}

	protected virtual void Update()
	{
		m_time += Time.deltaTime;
		// With Interval 7 and m_time 10.5, phase is 3.5 / 7 = 0.5 and wave is cos(π) = -1. The
		// object then sits Amplitude below its start, tilted by -TiltDegrees times each axis
		// scale.
		float phase = m_time % Interval / Interval;
		float wave = Mathf.Cos(phase * Mathf.PI * 2f);
		float heightOffset = Amplitude * wave;
		base.gameObject.transform.position = new Vector3
		{
			x = base.gameObject.transform.position.x,
			z = base.gameObject.transform.position.z,
			y = m_yStart + heightOffset
		};
		base.gameObject.transform.rotation = Quaternion.Euler(m_rotations.x + TiltDegrees * AxisScaleX * wave, m_rotations.y + TiltDegrees * AxisScaleY * wave, m_rotations.z + TiltDegrees * AxisScaleZ * wave);
	}
}
