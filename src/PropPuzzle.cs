/*
 * Links puzzle data and a spawn point, and raises the current room's puzzle-solved event.
 */
using UnityEngine;

public class PropPuzzle : MonoBehaviour
{
    public PuzzleObject Data;
    public Transform RetrieveSpawnPoint;
    public void LaunchOnPuzzleSolveEvent() => MasterManager.Scene.CurrentRoom.OnPuzzleSolve?.Invoke();
}
