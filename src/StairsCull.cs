/*
 * Hides the stair renderers while the player is below StairYStartPos and the reference entity is
 * culled, fading their transparency to 0 over 0.15 seconds, and back to 1 otherwise. ToShow only
 * casts shadows while the stairs are visible and is fully rendered while they are culled. The
 * Transparency setter pushes each value to all renderers through one property block.
 */
using DG.Tweening;
using UnityEngine;

public class StairsCull : MonoBehaviour
{
    private bool culled;

    private Transform playerTrf;

    public Renderer[] RenderersToCull;
    public Renderer ToShow;

    [Space]
    public CullableEntity CullReference;
    public float StairYStartPos;

    private float transparency;

    private MaterialPropertyBlock materialPropertyBlock;

    public float Transparency { get => transparency; set {
            transparency = value;
            UpdateTransparencyMaterial();
        } }

    private void UpdateTransparencyMaterial()
    {
        materialPropertyBlock.SetFloat(MasterManager.TransparencyShaderID, transparency);

        foreach (Renderer renderer in RenderersToCull)
        {
            renderer.SetPropertyBlock(materialPropertyBlock);
        }
    }

    private void Awake()
    {
        transparency = 1;
        materialPropertyBlock = new MaterialPropertyBlock();
        ToShow.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
    }

    void Start()
    {
        playerTrf = MasterManager.Scene.Player.ThisTransform;
    }

    void Update()
    {
        if(playerTrf.position.y < StairYStartPos && CullReference.Culled)
        {
            Cull(true);
        }
        else
        {
            Cull(false);
        }
    }

    private void Cull(bool _cull)
    {
        // Update calls this every frame; returning when nothing changed keeps the running tween
        // from being restarted.
        if(_cull == culled)
        { return; }

        culled = _cull;

        ToShow.shadowCastingMode = _cull ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;

        DOTween.Kill(this, false);
        DOTween.To(() => Transparency, x => Transparency = x, (_cull) ? 0 : 1, 0.15f).SetId(this);
    }
}
