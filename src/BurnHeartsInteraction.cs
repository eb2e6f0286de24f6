using UnityEngine;
using UnityEngine.Events;

public class BurnHeartsInteraction : MonoBehaviour {

	public ItemObject ObjectData;
	[Space]
	public UnityEvent OnBurn;

	public void Interact() {
		int heartCount = 0;
		// Removal shifts the list, so i is stepped back to recheck the slot that moved down.
		for (int i = 0; i < MasterManager.Scene.Player.Inventory.Count; i++) {
			if (MasterManager.Scene.Player.Inventory[i].ItemData == ObjectData) {
				MasterManager.ItemInstance item = MasterManager.Scene.Player.Inventory[i];
				heartCount += item.Quantity;
				MasterManager.Scene.Player.PlayerInventory.RemoveItemFromInventory(item, _ignoreQuantity: true);
				i--;
			}
		}

		if (heartCount > 0) {
			// Each heart lowers fear by 15, for example 3 hearts give -45.
			MasterManager.Scene.Player.SetFear(-MasterManager.HEART_FEAR_DECREASE_AMOUNT * heartCount, _additive: true, _playGlitchSequence: true, _playFearAnim: true);
			OnBurn?.Invoke();
		}
	}
}
