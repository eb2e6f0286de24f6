/*
 * Debug helper: pressing F logs the spawn rate and name of an item drawn at random, weighted by
 * spawn rate.
 */
using UnityEngine;

public class RandomLoot : MonoBehaviour
{
	public ItemObject[] Items;

	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.F))
		{
			int i = GetRandomWeightedIndex(Items);
			Debug.Log(Items[i].GetSpawnRate(false) + " | " + Items[i].name);
		}
	}

	public int GetRandomWeightedIndex(ItemObject[] weights)
	{
		// Returns -1 for a null or empty array, the first item with an infinite rate wins
		// outright, and NaN or negative rates are skipped.
		if (weights == null || weights.Length == 0) return -1;

		float val;
		float w = 0;
		int i;
		for (i = 0; i < weights.Length; i++)
		{
			val = weights[i].GetSpawnRate(false);
			if (float.IsPositiveInfinity(val))
			{
				return i;
			}
			else if (val >= 0f && !float.IsNaN(val))
			{
				w += weights[i].GetSpawnRate(false);
			}
		}

		float r = Random.value;
		float s = 0f;

		for (i = 0; i < weights.Length; i++)
		{
			val = weights[i].GetSpawnRate(false);
			if (float.IsNaN(val) || val <= 0) continue;

			// The running share of total weight works like this: rates 1 and 3 give steps of 0.25
			// and 1.0, so r = 0.6 picks index 1.
			s += val / w;
			if (s >= r) return i;
		}

		return -1;
	}
}
