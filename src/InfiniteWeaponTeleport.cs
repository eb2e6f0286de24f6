/*
 * Moves the registered infinite weapon pickup to this object's position and rotation and parents
 * it to the current room, but only while it is marked as dropped.
 */
using UnityEngine;

public class InfiniteWeaponTeleport : MonoBehaviour
{
	public void TeleportWeapon()
	{
		if (MasterManager.Scene.InfiniteWeaponDropped)
		{
			MasterManager.Scene.InfiniteWeaponPickup.transform.parent = MasterManager.Scene.CurrentRoom.transform;
			MasterManager.Scene.InfiniteWeaponPickup.transform.position = base.transform.position;
			MasterManager.Scene.InfiniteWeaponPickup.transform.rotation = base.transform.rotation;
		}
	}
}
