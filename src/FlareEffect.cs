/*
 * Drives a flare's visuals and sound. Turning it on plays the particles, raises the light to 3.4
 * in half a second, hands off to an endless flicker and fades the burn sound in. Turning it off
 * stops the particles and fades the light and sound out.
 */
using MireZo;
using DG.Tweening;
using UnityEngine;

public class FlareEffect : MonoBehaviour
{
	public ParticleSystem FlarePar;

	public Light FlareLight;

	public MultiAudioSource BurnAS;

	private readonly float defaultLightIntensity = 2.7f;

	public void Toggle(bool _toggle)
	{
		if (_toggle)
		{
			this.FlarePar.Play();
			DOTween.Kill(this.FlareLight, false);
			this.FlareLight.enabled = true;
			this.FlareLight.intensity = 0f;
			this.FlareLight.DOIntensity(3.4f, 0.5f).SetEase(Ease.OutCirc).SetId(this.FlareLight).OnComplete(new TweenCallback(this.StartSequence));
			this.BurnAS.PlayFadeIn(0.25f);
		}
		else
		{
			this.FlarePar.Stop();
			DOTween.Kill(this.FlareLight, false);
			this.FlareLight.DOIntensity(0f, 1f).SetEase(Ease.OutCirc).SetId(this.FlareLight).OnComplete(delegate
			{
				this.FlareLight.enabled = true;
			});
			this.BurnAS.FadeOut(0.5f, false);
		}
	}

	private void StartSequence()
	{
		Sequence sequence = DOTween.Sequence();
		sequence.Append(this.FlareLight.DOIntensity(2.7f, 0.1f).SetEase(Ease.InSine));
		sequence.Append(this.FlareLight.DOIntensity(3.5f, 0.25f).SetEase(Ease.InSine));
		// Uses the light as its id, so the DOTween.Kill calls in Toggle stop this endless loop
		// too.
		sequence.SetId(this.FlareLight);
		sequence.SetLoops(-1);
	}
}
