/*
 * Hangs a randomly drawn missing one from a rope and keeps it swaying. On room spawn the first
 * model and the rig GO are hidden. When MathTools.RandomChance passes for ActivationPercentage,
 * Activate claims an unused model ID, ties the rope to the model's head and enables the obstacle,
 * collider and Rotate. The sway tweens carry goTrf as their id, so disabling the room kills them
 * and enabling it starts them again.
 */
using UnityEngine;
using UnityEngine.AI;
using RootMotion.FinalIK;
using DG.Tweening;

public class HangingMissingOne : RoomCallbacks
{
    [System.Serializable]
    public class MissingOneModel
    {
        public string MissingOneID;
        public Animator Anim;
        public Transform HeadTrf;
    }


    [Range(0, 1)]
    public float ActivationPercentage;
    [Space]
    public MissingOneModel[] Models;
    [Space]
    public GameObject GO;
    public Transform NeckRopeTrf;
    public DynamicShadowProjector.Sample.Rotate Rotate;
    public NavMeshObstacle NavObstacle;
    public Collider Col;

    private bool activated;
    private MissingOneModel currentMissingOneModel;
    private Transform goTrf;

    public override void OnRoomDisabled()
    {
        // goTrf is set only inside Activate, so the kill is skipped when nothing was activated.
        if (activated)
        {
            DOTween.Kill(goTrf);
        }
    }
    public override void OnRoomEnabled()
    {
        if (activated)
        {
            ResetAnimation();
        }
    }
    public override void OnRoomLoad()
    {

    }
    public override void OnRoomSpawn()
    {
        Models[0].Anim.gameObject.SetActive(false);
        GO.gameObject.SetActive(false);
        if (MathTools.RandomChance(ActivationPercentage))
        {
            Activate();
        }
    }
    private void Activate()
    {
        currentMissingOneModel = null;
        // Same draw as DeathMissingOne: up to Models.Length picks with replacement, stopping at
        // the first unused ID. If every pick is used, the method returns before GO is shown, and
        // activated stays false.
        for(int i = 0; i < Models.Length && currentMissingOneModel != null && MasterManager.Scene.MissingOnesUsed.Contains(currentMissingOneModel.MissingOneID.ToLower()) || currentMissingOneModel == null; i++)
        {
            currentMissingOneModel = Models[UnityEngine.Random.Range(0, Models.Length)];
        }

        if (MasterManager.Scene.MissingOnesUsed.Contains(currentMissingOneModel.MissingOneID.ToLower())) return;

        GO.SetActive(true);
        goTrf = GO.transform;
        MasterManager.Scene.MissingOnesUsed.Add(currentMissingOneModel.MissingOneID.ToLower());
        currentMissingOneModel.Anim.gameObject.SetActive(true);
        // Parenting with zero local offset and rotation pins the rope to the head, so it follows
        // the hanging animation.
        NeckRopeTrf.parent = currentMissingOneModel.HeadTrf;
        NeckRopeTrf.localPosition = Vector3.zero;
        NeckRopeTrf.localRotation = Quaternion.identity;
        NavObstacle.enabled = true;
        Col.enabled = true;
        Rotate.enabled = true;
        activated = true;
        ResetAnimation();
    }
    private void ResetAnimation()
    {
        currentMissingOneModel.Anim.Play("Hanging");
        // Two endless yoyo tweens move ±0.022 on X over 1.8 s and on Z over 2.7 s. The unequal
        // periods keep the sway from retracing one line, and a random sign picks each axis's
        // direction.
        goTrf.DOLocalMoveX(!MathTools.RandomBool ? 0.022f : -0.022f, 1.8f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetId(goTrf);
        goTrf.DOLocalMoveZ(!MathTools.RandomBool ? 0.022f : -0.022f, 2.7f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetId(goTrf);
    }
}
