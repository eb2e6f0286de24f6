/*
 * Puzzle asset holding a RewardComponentIndex and an ordered list of parts, each offering
 * alternative PuzzleComponentObject assets such as rooms or spawnables.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Puzzle", menuName = "Rogue Mansion/Puzzle", order = 300)]
public class PuzzleData : ScriptableObject
{
    [System.Serializable]
    public class PuzzlePart
    {
        public List<PuzzleComponentObject> Alternatives = new List<PuzzleComponentObject>();
    }

    public int RewardComponentIndex;
    [Space]
    public List<PuzzlePart> PuzzleComponents = new List<PuzzlePart>();
}
