/*
 * Receives animation events on the player's character model to play reload, footstep and death
 * sounds and to fire weapon-model events. It also settles the body onto the ground during death.
 * `AlignBody` raycasts downward, stores a target height and rotation, and sets
 * `aligningDeathAnimation`. `Update` then eases the transform toward that target every frame.
 */
using MireZo;
using UnityEngine;

public class PlayerAnimationsEvents : MonoBehaviour
{
    public CharacterModel Model;
    public bool aligningDeathAnimation;

    int lastSfxWeaponID;
    Vector3 alignedPos;
    Quaternion alignedRot;

    public void ReloadSfx(AnimationEvent _event)
    {
        // Only plays if the event's weapon ID matches the last one given to `SetSfxID`, which
        // filters out reload events from other weapons' clips.
        if (Mathf.RoundToInt(_event.floatParameter) != lastSfxWeaponID) return;

        if (MasterManager.Scene.Player.DoingScriptedAnimation || MasterManager.Scene.Player.Dodging) return;

        MasterManager.Scene.Player.EquippedWeapon.WeaponData.ReloadSfxs[_event.intParameter].Play(Model.Trf);
    }
    public void SetSfxID(AnimationEvent _event)
    {
        lastSfxWeaponID = Mathf.RoundToInt(_event.floatParameter);
    }
    public float AlignBody(int _instantly = 0)
    {
        RaycastHit hit = new RaycastHit();

        // The ray starts one unit above the player's height, at this transform's x and z.
        Vector3 pos = MasterManager.Scene.Player.transform.position + Vector3.forward * (MasterManager.Scene.Player.deathCapsuleZPosition * 0.5f) + Vector3.up; //Adds offset
        pos.x = transform.position.x;
        pos.z = transform.position.z;

        // Casts down up to 4 units against layer mask 512.
        if (Physics.Raycast(pos, Vector3.down, out hit, 4, 512))
        {
            Vector3 normal = hit.normal;
            Quaternion alignRotation = Quaternion.FromToRotation(transform.up, normal) * transform.rotation;

            alignedRot = alignRotation;
            alignedPos = hit.point;

            float angle = Mathf.Abs(Vector3.Angle(Vector3.up, normal));
            // Slopes steeper than 5 degrees lift the target by 0.2 units.
            if (angle > 5) alignedPos += Vector3.up * 0.2f;

            aligningDeathAnimation = true;

            if (_instantly == 1)
            {
                transform.position = alignedPos;
                transform.rotation = alignedRot;
            }
            // Returns the slope angle in degrees, or 0 when the ray hits nothing, in which case no
            // alignment starts.
            return angle;
        }
        else return 0;
    }
    public void DeathSfx(int _index)
    {
        if (_index == 2)
        {
            MultiAudioSource source = MultiAudioManager.PlayAudioObject(MasterManager.Scene.Player.SurfaceStepSounds[1].audioObject, Model.Trf.position);
            // The sound keeps playing while the audio listener is paused.
            source.MasterVolume = 0.45f;
            source.IgnoreListenerPause = true;
        }
    }
    public void FootstepSfx(AnimationEvent _event)
    {
        // Events from clips blended at half weight or less are skipped, so only the dominant clip
        // triggers them.
        if (_event.animatorClipInfo.weight <= 0.5f) return;

        Model.Behaviour.FootstepSFX(_event.intParameter);
    }
    public void WeaponEvent(AnimationEvent _event)
    {
        if (_event.animatorClipInfo.weight <= 0.5f) return;

        if (Model.Behaviour.CurrentWeaponModel.Events.Length <= _event.intParameter) return;

        var _wevent = Model.Behaviour.CurrentWeaponModel.Events[_event.intParameter];

        _wevent.Action?.Invoke();

        if (_wevent.PlayAnimation) _wevent.Anim.PlayClip();
    }

    private void Update()
    {
        if (aligningDeathAnimation)
        {
            // Only height and rotation converge, because x and z follow the current position.
            Vector3 finalPos = alignedPos;
            finalPos.x = transform.position.x;
            finalPos.z = transform.position.z;

            transform.position = MathTools.ExponentialLerp(transform.position, finalPos, 3);
            transform.rotation = MathTools.ExponentialLerp(transform.rotation, alignedRot, 3);
        }
    }
}
