/*
 * Empty abstract asset type for puzzle component data to derive from.
 */
using UnityEngine;

public abstract class PuzzleComponentObject : ScriptableObject { }
