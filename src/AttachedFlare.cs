/*
 * Attaches a burning flare to an enemy's blood point and deals damage over time. Activate on a
 * living enemy marks it as flared and starts a looping tween that applies damage at the end of
 * each cycle, then calls Deactivate. On a dead enemy it runs one short tween and then calls
 * Deactivate. LateUpdate keeps the flare on its point while either timer runs, and a room change
 * deactivates it at once.
 */
using DG.Tweening;
using UnityEngine;

public class AttachedFlare : MonoBehaviour
{
	public FlareEffect Effect;

	public Transform pointToFollow;

	[HideInInspector]
	public bool Available = true;

	private bool active;

	private EnemyBehaviour currentEnemy;

	/// <summary>
	/// Ten cycles of loopTime each at 21 damage per cycle gives 210 damage over 5 seconds.
	/// </summary>
	private readonly int loops = 10;

	private readonly int damagePerLoop = 21;

	private readonly float loopTime = 0.5f;

	private int currentLoops;

	private float timer;

	private float shortTimer;

	public void Activate(EnemyBehaviour _enemy)
	{
		this.Effect.Toggle(true);
		if (!_enemy.IsDead)
		{
			this.currentEnemy = _enemy;
			this.currentEnemy.HasFlare = true;
			this.currentEnemy.Flare = this;
			this.active = true;
			this.ResetTimer();
		}
		else
		{
			this.ShortTimer();
		}
		this.pointToFollow = _enemy.BloodPoint;
		base.transform.position = this.pointToFollow.position;
		// Cleared again only in Deactivate, so a caller can tell from this flag whether the flare
		// is free to reuse.
		this.Available = false;
	}

	public void Deactivate()
	{
		if (this.active)
		{
			this.currentEnemy.HasFlare = false;
		}
		DOTween.Kill(this, false);
		this.timer = 0f;
		this.shortTimer = 0f;
		this.active = false;
		this.Effect.Toggle(false);
		this.Available = true;
	}

	public void ResetTimer()
	{
		DOTween.Kill(this, false);
		this.timer = 0f;
		DOTween.To(() => this.timer, delegate(float x)
		{
			this.timer = x;
		}, 1f, this.loopTime).SetEase(Ease.Linear).OnStepComplete(delegate
		{
			this.currentEnemy.ApplyDamage(this.damagePerLoop);
		}).SetLoops(this.loops, LoopType.Yoyo).OnComplete(new TweenCallback(this.Deactivate)).SetId(this);
	}

	private void ShortTimer()
	{
		DOTween.Kill(this, false);
		this.shortTimer = 0f;
		DOTween.To(() => this.shortTimer, delegate(float x)
		{
			this.shortTimer = x;
		}, 1f, this.loopTime).SetEase(Ease.Linear).OnComplete(new TweenCallback(this.Deactivate)).SetId(this);
	}

	private void LateUpdate()
	{
		// shortTimer rises above zero only while the dead-enemy tween runs, and it is zeroed again
		// in Deactivate.
		if (this.active || this.shortTimer > 0.01f)
		{
			base.transform.position = this.pointToFollow.position;
		}
	}

	private void OnRoomChange(RoomController _prevRoom, RoomController _newRoom)
	{
		this.Deactivate();
	}

	private void Start()
	{
		MasterManager.Scene.OnRoomChange += new SceneController.OnRoomChangeEvent(this.OnRoomChange);
	}
}
