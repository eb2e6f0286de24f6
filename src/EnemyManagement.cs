/*
 * Tracks and spawns a room's enemies and dropped hearts. Enemies are first recorded as
 * EnemyInstanceData, which raises the tier counters, the total count and the cost sum. They are
 * instantiated only if the player is in this room; otherwise the record stays in EnemyInstances to
 * be spawned later. GetRandomEnemyType picks a random database entry that fits the tier caps,
 * absolute caps, room placement rule and cost budget. Spawn points register themselves into
 * EnemySpawnPoints and are used round-robin, and Update drains a queue of deferred spawns one per
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyManagement : MonoBehaviour
{
    /*
     * VERY IMPORTANT TO KNOW:
     * INSTANCES VARIABLES ARE FOR NON ACTIVE ITEMS THAT MUST BE KEPT IN MEMORY, WHILE THE VARIABLES FOR "SPAWNED" ARE THE ONES ACTIVE
     * NOT MATCHING INSTANCES AND SPAWNED FOR THE SAME ITEMS WILL PRODUCE REFERENCE MISSING, AND PROBABLY BREAK THINGS.
     */

    //REFERENCES
    [System.Serializable]
    public class EnemyInstanceData
    {
        public EnemyData enemyType;
        /// <summary>
        /// Health and Fear start at -1 from AddEnemyInstance and are passed unchanged to
        /// EnemyBehaviour.SpawnEnemy.
        /// </summary>
        public int Health;
        public int Fear;
        public bool FearAdded;
    }

    [System.Serializable]
    public class HeartInstanceData
    {
        /// <summary>
        /// Position and rotation are reapplied to the respawned heart in SpawnHeartInstance.
        /// </summary>
        public Vector3 Position;
        public Quaternion Rotation;
        /// <summary>
        /// Fear selects EnemyHeartFearGO instead of EnemyHeartGO when the heart is rebuilt.
        /// </summary>
        public bool Fear;
    }

    //VARIABLES
    //referenced at start
    [HideInInspector] public RoomController Room;
    /// <summary>
    /// Index into EnemySpawnPoints of the point the next SpawnEnemy will try; advanced by
    /// ChangeCurrentSpawnPoint.
    /// </summary>
    [HideInInspector] public int CurrentEnemySpawnPointIndex;
    //from inspector
    [Space]
    public int TotalEnemyCost;

    /// <summary>
    /// Live counts per tier (A High, B Medium, C Low), kept in step by AddEnemyInstance and
    /// RemoveEnemyInstance and checked against the tier caps in GetRandomEnemyType.
    /// </summary>
    [Space]
    public int ATierEnemies;
    public int BTierEnemies;
    public int CTierEnemies;

    /// <summary>
    /// Total recorded enemies across tiers; capped at 3, at the spawn point count, and at
    /// MaxEnemies when that is positive.
    /// </summary>
    [Space]
    public int Enemies;

    [Space]
    public bool IgnoreEnemyCost;

    /// <summary>
    /// Editor-set requests used only by DEBUG.
    /// </summary>
    [Space]
    public int DEBUGSpawnEnemies;
    [Space]
    public EnemyData DEBUGEnemy;
    //extra
    private bool spawnEnemyNextFrame;

    //INSTANCES
    public List<EnemyInstanceData> EnemyInstances = new List<EnemyInstanceData>();
    public List<HeartInstanceData> HeartInstances = new List<HeartInstanceData>();
    
    //REFERENCES
    public List<EnemySpawnPoint> EnemySpawnPoints = new List<EnemySpawnPoint>();
    /// <summary>
    /// Values of zero or below disable this extra cap, so the default -1 leaves only the spawn
    /// point and 3-enemy limits.
    /// </summary>
    [Space] public int MaxEnemies = -1;
    /// <summary>
    /// Cap for the Low and Medium tiers; High is capped at 1 separately in GetRandomEnemyType.
    /// </summary>
    private readonly int MaxEnemiesPerTier = 2;

    /// <summary>
    /// Deferred spawns consumed one per frame by Update, oldest first.
    /// </summary>
    private List<EnemyInstanceData> queueEnemies = new List<EnemyInstanceData>();

    /// <summary>
    /// Starts from a random index and then advances once, so the first spawn uses the point after
    /// the random one.
    /// </summary>
    public void Init()
    {
        CurrentEnemySpawnPointIndex = Random.Range(0, EnemySpawnPoints.Count - 1);
        ChangeCurrentSpawnPoint();
    }

    private void ChangeCurrentSpawnPoint()
    {
        // Round-robin step: with 3 points, index 2 becomes 3 and wraps to 0.
        CurrentEnemySpawnPointIndex++;

        if (CurrentEnemySpawnPointIndex >= EnemySpawnPoints.Count)
        {
            CurrentEnemySpawnPointIndex = 0;
        }
    }

    //INSTANCE
    public HeartInstanceData AddHeartInstance(Vector3 _pos, Quaternion _rot, bool _fear)
    {
        // Records a heart so SpawnHeartInstance can rebuild it later; the caller keeps the
        // returned record to remove it.
        HeartInstanceData data = new HeartInstanceData();
        data.Position = _pos;
        data.Rotation = _rot;
        data.Fear = _fear;

        HeartInstances.Add(data);

        return data;
    }

    public void RemoveHeartInstance(HeartInstanceData _data)
    {
        if (HeartInstances.Contains(_data))
        {
            HeartInstances.Remove(_data);
        }
    }

    public void SpawnHeartInstance(HeartInstanceData _data)
    {
        // The heart is parented to the scene's current room rather than to Room, and is linked
        // back to its record through InstanceData.
        HeartItem heart = Instantiate(_data.Fear ? MasterManager.Scene.EnemyHeartFearGO : MasterManager.Scene.EnemyHeartGO, MasterManager.Scene.CurrentRoom.transform).GetComponent<HeartItem>();
        Transform heartTransform = heart.transform.transform;

        heart.InstanceData = _data;
        heartTransform.position = _data.Position;
        heartTransform.rotation = _data.Rotation;

        // Tracks the live heart in the room's SpawnedHearts.
        Room.SpawnedHearts.Add(heart);
    }

    //ENEMY INSTANCE
    public void RemoveEnemyInstance(EnemyInstanceData _instance)
    {
        // Reverses the counters raised by AddEnemyInstance; TotalEnemyCost and Room.enemiesSpawned
        // are not lowered here.
        switch (_instance.enemyType.ThreatLevel)
        {
            case EnemyData.Tier.Low:
                CTierEnemies--;
                break;
            case EnemyData.Tier.Medium:
                BTierEnemies--;
                break;
            case EnemyData.Tier.High:
                ATierEnemies--;
                break;
        }

        Enemies--;

        EnemyInstances.Remove(_instance);
    }

    private EnemyInstanceData AddEnemyInstance(EnemyData _data)
    {
        EnemyInstanceData data = new EnemyInstanceData();

        data.enemyType = _data;
        data.Health = -1;
        data.Fear = -1;
        data.FearAdded = false;

        EnemyInstances.Add(data);

        // The cost accumulates, so later GetRandomEnemyType calls see a smaller remaining budget.
        TotalEnemyCost += _data.GetTierCost();            

        switch (_data.ThreatLevel)
        {
            case EnemyData.Tier.Low:
                CTierEnemies++;
                break;
            case EnemyData.Tier.Medium:
                BTierEnemies++;
                break;
            case EnemyData.Tier.High:
                ATierEnemies++;
                break;
        }

        Enemies++;

        // Room-wide spawn count, separate from Enemies; once it reaches 3, CreateEnemies and
        // CreateEnemy refuse unless the room is in Debug.
        Room.enemiesSpawned++;

        return data;
    }

    //CREATE
    public bool CreateEnemies(int _count)
    {
        bool created = false;

        // No spawns in disabled, cleaned or safe rooms, in the first room, or after 3 spawns in a
        // non-debug room.
        if (Room.DisableEnemySpawns || Room.RoomCleaned || Room.SafeRoom || (MasterManager.Scene.firstRoom || (Room.enemiesSpawned >= 3 && !Room.Debug)))
        {
            return false;
        }

        // At most one enemy per spawn point per call; negative counts become 0.
        int enemCount = Mathf.Clamp(_count, 0, EnemySpawnPoints.Count);

        for (int i = 0; i < enemCount; i++)
        {
            EnemyData foundData;
            // A failed pick skips that slot without retrying, so fewer enemies than requested may
            // be created.
            if (Room.EnemyManagement.GetRandomEnemyType(out foundData))
            {
                // The record is kept even when the player is elsewhere, so the enemy can be
                // spawned once this room becomes current.
                EnemyInstanceData data = AddEnemyInstance(foundData);

                //instance only if player is in this room
                if (Room == MasterManager.Scene.CurrentRoom)
                {
                    SpawnEnemy(data, true);
                    created = true;
                }
            }
        }

        // True only if at least one enemy was actually instantiated now.
        return created;
    }

    public bool CreateEnemy(EnemyData _thisData)
    {
        bool created = false;

        if (Room.DisableEnemySpawns || Room.RoomCleaned || Room.SafeRoom || (MasterManager.Scene.firstRoom || (Room.enemiesSpawned >= 3 && !Room.Debug)))
        {
            return false;
        }

        EnemyData foundData;
        // The same selection rules apply but only _thisData can be picked, so the caps or the cost
        // can still reject it.
        if (Room.EnemyManagement.GetRandomEnemyType(out foundData, _thisData))
        {
            EnemyInstanceData data = AddEnemyInstance(foundData);

            //instance only if player is in this room
            if (Room == MasterManager.Scene.CurrentRoom)
            {
                SpawnEnemy(data, true);
                created = true;
            }
        }

        return created;
    }

    public void CreateBoss(EnemyData _enemyData)
    {
        // Bosses skip the room guards and the random pick but still add to the counters and the
        // cost.
        EnemyInstanceData instanceData = AddEnemyInstance(_enemyData);

        //instance only if player is in this room
        if (Room == MasterManager.Scene.CurrentRoom)
        {
            // The third argument disables the dissolve effect, which SpawnEnemy also treats as the
            // player already spotted.
            SpawnEnemy(instanceData, true, true);
        }
    }

    //classic update to spawn enemies
    private void Update()
    {
        // Queued spawns happen one per frame; SpawnQueueEnemy clears the flag once the queue is
        // empty.
        if (spawnEnemyNextFrame)
        {
            SpawnQueueEnemy(queueEnemies[0]);
        }
    }

    public void SpawnEnemyNextFrame(EnemyInstanceData _data, bool _playerAlreadySpotted = false)
    {
        queueEnemies.Add(_data);
        spawnEnemyNextFrame = true;
    }

    private void SpawnQueueEnemy(EnemyInstanceData _data)
    {
        queueEnemies.Remove(_data);
        // Deferred spawns pass false for already spotted, so they appear without dissolve and get
        // the 1f ignore timer unless SpawnEnemy's override applies.
        SpawnEnemy(_data, false);

        spawnEnemyNextFrame = queueEnemies.Count > 0;
    }

    public void CreateEnemy()
    {
        CreateEnemies(1);
    }

    public void SpawnEnemy(EnemyInstanceData _data, bool _playerAlreadySpotted, bool _disableDissolveEffect = false)
    {
        //reset counter for room without enemy that affects plants timers
        if (MasterManager.Scene.VinesEnabled && MasterManager.Scene.FearWarped) //never reset if fear is vines warped
        {
            MasterManager.Scene.VinesLockWaitTimer = MasterManager.Scene.VinesLockTime;
        }

        // Any spawn resets the scene's streak of rooms without enemies.
        MasterManager.Scene.RoomsWithoutEnemies = 0;

        bool dissolveNewEnemies = _playerAlreadySpotted;

        // Parsed as (missing ones present and in danger) or dissolve disabled; either case forces
        // the spotted path and turns dissolve off.
        if(Room.MissingOneManagement.MissingOneInstances.Count > 0 && Room.MissingOneManagement.MissingOneInDanger || _disableDissolveEffect)
        {
            _playerAlreadySpotted = true;
            dissolveNewEnemies = false;
        }

        //get spawn point
        EnemySpawnPoint spawnPoint = EnemySpawnPoints[CurrentEnemySpawnPointIndex];

        //if enemy is too close to player move spawn point
        if (MathTools.Distance(spawnPoint.transform.position, MasterManager.Scene.Player.transform.position) < 2f)
        {
            // Example: if point 1 is within 2 units of the player, point 2 is used instead, and
            // the advance that follows leaves the index at 3 or wraps it.
            ChangeCurrentSpawnPoint();
            spawnPoint = EnemySpawnPoints[CurrentEnemySpawnPointIndex];
        }

        // Always advance after picking so that consecutive spawns use different points.
        ChangeCurrentSpawnPoint();

        //create
        EnemyBehaviour enemyBehaviour = CreateEnemyInstance(_data.enemyType.Prefab.gameObject);
        // Links the behaviour to its record before SpawnEnemy receives the stored health and fear.
        enemyBehaviour.UsingInstanceData = true;
        enemyBehaviour.InstanceData = _data;
        enemyBehaviour.SpawnEnemy(spawnPoint, _data.Health, _data.Fear, dissolveNewEnemies, _playerAlreadySpotted);
        
        //ignore player ai timer
        if(!enemyBehaviour.firstEnemy)
        {
            // Spotted enemies get 0.8 instead of 1; the first enemy uses 2.5 at any distance.
            enemyBehaviour.IgnorePlayerTimer = _playerAlreadySpotted ? 0.8f : 1f;
        }
        else
        {
            enemyBehaviour.IgnorePlayerTimer = MathTools.Distance(spawnPoint.transform.position, MasterManager.Scene.Player.transform.position) <= 4f ? 2.5f : 2.5f;
        }
    }

    private EnemyBehaviour CreateEnemyInstance(GameObject _prefabGO)
    {
        EnemyBehaviour enemyBehaviour = null;

        // Parented under Room, so the enemy sits in this room's hierarchy.
        GameObject newEnemyGO = Instantiate(_prefabGO, Room.transform);

        if (newEnemyGO != null)
        {
            enemyBehaviour = newEnemyGO.GetComponent<EnemyBehaviour>();
            newEnemyGO.transform.position += (Vector3.up * 2f); //this for avoid an issue with some enemies spawned inside the ground
        }

        return enemyBehaviour;
    }

    public bool GetRandomEnemyType(out EnemyData _enemyObject, EnemyData _onlyData = null)
    {
        // Indices into the enemy database are shuffled, so the first acceptable entry found is
        // random.
        int[] listRandom = new int[MasterManager.Database.Enemies.Length];

        for (int i = 0; i < listRandom.Length; i++)
        {
            listRandom[i] = i;
        }

        listRandom.Shuffle(); //shuffle to search among them in non linear form

        for (int i = 0; i < listRandom.Length; i++)
        {
            EnemyData ed = MasterManager.Database.Enemies[listRandom[i]]; //object

            // Boss entries are never returned here; CreateBoss spawns them directly.
            if (ed.Prefab.Boss) //dont want to create boss yet
            {
                continue;
            }

            // With _onlyData set, every other entry is skipped.
            if (_onlyData != null && ed != _onlyData)
            {
                continue;
            }

            //limits per type, and absolute max enemies
            bool accepted = true;

            //max thresholds
            switch(ed.ThreatLevel)
            {
                case EnemyData.Tier.Low:

                    if (CTierEnemies >= MaxEnemiesPerTier)
                    {
                        accepted = false;
                    }

                break;

                case EnemyData.Tier.Medium:

                    if (BTierEnemies >= MaxEnemiesPerTier)
                    {
                        accepted = false;
                    }

                break;

                case EnemyData.Tier.High:

                    if (ATierEnemies >= 1) //only if less than 1 high is in this room
                    {
                        accepted = false;
                    }

                break;
            }

            //max absolute enemies
            if (Enemies >= EnemySpawnPoints.Count ||
                Enemies >= 3 || 
                (MaxEnemies > 0 && Enemies >= MaxEnemies))
            {
                // Example: with 4 spawn points and MaxEnemies at -1, a fourth enemy is refused
                // because Enemies is already 3.
                accepted = false;
            }

            //accepted ok?
            if (!accepted) continue;

            // The placement rule for the room comes from the enemy data itself.
            if (!ed.CanBePlacedInRoom(Room))
                continue; //not possible to spawn in this room

            //CHECK IF COST ALLOWS THIS ENEMY
            if (Room.EnemyManagement.TotalEnemyCost + ed.GetTierCost() <= MasterManager.Scene.MaxEnemyTotalCostPerRoom || Room.EnemyManagement.IgnoreEnemyCost)
            {
                // The cost check passes if the running total plus this tier's cost stays within
                // the scene maximum, for example a total of 3 plus a cost of 2 under a maximum of
                // 5; IgnoreEnemyCost skips the check.
                _enemyObject = ed;
                return true;
            }
        }

        // No entry passed every check.
        _enemyObject = null;

        return false;
    }

    //DEBUG
    public void DEBUG()
    {
        // Both debug requests can run in one call, and each is subject to the normal room guards.
        if (DEBUGSpawnEnemies > 0)
        {
            CreateEnemies(DEBUGSpawnEnemies);
        }

        if(DEBUGEnemy != null)
        {
            CreateEnemy(DEBUGEnemy);
        }
    }
}
