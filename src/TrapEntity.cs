/*
 * Base for room traps: subclasses supply activation, reset and blood effects, while HurtPlayer
 * deals Damage along hitDirection and then calls the subclass's BloodEffect.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class TrapEntity : RoomCallbacks
{
	public int Damage = 30;

	[HideInInspector]
	public bool Disabled;

	[HideInInspector]
	protected Vector3 hitDirection = Vector3.zero;

	[HideInInspector]
	public UnityAction OnDisabled;

	public RogueMansion.EventTrigger HurtTrigger;

	public abstract void ActivateTrap();

	public abstract void ResetTrap();

	public abstract void BloodEffect();

	#region Helpers

	public void Start()
	{
		// The hurt trigger starts inactive, and OneTime is cleared so that it is not single-use.
		HurtTrigger.Active = false;
		HurtTrigger.OneTime = false;
	}

	protected void HurtPlayer()
	{
		MasterManager.Scene.Player.TakeDamage(Damage, hitDirection, true, 0, true, false, true);
		BloodEffect();
	}
	#endregion
}
