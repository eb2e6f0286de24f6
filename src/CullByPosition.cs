/*
 * Switches renderers to shadow-only and disables colliders while the player is above YPos (below
 * it when Inverted), and restores both otherwise. A first-person camera always restores them.
 * Update calls CullRenderers only when the state flips, plus once on the first frame.
 */
using UnityEngine;

public class CullByPosition : MonoBehaviour
{
    bool firstTime = true;
    public float YPos;
    public bool Inverted;
    public Renderer[] Renderers;
    public Collider[] Colliders;
	Transform playerTransform;

    void Start()
    {
        playerTransform = MasterManager.Scene.Player.ThisTransform;    
    }
    bool cullEntities;
    void Update()
    {
        bool toggle = true;
        if (MasterManager.Scene.Player.GameCamera.FirstPerson)
        {
            toggle = false;
        }
        // && binds tighter than ||, so this reads as two complete conditions. Example: YPos 5, not
        // Inverted, player y 6 → cull.
        if (toggle && !Inverted && playerTransform.position.y > YPos || toggle && Inverted && playerTransform.position.y < YPos)
        {
            if (!cullEntities || firstTime)
            {
                CullRenderers(true);
            }
            cullEntities = true;
        }
        else
        {
            if (cullEntities || firstTime)
            {
                CullRenderers(false);
            }
            cullEntities = false;
        }
    }
    void CullRenderers(bool _cull)
    {
        for (int i = 0; i < Renderers.Length; i++)
        {
            // ShadowsOnly hides the mesh but keeps the shadow it casts.
            Renderers[i].shadowCastingMode = _cull ? UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly : UnityEngine.Rendering.ShadowCastingMode.On;
        }
        for (int i = 0; i < Colliders.Length; i++)
        {
            Colliders[i].enabled = !_cull;
        }
        firstTime = false;
    }
}
