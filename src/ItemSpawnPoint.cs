/*
 * Marks a place in a room where a weapon or item pickup can be spawned, filtered by integer tags.
 * Room callbacks register the point in the scene's and the room's spawn lists, and SpawnWeapon and
 * SpawnFakeItem instantiate pickups under it. GetRandomWeightedIndex uses CheckValidTags to pick
 * an item whose tag filters match both this point and the room. Setting Occupied to true raises
 * the matching spawn event at once if this point's room is current, or defers it until
 * OnRoomEnabled.
 */
using System.Collections.Generic;
using StackableDecorator;
using UnityEngine;
using UnityEngine.Events;

public class ItemSpawnPoint : RoomCallbacks
{
    public bool CanSpawnItems = true;
    public bool CanSpawnWeapons = false;
    public bool SpawnBigItems;
    [Space] public bool SpawnSmallItems = true;
    [StackableField][ShowIf("$SpawnBigItems")] public bool UseVerticalPrefab = true;
    [Space] public bool OnlyForPuzzle;
    public bool IgnorePuzzles;

    [Space] public bool InsideProp;
    [StackableField][ShowIf("$InsideProp")] public ModuleEntity Prop;
    [StackableField][ShowIf("$InsideProp")] public InteractableObject Interaction;

    [Space] public bool HiddenItem;

    [Space] public UnityEvent OnItemSpawned;
    public UnityEvent OnWeaponSpawned;
    public UnityEvent OnPuzzleSpawned;

    [HideInInspector]
    private bool occupied;
    public bool Occupied
    {
        get { return occupied; }
        set
        {
            occupied = value;
            // Only assigning true raises spawn events, and each true assignment raises them again.
            if (value)
                CheckForSpawnEvents();
        }
    }

    private bool executeEvents = false;

    private void CheckForSpawnEvents()
    {
        // Events wait for this room to be current; otherwise executeEvents holds them until the
        // next OnRoomEnabled.
        if (MasterManager.Scene.CurrentRoom == Room)
            ExecuteOnSpawnEvent();
        else
            executeEvents = true;
    }

    void ExecuteOnSpawnEvent()
    {
        // Weapon takes precedence over Puzzle, and Puzzle over a plain item, so these flags must
        // be set before Occupied.
        if (Weapon)
        {
            OnWeaponSpawned?.Invoke();
        }
        else if (Puzzle)
        {
            OnPuzzleSpawned?.Invoke();
        }
        else
        {
            OnItemSpawned?.Invoke();
        }
    }

    [HideInInspector] public bool Weapon = false;
    [HideInInspector] public PickableObject Item;
    [HideInInspector] public bool Puzzle = false;
    [HideInInspector] public bool NeedLockpick = false;
    private bool spawned = false;

    [Space] public List<int> Tags;

    /// <summary>
    /// Sets the same defaults as the field initializers, so Tags starts out non-null for
    /// CheckValidTags.
    /// </summary>
    public ItemSpawnPoint()
    {
        CanSpawnItems = true;
        SpawnSmallItems = true;
        UseVerticalPrefab = true;
        Tags = new List<int>();
    }
    public override void OnRoomDisabled()
    {
    }

