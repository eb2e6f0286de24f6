using UnityEngine;

/// <summary>
/// Sets the probe to full intensity or none depending on the lights, then re-renders it whenever
/// the owning room asks.
/// </summary>
public class DynamicReflectionProbe : MonoBehaviour
{
    [SerializeField] ReflectionProbe reflectionProbe;

    RoomController Room;

    public void UpdateProbe()
    {
        if (MasterManager.Scene.LightsOff)
        {
            reflectionProbe.intensity = 0;
        }
        else
        {
            reflectionProbe.intensity = 1;
        }

        // The render follows the intensity change so the new value is captured.
        reflectionProbe.RenderProbe();
    }

    void Start()
    {
        // Subscribes only when a RoomController is found on the root; without one the probe is
        // never refreshed.
        if (Room == null && transform.root.TryGetComponent<RoomController>(out RoomController _roomController))
        {
            Room = _roomController;
            Room.OnReflectionProbeUpdate += UpdateProbe;
        }
    }
}
