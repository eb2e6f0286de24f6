/*
 * Fades a renderer out when the player moves past this wall's plane along its facing, and back in
 * when they return. Awake caches the wall's position and facing and creates one property block.
 * Update compares the player's coordinate on that axis with the position plus offset and calls
 * Cull. Cull tweens Transparency over 0.2 seconds, and its setter pushes the value to the
 * renderer.
 */
using UnityEngine;
using DG.Tweening;

public class ModuleWallCulling : MonoBehaviour
{
    [Space]
    public float offset = 0.1f;

    bool culled;
    Transform playerTrf;

    float transparency;
    bool firstCull = true;
    MaterialPropertyBlock materialPropertyBlock;

    public Renderer RendererToCull;
    [HideInInspector]
    public Vector3 Position, Direction;

    //Propertys
    public float Transparency
    {
        set
        {
            transparency = value;
            UpdateTransparencyMaterial();
        }
        get
        {
            return transparency;
        }
    }
    //Propertys

    //Custom Methods
    void UpdateTransparencyMaterial()
    {
        materialPropertyBlock.SetFloat(MasterManager.TransparencyShaderID, transparency);
        RendererToCull.SetPropertyBlock(materialPropertyBlock);
    }
    //Custom Methods



    void Awake()
    {
        transparency = 1f;
        materialPropertyBlock = new MaterialPropertyBlock();

        Position = transform.position;
        Direction = transform.forward;
    }

    void Start()
    {
        //Component Gathering
        playerTrf = MasterManager.Scene.Player.ThisTransform;
    }

    void Update()
    {
        // A facing that isn't mostly along one of the four axis directions matches no branch, and
        // Cull is never called.
        if (Direction.z > 0.5f)
        {
            //In Position
            if (playerTrf.position.z > (Position.z + offset))
                Cull(true);
            //Out of Position
            else
                Cull(false);
        }
        else if (Direction.z < -0.5f)
        {
            //In Position
            if (playerTrf.position.z < (Position.z - offset))
                Cull(true);
            //Out of Position
            else
                Cull(false);
        }
        else if (Direction.x > 0.5f)
        {
            //In Position
            if (playerTrf.position.x > (Position.x + offset))
                Cull(true);
            //Out of Position
            else
                Cull(false);
        }
        else if (Direction.x < -0.5f)
        {
            //In Position
            if (playerTrf.position.x < (Position.x - offset))
                Cull(true);
            //Out of Position
            else
                Cull(false);
        }
    }

    void Cull(bool _cull)
    {
        //Don't execute if is the same option
        if (!firstCull && _cull == culled)
            return;

        culled = _cull;
        firstCull = false;

        // Killing by this id stops an unfinished fade first, so two tweens never drive
        // Transparency at once; SetUpdate(true) ignores time scale.
        DOTween.Kill(this);
        DOTween.To(() => Transparency, (x) => Transparency = x, (_cull ? 0f : 1f), 0.2f).SetUpdate(true).SetId(this);
    }
}
