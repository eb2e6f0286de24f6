using UnityEngine;

/// <summary>
/// Each frame copies only the enabled axes of the target's world position; disabled axes keep this
/// object's own value.
/// </summary>
public class AlignPosition : MonoBehaviour {
	#region Variables

	public Transform target;
	public bool AlignX = true, AlignY = true, AlignZ = true;
	Transform thisTransform;

	#endregion
	void Awake() { thisTransform = this.transform; }

	void Update() {
		Vector3 pos = thisTransform.position;
		Vector3 targetPos = target.position;

		if (AlignX) { pos.x = targetPos.x; }
		if (AlignY) { pos.y = targetPos.y; }
		if (AlignZ) { pos.z = targetPos.z; }

		thisTransform.position = pos;
	}
}
