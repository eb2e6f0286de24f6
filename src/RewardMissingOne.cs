/*
 * Turns a spawned missing one into a reward giver. On OnSpawn it draws three dialog keys and a
 * reward item with a quantity, once per instance record, and stores them on the record. It then
 * spawns the item 10 units below itself, faces the player and wires the interaction, pickup and
 * cinematic events. About a second after it starts updating, it opens the interaction by itself.
 * The first talk plays the rescued and before-giving lines, then hands the item over; later talks
 * play only the after-giving line. Flags on MasterManager.Scene limit each reward kind per run.
 */
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;
using DG.Tweening;
using MireZo;

public class RewardMissingOne : MonoBehaviour
{
    public MissingOneBehaviour Behaviour;
    public Animator Anim;
    public MLPASAnimatorSFXController SFXController;
    public InteractableObject Interaction;
    public ItemObject HandgunAmmo;
    public ItemObject ShotgunAmmo;
    public ItemObject RevolverAmmo;
    public ItemObject FlaregunAmmo;
    public ItemObject Medkit;
    public ItemObject Pills;
    public ItemObject Bandage;
    private ItemObject itemData;

    private bool itemDropped;
    public Cinematic Cinematic;
    [Space]
    public string DialogRescuedKey;
    public string DialogBeforeGivingItemKey;
    public string DialogAfterGivingItemKey;
    private int quantity = -1;
    private float timer = 1;
    private Vector3 orgForward;
    private PickableObject Item;
    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime reads as the fixed step, so timer spends about one
    /// second. The interact flag then lets the automatic interaction start once.
    /// </summary>
    private void FixedUpdate()
    {
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            return;
        }

