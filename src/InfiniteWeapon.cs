/*
 * Registers this pickup with the scene as the dropped infinite weapon. It clears the dropped flag
 * when the object is destroyed or deactivated, except while the application is quitting.
 */
using UnityEngine;

public class InfiniteWeapon : MonoBehaviour
{
	private bool quitting;

	private void Start()
	{
		MasterManager.Scene.InfiniteWeaponDropped = true;
		MasterManager.Scene.InfiniteWeaponPickup = base.gameObject;
	}

	private void OnApplicationQuit()
	{
		this.quitting = true;
	}

	private void OnDestroy()
	{
		if (!this.quitting)
		{
			MasterManager.Scene.InfiniteWeaponDropped = false;
		}
	}

	private void OnDisable()
	{
		if (!base.gameObject.activeSelf)
		{
			MasterManager.Scene.InfiniteWeaponDropped = false;
		}
	}
}
