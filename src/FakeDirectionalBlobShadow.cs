/*
 * Orients and fades a flat sprite shadow so that it points away from the current room's light
 * across the ground plane. Awake caches transforms and the initial forward, then listens for room
 * changes from MasterManager.Scene. Each room change refreshes the cached main and secondary Light
 * references, and Update recomputes direction and opacity every frame from them. Opacity combines
 * a distance-based alpha with a multiplier that eases toward zero when a downward raycast finds
 * flat solid ground 0.25 units or more below RaycastBPoint.
 */
using UnityEngine;

public class FakeDirectionalBlobShadow : MonoBehaviour
{
    public SpriteRenderer Shadow;
    public Transform RaycastAPoint;
    public Transform RaycastBPoint;

    [Space]
    [SerializeField] private bool enableShadow = true;
    public bool EnableShadow
    {
        get => enableShadow;
        // Setting the property also toggles the SpriteRenderer. Turning it off hides the sprite
        // and makes UpdatehadowDirection return early, which freezes both rotation and alpha.
        set
        {
            enableShadow = value;
            Shadow.enabled = value;
        }
    }
    Transform originTrf;
    Transform parentTrf;
    RoomController currentRoom;
    bool lightExists;
    bool secondaryLightExists;
    Transform lightPointTrf;
    Transform secondaryLightPointTrf;
    Light lightPoint;
    Light secondaryLightPoint;
    float shadowOpacityMultiplier = 1f;
    /// <summary>
    /// These are the bounds passed to MathTools.MinMaxRangePercent together with the XZ light
    /// distance. Only the alpha of defaultShadowColor is read below.
    /// </summary>
    readonly Vector2 lightRangeLimit = new Vector2(0.8f, 0.2f);
    readonly Color defaultShadowColor = new Color(1, 1, 1, 0.75f);
    float lightDistance;
    float secondaryLightDistance;
    Vector3 defaultDirection;
    bool quitting;

    /// <summary>
    /// In the editor the sprite colour is reset to fully transparent, and the first
    /// UpdatehadowDirection call writes the real alpha.
    /// </summary>
    void OnValidate()
    {
        if (Shadow != null)
        {
            Shadow.color = Color.clear;
            Shadow.enabled = EnableShadow;
        }
    }

    void Awake()
    {
        originTrf = transform;
        parentTrf = transform.parent;
        // Stored once and used as the fallback heading when no room light is active.
        defaultDirection = originTrf.forward;

        // A room that is already current when this component wakes is handled immediately, so
        // lights are cached before the first Update. Later rooms arrive through the event.
        if (MasterManager.Scene.CurrentRoom != null)
            OnRoomChange(MasterManager.Scene.PreviousRoom, MasterManager.Scene.CurrentRoom);
        MasterManager.Scene.OnRoomChange += OnRoomChange;
    }

    void OnApplicationQuit()
    {
        quitting = true;
    }

    void OnDestroy()
    {
        // OnApplicationQuit runs before objects are destroyed on quit, so unsubscribing is skipped
        // only during application shutdown.
        if (quitting)
            return;
        MasterManager.Scene.OnRoomChange -= OnRoomChange;
    }

    void OnRoomChange(RoomController _prevRoom, RoomController _newRoom)
    {
        // _newRoom must be non-null. The distances stored here are recomputed in
        // UpdatehadowDirection for whichever light ends up being used.
        currentRoom = _newRoom;
        lightExists = currentRoom.MainLight != null;
        if (lightExists)
        {
            lightPoint = currentRoom.MainLight;
            lightPointTrf = currentRoom.MainLight.transform;

            lightDistance = GetLightDistanceXZ(originTrf.position, lightPointTrf.position);
        }

        secondaryLightExists = currentRoom.SecondaryLight != null;
        if (secondaryLightExists)
        {
            secondaryLightPoint = currentRoom.SecondaryLight;
            secondaryLightPointTrf = currentRoom.SecondaryLight.transform;

            secondaryLightDistance = GetLightDistanceXZ(originTrf.position, secondaryLightPointTrf.position);
        }

        UpdatehadowDirection();
    }

