/*
 * Create-menu spawnable asset for prop puzzles that adds nothing to SpawnableObject.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Prop Puzzle", menuName = "Rogue Mansion/Puzzles/Prop", order = 100)]
public class PuzzleObject : SpawnableObject
{
}
