/*
 * Shows the pickup only when no item in the player's inventory has ItemData equal to itemToCheck.
 * A null pickup makes CheckWeapon do nothing.
 */
using UnityEngine;

public class WeaponCheckSpawner : MonoBehaviour
{
	public GameObject pickup;

	public ItemObject itemToCheck;

	public void CheckWeapon()
	{
		if (this.pickup != null)
		{
			bool active = true;
			for (int i = 0; i < MasterManager.Scene.Player.Inventory.Count; i++)
			{
				if (MasterManager.Scene.Player.Inventory[i].ItemData == this.itemToCheck)
				{
					active = false;
					break;
				}
			}
			this.pickup.SetActive(active);
		}
	}
}
