/*
 * Fades a set of renderers to half transparency for as long as Hide(true) keeps being called, and
 * shows or hides a list of pickup visuals based on that fade and on which side of ForwardRef the
 * camera is. Hide starts a DOTween tween with this component as its id, and the tween drives
 * Transparency. Its setter writes the value into one MaterialPropertyBlock and assigns that block
 * to every renderer. Each Hide call refills a 0.1 s timer, and FixedUpdate fades back to opaque
 * once the timer runs out, so callers must repeat Hide(true) to keep the fade.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CameraObstacle : MonoBehaviour
{
    public Renderer[] RenderersToHide;
    bool hidden;
    /// <summary>
    /// Holds the last value written, so the tween getter starts from the current fade rather than a
    /// fixed value.
    /// </summary>
    float transparency;
    public float Transparency
    {
        get { return transparency; }
        set { UpdateTransparencyMaterial(value); }
    }
    /// <summary>
    /// Created in Awake, so Hide and Transparency can only be used after Awake has run.
    /// </summary>
    MaterialPropertyBlock materialPropertyBlock;
    float resetTimer;
	[Space]
	[Header("Needed For Culling Pickups")]
	public Transform ForwardRef;
	bool checkForPickupsCull;
	[HideInInspector]
	public bool CullPickups;
	[HideInInspector]
	public List<PickableObject> PickupsToCull;
	bool pickupsHidden;
	[HideInInspector]
	public InteractionsController PickupsController;

    void UpdateTransparencyMaterial(float _value)
    {
        transparency = _value;

        materialPropertyBlock.SetFloat(MasterManager.TransparencyShaderID, transparency);

        for (int i = 0; i < RenderersToHide.Length; i++)
        {
            RenderersToHide[i].SetPropertyBlock(materialPropertyBlock);
        }
    }

    void Awake()
    {
        if (RenderersToHide.Length == 0)
        {
            Debug.LogError("CameraObstacle needs a renderer to be hidden", gameObject);
        }

        materialPropertyBlock = new MaterialPropertyBlock();
        transparency = 1f;
		// PickupsCulling reads ForwardRef's direction and position, so per-frame culling is
		// enabled only when ForwardRef is assigned.
		checkForPickupsCull = ForwardRef != null;
    }

    private void FixedUpdate()
    {
        if (hidden)
        {
            if (resetTimer > 0)
            {
                resetTimer -= Time.deltaTime;
            }
            else
            {
                Hide(false);
            }
        }
    }

    public void Hide(bool _hide)
    {
        // The timer is refilled even when the state is unchanged, which is what lets repeated
        // Hide(true) calls hold the fade.
        resetTimer = 0.1f;
        if (hidden == _hide)
        {
            return;
        }

        hidden = _hide;

        // Killing without completing leaves Transparency where the old tween stopped, so the new
        // tween starts from there. Example: Hide(true) tweens from 1 to 0.5 over 0.2 s.
        DOTween.Kill(this, false);
        DOTween.To(() => Transparency, x => Transparency = x, (_hide ? 0.5f : 1f), 0.2f).SetId(this);
    }

    void Update()
    {
        if (hidden)
        {
            if (MasterManager.Scene.Player.UsingCameraAnchor)
            {
                // While a camera anchor is in use, the renderers snap straight back to opaque with
                // no tween.
                DOTween.Kill(this, false);
                Transparency = 1f;
                hidden = false;
                resetTimer = 0f;
            }
        }
		if (!checkForPickupsCull) return;
		PickupsCulling();
    }
	public void PickupsCulling(bool _firstTime = false)
	{
		// Pickups start out marked hidden as soon as any fade has begun, meaning transparency
		// below 0.99.
		bool toggle = false;
		if (transparency < 0.99f)
		{
			toggle = true;
		}
		if (CullPickups)
		{
			Vector3 forwardDirection = ForwardRef.forward;
			Vector3 forwardReference = ForwardRef.position;
			Vector3 playerPosition = MasterManager.Scene.Player.GameCamera.ThisTransform.position;
			// Only a dominant axis (component beyond ±0.5) is tested. If the camera is past
			// ForwardRef along it, the pickups stay shown. Example: forward (0,0,1), ref z 10,
			// camera z 12 gives false. A mostly vertical forward matches no branch.
			if (forwardDirection.z > 0.5f)
			{
				if (playerPosition.z > forwardReference.z)
				{
					toggle = false;
				}
			}
			else if (forwardDirection.z < -0.5f)
			{
				if (playerPosition.z < forwardReference.z)
				{
					toggle = false;
				}
			}
			else if (forwardDirection.x > 0.5f)
			{
				if (playerPosition.x > forwardReference.x)
				{
					toggle = false;
				}
			}
			else if (forwardDirection.x < -0.5f)
			{
				if (playerPosition.x < forwardReference.x)
				{
					toggle = false;
				}
			}
		}
		// An inactive PickupsController forces the pickups hidden, whatever the camera side.
		if (CullPickups && !PickupsController.Active)
		{
			toggle = true;
		}
		// _firstTime writes the visuals even when the stored state already matches.
		if (pickupsHidden != toggle || _firstTime)
		{
			pickupsHidden = toggle;
			if (CullPickups)
			{
				for (int i = 0; i < PickupsToCull.Count; i++)
				{
					PickupsToCull[i].Visual.SetActive(!pickupsHidden);
				}
			}
		}
	}
}
