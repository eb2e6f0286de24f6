/*
 * Drives a swinging pendulum trap. ActivateTrap toggles Active and starts an endless DOTween yoyo
 * on the rotation field, and UpdateRotation copies that field to the pendulum's local Y angle on
 * every tween step. Each swing end calls StopMotion, which flips Inverted and re-arms damage; a
 * pending stop request lets the current swing finish and then eases the pendulum to its rest side.
 * Update hurts the player at most once per swing, while the angle is inside the danger band and
 * the hurt trigger reports the player. Tweens carry this instance as their id so that ResetTrap
 * and OnRoomEnabled can kill them.
 */
using MireZo;
using DG.Tweening;
using RogueMansion;
using UnityEngine;

public class PendulumTrap : TrapEntity
{
	#region Variables

	[Space]
	public Transform PendulumTrf;

	public Transform SwingTrf;

	public AudioObject SwingAO;

	public AudioObject HitAO;

	public bool Inverted;

	public bool Active;

	public float StartDelay;

	private bool stopMotion;

	private bool orgInverted;

	private bool stopped;

	private bool ignoreDamage;

	private float rotation;
	#endregion

	#region Implementation
	public override void ActivateTrap()
	{
		bool _prevState = Active;
		// Each call flips the state, but a disabled trap is forced off whatever it was before.
		Active = !Active;
		if (Disabled) Active = false;
		if (Active == false)
		{
			// A stop is only requested for a pendulum that was running, and StopMotion honours it
			// at the next swing end rather than mid-swing.
			if (_prevState) stopMotion = true;
			return;
		}
		StartMotion();

	}

	public override void BloodEffect()
	{
		HitAO.Play(MasterManager.Scene.Player.HitPointTransform);
		MasterManager.Scene.Player.CreateBloodHit(MasterManager.Scene.Player.HitPointTransform, -MasterManager.Scene.Player.ThisTransform.forward, 2, false);
	}
	#endregion

	#region Unity callbacks
	public override void OnRoomDisabled()
	{

	}

	public override void OnRoomEnabled()
	{
		if (Disabled) return;
		if (Active)
		{
			// The old tween is killed and Active cleared so that ActivateTrap toggles it back on
			// and starts a fresh swing.
			DOTween.Kill(this, false);
			Active = false;
			ActivateTrap();
		}
	}

	public override void OnRoomSpawn()
	{
		orgInverted = Inverted;
		ResetTrap();
	}

	public override void OnRoomLoad()
	{

	}
	#endregion

	#region Possible private commands
	public override void ResetTrap()
	{
		Inverted = orgInverted;
		stopMotion = false;
		DOTween.Kill(this, false);
		if (Disabled) return;
		// The rest pose is 95 degrees, or -95 when inverted, which lies outside the 85-degree
		// danger band.
		rotation = Inverted == false ? 95f : -95f;
		UpdateRotation();
	}

	private void StartMotion()
	{
		SwingAO.Play(SwingTrf); // The Swing sound

		// Tweens from the rest side to the opposite side, for example 95 to -95, over 0.8 s after
		// StartDelay, looping forever as a yoyo, and OnStepComplete fires at each end.
		DOTween.To(() => rotation, x => rotation = x, Inverted ? 95f : -95f, .8f).SetDelay(StartDelay).OnUpdate(UpdateRotation).SetLoops(-1, LoopType.Yoyo).SetId(this).SetEase(Ease.InOutCubic).OnStepComplete(StopMotion);
	}

	private void UpdateRotation()
	{
		PendulumTrf.transform.localEulerAngles = new Vector3(0f, rotation, 0f);
	}

	private bool CheckDangerRotation()
	{
		// For example, a rotation of 40 returns true and 90 returns false, so only the lower part
		// of the arc does harm.
		return Mathf.Abs(rotation) < 85;
	}

	private void StopMotion()
	{
		// Flipping at every swing end keeps Inverted matched to the side the pendulum now rests
		// on, and clearing ignoreDamage allows one hit in the next swing.
		Inverted = !Inverted;
		ignoreDamage = false;
		if (stopMotion)
		{
			stopMotion = false;
			DOTween.Kill(this, false);
			PendulumTrf.DOLocalRotate(new Vector3(0, Inverted == false ? 95f : -95f, 0), .25f).SetId(this).SetEase(Ease.InOutCubic);
			return;
		}
		MultiAudioManager.PlayDelayedAudioObject(SwingAO, .2f, SwingTrf);
	}
	#endregion

	#region MonoBehavior methods

	private void Update()
	{
		if (Active || stopMotion)
		{
			//Update the hit direction
			if (MathTools.HeadingValue(SwingTrf.position, MasterManager.Scene.Player.ThisTransform.position, transform.forward) >= 0) hitDirection = transform.forward * 2;
			else hitDirection = -transform.forward * 2;

			if (ignoreDamage == false)
			{
				if (CheckDangerRotation() && HurtTrigger.CheckForPlayer())
				{
					HurtPlayer();
					ignoreDamage = true;
				}
			}
		}
	}
	#endregion
}