        if (!interact)
        {
            MasterManager.Scene.Player.SetStopTime(0, true, true, true);
            Interaction.Interact();
            interact = true;
        }
    }
    public void Awake()
    {
        // Instantiate runs Awake at once for an active object, so these subscriptions exist before
        // Spawn raises OnSpawn.
        Behaviour.OnSpawn += OnSpawn;
        Behaviour.OnDisabled += DropItem;
        SFXController.RegisterCustomMethod(GiveItemEvent);
    }
    private void DropItem()
    {
        // On disable, an item that CheckForItem has not already dropped is moved from 10 units
        // below to where the missing one stands.
        if (itemDropped) return;
        if (Item != null)
        {
            Item.transform.position = this.transform.position;
            Item.transform.rotation = this.transform.rotation;
        }
    }
    private void DropAmmo()
    {
        if (itemDropped) return;
        if (Item != null)
        {
            // Leftover ammo is placed one unit below the player's position, not at the missing
            // one.
            Item.transform.position = MasterManager.Scene.Player.ThisTransform.position + Vector3.down;
            Item.transform.rotation = this.transform.rotation;
        }
    }
    private void SelectItem()
    {
        // Ammo is picked with a 30% chance, or always once both a medkit and pills have come from
        // missing ones this run.
        if ((MathTools.RandomChance(0.3f) || (MasterManager.Scene.MedkitByMissingOne && MasterManager.Scene.PillsByMissingOne)))
        {
            //Get random ammo
            List<ItemObject> possibleItems = new List<ItemObject>();
            if (MasterManager.Scene.HandgunInRun && MasterManager.Scene.HandgunAmmoByMissingOne == false) possibleItems.Add(HandgunAmmo);
            if (MasterManager.Scene.ShotgunInRun && MasterManager.Scene.ShotgunAmmoByMissingOne == false) possibleItems.Add(ShotgunAmmo);
            if (MasterManager.Scene.RevolverInRun && MasterManager.Scene.RevolverAmmoByMissingOne == false) possibleItems.Add(RevolverAmmo);
            if (MasterManager.Scene.FlaregunInRun && MasterManager.Scene.FlaregunAmmoByMissingOne == false) possibleItems.Add(FlaregunAmmo);
            if (possibleItems.Count == 0) possibleItems.Add(Bandage); //If no ammo can be given, a bandage will be given
            int id = UnityEngine.Random.Range(0, possibleItems.Count);
            itemData = possibleItems[id];
            // Quantities: most ammo gets MaxQuantity and flares get 1. Shotgun and revolver get
            // half, rounded by Mathf.RoundToInt: MaxQuantity 8 gives 4, and 5 gives 2 because 2.5
            // rounds to the even 2.
            quantity = (itemData as ConsumableObject).MaxQuantity;
            if (itemData == FlaregunAmmo) quantity = 1;
            if (itemData == ShotgunAmmo || itemData == RevolverAmmo) quantity = Mathf.RoundToInt((itemData as ConsumableObject).MaxQuantity / 2f);

            // Setting the flag keeps this ammo type out of later missing ones' lists for the rest
            // of the run.
            if (itemData == ShotgunAmmo) MasterManager.Scene.ShotgunAmmoByMissingOne = true;
            if (itemData == HandgunAmmo) MasterManager.Scene.HandgunAmmoByMissingOne = true;
            if (itemData == RevolverAmmo) MasterManager.Scene.RevolverAmmoByMissingOne = true;
            if (itemData == FlaregunAmmo) { MasterManager.Scene.FlaregunAmmoByMissingOne = true; }
        }
        else
        {
            //Get random healing item
            List<ItemObject> possibleItems = new List<ItemObject>();
            if (!MasterManager.Scene.PillsByMissingOne) possibleItems.Add(Pills);
            // Counts the medkits currently in the inventory; they are added to the run counter
            // only for this check.
            int heldMedkits = 0;
            for (int i = 0; i < MasterManager.Scene.Player.Inventory.Count; i++)
            {
                if (MasterManager.Scene.Player.Inventory[i].ItemData == Medkit) heldMedkits++;
            }
            // If pills were already given and no medkit is allowed, a bandage is given instead.
            if (!MasterManager.Scene.MedkitByMissingOne && MasterManager.Scene.PlayerMedkitsGrabbed + heldMedkits < 2) possibleItems.Add(Medkit);
            if (possibleItems.Count == 0) possibleItems.Add(Bandage);
            int id = UnityEngine.Random.Range(0, possibleItems.Count);
            itemData = possibleItems[id];
            quantity = 1;
            if (itemData == Pills) MasterManager.Scene.PillsByMissingOne = true;
            // A medkit given here also counts as grabbed, so later checks include it.
            if (itemData == Medkit) { MasterManager.Scene.MedkitByMissingOne = true; MasterManager.Scene.PlayerMedkitsGrabbed++; }
        }
    }
    /// <summary>
    /// Picks suffix 1 to 3 for the given key, skipping keys already used this run. If all three are
    /// used, any of them may be reused. The chosen key replaces the field, so it must run once per
    /// instance.
    /// </summary>
    private void GetRandomDialog(int _dialogID)
    {
        if (_dialogID == 0)
        {
            //Rescued
            string dialogKey = DialogRescuedKey;
            int randomDialog = -1;
            bool allUsed = AllDialogsUsed(DialogRescuedKey);
            // Random.Range(0, 3) yields 0 to 2, so the suffix is 1 to 3, and the randomDialog
            // terms of the loop condition are always false and true respectively. The loop redraws
            // only while the key is used and an unused one remains: with X1 and X3 used, it ends
            // on X2.
            do
            {
                randomDialog = UnityEngine.Random.Range(0, 3);
                dialogKey = DialogRescuedKey + (randomDialog + 1).ToString();
            }
            while ((randomDialog < 3 && !allUsed && MasterManager.Scene.MissingOnesDialogsUsed.Contains(dialogKey)) || randomDialog == -1);

            // The key is added even when it is reused after all three were taken.
            MasterManager.Scene.MissingOnesDialogsUsed.Add(dialogKey);
            DialogRescuedKey = dialogKey;
        }
        if (_dialogID == 1)
        {
            //Before giving Item
            string dialogKey = DialogBeforeGivingItemKey;
            int randomDialog = -1;
            bool allUsed = AllDialogsUsed(DialogBeforeGivingItemKey);
            do
            {
                randomDialog = UnityEngine.Random.Range(0, 3);
                dialogKey = DialogBeforeGivingItemKey + (randomDialog + 1).ToString();
            }
            while ((randomDialog < 3 && !allUsed && MasterManager.Scene.MissingOnesDialogsUsed.Contains(dialogKey)) || randomDialog == -1);

            MasterManager.Scene.MissingOnesDialogsUsed.Add(dialogKey);
            DialogBeforeGivingItemKey = dialogKey;
        }
        if (_dialogID == 2)
        {
            //After giving Item
            string dialogKey = DialogAfterGivingItemKey;
            int randomDialog = -1;
            bool allUsed = AllDialogsUsed(DialogAfterGivingItemKey);
            do
            {
                randomDialog = UnityEngine.Random.Range(0, 3);
                dialogKey = DialogAfterGivingItemKey + (randomDialog + 1).ToString();
            }
            while ((randomDialog < 3 && !allUsed && MasterManager.Scene.MissingOnesDialogsUsed.Contains(dialogKey)) || randomDialog == -1);

            MasterManager.Scene.MissingOnesDialogsUsed.Add(dialogKey);
            DialogAfterGivingItemKey = dialogKey;
        }
    }
    private bool AllDialogsUsed(string _baseKey)
    {
        for (int i = 1; i <= 3; i++)
        {
            if (!MasterManager.Scene.MissingOnesDialogsUsed.Contains(_baseKey + i.ToString())) return false;
        }
        return true;
    }
    private void OnSpawn()
    {
        // Only the first spawn of a record draws dialog and reward. Later spawns of the same
        // record reuse the stored values and leave the run flags untouched.
        if (!Behaviour.InstanceData.rewardSelected)
        {
            GetRandomDialog(0);
            GetRandomDialog(1);
            GetRandomDialog(2);
            SelectItem();
            Behaviour.InstanceData.rewardData = itemData;
            Behaviour.InstanceData.rewardQuantity = quantity;
            Behaviour.InstanceData.rewardSelected = true;
            Behaviour.InstanceData.rewardDialogKeys = new[] { DialogRescuedKey, DialogBeforeGivingItemKey, DialogAfterGivingItemKey };
        }
        quantity = Behaviour.InstanceData.rewardQuantity;
        DialogRescuedKey = Behaviour.InstanceData.rewardDialogKeys[0];
        DialogBeforeGivingItemKey = Behaviour.InstanceData.rewardDialogKeys[1];
        DialogAfterGivingItemKey = Behaviour.InstanceData.rewardDialogKeys[2];
        // The item is created 10 units below the missing one and is moved into reach only by
        // DropItem or DropAmmo.
        Item = GameObject.Instantiate(Behaviour.InstanceData.rewardData.Prefab, transform.position + (Vector3.up * -10), transform.rotation).GetComponent<PickableObject>();
        Item.Room = Behaviour.Room;
        // Pickup passes true and ignore passes false; CheckForItem weighs this against the
        // remaining quantity.
        Item.OnPickup.AddListener(() => CheckForItem(true));
        Item.OnIgnore.AddListener(() => CheckForItem(false));
        Item.Quantity = Behaviour.InstanceData.rewardQuantity;
        Interaction.OnInteract.AddListener(InteractionEvent);
        // When the cinematic ends, these listeners restore normal animator timing, restart the
        // wounded idle, call SetStopTime and restore the facing stored in orgForward.
        Cinematic.OnEnd.AddListener(() => Anim.updateMode = AnimatorUpdateMode.Normal);
        Cinematic.OnEnd.AddListener(() => Anim.Play("Idle Wounded", 0, 0f));
        Cinematic.OnEnd.AddListener(() => MasterManager.Scene.Player.SetStopTime(0, true, true, true));
        Cinematic.OnEnd.AddListener(ResetRotationAndAnim);
        Anim.Play("Idle Wounded", 0, 0f);
        
        Behaviour.ToggleLookIK(true);
        // Steps back 0.542 units along its own forward, then faces the player in the horizontal
        // plane while the player is turned to face back.
        this.transform.position += this.transform.forward * -0.542f;
        Vector3 dir = MasterManager.Scene.Player.ThisTransform.position - transform.position;
        dir.y = 0;
        transform.forward = dir;
        MasterManager.Scene.Player.RotatePlayer(-dir, true);
        orgForward = transform.forward;

        // The record is removed as soon as the missing one spawns, lowering the room and scene
        // counts, and the object is queued in the room's EntitiesToClean.
        MasterManager.Scene.CurrentRoom.MissingOneManagement.RemoveMissingOneInstance(Behaviour.InstanceData);
        MasterManager.Scene.CurrentRoom.EntitiesToClean.Add(this.gameObject);
        Behaviour.Room.DisableEnemySpawns = false;
        Behaviour.Room.randomEnemiesSpawnEventLaunched = false;
    }
    public void GiveItem()
    {
        // Removing itself first means the hand-over runs once per added listener.
        Interaction.OnStopInspection.RemoveListener(GiveItem);
        MasterManager.Scene.Player.StopObjectInspection(true);
        Item.Interact();
    }
    public void GiveItemEvent(MLPASACustomPlayMethodParameters _params)
    {
        // Called through SFXController's custom method. It returns the animator from the unscaled
        // time InteractionEvent set before handing the item over.
        Anim.updateMode = AnimatorUpdateMode.Normal;
        Item.Interact();
    }
    public void CheckForItem(bool _true)
    {
        // Storing what is left lets a respawn offer only the remaining quantity.
        Behaviour.InstanceData.rewardQuantity = Item.Quantity;
        // An item still active with its full quantity counts as not taken, even on pickup.
        if(Item.gameObject.activeSelf && Item.Quantity == quantity)
        {
            _true = false;
        }

        // Any change in quantity counts as taken. Example: with 6 offered and 4 taken, the 2 left
        // go to the player, and itemDropped blocks a second drop.
        if (Item.Quantity != quantity)
        {
            DropAmmo();
            itemDropped = true;
            _true = true;
        }

        Anim.updateMode = AnimatorUpdateMode.UnscaledTime;
        if (!_true)
        {
            Anim.updateMode = AnimatorUpdateMode.Normal;
            return;
        }
        
        // rescued makes the next InteractionEvent play only the after-giving line.
        Behaviour.InstanceData.rescued = true;
        Anim.updateMode = AnimatorUpdateMode.Normal;
    }
    private bool interact;
    public void InteractionEvent()
    {
        Vector3 dir = MasterManager.Scene.Player.ThisTransform.position - transform.position;
        dir.y = 0;
        transform.forward = dir;
        // Unscaled time lets the animator ignore Time.timeScale during the dialog.
        Anim.updateMode = AnimatorUpdateMode.UnscaledTime;
        if (!Behaviour.InstanceData.rescued)
        {
            // Clearing all listeners before adding GiveItem keeps repeated talks from stacking
            // hand-overs.
            Interaction.OnStopInspection.RemoveAllListeners();
            Interaction.DialogKey = new string[] { DialogRescuedKey, DialogBeforeGivingItemKey };
            Interaction.OnStopInspection.AddListener(GiveItem);
            return;
        }
        // After the reward, no GiveItem listener is added, so only the after-giving line plays and
        // nothing is handed over.
        Interaction.OnStopInspection.RemoveAllListeners();
        Interaction.DialogKey = new string[] { DialogAfterGivingItemKey };
        return;
    }
    private void ResetRotationAndAnim()
    {
        transform.forward = orgForward;
    }
}
