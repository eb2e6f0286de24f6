using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs the event set up on it when asked (the piano calls it after its performance).
/// </summary>
public class EventHelper : MonoBehaviour
{
    public UnityEvent Event;

    public void ExecuteEvent()
    {
        Event?.Invoke();
    }
}
