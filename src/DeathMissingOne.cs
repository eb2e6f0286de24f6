/*
 * Shows a dead missing one with blood on demand. On room spawn the first model and every blood
 * renderer are hidden. EnableModel then draws a random model whose ID is not yet in the scene's
 * MissingOnesUsed, records that ID, shows the model and the blood, and plays the "Death Down"
 * state. Re-enabling the room replays that state only if a model was loaded.
 */
using UnityEngine;

public class DeathMissingOne : RoomCallbacks
{
    [System.Serializable]
    public class MissingOneModel
    {
        public string MissingOneID;
        public Animator Anim;
    }


    [Space]
    public MissingOneModel[] Models;
    [Space]
    public MeshRenderer[] BloodGO;

    private bool activated;
    private bool modelLoaded;
    private MissingOneModel currentMissingOneModel;


    public override void OnRoomDisabled()
    {
        
    }
    public override void OnRoomEnabled()
    {
        ResetAnimation();
    }
    public override void OnRoomLoad()
    {

    }
    public override void OnRoomSpawn()
    {
        Models[0].Anim.gameObject.SetActive(false);
        for (int i = 0; i < BloodGO.Length; i++)
        {
            BloodGO[i].enabled = false;
        }
    }
    private void LoadModel()
    {
        currentMissingOneModel = null;
        // Parses as (i < Length && pick != null && used) || pick == null. So the first pass always
        // draws, and later passes redraw only while the pick is already used, up to Models.Length
        // draws in all. Draws are with replacement, so an unused model can still be missed.
        for (int i = 0; i < Models.Length && currentMissingOneModel != null && MasterManager.Scene.MissingOnesUsed.Contains(currentMissingOneModel.MissingOneID.ToLower()) || currentMissingOneModel == null; i++)
        {
            currentMissingOneModel = Models[UnityEngine.Random.Range(0, Models.Length)];
        }

        // If every draw landed on a used ID, modelLoaded stays false and ShowModel shows nothing.
        if (MasterManager.Scene.MissingOnesUsed.Contains(currentMissingOneModel.MissingOneID.ToLower())) return;

        MasterManager.Scene.MissingOnesUsed.Add(currentMissingOneModel.MissingOneID.ToLower());
        modelLoaded = true;
    }
    public void EnableModel()
    {
        activated = true;
        ShowModel();
    }
    private void ShowModel()
    {
        LoadModel();

        if (modelLoaded)
        {
            currentMissingOneModel.Anim.gameObject.SetActive(true);
            for (int i = 0; i < BloodGO.Length; i++)
            {
                BloodGO[i].enabled = true;
            }
            ResetAnimation();
        }
    }
    private void ResetAnimation()
    {
        if (modelLoaded)
        {
            currentMissingOneModel.Anim.Play("Death Down");
        }
    }
}
