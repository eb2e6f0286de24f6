/*
 * On Awake marks the linked ScareEvent as script-launched, so its Start skips the trigger;
 * Interact only fires NonScareInteract.
 */
using UnityEngine;
using UnityEngine.Events;

public class InteractionScareEvent : MonoBehaviour {
    public ScareEvent ScareEvent;

    public UnityEvent NonScareInteract;

    private void Awake() {
        ScareEvent.LaunchFromScript = true;
    }
    
    public void Interact() {
        NonScareInteract?.Invoke();
    }

    private bool ScarePlayer() {
        return true;
    }
}
