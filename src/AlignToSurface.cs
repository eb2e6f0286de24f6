using DG.Tweening;
using UnityEngine;

public class AlignToSurface : MonoBehaviour {
	#region Variables

	public Transform origin;
	public LayerMask groundMask;
	public float offsetY = 0.005f;
	public bool OnUpdate = true;

	[Space]
	public bool RandomChildRotation = false;
	public Transform ChildTrf;
	public MeshRenderer ChildRnd;

	RaycastHit hitC;
	Vector3 orgPos;
	Quaternion orgRotation;
	#endregion

	void Awake() {
		orgPos = transform.localPosition;
		orgRotation = transform.localRotation;
	}

	void Update() {
		if (!OnUpdate) { return; }
		Align();
	}

	public void Align() {
		// Casts from one unit above the origin down for 3 units, so ground up to 2 units below the
		// origin is found; triggers are ignored.
		if (Physics.Raycast(origin.position + Vector3.up, Vector3.down, out hitC, 3.0f, groundMask, QueryTriggerInteraction.Ignore)) {
			Vector3 normal = hitC.normal;
			// Rotates from the current up to the hit normal and applies it on top of the current
			// rotation, keeping the heading around the normal.
			Quaternion targetRotation = Quaternion.FromToRotation(transform.up, normal) * transform.rotation;
			transform.rotation = targetRotation;
			transform.position = hitC.point + offsetY * Vector3.up;
		} else {
			// With no ground hit, an updating object returns to its start pose, while a one-off
			// alignment is pushed 100 units down, out of view.
			if (OnUpdate) {
				transform.localPosition = orgPos;
				transform.localRotation = orgRotation;
			} else {
				transform.localPosition = orgPos + (Vector3.down * 100.0f);
				transform.localRotation = orgRotation;
			}
		}
	}
	private void OnEnable() {
		// Aligning on enable lets pooled or reused objects snap to the ground before the random
		// spin is applied.
		Align();
		if (RandomChildRotation) {
			var euAngles = ChildTrf.localEulerAngles;
			euAngles.y = Random.Range(-360f, 360f);
			ChildTrf.localEulerAngles = euAngles;
			ChildRnd.enabled = true;
		}
	}


}
