/*
 * Picks and spawns one bonus pickup at this transform. SelectItem chooses ammo or a healing item
 * from scene-wide flags and records its choice back into those flags. SpawnExtraItem then
 * instantiates the chosen prefab in the current room with the computed quantity, and it depends on
 * SelectItem running first to set itemData and quantity.
 */
using UnityEngine;

public class RandomExtraItem : MonoBehaviour
{
    public ItemObject HandgunAmmo, ShotgunAmmo, RevolverAmmo, FlaregunAmmo;
    public ItemObject Medkit, Bandage;
    private int quantity = -1;

    private ItemObject itemData;

    private void SelectItem()
    {
        // Ammo is chosen on a coin flip, or always once MedkitByBoss is set.
        var ammo = MathTools.RandomBool || MasterManager.Scene.MedkitByBoss;
        if (ammo)
        {
            var itemsList = new System.Collections.Generic.List<ItemObject>();
            if (MasterManager.Scene.HandgunInRun && !MasterManager.Scene.HandgunAmmoByBoss)
            {
                itemsList.Add(HandgunAmmo);
            }
            if (MasterManager.Scene.ShotgunInRun && !MasterManager.Scene.ShotgunAmmoByBoss)
            {
                itemsList.Add(ShotgunAmmo);
            }
            if (MasterManager.Scene.FlaregunInRun && !MasterManager.Scene.FlaregunAmmoByBoss)
            {
                itemsList.Add(FlaregunAmmo);
            }
            // When no listed weapon is left without a boss ammo drop, Bandage is used, and the
            // ConsumableObject cast below must hold for it too.
            if (itemsList.Count == 0)
                itemsList.Add(Bandage);
            var handGunIndex = Random.Range(0, itemsList.Count);
            itemData = itemsList[handGunIndex];

            quantity = ((ConsumableObject)itemData).MaxQuantity;
            // Gives half the item's maximum stack, rounded to the nearest integer: a maximum of 12
            // yields 6. Flare ammo is then forced to 1.
            quantity = Mathf.RoundToInt(((ConsumableObject)itemData).MaxQuantity / 2f);

            if (itemData == FlaregunAmmo)
            {
                quantity = 1;
            }

            if (itemData == ShotgunAmmo)
            {
                MasterManager.Scene.ShotgunAmmoByBoss = true;
            }

            if (itemData == HandgunAmmo)
            {
                MasterManager.Scene.HandgunAmmoByBoss = true;
            }

            if (itemData == RevolverAmmo)
                MasterManager.Scene.RevolverAmmoByBoss = true;

            if (itemData == FlaregunAmmo)
            {
                MasterManager.Scene.FlaregunAmmoByBoss = true;
            }
        }
        else
        {
            var gunPowders = new System.Collections.Generic.List<ItemObject>();

            // A medkit is offered only if neither medkit flag is set, otherwise a bandage. The
            // list always holds one entry, so the random index is 0.
            if (!MasterManager.Scene.MedkitByBoss && !MasterManager.Scene.MedkitByMissingOne)
                gunPowders.Add(Medkit);
            else
                gunPowders.Add(Bandage);

            var index = Random.Range(0, gunPowders.Count);
            itemData = gunPowders[index];
            quantity = 1;
            MasterManager.Scene.MedkitByBoss = true;
        }
    }

    public void SpawnExtraItem()
    {
        SelectItem();
        var itemInstance = Instantiate(itemData.Prefab, transform.position, transform.rotation).GetComponent<PickableObject>();
        itemInstance.Room = MasterManager.Scene.CurrentRoom;
        itemInstance.Quantity = quantity;
    }
}
