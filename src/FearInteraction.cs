/*
 * Decides once per instance whether an interactable becomes a fear interaction, gated by the
 * room's shared FearInteractions count, a coin flip and the object's contents. Marked objects play
 * particles. Interacting fires the fear effects, and stopping the interaction raises player fear,
 * unmarks the object and decrements the count.
 */
using UnityEngine;
using UnityEngine.Events;
using MireZo;

public class FearInteraction : RoomCallbacks
{
    public ParticleSystem Part;

    public AudioObject FearAO;

    [Space]
    public UnityEvent OnInteract;

    public UnityEvent FearEffectStart;

    public UnityEvent FearEffectEnd;

    [Space]
    public bool IgnoreFearInteraction;

    [Space]
    public InteractableObject interaction;

    private bool fear;

    private bool fearCheck;

    private Vector3[] originalPos;

    public void Vibrate()
    {
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.4f, 0.4f);
    }

    public override void OnRoomDisabled()
    {
        Part.Stop();
    }

    public override void OnRoomEnabled()
    {
        // fearCheck limits the roll to the first room enable, so later re-enables keep the same
        // outcome and never increment the count again.
        if (!fearCheck)
        {
            fear = Room.FearInteractions < 1 && MathTools.RandomBool && !IgnoreFearInteraction && !interaction.NeedLockpick && !interaction.ContainsPuzzleSpawnPoints && !interaction.ContainsPills && !interaction.ContainsLockpick && interaction.ContainsItem;

            if (fear)
            {
                Room.FearInteractions++;
            }

            fearCheck = true;
        }

        if (fear)
        {
            Part.Play();
            // Offsets playback by a random 0–10 seconds so the effect does not start from the same
            // frame each time the room is enabled.
            Part.time = Random.Range(0f, 10f);
        }
        else
        {
            Part.Stop();
        }
    }

    public override void OnRoomSpawn()
    {

    }

    public override void OnRoomLoad()
    {

    }

    public void Interaction()
    {
        OnInteract?.Invoke();

        if (fear)
        {
            // Clears live particles immediately, rather than letting them fade, as the fear
            // sequence begins.
            Part.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            FearEffectStart?.Invoke();
        }
    }

    public void OnStopInteraction()
    {
        if (fear)
        {
            MasterManager.Scene.Player.SetFear(25, true, true);
            MasterManager.Tips.ShowTip("FearInteraction");
            FearEffectEnd?.Invoke();
            fear = false;
            Room.FearInteractions--;
        }
    }
    public void PlayGaspSound()
    {
        MasterManager.SelectedCharacterData.GaspSound.PlayIgnoringPause(1, MasterManager.Scene.Player.ThisTransform);
        FearAO.PlayIgnoringPause(transform.position);
    }
}
