/*
 * While MasterManager.PhotoArgument is set, holding G and pressing keypad 7 switches a set of
 * debug behaviours and objects on or off together.
 */
using UnityEngine;

public class DebugConsoleController : MonoBehaviour {
    public Behaviour[] components;
    public GameObject[] gos;

    private bool showConsole;
    private void Update() {
        if (MasterManager.PhotoArgument) {
            if (Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.Keypad7)) {
                // showConsole starts false, so the first toggle enables everything, whatever state
                // the objects started in.
                showConsole = !showConsole;
                for(int i = 0; i < components.Length; i++) {
                    components[i].enabled = showConsole;
                }
                for(int i = 0; i < gos.Length; i++) {
                    gos[i].SetActive(showConsole);
                }
            }
        }
    }
}
