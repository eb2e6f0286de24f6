/*
 * Pre-instantiates a fixed number of each prefab, parks them inactive under this object, and hands
 * them out by type. ActivateEntity takes the first inactive instance whose EntityType matches,
 * detaches and activates it, and starts its timer from DeactivateTime; if none is free, the
 * request is dropped. FixedUpdate counts active timers down and, once one reaches zero or below,
 * deactivates the entity and returns it to the pool.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class PoolingSystem : MonoBehaviour
{
    private Transform thisTransform;

    private List<IPoolEntity> poolEntities = new List<IPoolEntity>();
    private List<IPoolEntity> activePoolObjects = new List<IPoolEntity>();

    public PoolEntityInitializer[] EntitiesToRegister;
    [System.Serializable]
    public struct PoolEntityInitializer
    {
        public GameObject Prefab;
        public int PoolSize;
    }

    public void Awake()
    {
        thisTransform = this.transform;
        MasterManager.PoolingSystem = this;
        RegisterEntities();
    }

    public void FixedUpdate()
    {
        for (int i = 0; i < activePoolObjects.Count; i++)
        {
            IPoolEntity poolEntity = activePoolObjects[i];

            if (poolEntity.ActiveTimer > 0)
            {
                poolEntity.ActiveTimer -= Time.deltaTime;
                continue;
            }

            // -1000 marks an entity as already returned so it is deactivated only once; e.g. a
            // DeactivateTime of 2 returns the entity after about 2 seconds of fixed steps.
            if (poolEntity.ActiveTimer > -1000)
            {
                poolEntity.ActiveTimer = -1000;
                poolEntity.Deactivate();
                poolEntity.Trf.parent = thisTransform;
                poolEntity.GO.SetActive(false);
                activePoolObjects.Remove(poolEntity);
                // Remove shifts the remaining entries down, so the index steps back to avoid
                // skipping the next one.
                i--;

                continue;
            }

        }
    }

    private void RegisterEntities()
    {
        for (int i = 0; i < EntitiesToRegister.Length; i++)
        {
            for (int ii = 0; ii < EntitiesToRegister[i].PoolSize; ii++)
            {
                // Each prefab must carry an IPoolEntity component; instances are spawned at (0,
                // 500, 0).
                IPoolEntity poolEntity = Instantiate(EntitiesToRegister[i].Prefab, new Vector3(0, 500, 0), Quaternion.identity).GetComponent<IPoolEntity>();
                poolEntities.Add(poolEntity);
                poolEntity.Trf.parent = thisTransform;
                poolEntity.Deactivate();
                poolEntity.GO.SetActive(false);
            }
        }
    }

    public void ActivateEntity(Type _entityType, params object[] _parameters)
    {
        for (int i = 0; i < poolEntities.Count; i++)
        {
            IPoolEntity poolEntity = poolEntities[i];
            if (poolEntity.EntityType() == _entityType && !poolEntity.GO.activeSelf)
            {
                poolEntity.ActiveTimer = poolEntity.DeactivateTime;
                poolEntity.Trf.parent = null;
                poolEntity.GO.SetActive(true);
                poolEntity.Activate(_parameters);
                activePoolObjects.Add(poolEntity);

                return;
            }
        }
    }
}
