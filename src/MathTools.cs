/*
 * Static math helpers for vectors, randomness, distance, visibility and frame-rate-independent
 * smoothing. Every ExponentialLerp and ExponentialSlerp overload derives the same blend factor
 * from a speed and the frame's delta time. Each one then either writes the blended value back
 * through ref or returns it. The float and angle variants fall back to the input when the blend
 * comes out NaN.
 */
using System;
using UnityEngine;

public static class MathTools
{
	/// <summary>
	/// Compares squared lengths to avoid a square root. For example, v=(3,4,0) with max 2 gives 25
	/// &gt; 4, so it returns (0.6,0.8,0)*2 = (1.2,1.6,0). A zero vector stays zero because its
	/// normalized form is zero.
	/// </summary>
	public static Vector3 ClampMagnitude(Vector3 v, float min, float max)
	{
		double sqrMagnitude = v.sqrMagnitude;
		if (sqrMagnitude > (double)max * (double)max)
		{
			return v.normalized * max;
		}
		if (sqrMagnitude < (double)min * (double)min)
		{
			return v.normalized * min;
		}
		return v;
	}

	public static bool RandomBool
	{
		get
		{
			// The int overload of Range excludes its upper bound, so 0 and 1 each come up with
			// equal odds.
			return UnityEngine.Random.Range(0, 2) == 0;
		}
	}

	public static bool RandomChance(float _chance)
	{
		// Rolls one of 101 steps from 0.00 to 1.00. A chance of 0.25 succeeds on 26 of them, and a
		// zero or negative chance never succeeds.
		float roll = UnityEngine.Random.Range(0, 101) / 100f;
		return _chance > 0f && roll <= Mathf.Clamp01(_chance);
	}

	public static float HeadingValue(Vector3 a, Vector3 b, Vector3 aForward)
	{
		Vector3 rhs = b - a;
		rhs.Normalize();
		return Vector3.Dot(rhs, aForward);
	}

	public static bool CheckDirectionAngle(Vector3 _a_Position, Vector3 _b_Position, Vector3 _a_Forward, float _angle)
	{
		_a_Position.y = 0f;
		_b_Position.y = 0f;
		_a_Forward.y = 0f;
		return Vector3.Angle(_b_Position - _a_Position, _a_Forward) <= _angle;
	}

