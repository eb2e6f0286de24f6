/*
 * Fades a ghost's renderers in while the fear-warp state is on and the player is more than 3 units
 * from a point one unit above the ghost, and fades them out otherwise. Alpha is tweened in
 * unscaled time and written to every renderer through one shared property block. Once the ghost
 * has been fully visible for over a second, the player stepping within range disables it for good.
 */
using UnityEngine;
using DG.Tweening;

public class GhostEntity : MonoBehaviour
{
    private float InvisibleRange = 3f;

    public Renderer[] Visuals;

    private bool showing = false;

    private MaterialPropertyBlock dissolveMaterialPropertyBlock;
    private int alphaPropID = Shader.PropertyToID("_GlobalAlpha");

    private float AlphaFadeDuration = 0.5f;

    private bool showGhost = false;
    private Transform thisTransform;

    private float alphaValue;
    private float playerDistance;
    private float visibleTime;
    private bool disableGhost;

    private void FixedUpdate()
    {
        // Visible time counts only while the ghost is fully faded in.
        if (showing && alphaValue > 0.99f) //avoid flickering
        {
            visibleTime += Time.deltaTime;
        }
    }

    private void Awake()
    {
        dissolveMaterialPropertyBlock = new MaterialPropertyBlock();
        thisTransform = transform;
        alphaValue = 0;
        showing = false;
        UpdateAlpha();
    }
    private void Update()
    {
        CheckDist();
    }
    private void CheckDist()
    {
        bool allowGhost = MasterManager.Scene.FearWarped && !disableGhost;
        playerDistance = MathTools.Distance(thisTransform.position + Vector3.up, MasterManager.Scene.Player.ThisTransform.position);
        showGhost = allowGhost && playerDistance > InvisibleRange;

        if (!showing && showGhost)
        {
            showing = true;
            ToggleGhost(true);
        }
        if (showing && !showGhost)
        {
            showing = false;
            ToggleGhost(false);
        }

        // Nothing here clears disableGhost, so from then on showGhost stays false and the ghost
        // fades out.
        if (visibleTime > 1 && playerDistance <= InvisibleRange)
        {
            disableGhost = true;
        }
    }

    private void ToggleGhost(bool _toggle)
    {
        DOTween.Kill(gameObject, false);
        if (!_toggle)
        {
            DOTween.To(() => alphaValue, x => alphaValue = x, 0, AlphaFadeDuration).OnUpdate(UpdateAlpha).SetUpdate(true).SetId(gameObject);
            return;
        }

        // Fade-in takes twice as long as fade-out, 1 second against 0.5; killing by the GameObject
        // id first stops an opposite fade midway.
        DOTween.To(() => alphaValue, x => alphaValue = x, 1, AlphaFadeDuration * 2).OnUpdate(UpdateAlpha).SetUpdate(true).SetId(gameObject);
    }

    private void UpdateAlpha()
    {
        dissolveMaterialPropertyBlock.SetFloat(alphaPropID, alphaValue);
        for (int i = 0; i < Visuals.Length; i++)
        {
            this.Visuals[i].SetPropertyBlock(dissolveMaterialPropertyBlock);
        }
    }
}
