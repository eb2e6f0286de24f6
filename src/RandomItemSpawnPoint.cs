/*
 * In Awake, deactivates every listed spawn point and then reactivates one picked by integer
 * Random.Range, whose upper bound is exclusive, so each index is equally likely.
 */
using UnityEngine;

public class RandomItemSpawnPoint : MonoBehaviour
{
    public ItemSpawnPoint[] SpawnPoints;

    void Awake()
    {
        for (int i = 0; i < SpawnPoints.Length; i++)
        {
            SpawnPoints[i].gameObject.SetActive(false);
        }

        var randIndex = Random.Range(0, SpawnPoints.Length);
        SpawnPoints[randIndex].gameObject.SetActive(true);
    }
}