	public static float Distance(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z).magnitude;
	}

	/// <summary>
	/// Zeroes the axes that are not named before taking the length.
	/// </summary>
	public static float Distance(Vector3 a, Vector3 b, MathTools.DistanceAxis axis)
	{
		Vector3 result = new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		switch (axis)
		{
		case MathTools.DistanceAxis.X:
			result.y = 0f;
			result.z = 0f;
			break;
		case MathTools.DistanceAxis.Y:
			result.z = 0f;
			result.x = 0f;
			break;
		case MathTools.DistanceAxis.Z:
			result.y = 0f;
			result.x = 0f;
			break;
		case MathTools.DistanceAxis.XY:
			result.z = 0f;
			break;
		case MathTools.DistanceAxis.XZ:
			result.y = 0f;
			break;
		case MathTools.DistanceAxis.YX:
			result.z = 0f;
			break;
		case MathTools.DistanceAxis.YZ:
			result.x = 0f;
			break;
		case MathTools.DistanceAxis.ZX:
			result.y = 0f;
			break;
		case MathTools.DistanceAxis.ZY:
			result.x = 0f;
			break;
		}
		return result.magnitude;
	}

	/// <summary>
	/// Returns 0 at _maxRange and 1 at _minRange, clamped to that span. For example, max 10, min 2
	/// and position 4 give (4-10)/(2-10) = 0.75.
	/// </summary>
	public static float MinMaxRangePercent(float _maxRange, float _minRange, float _currentRangePosition)
	{
		return Mathf.InverseLerp(_maxRange, _minRange, _currentRangePosition);
	}

	/// <summary>
	/// Tests only viewport x and y, which run from 0 to 1 across the view. radius widens that
	/// window in viewport units, so 0.1 accepts x from -0.1 to 1.1.
	/// </summary>
	public static bool InfiniteCameraCanSeePoint(Camera camera, Vector3 point, float radius = 0f)
	{
		Vector3 viewportPoint = camera.WorldToViewportPoint(point);
		return viewportPoint.x + radius > 0f && viewportPoint.x - radius < 1f && viewportPoint.y + radius > 0f && viewportPoint.y - radius < 1f;
	}

	/// <summary>
	/// Tests the renderer's world bounding box against the camera frustum, so objects hidden behind
	/// others can still count as visible.
	/// </summary>
	public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
	{
		return GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(camera), renderer.bounds);
	}

	public static bool IsVisibleFrom(this Collider col, Camera camera)
	{
		return GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(camera), col.bounds);
	}

	public static bool NearZeroVector(this Vector3 v)
	{
		// True when the squared length is below 1e-7, which means a length below about 0.000316.
		return MathTools.FuzzyEqual(v.sqrMagnitude, 0f, 1E-07f);
	}

	public static Vector3 SetY(this Vector3 v, float y)
	{
		v.y = y;
		return v;
	}

	public static bool FuzzyEqual(float a, float b, float epsilon)
	{
		return Mathf.Abs(a - b) < epsilon;
	}

	public static bool Vector3NanCheck(this Vector3 _v)
	{
		return float.IsNaN(_v.x) || float.IsNaN(_v.y) || float.IsNaN(_v.z) || float.IsInfinity(_v.x) || float.IsInfinity(_v.y) || float.IsInfinity(_v.z);
	}

	public static Vector3 ConvertToVector3XZ(this Vector2 _v, float _y = 0f)
	{
		return new Vector3(_v.x, _y, _v.y);
	}

	public static void ExponentialLerp(ref Color _color, Color _to, float _speed, bool _isIndependentUpdate = false)
	{
		// The blend factor is t = 1 - (1 - speed/60)^(dt*60). At speed 20, one 60 fps frame gives
		// 1/3, and one 30 fps frame gives 1 - (2/3)^2 = 5/9, so equal time closes an equal share
		// of the gap. A speed of 0 makes t NaN (0/0).
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		Color color = Color.Lerp(_color, _to, t);
		_color = color;
	}

	public static void ExponentialLerp(ref float _float, float _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		float lerped = Mathf.Lerp(_float, _to, t);
		// A NaN blend leaves the value unchanged instead of writing NaN.
		_float = (!float.IsNaN(lerped) ? lerped : _float);
	}

	public static void ExponentialLerp(ref Vector3 _vector3, Vector3 _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		_vector3 = Vector3.Lerp(_vector3, _to, t);
	}

	public static void ExponentialLerp(ref Vector2 _vector2, Vector2 _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		_vector2 = Vector2.Lerp(_vector2, _to, t);
	}

	public static void ExponentialLerp(ref Quaternion _quaternion, Quaternion _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		_quaternion = Quaternion.Lerp(_quaternion, _to, t);
	}

	public static void ExponentialSlerp(ref Vector3 _vector3, Vector3 _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		_vector3 = Vector3.Slerp(_vector3, _to, t);
	}

	public static void ExponentialSlerp(ref Vector2 _vector2, Vector2 _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		_vector2 = Vector3.Slerp(_vector2, _to, t);
	}

	public static void ExponentialSlerp(ref Quaternion _quaternion, Quaternion _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		_quaternion = Quaternion.Slerp(_quaternion, _to, t);
	}

	public static Color ExponentialLerp(Color _color, Color _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		return Color.Lerp(_color, _to, t);
	}

	public static float ExponentialLerp(float _float, float _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		float lerped = Mathf.Lerp(_float, _to, t);
		if (float.IsNaN(lerped))
		{
			return _float;
		}
		return lerped;
	}

	public static float ExponentialLerpAngle(float _float, float _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		// LerpAngle takes the shorter way around the circle, so 350 toward 10 passes through 360.
		float lerped = Mathf.LerpAngle(_float, _to, t);
		if (float.IsNaN(lerped))
		{
			return _float;
		}
		return lerped;
	}

	public static Vector3 ExponentialLerp(Vector3 _vector3, Vector3 _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		return Vector3.Lerp(_vector3, _to, t);
	}

	public static Vector2 ExponentialLerp(Vector2 _vector2, Vector2 _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		return Vector2.Lerp(_vector2, _to, t);
	}

	public static Quaternion ExponentialLerp(Quaternion _quaternion, Quaternion _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		return Quaternion.Lerp(_quaternion, _to, t);
	}

	public static Vector3 ExponentialSlerp(Vector3 _vector3, Vector3 _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		return Vector3.Slerp(_vector3, _to, t);
	}

	public static Vector2 ExponentialSlerp(Vector2 _vector2, Vector2 _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		return Vector3.Slerp(_vector2, _to, t);
	}

	public static Quaternion ExponentialSlerp(Quaternion _quaternion, Quaternion _to, float _speed, bool _isIndependentUpdate = false)
	{
		float t = 1f - Mathf.Pow(1f - _speed * _speed / (_speed * 60f), (_isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * 60f);
		return Quaternion.Slerp(_quaternion, _to, t);
	}

	/// <summary>
	/// These are the axes Distance keeps. YX, ZX and ZY measure the same as XY, XZ and YZ.
	/// </summary>
	public enum DistanceAxis
	{
		X,
		Y,
		Z,
		XY,
		XZ,
		YX,
		YZ,
		ZX,
		ZY
	}
}
