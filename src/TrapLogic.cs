/*
 * Plays a looping sequence of steps, where each Step activates its traps and then waits WaitTime
 * divided by SequenceSpeed before the next one. The wait is a DOTween on delayTimer with the game
 * object as its id, so disabling the room kills it, and OnRoomEnabled restarts from step 0.
 * DisableTraps marks the listed traps Disabled, invokes their OnDisabled and calls ActivateTrap on
 * each so it switches itself off, and its disabled flag stops any further steps.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TrapLogic : RoomCallbacks
{
	#region Variables
	public List<Step> Sequence = new List<Step>();

	[Space]
	public float SequenceSpeed = 1;

	private int id;

	private int stepIndex;

	private float delayTimer;

	[Space, Header("Traps to disable")]
	public TrapEntity[] Traps;

	private bool disabled;
	#endregion

	#region Callbacks
	public override void OnRoomEnabled()
	{
		if (disabled) return;
		delayTimer = 0;
		stepIndex = 0;
		DoStep(stepIndex);
	}
	#endregion

	#region Implementation

	private void DoStep(int _stepIndex)
	{
		if (disabled) return;
		delayTimer = 0f;
		// stepIndex is moved on to the following step before this one runs, wrapping to 0 past the
		// end; with 3 steps, running step 2 sets it back to 0.
		stepIndex++;
		if (stepIndex >= Sequence.Count) stepIndex = 0;
		Step _step = Sequence[_stepIndex];
		for (int i = 0; i < _step.ActivateTraps.Length; i++)
		{
			_step.ActivateTraps[i].ActivateTrap();
		}
		// A zero wait runs the next step at once, recursively, within the same frame.
		if (Sequence[_stepIndex].WaitTime > 0) WaitForNextStep(Sequence[_stepIndex].WaitTime);
		else DoStep(stepIndex);
	}

	private void WaitForNextStep(float _delay)
	{
		// SequenceSpeed is clamped to at least 0.01, so a 2 s wait at speed 2 lasts 1 s, and the
		// next step starts from OnComplete.
		DOTween.To(() => delayTimer, x => delayTimer = x, 10f, _delay / Mathf.Clamp(SequenceSpeed, .01f, float.MaxValue)).SetEase(Ease.Linear).OnComplete(() => DoStep(stepIndex)).SetId(gameObject);
	}
	#endregion

	#region Room callbacks
	public override void OnRoomDisabled()
	{
		DOTween.Kill(gameObject, false);
	}

	public override void OnRoomSpawn()
	{

	}

	public void DisableTraps()
	{
		DOTween.Kill(this, false);
		for (int i = 0; i < Traps.Length; i++)
		{
			Traps[i].Disabled = true;
			Traps[i].OnDisabled?.Invoke();
			Traps[i].ActivateTrap();
		}
		disabled = true;
	}

	public override void OnRoomLoad()
	{

	}
	#endregion

	#region Helper structs
	[System.Serializable]
	public struct Step
	{
		public TrapEntity[] ActivateTraps;

		public float WaitTime;
	}
	#endregion
}
