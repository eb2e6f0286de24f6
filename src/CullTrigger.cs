/*
 * Hides a set of renderers, keeping their shadows, and turns off shadows on a set of lights while
 * the player stands inside this object's box collider, or outside it when Inverted is set. Awake
 * caches the box's world bounds. Update tests the player position every few frames and applies a
 * change only when the inside/outside result flips. InvertCulling swaps which result culls.
 */
using UnityEngine;
using Rewired;

public class CullTrigger : MonoBehaviour {
    private BoxCollider Coll;
    private Transform playerTransform;
    Vector3 leftFacePosition;
    Vector3 rightFacePosition;
    Vector3 frontFacePosition;
    Vector3 backFacePosition;
    Vector3 topFacePosition;
    Vector3 bottomFacePosition;
    bool cullEntities = false;

    [Space]
    public bool Inverted = false;
    public bool InvertCulling = false;
    public Renderer[] Renderers;
    public Light[] Lights;

    private bool hasRenderers = false;
    private bool hasLights = false;

    public int CheckRate = 5;
    int updateRate;
    bool firstTime = true;

    private void Awake() {
        Coll = GetComponent<BoxCollider>();
        playerTransform = MasterManager.Scene.Player.ThisTransform;
        // The bounds are read once in world space, so later moves or resizes of the collider are
        // not picked up.
        Vector3 maxBound = Coll.bounds.max;
        Vector3 minBound = Coll.bounds.min;
        Vector3 center = Coll.bounds.center;

        leftFacePosition = center;
        leftFacePosition.x = minBound.x;

        rightFacePosition = center;
        rightFacePosition.x = maxBound.x;

        bottomFacePosition = center;
        bottomFacePosition.y = minBound.y;

        topFacePosition = center;
        topFacePosition.y = maxBound.y;

        backFacePosition = center;
        backFacePosition.z = minBound.z;

        frontFacePosition = center;
        frontFacePosition.z = maxBound.z;

        hasRenderers = Renderers.Length > 0;
        hasLights = Lights.Length > 0;
    }

    private bool PlayerInsideTrigger() {
        Vector3 playerPosition = playerTransform.position;

        // Strict comparisons treat a player standing exactly on a face as outside.
        bool isWithinX = playerPosition.x > leftFacePosition.x && playerPosition.x < rightFacePosition.x;
        bool isWithinY = playerPosition.y < topFacePosition.y && playerPosition.y > bottomFacePosition.y;
        bool isWithinZ = playerPosition.z < frontFacePosition.z && playerPosition.z > backFacePosition.z;

        return isWithinX && isWithinY && isWithinZ;
    }

    private void Update() {
        // Avoid to check every frame if the player is inside
        // bounding box like to avoid overloading cpu and ensure that meshes are being painted
        if (!firstTime) {
            // With CheckRate 5, the method returns on five frames and checks on the sixth. The
            // first frame always checks.
            if (updateRate < CheckRate) {
                updateRate++;
                return;
            } else {
                updateRate = 0;
            }
        }
        bool canCheck = true;
        var isInFirstPerson = MasterManager.Scene.Player.GameCamera.FirstPerson;
        // In first person the cull branch is never taken, so renderers and shadows are restored,
        // unless InvertCulling is set.
        if (isInFirstPerson) {
            canCheck = false;
        }
        if (canCheck && !Inverted && PlayerInsideTrigger() || canCheck && Inverted && !PlayerInsideTrigger()) {
            // Changes are applied only on a transition, or on the first check so the objects start
            // in a known state.
            if (cullEntities == false || firstTime) {
                CullRenderers(true);
                CullShadows(true);
            }

            cullEntities = true;
        } else {
            if (cullEntities == true || firstTime) {
                CullRenderers(false);
                CullShadows(false);
            }

            cullEntities = false;
        }
    }

    void CullRenderers(bool _cull) {
        if (!hasRenderers) {
            return;
        }

        if (InvertCulling) {
            _cull = !_cull;
        }

        for (int i = 0; i < Renderers.Length; i++) {
            // For example... we should not use Disabled because for shadow cast is needed
            // other way could be change the layer of the managed renderer
            Renderers[i].shadowCastingMode = _cull ? UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly : UnityEngine.Rendering.ShadowCastingMode.On;
        }

        // firstTime clears only when one of these methods gets past its early return. With both
        // arrays empty, every frame is checked.
        firstTime = false;
    }

    void CullShadows(bool _cull) {
        if (!hasLights) {
            return;
        }

        if (InvertCulling) {
            _cull = !_cull;
        }

        for(int i = 0; i < Lights.Length; i++) {
            // Culled lights drop to no shadows. Otherwise they are set to soft shadows, whatever
            // they used before.
            Lights[i].shadows = _cull == true ? LightShadows.None : LightShadows.Soft;
        }

        firstTime = false;
    }
}
