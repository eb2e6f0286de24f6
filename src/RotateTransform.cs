/*
 * Spins the object by m_Rotation degrees every m_Duration seconds, using scaled or unscaled time.
 * The default turns 360 degrees around Y each second.
 */
using UnityEngine;

public class RotateTransform : MonoBehaviour
{
	public Vector3 m_Rotation = new Vector3(0f, 360f, 0f);

	public float m_Duration = 1f;

	[SerializeField]
	private bool ignoreTimeScale;

	public bool IgnoreTimeScale
	{
		get
		{
			return this.ignoreTimeScale;
		}
		set
		{
			this.ignoreTimeScale = value;
		}
	}

	private void Update()
	{
		base.transform.rotation *= Quaternion.Euler(this.m_Rotation * (this.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) / this.m_Duration);
	}
}
