using UnityEngine;
using DG.Tweening;
using MireZo;

/// <summary>
/// Fades a set of renderers between visible (0) and dissolved (1) through the _DissolvePercent
/// shader property, with an optional sound and a shadow renderer that switches off halfway.
/// </summary>
public class DissolveEffect : MonoBehaviour
{
    [SerializeField] AudioObject dissolveSound;
    [SerializeField] Renderer[] visuals;
    [SerializeField] Renderer Shadow;
    public Transform SoundTrf;
    private int dissolveID = Shader.PropertyToID("_DissolvePercent");
    private MaterialPropertyBlock dissolveMaterialPropertyBlock;
    private float dissolveValue;

    public bool PlaySound = true;
    public float DissolveDuration = 0.8f;
    bool usingShadow;
    public bool StartDissolved;
    public bool IgnoreTimeScale;

    private void Awake()
    {
        dissolveMaterialPropertyBlock = new MaterialPropertyBlock();
        // Cached once so UpdateDissolve never touches a missing Shadow renderer; assigning a
        // shadow after Awake has no effect.
        usingShadow = Shadow;

        // Applies the fully dissolved state immediately, with no tween and no sound.
        if (StartDissolved)
        {
            dissolveValue = 1;
            UpdateDissolve();
        }
    }

    /// <summary>
    /// false dissolves in (1 to 0), true dissolves out (0 to 1); each call restarts from the end
    /// value rather than from the current one.
    /// </summary>
    public void ToggleDissolve(bool _toggle)
    {
        // Kills any running dissolve on this object first so two tweens never fight over
        // dissolveValue; the kill does not complete the old tween.
        DOTween.Kill(gameObject, false);

        if (!_toggle)
        {
            dissolveValue = 1;
            PlaySFX();
            if (!IgnoreTimeScale)
            {
                DOTween.To(() => dissolveValue,
                x => dissolveValue = x, 0, DissolveDuration)
                .OnUpdate(UpdateDissolve).SetId(gameObject);
            }
            else
            {
                DOTween.To(() => dissolveValue,
                x => dissolveValue = x, 0, DissolveDuration)
                .OnUpdate(UpdateDissolve).SetUpdate(true).SetId(gameObject);
            }
            return;
        }

        dissolveValue = 0;
        PlaySFX();

        if (!IgnoreTimeScale)
        {
            DOTween.To(() => dissolveValue,
            x => dissolveValue = x, 1, DissolveDuration)
            .OnUpdate(UpdateDissolve).SetId(gameObject);
        }
        else
        {
            DOTween.To(() => dissolveValue,
            x => dissolveValue = x, 1, DissolveDuration)
            .OnUpdate(UpdateDissolve).SetUpdate(true).SetId(gameObject);
        }
    }

    void PlaySFX()
    {
        if (!PlaySound)
        {
            return;
        }
        if (!IgnoreTimeScale)
        {
            dissolveSound.Play(SoundTrf);
        }
        else
        {
            // Paired with the unscaled tween, so the sound is not held back by a pause either.
            dissolveSound.PlayIgnoringPause(SoundTrf);
        }
    }

    void UpdateDissolve()
    {
        if (usingShadow)
        {
            // The shadow is on up to half dissolved and off past it, e.g. 0.5 keeps it shown and
            // 0.51 hides it.
            if (dissolveValue <= 0.5f)
            {
                Shadow.enabled = true;
            }

            if (dissolveValue > 0.5f)
            {
                Shadow.enabled = false;
            }
        }

        // One shared property block is written to every renderer, so all visuals always show the
        // same dissolve value.
        dissolveMaterialPropertyBlock.SetFloat(dissolveID, dissolveValue);
        
        for (int i = 0; i < visuals.Length; i++)
        {
            visuals[i].SetPropertyBlock(dissolveMaterialPropertyBlock);
        }
    }
}
