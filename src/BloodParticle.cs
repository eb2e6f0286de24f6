using UnityEngine;


/// <summary>
/// Pooled blood effect: Activate picks a variation and target, Deactivate stops it, and the pool
/// uses DeactivateTime and ActiveTimer.
/// </summary>
public class BloodParticle : MonoBehaviour, IPoolEntity {
    #region Variables
	private Transform pointToFollow;
	public Vector3 localOffset;

	[SerializeField] Transform childTrf;
	[SerializeField] ParticleSystem[] parVariations;

	ParticleSystem par;
	Vector3 localPos;
	bool followPoint = true;

	public Transform PointToFollow {
		get { return pointToFollow; }
		set {
			// Setting the target snaps the effect to it at once, so the first frame is not drawn
			// at the old pooled position.
			pointToFollow = value;
			StaticUpdate();
		}
	}
	GameObject go;
	Transform thisTransform;
	#endregion
	void Awake() {
		localPos = childTrf.localPosition;
		go = gameObject;
		thisTransform = transform;
	}
	void LateUpdate() {
		if (init) {
			if (par.isStopped == false && par.isPlaying) {
				if (pointToFollow != null) {
					// When followPoint is false the effect stays where it spawned, though the
					// child offset is still applied.
					if (followPoint) {
						transform.position = pointToFollow.position;
					}
					childTrf.localPosition = localPos + localOffset;
				}
			}
		}
	}

	void StaticUpdate() {
		if (init) {
			if (par.isStopped == false && par.isPlaying) {
				if (pointToFollow != null) {
					transform.position = pointToFollow.position;
					childTrf.localPosition = localPos + localOffset;
				}
			}
		}
	}

	public void Deactivate() {
		if (init) {
			par.Stop();
			init = false;
		}
	}

	public void Activate(params object[] parameters) {
		init = true;
		// parameters are: 0 target Transform, 1 direction Vector3, 2 follow bool, 3 variation
		// index int. An index below 3 picks at random from all but the last entry; for example
		// with 4 variations Range(0, 3) gives 0, 1 or 2.
		par = (int)parameters[3] < 3 ? parVariations[Random.Range(0, parVariations.Length - 1)] : parVariations[(int)parameters[3]];
		childTrf = par.transform;
		par.Play();
		// par must be playing before PointToFollow is set, because StaticUpdate only snaps a
		// playing effect.
		PointToFollow = (Transform)parameters[0];
		// Faces against the given direction.
		transform.forward = -(Vector3)parameters[1];
		followPoint = (bool)parameters[2];
	}

	public GameObject GO { get { return go; } }
	public Transform Trf { get { return thisTransform; } }
	public float DeactivateTime { get { return 1.0f; } }

	float entityTimer;
	public float ActiveTimer { get { return entityTimer; } set { entityTimer = value; } }
	public System.Type EntityType() {
		return typeof(BloodParticle);
	}

	bool init = false;
}
