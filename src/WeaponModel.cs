/*
 * Places a weapon model either at its origin or at an alternate local offset, and holds named
 * events that can each play an animation clip. SetAlternatePosition snaps the model straight to
 * the chosen spot, while Update eases toward it every frame at speed 20. Both write to the
 * transform that Awake caches.
 */
using System;
using StackableDecorator;
using UnityEngine;
using UnityEngine.Events;

public class WeaponModel : MonoBehaviour
{
	public bool AlternatePosition;

	public bool HasMuzzleFlash;

	[StackableField]
	[ShowIf("$HasMuzzleFlash")]
	public ParticleSystem MuzzleFlash;

	[SerializeField]
	private Vector3 AlternateLocalPosition;

	private Vector3 localPos;

	public GameObject WeaponGO;

	private Transform trf;

	[Space]
	public WeaponModel.WeaponEvent[] Events;

	public void SetAlternatePosition(bool _alternatePos)
	{
		this.AlternatePosition = _alternatePos;
		this.localPos = (this.AlternatePosition ? this.AlternateLocalPosition : Vector3.zero);
		this.trf.localPosition = this.localPos;
	}

	public void Update()
	{
		// At 60 fps, speed 20 gives t = 1/3, so each frame closes a third of the remaining gap.
		this.localPos = MathTools.ExponentialLerp(this.localPos, this.AlternatePosition ? this.AlternateLocalPosition : Vector3.zero, 20f, false);
		this.trf.localPosition = this.localPos;
	}

	private void Awake()
	{
		this.trf = this.WeaponGO.transform;
	}

	[Serializable]
	public class WeaponEvent
	{
		public string EventName = string.Empty;

		public UnityEvent Action;

		public bool PlayAnimation;

		public WeaponModel.WeaponAnimation Anim;
	}

	[Serializable]
	public class WeaponAnimation
	{
		public Animation Anim;

		public string DefaultClip;

		public string ClipToPlay;

		private string currentClip;

		/// <summary>
		/// Does nothing during a scripted player animation. Otherwise it plays the clip and adds
		/// itself to the player's AnimationsToReset list.
		/// </summary>
		public void PlayClip()
		{
			if (MasterManager.Scene.Player.DoingScriptedAnimation)
			{
				return;
			}
			this.Anim.Play(this.ClipToPlay, PlayMode.StopAll);
			this.currentClip = this.ClipToPlay;
			MasterManager.Scene.Player.AnimationsToReset.Add(this);
		}

		public void ResetAnimation()
		{
			// Plays the default clip only if the last clip played differs from it. currentClip
			// itself is left unchanged.
			if (this.currentClip != this.DefaultClip)
			{
				this.Anim.Play(this.DefaultClip, PlayMode.StopAll);
			}
		}
	}
}
