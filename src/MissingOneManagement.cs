/*
 * Keeps the missing ones of one room as MissingOneInstanceData records. Each new record, from a
 * random database entry or a given one, raises the scene totals and the room's count. It also adds
 * its lower-cased ID to MissingOnesUsed, which the other pickers check. SpawnMissingOne turns a
 * record into a scene object at the next registered spawn point in round-robin order, and
 * RemoveMissingOneInstance lowers the counters again when a record is dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissingOneManagement : MonoBehaviour
{
    /// <summary>
    /// Per-instance state stored apart from the spawned object, so a respawn can restore the rescue
    /// flag, reward, quantity and dialog keys.
    /// </summary>
    [System.Serializable]
    public class MissingOneInstanceData
    {
        public MissingOneData missingOne;
        public bool rescued;
        public bool leftBehind;
        public ItemObject rewardData;
        public int rewardQuantity;
        public bool rewardSelected;
        public string[] rewardDialogKeys;
    }

    [HideInInspector] public RoomController Room;
    [HideInInspector] public int CurrentMissingOneSpawnPointIndex;
    public int MissingOnes;
    public bool IgnoreMissingOnesLimit;
    public bool MissingOneInDanger;
    public List<MissingOneInstanceData> MissingOneInstances = new List<MissingOneInstanceData>();
    public List<MissingOneSpawnPoint> MissingOneSpawnPoints = new List<MissingOneSpawnPoint>();
    [Space]
    public bool DEBUGSpawnMissingOne;

    private void ChangeCurrentSpawnPoint()
    {
        // Round robin: with three spawn points the index runs 0, 1, 2, 0.
        CurrentMissingOneSpawnPointIndex++;
        if (CurrentMissingOneSpawnPointIndex >= MissingOneSpawnPoints.Count) CurrentMissingOneSpawnPointIndex = 0;
    }
    public void RemoveMissingOneInstance(MissingOneInstanceData _instance)
    {
        // The counters fall on every call, even when _instance is not in the list.
        MasterManager.Scene.MissingOnes -= 1;
        MissingOnes -= 1;
        MissingOneInstances.Remove(_instance);
    }
    private MissingOneInstanceData AddMissingOneInstance(MissingOneData _data)
    {
        MissingOneInstanceData data = new MissingOneInstanceData();
        data.missingOne = _data;
        data.rescued = false;
        data.rewardData = null;
        data.rewardQuantity = 0;
        data.rewardSelected = false;
        MissingOneInstances.Add(data);
        MasterManager.Scene.TotalMissingOnes += 1;
        MasterManager.Scene.MissingOnes += 1;
        MissingOnes += 1;
        MasterManager.Scene.MissingOnesUsed.Add(_data.ID.ToLower());
        return data;
    }

    public void CreateMissingOne()
    {
        MissingOneData data; 
        // The draw runs on Room's manager, so that manager's MissingOnes count and
        // IgnoreMissingOnesLimit decide whether a new record is allowed.
        if(Room.MissingOneManagement.GetRandomMissingOneData(out data))
        {
            AddMissingOneInstance(data);
        }
    }
    /// <summary>
    /// Unlike the overload with no parameters, this one skips the room limit, used-ID and placement
    /// checks.
    /// </summary>
    public MissingOneInstanceData CreateMissingOne(MissingOneData _missingOneData)
    {
        return AddMissingOneInstance(_missingOneData);
    }
    public void SpawnMissingOne(MissingOneInstanceData _data)
    {
        // Indexing needs at least one spawn point; spawn points add themselves during OnRoomLoad.
        MissingOneSpawnPoint spawnPoint = MissingOneSpawnPoints[CurrentMissingOneSpawnPointIndex];
        ChangeCurrentSpawnPoint();
        MissingOneBehaviour mb = CreateMissingOneInstance(_data.missingOne.Prefab.gameObject);
        mb.InstanceData = _data;
        mb.Spawn(spawnPoint, _data.rescued, _data.leftBehind);
    }
    private MissingOneBehaviour CreateMissingOneInstance(GameObject _prefabGO)
    {
        // The object is parented to the room's transform. Room is set here because Spawn adds the
        // behaviour to Room.SpawnedMissingOnes.
        MissingOneBehaviour mb = GameObject.Instantiate(_prefabGO, Room.transform).GetComponent<MissingOneBehaviour>();
        mb.Room = this.Room;
        return mb;
    }
    private bool GetRandomMissingOneData(out MissingOneData _missingOneObject)
    {
        int[] array = new int[MasterManager.Database.MissingOnes.Length];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = i;
        }
        // Shuffling the indices tests each database entry once in random order, with no repeated
        // draws.
        array.Shuffle();
        for (int i = 0; i < array.Length; i++)
        {
            MissingOneData missingOne = MasterManager.Database.MissingOnes[array[i]];
            // MissingOnes == 0 does not change inside the loop. So a room that already holds one,
            // without IgnoreMissingOnesLimit, returns false after the scan.
            if((MissingOnes == 0 || IgnoreMissingOnesLimit) && !MasterManager.Scene.MissingOnesUsed.Contains(missingOne.ID.ToLower()) && missingOne.CanBePlacedInRoom(Room))
            {
                _missingOneObject = missingOne;
                return true;
            }
        }
        _missingOneObject = null;
        return false;
    }
    public void DEBUG()
    {
        if (DEBUGSpawnMissingOne)
        {
            CreateMissingOne();
        }
    }
}
