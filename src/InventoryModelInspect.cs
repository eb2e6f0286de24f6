/*
 * Keeps an inventory model active only while Showing is set and the player's model inspect canvas
 * is enabled. Awake records the starting local rotation and hides the model.
 */
using MireZo;
using UnityEngine;

public class InventoryModelInspect : MonoBehaviour
{
	public GameObject Model;

	public Renderer[] Renderers;

	public bool Showing;

	[HideInInspector]
	public Vector3 InitRotation;

	[Space]
	[Header("Interactions")]
	public bool IsAContainer;

	public bool LockedContainer;

	public Animator containerAnimator;

	[Tooltip("Forward to Camera")]
	public Transform interactionTransform;

	public string containerOpenAnimationName;

	public float containerOpenAnimationTime;

	public AudioObject containerOpenSnd;

	public string OpenLocalizationKey;

	private void Awake()
	{
		InitRotation = base.transform.localEulerAngles;
		Showing = false;
		Model.SetActive(value: false);
	}

	private void Update()
	{
		// SetActive is called only when the model's state differs from the wanted one.
		if ((Model.activeSelf && (!Showing || !MasterManager.Scene.Player.PlayerInventory.ModelInspectCanvas.enabled)) || (!Model.activeSelf && Showing && MasterManager.Scene.Player.PlayerInventory.ModelInspectCanvas.enabled))
		{
			Model.SetActive(Showing && MasterManager.Scene.Player.PlayerInventory.ModelInspectCanvas.enabled);
		}
	}
}