    void Update()
    {
        UpdatehadowDirection();
    }

    void UpdatehadowDirection()
    {
        if (!EnableShadow)
            return;

        Vector3 rotPos = originTrf.position;
        // The fallback light sits 0.1 units behind the object along its Awake-time forward. After
        // the negation and flattening below, this yields the XZ part of defaultDirection, so the
        // shadow keeps its original heading.
        Vector3 lightPos = rotPos + defaultDirection * -0.1f;

        bool main = lightExists && lightPoint.isActiveAndEnabled;
        bool secondary = secondaryLightExists && secondaryLightPoint.isActiveAndEnabled;

        float workDist = 0f;

        // The main light wins whenever it is active. The secondary light is used only when the
        // main one is missing or disabled, and with neither light workDist stays 0.
        if (!main && secondary) //Use secondary light for calculations
        {
            lightPos = secondaryLightPointTrf.position;
            secondaryLightDistance = GetLightDistanceXZ(rotPos, lightPos);
            workDist = secondaryLightDistance;
        }

        if (main) //Use main light for calculations
        {
            lightPos = lightPointTrf.position;
            lightDistance = GetLightDistanceXZ(rotPos, lightPos);
            workDist = lightDistance;
        }

        if (lightPos.y < rotPos.y)
            lightPos.y = rotPos.y + 0.25f;

        // Builds the vector from the object to the light, negates it so it points away from the
        // light, then flattens it to XZ. Example: an object at (0,0,0) and a light at (2,3,1) give
        // (-2,0,-1), so the sprite faces away from the light along the ground.
        Vector3 dirVctr = new Vector3(lightPos.x - rotPos.x, lightPos.y - rotPos.y, lightPos.z - rotPos.z);

        dirVctr *= -1;
        dirVctr.y = 0;

        // Alpha is 0.75 times one minus MathTools.MinMaxRangePercent of the XZ distance, taken
        // between the 0.8 and 0.2 bounds.
        float diff = 1 - MathTools.MinMaxRangePercent(lightRangeLimit.x, lightRangeLimit.y, workDist);
        float opacity = defaultShadowColor.a * diff;

        Color s_col = Shadow.color;
        s_col.a = opacity;

        bool targetValue = false;

        // The target multiplier is 1 when the down ray misses solid geometry within 30 units, hits
        // a surface with normal.y of 0.8 or less, or hits flat ground closer than 0.25. Flat
        // ground further below gives 0.
        if (Physics.Raycast(RaycastBPoint.position, Vector3.down, out RaycastHit raycastHit, 30, (int)MasterManager.Layers.Solid) && raycastHit.normal.y > 0.8f)
        {
            if (raycastHit.distance < 0.25f)
                targetValue = true;
        }
        else
            targetValue = true;

        // The multiplier is eased toward the target at rate 8 instead of snapping, so the shadow
        // fades in and out. Multiplying a Color scales all four channels, RGB included.
        shadowOpacityMultiplier = MathTools.ExponentialLerp(shadowOpacityMultiplier, targetValue ? 1 : 0, 8, false);
        s_col *= shadowOpacityMultiplier;

        Shadow.color = s_col;

        // Assigning a zero or NaN vector to forward is invalid, so in that case the previous
        // rotation is kept. This happens, for example, with a light directly above the object.
        if (dirVctr != Vector3.zero && !MathTools.Vector3NanCheck(dirVctr))
            originTrf.forward = dirVctr;
    }

    /// <summary>
    /// Measures horizontal distance only; height differences between the object and the light are
    /// ignored.
    /// </summary>
    float GetLightDistanceXZ(Vector3 _thisPos, Vector3 _lightPos)
    {
        return MathTools.Distance(_thisPos, _lightPos, MathTools.DistanceAxis.XZ);
    }
}