    public override void OnRoomEnabled()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }   

        if (!InsideProp)
            SpawnItem();

        if (executeEvents)
        {
            ExecuteOnSpawnEvent();
            executeEvents = false;
        }
    }

    public override void OnRoomSpawn()
    {
        if (!isActiveAndEnabled)
            return;
        if (CanSpawnItems || OnlyForPuzzle)
            MasterManager.Scene.ItemSpawnPoints.Add(this);
    }

    public override void OnRoomLoad()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        if (CanSpawnItems || OnlyForPuzzle)
            Room.ItemSpawnPoints.Add(this);
        if (CanSpawnWeapons)
            Room.WeaponsSpawnPoints.Add(this);
    }

    public void SpawnItem()
    {
        if (spawned)
            return;
        if (!isActiveAndEnabled)
        {
            return;
        }
        spawned = true;
    }

    public void SpawnWeapon()
    {
        // Takes the first weapon from the scene's shared queue and removes it, so each queued
        // weapon is spawned at most once. Nothing happens when the queue is empty.
        if (MasterManager.Scene.SpawnableWeapons.Count == 0)
            return;
        var data = MasterManager.Scene.SpawnableWeapons[0];
        // Uses the vertical prefab only when it is enabled and provided, otherwise the normal
        // prefab, and parents the pickup to this point.
        var item = Instantiate((UseVerticalPrefab && data.PrefabVertical != null) ? data.PrefabVertical.gameObject : data.Prefab.gameObject, transform.position, transform.rotation).GetComponent<PickableObject>();
        item.transform.parent = transform;
        item.transform.position = transform.position;
        item.transform.rotation = transform.rotation;
        item.Quantity = -1;
        Item = item;
        MasterManager.Scene.SpawnableWeapons.RemoveAt(0);
        // Weapon is set before Occupied so that the setter raises OnWeaponSpawned.
        Weapon = true;
        Occupied = true;
        if(Interaction != null)
        {
            Interaction.ContainsItem = true;
        }
    }

    public void SpawnFakeItem(ItemObject _item)
    {
        var item = Instantiate((UseVerticalPrefab && _item.PrefabVertical != null) ? _item.PrefabVertical.gameObject : _item.Prefab.gameObject, transform.position, transform.rotation).GetComponent<PickableObject>();
        item.transform.parent = transform;
        item.transform.position = transform.position;
        item.transform.rotation = transform.rotation;
        // Marks the pickup as fake with quantity 1. Weapon keeps its current value, so unless
        // Weapon or Puzzle is already set, the setter raises OnItemSpawned.
        item.FakePickup = true;
        item.Quantity = 1;
        Item = item;
        Occupied = true;
    }

    public int GetRandomWeightedIndex(List<ItemObject> weights)
    {
        // Sum up the weights of the set
        if (weights == null || weights.Count == 0)
            return -1;

        // The first pass sums the spawn rates of items whose tag filters pass for both this point
        // and its room, skipping negative and NaN rates. A positive-infinity rate returns that
        // index at once.
        var w = 0f;
        var weightSum = 0f;
        for (int i = 0; i < weights.Count; i++)
        {
            if (CheckValidTags(weights[i].TagFilters) && this.Room.Data.CheckValidTags(weights[i].TagFilters))
            {
                w = weights[i].GetSpawnRate();
                if (float.IsPositiveInfinity(w))
                {
                    return i;
                }
                else if (w >= 0f && !float.IsNaN(w))
                {
                    weightSum += weights[i].GetSpawnRate();
                }
            }
        }

        // Step through all the possibilities, one by one, checking to see if each one is selected.
        var indexOffset = Random.value;
        // The second pass adds each valid positive rate as a fraction of the sum and returns the
        // first index where the running total reaches the random value. Example: rates 1 and 3 sum
        // to 4; a random value of 0.3 passes 0.25, then reaches 1.0, giving index 1. It returns -1
        // when no rate is positive.
        var valueOffset = 0f;
        for (int i = 0; i < weights.Count; i++)
        {
            if (CheckValidTags(weights[i].TagFilters) && this.Room.Data.CheckValidTags(weights[i].TagFilters))
            {
                w = weights[i].GetSpawnRate();
                if (float.IsNaN(w) || (w <= 0))
                    continue;

                valueOffset += w / weightSum;
                if (valueOffset >= indexOffset)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    public bool CheckValidTags(List<RoomData.TagFilter> _filters)
    {
        // Each inclusion filter adds one to includeCount and removes it if any of its alternative
        // tags is in Tags, so includeCount is 0 only when every inclusion filter matches.
        // excludeCount ends up as the number of exclusion filters, or 1 if there are none, minus
        // those that match, so the result is false only when every exclusion filter matches.
        // Example: with exclusion filters A and B and only A in Tags, excludeCount stays at 1,
        // which passes.
        var includeCount = 0;
        var excludeCount = 1;
        bool first = true;
        for (int i = 0; i < _filters.Count; i++)
        {
            if (!_filters[i].ExclusionFilter)
            {
                includeCount++;
                for (int j = 0; j < _filters[i].TagAlternatives.Count; j++)
                {
                    if (Tags.Exists(x => x == _filters[i].TagAlternatives[j]))
                    {
                        includeCount--;
                        break;
                    }
                }
            }
            else
            {
                if (!first)
                    excludeCount++;
                else first = false;
                for (int j = 0; j < _filters[i].TagAlternatives.Count; j++)
                {
                    if (Tags.Exists(x => x == _filters[i].TagAlternatives[j]))
                    {
                        excludeCount--;
                        break;
                    }
                }
            }
        }
        return includeCount == 0 && excludeCount != 0;
    }
}
