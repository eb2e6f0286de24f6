/*
 * Runs on each spawned missing one. It joins its room's SpawnedMissingOnes, takes the spawn
 * point's pose and raises OnSpawn, OnDisabled and OnRescued for sibling components. It also drives
 * a LookAtIK toward the player's head. The solver weight is the product of two parts: a tweened
 * on/off weight, and a per-frame weight that drops when the player is behind or out of range.
 */
using UnityEngine;
using UnityEngine.Events;
using RootMotion.FinalIK;
using DG.Tweening;

public class MissingOneBehaviour : MonoBehaviour
{
    [HideInInspector] public RoomController Room;
    public MissingOneManagement.MissingOneInstanceData InstanceData;
    public Vector3 SpawnPositionOffset = Vector3.zero;
    public Transform ForwardTransform;
    public LookAtIK LookAtIK;
    private float lookAtWeight;
    private float distanceWeight;
    private bool lookAtPlayer;

    private Transform playerTransform;
    [Space]
    private Transform thisTransform;

    public UnityAction OnSpawn;
    public UnityAction OnDisabled;
    public UnityAction OnRescued;


    private void Awake()
    {
        // Awake reads the scene player, so the player must exist before a missing one is
        // instantiated.
        playerTransform = MasterManager.Scene.Player.ThisTransform;
        thisTransform = this.transform;
    }
    public void ToggleLookIK(bool _toggle)
    {
        if (_toggle)
        {
            LookAtIK.solver.target = MasterManager.Scene.Player.HeadHitPointTransform;

            // Killing tweens with this id first stops a fade still running the other way from
            // fighting the new one.
            DOTween.Kill(this);
            DOTween.To(() => lookAtWeight, x => lookAtWeight = x, 1, 1).SetEase(Ease.OutCubic).SetId(this);
            lookAtPlayer = true;
        }
        else
        {
            lookAtPlayer = false;
            DOTween.Kill(this);
            DOTween.To(() => lookAtWeight, x => lookAtWeight = x, 0, 1).SetEase(Ease.OutCubic).SetId(this);
        }
    }
    private void Update()
    {
        if (lookAtPlayer)
        {
            // Eases toward 0 when HeadingValue to the player is below -0.2 or the distance exceeds
            // 4.25, else toward 1. When looking is off, it eases toward 0 with 10 instead of 2 as
            // the third argument.
            distanceWeight = MathTools.ExponentialLerp(distanceWeight, (MathTools.HeadingValue(ForwardTransform.position, playerTransform.position, ForwardTransform.forward) < -0.2f || MathTools.Distance(ForwardTransform.position, playerTransform.position) > 4.25f) ? 0 : 1, 2f, false);
        }
        else
        {
            distanceWeight = MathTools.ExponentialLerp(distanceWeight, 0, 10f, false);
        }


        // Example: lookAtWeight 0.5 mid-fade and distanceWeight 1 give a solver weight of 0.5.
        // Either factor at 0 turns the look off.
        LookAtIK.solver.SetLookAtWeight(lookAtWeight * distanceWeight);
    }
    public void Spawn(MissingOneSpawnPoint _spawnPoint, bool _rescued, bool _leaved)
    {
        Room.SpawnedMissingOnes.Add(this);
        thisTransform.position = _spawnPoint.transform.position;
        thisTransform.rotation = _spawnPoint.transform.rotation;
        OnSpawn?.Invoke();
    }
    public void Rescued(bool _removeInstance = true)
    {
        MasterManager.Scene.MissingOnesRescued += 1;
        OnRescued?.Invoke();
        if (_removeInstance)
        {
            // Removal goes through the current room's manager, which also lowers the scene and
            // room counters.
            MasterManager.Scene.CurrentRoom.MissingOneManagement.RemoveMissingOneInstance(InstanceData);
        }
    }
    public void Disabled()
    {
        OnDisabled?.Invoke();
    }
}
