/*
 * A room-owned light that registers itself with its room on spawn and switches its Light, extra
 * objects and an optional on/off material together. When the room is enabled, it is lit unless the
 * scene's global lights-off flag or the room's DarkRoom flag is set. Each toggle asks the room to
 * refresh its reflection probes.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LightEntity : RoomCallbacks
{
    public Light Light;
    public GameObject[] ExtraGOs;
    [Space]
    public bool ChangeMaterial;
    public MeshRenderer Rndr;
    public int MaterialIndex;
    public Material OffMat;
    public Material OnMat;
    bool disableLightComponent;

    [Space]
    public bool IgnoreLightOffEvent;

    public override void OnRoomDisabled() { }

    public override void OnRoomEnabled()
    {
        ToggleLight(!MasterManager.Scene.LightsOff && !Room.DarkRoom);
    }

    public override void OnRoomLoad() { }

    public override void OnRoomSpawn()
    {
        Room.LightEntities.Add(this);
        // Recorded at spawn, so ToggleLight touches the Light component only for entities that
        // were spawned with one assigned.
        disableLightComponent = Light != null;
    }

    public void ToggleLight(bool _toggle)
    {
        if (IgnoreLightOffEvent)
            return;

        if (disableLightComponent) Light.enabled = _toggle;

        for (int i = 0; i < ExtraGOs.Length; i++)
            ExtraGOs[i].SetActive(_toggle);

        if (ChangeMaterial)
        {
            // sharedMaterials returns a copy of the array, so the slot is changed on that copy and
            // then assigned back.
            Material[] sharedMaterials = Rndr.sharedMaterials;
            sharedMaterials[MaterialIndex] = _toggle ? OnMat : OffMat;
            Rndr.sharedMaterials = sharedMaterials;
        }

        Room.OnReflectionProbeUpdate?.Invoke();
    }
}
