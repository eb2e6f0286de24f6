/*
 * Runs a spike trap that slides its spikes between their spawn-time local position and
 * SpikesHidePosition with short DOTween moves. Each ActivateTrap call flips between raised and
 * hidden, and once Disabled it always hides. Raising enables the hurt trigger and colliders and
 * hurts a player already standing there. Update feeds a per-trap flag into the player's shared
 * SpikesOverlap count. Unless ForceCollisions is set, the trap listens for changes to that count
 * and drops its colliders while the player stands on any raised spikes.
 */
using MireZo;
using DG.Tweening;
using UnityEngine;

public class SpikeTrap : TrapEntity {
	#region Variables

	[Space]
	public Transform SpikesTrf;

	public Vector3 SpikesHidePosition;

	public AudioObject ShowAO;

	public AudioObject HideAO;

	public AudioObject HitAO;

	[Space]
	public Collider[] Colliders;

	public bool ForceCollisions;

	private float AnimationTime = .125f;

	public bool StartHidden = true;

	private Vector3 spikesShowPosition;

	private bool hidden;

	private bool collidersActive;

	private bool ignoreCollisions;

	private RaycastHit _hit;

	private bool spikeOverlap;

	private readonly string spikeColTag = "SpikeCol";
	#endregion

	#region UnityCallbacks

	public override void OnRoomDisabled() {
		if (ForceCollisions == false) {
			MasterManager.Scene.Player.OnSpikesOverlapChange -= OnSpikesChange;
		}
	}

	public override void OnRoomEnabled() {
		if (ForceCollisions == false) {
			MasterManager.Scene.Player.OnSpikesOverlapChange += OnSpikesChange;
		}
	}

	/// <summary>
	/// A positive count disables this trap's colliders at once; clearing the flag does not
	/// re-enable them, which waits for the next SetColliders call.
	/// </summary>
	private void OnSpikesChange(int _spikes) {
		if (_spikes > 0) {
			ignoreCollisions = true;
			DisableColliders();
		} else {
			ignoreCollisions = false;
		}
	}

	private void SetColliders(bool _hidden) {
		for (int i = 0; i < Colliders.Length; i++) {
			// Colliders are solid only when the spikes are up and no overlap is being reported.
			Colliders[i].enabled = _hidden || ignoreCollisions ? false : true;
		}

		collidersActive = !_hidden;
	}

	private void DisableColliders() {
		for (int i = 0; i < Colliders.Length; i++) {
			Colliders[i].enabled = false;
		}
	}

	public override void OnRoomSpawn() {
		spikesShowPosition = SpikesTrf.localPosition;
		// This trap's tweens are killed whenever OnDisabled is invoked.
		OnDisabled += () => DOTween.Kill(this, false);
		ResetTrap();
	}

	public override void OnRoomLoad() {

	}
	#endregion

	private void Toggle(bool _toggle)
	{
		DOTween.Kill(this, false);
		if (_toggle)
		{
			// The state change runs in OnStart, so the trigger and colliders switch as the 0.125 s
			// slide begins, not when it ends.
			SpikesTrf.DOLocalMove(spikesShowPosition, AnimationTime).SetId(this).SetEase(Ease.OutSine).OnStart(() =>
			{
				ShowAO.Play(transform); // Spikes Pop Up
				hidden = false;
				HurtTrigger.Active = true; // enable spikes "hurt" trigger
				SetColliders(hidden);
				//Blood stuff
				HitPlayer();
			});
		}
		if (!_toggle)
		{
			SpikesTrf.DOLocalMove(SpikesHidePosition, AnimationTime).SetId(this).SetEase(Ease.OutSine).OnStart(() =>
			{
				ShowAO.Play(transform); // Spikes Pop down
				hidden = true;
				HurtTrigger.Active = false; // disable spikes "hurt" trigger
				SetColliders(hidden);
			});
		}
	}


	private void HitPlayer()
	{
		if (HurtTrigger.CheckForPlayer())
		{
			HurtPlayer();
			// After one hit the trigger is switched off, so a player standing still is hurt only
			// once per raise.
			HurtTrigger.Active = false;
		}
	}

	private void SetState(bool _hidden)
	{
		if (_hidden) SpikesTrf.localPosition = SpikesHidePosition;
		else SpikesTrf.localPosition = spikesShowPosition;
		hidden = _hidden;
		if (!hidden)
		{
			HurtTrigger.Active = true; // enable spikes "hurt" trigger
			SetColliders(hidden);
		}
		else
		{
			HurtTrigger.Active = false; // disable spikes "hurt" trigger
			SetColliders(hidden);
		}
	}
	#region Implementation
	public override void BloodEffect()
	{
		HitAO.Play(transform);
		MasterManager.Scene.Player.CreateBloodHit(MasterManager.Scene.Player.BottomsHitPointTransform, transform.up, 2, false);
		// Passing true sets the colliders as for hidden spikes, so they stop blocking after a hit
		// even though the spikes stay raised.
		SetColliders(true);
	}

	private void Update()
	{
		// The player counts as overlapping only while the spikes are up.
		bool _spikeOverlap = HurtTrigger.CheckForPlayer() && !hidden;
		// Use a global count of spike traps the player is on top of
		if (spikeOverlap == false && _spikeOverlap)
		{
			spikeOverlap = true;
			// Counting up on the rising edge and down on the falling edge keeps each trap's share
			// of the shared count at 0 or 1.
			MasterManager.Scene.Player.SpikesOverlap++;
		}
		if (spikeOverlap && !_spikeOverlap)
		{
			spikeOverlap = false;
			MasterManager.Scene.Player.SpikesOverlap--;
		}
	}

	public override void ActivateTrap()
	{
		// hidden spikes rise and raised ones drop, because the current hidden flag is passed as
		// the target.
		if (!Disabled) Toggle(hidden);
		else Toggle(false);
	}

	public override void ResetTrap()
	{
		DOTween.Kill(this, false);
		if (Disabled) return;
		// Snaps to the start state without animation, sound or a damage check.
		SetState(StartHidden);
	}
	#endregion
}
