/*
 * Interface for doors: read-only Transform where the player spawns.
 */
using UnityEngine;

public interface IDoor 
{
	Transform PlayerSpawnPosition { get; }

}
