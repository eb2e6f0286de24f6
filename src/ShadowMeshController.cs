/*
 * Fades a shadow mesh in and out by scaling this transform between zero and its original local
 * scale. ShowShadow sets the target, and Update eases shadowSize toward 1 or 0 using EaseCurve
 * sampled over EaseDuration seconds. The renderer is enabled while animating and disabled once
 * fully shrunk. ToggleShadow skips the animation and snaps straight to the final state.
 */
using UnityEngine;

public class ShadowMeshController : MonoBehaviour
{
	// ---------------------------Simple shadow controller-------------------------

	#region Variables
	private Transform thisTransform;
	private float shadowSize;
	private float EaseDuration = 1.2f;
	private float animationEasePosition;
	public AnimationCurve EaseCurve;
	public bool ShowShadow = true;
	public MeshRenderer Shadow;
	Vector3 shadowLocalSize;
	bool updatingShadow = false;
	#endregion

	#region Unity methods
	private void Awake()
	{
		thisTransform = transform;
		// The starting state follows whether the renderer is enabled at Awake.
		shadowSize = Shadow.enabled ? 1f : 0f;
		ShowShadow = Shadow.enabled;
		shadowLocalSize = thisTransform.localScale;
	}

	void Update()
	{
		if (ShowShadow)
		{
			if (shadowSize < 1f)
			{
				updatingShadow = true;
				animationEasePosition += Time.deltaTime;
				// Each frame lerps from the current size toward 1 by the curve value at
				// elapsed/1.2 s, so the approach compounds frame on frame; the timer resets once
				// the size reaches 1.
				shadowSize = Mathf.Lerp(shadowSize, 1f, EaseCurve.Evaluate(animationEasePosition / EaseDuration));
				if (Shadow.enabled == false) Shadow.enabled = true;
			}
			else
			{
				shadowSize = 1f;
				animationEasePosition = 0f;
				if (updatingShadow && Shadow.enabled == false) Shadow.enabled = true;
				updatingShadow = false;
			}
			if (updatingShadow)
			{
				// The scale is written only while a transition is under way.
				thisTransform.localScale = shadowLocalSize * Mathf.Clamp01(shadowSize);
			}
		}
		else
		{
			if (shadowSize > 0f)
			{
				updatingShadow = true;
				animationEasePosition += Time.deltaTime;
				shadowSize = Mathf.Lerp(shadowSize, 0f, EaseCurve.Evaluate(animationEasePosition / EaseDuration));
				if (Shadow.enabled == false) Shadow.enabled = true;
			}
			else
			{
				shadowSize = 0f;
				animationEasePosition = 0f;
				// The renderer is switched off only at the end of a shrink that actually ran, not
				// on idle frames.
				if (updatingShadow && Shadow.enabled) Shadow.enabled = false;
				updatingShadow = false;
			}
			if (updatingShadow)
			{
				thisTransform.localScale = shadowLocalSize * Mathf.Clamp01(shadowSize);
			}
		}
	}
	#endregion

	public void ToggleShadow(bool _toggle)
	{
		shadowSize = _toggle ? 1f : 0f;
		ShowShadow = _toggle;
		// Snaps with no easing and leaves animationEasePosition as it is.
		thisTransform.localScale = shadowLocalSize * Mathf.Clamp01(shadowSize);
		Shadow.enabled = _toggle;
	}
}
