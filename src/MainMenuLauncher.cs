/*
 * Opens the main menu through MasterManager.Menu when the scene starts.
 */
using UnityEngine;

public class MainMenuLauncher : MonoBehaviour
{
    void Start ()
	{
        MasterManager.Menu.ToggleMenu(true);
    }
}
