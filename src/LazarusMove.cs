/*
 * Walks a character through a CharacterController at a fixed Velocity for EndTime seconds, after a
 * start delay held in timer (1 s). It then moves the character to EndPosition, zeroes its walk
 * animation and eases a LookAtIK toward the player's head. FixedUpdate counts both timers down.
 * Update moves the character while timer is zero and EndTime remains. Each frame the look weight
 * is the tweened weight times a distance weight that goes to zero by a heading test or beyond 3.85
 * units. A quick-start save jumps straight to the end in Awake.
 */
using UnityEngine;
using DG.Tweening;
using RootMotion.FinalIK;

public class LazarusMove : MonoBehaviour
{
	private CharacterController controller;
	public Animator Anim;
	private int animVelocityID = Animator.StringToHash("Velocity");

	private float timer = 1f;
	[Space]
	public Vector3 Velocity;
	public float EndTime;
	[Space]
	public Transform EndPosition;
	[Space]
	public LookAtIK LookAtIK;
	float lookAtWeight;
	float distanceWeight;
	Transform thisTransform;
	public Transform ForwardTransform;
	Transform playerTransform;
	bool lookAtPlayer;
	bool end;
	// Use this for initialization
	void Awake ()
	{
		controller = GetComponent<CharacterController>(); 
		playerTransform = MasterManager.Scene.Player.ThisTransform;
		thisTransform = transform;
		ToggleLookIK(false);

		// SkipIntro zeroes both timers and sets end, so neither Update nor FixedUpdate moves the
		// character again.
		if (MasterManager.SaveGameManager.CurrentData.UsingQuickStart())
		{
			SkipIntro();
		}
	}
	void SkipIntro()
	{
		timer = 0f;
		EndTime = 0f;
		end = true;
		MoveToEndPosition();
	}
	public void ToggleLookIK(bool _toggle)
	{
		if (_toggle)
		{
			LookAtIK.solver.target = MasterManager.Scene.Player.HeadHitPointTransform;
			// Any running weight tween is killed first, so opposite tweens never fight over
			// lookAtWeight.
			DOTween.Kill(this, false);
			DOTween.To(()=> lookAtWeight, x=> lookAtWeight = x, 1f, 1f).SetEase(Ease.OutCubic).SetId(this);
			lookAtPlayer = true;
		}
		else
		{
			lookAtPlayer = false;
			DOTween.Kill(this, false);
			DOTween.To(()=> lookAtWeight, x=> lookAtWeight = x, 0f, 1f).SetEase(Ease.OutCubic).SetId(this);
		}
	}
	// Update is called once per frame
	void Update ()
	{
		if (timer <= 0f && EndTime > 0f)
		{
			// SimpleMove ignores Velocity.y and applies gravity. The normalized magnitude sent to
			// the animator is 1 while moving and 0 when still.
			controller.SimpleMove(Velocity);  
			Anim.SetFloat(animVelocityID, controller.velocity.normalized.magnitude);
		}
		if (lookAtPlayer)
		{
			// The target is 0 when HeadingValue is below -0.2 or the distance is over 3.85, and 1
			// otherwise. It is eased at rate 2.
			distanceWeight = MathTools.ExponentialLerp(distanceWeight, MathTools.HeadingValue(ForwardTransform.position, playerTransform.position, ForwardTransform.forward) < -0.2f || MathTools.Distance(ForwardTransform.position, playerTransform.position) > 3.85f ? 0f : 1f, 2f);
		}
		else
		{
			// With no look target, the weight eases toward 0 at rate 10 instead.
			distanceWeight = MathTools.ExponentialLerp(distanceWeight, 0f, 10f);
		}

		LookAtIK.solver.SetLookAtWeight(lookAtWeight * distanceWeight);
    }
	void FixedUpdate() 
	{
		if (timer > 0)
		{
			timer -= Time.deltaTime;
		}
		else
		{
			// Clamped to exactly zero so Update's timer <= 0f test holds.
			timer = 0f;
		}
		if (EndTime > 0)
		{
			EndTime -= Time.deltaTime; 
		}
		else 
		{
			EndTime = 0f;
			// end makes MoveToEndPosition run only once.
			if (!end)
			{
				end = true;
				MoveToEndPosition();
			}
		}
	}
	void MoveToEndPosition()
	{
		transform.position = EndPosition.position;
		transform.rotation = EndPosition.rotation;
		Anim.SetFloat(animVelocityID, 0f);
		ToggleLookIK(true);
	}
}
