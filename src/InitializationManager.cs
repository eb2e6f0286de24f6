/*
 * Bootstraps the game: resets MasterManager, stores the inspector-assigned databases, character
 * data and material on it, then loads build scene index 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitializationManager : MonoBehaviour
{
    public ObjectDatabase Database;
    public ItemSpawnDatabase ItemSpawnDatabase;
    public CharacterData DemoCharacterData;

    public Material WallFOWBlackMat;

    private void Awake()
    {
        MasterManager.OnRuntimeMethodLoad();

        MasterManager.SelectedCharacterData = DemoCharacterData;
        MasterManager.WallFOWBlackMat = WallFOWBlackMat;

        MasterManager.Database = Database;
        MasterManager.ItemSpawnDatabase = ItemSpawnDatabase;

        // Additive, so this scene and its manager stay loaded.
        SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
    }
}
