/*
 * Aims a player shadow away from the active room light, either by rotating a projector object or
 * by rotating and stretching a flat shadow mesh. Awake caches the player transform from
 * MasterManager.Scene, points ShadowDirectionTrf straight down and subscribes to room changes.
 * Each room change caches the room's main and secondary lights, and Update re-aims the shadow
 * every frame. Pitch is clamped between 40 and 89 degrees. Without a projector, that pitch only
 * drives a length scale and is then flattened to zero.
 */
using UnityEngine;

public class FakeDynamicShadow : MonoBehaviour
{
    [SerializeField] private bool enableShadow = true;
    public bool EnableShadow
    {
        get => enableShadow;
        set
        {
            enableShadow = value;
            // Unity's null check on the GameObject lets the flag be set even when no projector is
            // assigned.
            if (ProjectorGO) ProjectorGO.SetActive(value);
        }
    }
    RoomController currentRoom;
    Transform PlayerTrf;
    Transform ShadowTrf;
    [Space]
    public GameObject ProjectorGO;
    public Transform ShadowDirectionTrf;
    [SerializeField] private Transform ShadowScaleTrf;
    bool lightExists;
    bool secondaryLightExists;
    Transform lightPointTrf;
    Transform secondaryLightPointTrf;
    Light lightPoint;
    Light secondaryLightPoint;
    bool projector;
    bool quitting;

    void OnValidate()
    {
        if (ProjectorGO != null)
            ProjectorGO.SetActive(EnableShadow);
    }

    void Awake()
    {
        // MasterManager.Scene.Player must already be set when this Awake runs.
        PlayerTrf = MasterManager.Scene.Player.ThisTransform;
        ShadowTrf = ShadowDirectionTrf;

        // When ProjectorGO is absent, UpdatePlayerShadowDirection uses the mesh mode instead.
        projector = ProjectorGO != null;

        if (MasterManager.Scene.CurrentRoom != null)
            OnRoomChange(MasterManager.Scene.PreviousRoom, MasterManager.Scene.CurrentRoom);
        MasterManager.Scene.OnRoomChange += OnRoomChange;

        if (projector)
            ProjectorGO.SetActive(EnableShadow);

        // Starting straight down matches the aim that the fallback light produces when no room
        // light is active.
        ShadowTrf.rotation = Quaternion.LookRotation(Vector3.down);
    }

    void OnApplicationQuit()
    {
        quitting = true;
    }

    void OnDestroy()
    {
        // Unsubscribing is skipped only during application shutdown, since OnApplicationQuit has
        // already set the flag by then.
        if (quitting)
            return;
        MasterManager.Scene.OnRoomChange -= OnRoomChange;
    }

    void OnRoomChange(RoomController _prevRoom, RoomController _newRoom)
    {
        currentRoom = _newRoom;
        lightExists = currentRoom.MainLight != null;
        if (lightExists)
        {
            lightPoint = currentRoom.MainLight;
            lightPointTrf = currentRoom.MainLight.transform;
        }

        secondaryLightExists = currentRoom.SecondaryLight != null;
        if (secondaryLightExists)
        {
            secondaryLightPoint = currentRoom.SecondaryLight;
            secondaryLightPointTrf = currentRoom.SecondaryLight.transform;
        }

        UpdatePlayerShadowDirection();
    }

    void Update()
    {
        UpdatePlayerShadowDirection();
    }

    void UpdatePlayerShadowDirection()
    {
        if (!EnableShadow)
            return;

        Vector3 rotPos = PlayerTrf.position;
        // The fallback light sits 0.25 units above the player. Once negated, the aim becomes
        // straight down, which the clamp turns into 89 degrees of pitch.
        Vector3 lightPos = rotPos + Vector3.up * 0.25f;

        bool main = lightExists && lightPoint.isActiveAndEnabled;
        bool secondary = secondaryLightExists && secondaryLightPoint.isActiveAndEnabled;

        // The main light takes priority over the secondary one.
        if (!main && secondary)
        {
            lightPos = secondaryLightPointTrf.position;
        }
        if (main)
        {
            lightPos = lightPointTrf.position;
        }

        if (lightPos.y < rotPos.y)
            lightPos.y = rotPos.y + 0.25f;

        // Unlike the directional blob, this keeps the full 3D direction from the light to the
        // player, so a higher light gives a steeper downward pitch.
        Vector3 dirVctr = new Vector3(lightPos.x - rotPos.x, lightPos.y - rotPos.y, lightPos.z - rotPos.z);

        dirVctr *= -1;

        if (dirVctr != Vector3.zero && !MathTools.Vector3NanCheck(dirVctr))
            ShadowTrf.rotation = Quaternion.LookRotation(dirVctr);

        Vector3 eulerAngles = ShadowTrf.eulerAngles;
        // The Euler x of a downward look is the positive pitch below the horizon. Clamping keeps
        // it between 40 and 89, and an upward aim, which reads near 270 to 360, ends at 89.
        eulerAngles.x = Mathf.Clamp(eulerAngles.x, 40, 89);

        if (!projector)
        {
            // Mathf.Lerp clamps t to the range 0 to 1, so only pitches within one degree of 89
            // change the length. A pitch of 89 gives 0.507009, 88.5 gives about 1.033, and 88 or
            // lower gives 1.5595.
            float scaleDiff = Mathf.Abs(eulerAngles.x - 89);
            ShadowScaleTrf.localScale = new Vector3(ShadowScaleTrf.localScale.x, ShadowScaleTrf.localScale.y, Mathf.Lerp(0.507009f, 1.5595f, scaleDiff));

            // The mesh keeps only its yaw and lies flat, while the scale carries the steepness.
            eulerAngles.x = 0;
        }

        ShadowTrf.eulerAngles = eulerAngles;
    }
}
