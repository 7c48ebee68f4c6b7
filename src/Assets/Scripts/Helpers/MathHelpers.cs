/*
 * Angle stepping and rotation about the vertical axis, in degrees.
 */
using UnityEngine;

public static class MathHelpers
{
	/// <summary>
	/// Steps startAngle toward targetAngle by speed times deltaTime without overshooting, taking
	/// the short way round; 350 toward 10 shifts the target to 370, so results can leave 0..360.
	/// </summary>
	public static float RotateTowards(float startAngle, float targetAngle, float speed, float deltaTime)
	{
		if (targetAngle - startAngle > 180.0f)
		{
			targetAngle -= 360.0f;
		}
		else if (targetAngle - startAngle < -180.0f)
		{
			targetAngle += 360.0f;
		}

		if (startAngle < targetAngle)
		{
			startAngle += deltaTime * speed;
			startAngle = Mathf.Min(startAngle, targetAngle);
		}

		if (startAngle > targetAngle)
		{
			startAngle -= deltaTime * speed;
			startAngle = Mathf.Max(startAngle, targetAngle);
		}

		return startAngle;
	}

	/// <summary>
	/// Rotates in the XZ plane and leaves y unchanged; (1,0,0) rotated by 90 gives (0,0,1).
	/// </summary>
	public static Vector3 Rotate(Vector3 v, float angleInDegrees)
	{
		float angleInRad = Mathf.Deg2Rad * angleInDegrees;
		float sinAngle = Mathf.Sin(angleInRad);
		float cosAngle = Mathf.Cos(angleInRad);

		return new Vector3(
			v.x * cosAngle - v.z * sinAngle,
			v.y,
			v.z * cosAngle + v.x * sinAngle
			);
	}

	public static void Rotate(ref Vector3 v, float angleInDegrees)
	{
		float angleInRad = Mathf.Deg2Rad * angleInDegrees;
		float sinAngle = Mathf.Sin(angleInRad);
		float cosAngle = Mathf.Cos(angleInRad);

		// x and z are saved first because v.x is overwritten before z is computed.
		float x1 = v.x;
		float z1 = v.z;

		v.x = x1 * cosAngle - z1 * sinAngle;
		v.z = z1 * cosAngle + x1 * sinAngle;
	}
}
