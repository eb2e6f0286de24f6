/*
 * Spins the object about the world up axis each frame, and, if enabled, flips the spin direction
 * whenever a random countdown, run in FixedUpdate, runs out.
 */
using UnityEngine;

namespace DynamicShadowProjector.Sample
{
	public class  Rotate : MonoBehaviour
	{
		public float m_rotateSpeed = 90f;
		public bool IgnoreTimeScale;
		private float dir = 1f;
		public bool RandomChangeDirection;
		public Vector2 TimeInterval;
		private float time;
		
		private void Awake()
		{
			time = GetRandomTime();
		}
		
		private void Update()
		{
			// Multiplying on the left turns about world up, not local up; at 90 degrees per second
			// and 0.02 seconds, each step turns 1.8 degrees.
			transform.rotation = Quaternion.AngleAxis(m_rotateSpeed*dir*((!IgnoreTimeScale)? Time.deltaTime : Time.unscaledDeltaTime), Vector3.up)*transform.rotation;
		}

		private void FixedUpdate()
		{
			if (RandomChangeDirection)
			{
				if (time > 0)
				{
					// Inside FixedUpdate, Time.deltaTime gives the fixed timestep.
					time -= Time.deltaTime;
				}
				else
				{
					dir *= -1f;
					time = GetRandomTime();
				}
			}
		}
		
		private float GetRandomTime()
		{
			return Random.Range(TimeInterval.x, TimeInterval.y);
		}
	}
}
