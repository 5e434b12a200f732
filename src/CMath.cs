/*
 * Static geometry and interpolation helpers built on Unity's Vector2 and Mathf.
 */
using UnityEngine;

public class CMath
{
	public const float SQRT_2 = 1.4142135f;
	public const int ANGLE_0 = 0;
	public const int ANGLE_90 = 90;
	public const int ANGLE_180 = 180;
	public const int ANGLE_270 = 270;

	/// <summary>
	/// Returns the squared distance from C to the nearest point of segment AB when it is within r,
	/// and -1 otherwise. Example: A(0,0), B(4,0), C(2,1) and r 2 give t 0.5 and D(2,0), and the
	/// method returns 1. A zero-length segment measures from A.
	/// </summary>
	public static float SegmentCircleCheck(Vector2 A, Vector2 B, Vector2 C, float r)
	{
		Vector2 AB = B - A;
		Vector2 AC = C - A;
		float ab2 = Vector2.Dot(AB, AB);
		if (ab2 == 0.0f)
		{
			float d2 = Vector2.Dot(AC, AC);
			if (d2 <= r * r)
				return d2;
		}
		else
		{
			float acd = Vector2.Dot(AB, AC);
			float t = Mathf.Clamp(acd / ab2, 0.0f, 1.0f);
			Vector2 D = A + t * AB;
			Vector2 CD = D - C;
			float d2 = Vector2.Dot(CD, CD);
			if (d2 <= r * r)
				return d2;
		}
		return -1.0f;
	}
	
	public static float Normalize(float a_value, float a_max)
	{
		return Mathf.Clamp(a_value / a_max, 0.0f, 1.0f);
	}
	
	public static float Interpolate(float a_time, float a_valueStart, float a_valueEnd)
	{
		return Mathf.Lerp(a_valueStart, a_valueEnd, a_time);
	}
	
	/// <summary>
	/// Maps the first half of time from start to middle and the second half from middle to end, and
	/// returns true in the second half. Example: time 0.75 becomes 0.5, halfway from middle to end.
	/// </summary>
	public static bool Interpolate(float a_time, float a_valueStart, float a_valueMiddle, float a_valueEnd, out float a_value)
	{
		bool swap = false;
		float valueFirst = a_valueStart;
		float valueSecond = a_valueMiddle;
		if (a_time >= 0.5f)
		{
			swap = true;
			a_time -= 0.5f;
			valueFirst = a_valueMiddle;
			valueSecond = a_valueEnd;
		}
		a_time *= 2.0f;
		a_value = Mathf.Lerp(valueFirst, valueSecond, a_time);
		return swap;
	}
	
	/// <summary>
	/// Splits time into a_periodCount equal periods, each running from start to end and back.
	/// Example: time 0.3 with 2 periods gives local time 0.6, which lands 20% of the way from end
	/// back to start.
	/// </summary>
	public static float Interpolate(float a_time, float a_valueStart, float a_valueEnd, int a_periodCount)
	{
		float subSegmentTime = 1.0f / a_periodCount;
		float subSegmentIndex = Mathf.Floor(a_time / subSegmentTime);
		float localTime = (a_time - subSegmentIndex * subSegmentTime) / subSegmentTime;
		float value;
		Interpolate(localTime, a_valueStart, a_valueEnd, a_valueStart, out value);
		return value;
	}
}
