/*
 * Fires the event once, delay seconds after Start, through MonoBehaviour.Invoke, which follows
 * scaled time.
 */
using UnityEngine;
using UnityEngine.Events;

public class DelayMessage : MonoBehaviour {
    public UnityEvent @event;
    public float delay = 0.5f;

    private void Start() {
        Invoke(nameof(PlayEvent), delay);
    }

    private void PlayEvent() {
        @event.Invoke();
    }
}
