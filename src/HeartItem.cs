/*
 * A heart lying on the floor that the player can stomp to lower fear. Awake sets the floor timer
 * and tweens the dissolve value from 1 to 0. Start unpauses the timer, and FixedUpdate counts it
 * down until the heart dissolves, which disables interaction and removes its instance record.
 * OnInteract turns the player and plays the stomp animation. Stomp shows the blood effects, lowers
 * fear and unregisters the heart from the current room.
 */
using System.Collections.Generic;
using UnityEngine;
using MireZo;
using DG.Tweening;

public class HeartItem : MonoBehaviour
{
    [HideInInspector]
    public EnemyManagement.HeartInstanceData InstanceData;

    public InteractableObject Interaction;

    public Animation Anim;

    public Transform HeartTrf;

    public ParticleSystem BloodPart;

    public ParticleSystem FearPart;

    public Renderer Heart;

    public GameObject BloodDecal;

    public Renderer Shadow;

    public AudioObject DissolveAO;

    private MaterialPropertyBlock dissolveMaterialPropertyBlock;

    private int dissolveID = Shader.PropertyToID("_DissolvePercent");

    private float dissolveValue;

    private float timer;

    /// <summary>
    /// Starts paused so nothing counts down before Start. OnInteract and Disable pause it too, and
    /// UnpauseTimer resumes it unless the heart was already stomped.
    /// </summary>
    private bool timerPaused = true;

    private bool destroyed;

    public bool FearEnhanced;

    private bool stomped;

    public void Stomp()
    {
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f);
        stomped = true;
        FearPart.Stop();
        BloodPart.Play();
        Heart.enabled = false;
        BloodDecal.SetActive(true);
        StopAnim();
        MasterManager.Scene.CurrentRoom.EntitiesToClean.Add(gameObject);
        MasterManager.Scene.CurrentRoom.EnemyManagement.RemoveHeartInstance(InstanceData);
        // Passes a negative amount so SetFear lowers fear, using the enhanced amount when
        // FearEnhanced is set.
        MasterManager.Scene.Player.SetFear(FearEnhanced ? -MasterManager.ENEMY_FEAR_DECREASE_ENHANCED_AMOUNT : -MasterManager.ENEMY_FEAR_DECREASE_AMOUNT, true, true);
        MasterManager.Scene.CurrentRoom.SpawnedHearts.Remove(this);
        destroyed = true;
    }

    public void Disable()
    {
        MasterManager.Scene.CurrentRoom.EnemyManagement.RemoveHeartInstance(InstanceData);
        MasterManager.Scene.CurrentRoom.EntitiesToClean.Add(gameObject);
        timerPaused = true;
    }

    private void DissolveStart()
    {
        Disable();
        Interaction.Active = false;
        StopAnim();
    }

    private void StopAnim()
    {
        Anim.Stop();
        FearPart.Stop();
    }

    public void OnInteract()
    {
        MasterManager.Scene.Player.LastHeart = this;
        Vector3 playerPos2D = MasterManager.Scene.Player.ThisTransform.position;
        playerPos2D.y = 0f;
        Vector3 heartPos2D = transform.position;
        heartPos2D.y = 0f;
        Vector3 dir = heartPos2D - playerPos2D;
        dir.Normalize();
        MasterManager.Scene.Player.RotatePlayer(dir, _instant: true);
        MasterManager.Scene.Player.PlayScriptedAnimation("Stomp", 1.2f, 0.2f, _invulnerable: true);

        // Pausing here keeps the heart from dissolving during the stomp animation; UnpauseTimer
        // refuses to restart it once stomped.
        timerPaused = true;
    }

    private void Awake()
    {
        timerPaused = true;
        timer = MasterManager.ENEMY_HEART_TIME_ON_FLOOR;
        ToggleDissolve(false);
    }

    public void Start()
    {
        dissolveMaterialPropertyBlock = new MaterialPropertyBlock();
        timerPaused = false;
        MasterManager.Tips.ShowTip("Hearts");
    }

    public void UnpauseTimer()
    {
        if (stomped)
        {
            return;
        }
        timerPaused = false;
        Interaction.Active = true;
    }

    public void OnDestroy()
    {
        DOTween.Kill(this);
    }

    private void ToggleDissolve(bool _toggle)
    {
        // Killing tweens by this id first means a new dissolve replaces any one already running.
        DOTween.Kill(this);
        if (!_toggle)
        {
            dissolveValue = 1f;
            DissolveAO.Play(transform.position);
            DOTween.To(() => dissolveValue, delegate (float x)
             {
                 dissolveValue = x;
             }, 0f, 1f).OnUpdate(UpdateDissolve).SetId(this);
        }
        else
        {
            dissolveValue = 0f;
            DOTween.To(() => dissolveValue, delegate (float x)
             {
                 dissolveValue = x;
             }, 1f, 2f).OnUpdate(UpdateDissolve).SetId(this).OnStart(delegate
             {
                 DissolveAO.Play(transform.position);
                 DissolveStart();
             });
        }
    }
    private void FixedUpdate()
    {
        if (timerPaused || destroyed)
        {
            return;
        }

        if (timer > 0f)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            // Expiry starts the dissolve once; pausing the timer stops FixedUpdate from calling
            // ToggleDissolve again on every step.
            ToggleDissolve(true);

            timerPaused = true;
        }
    }

    private void UpdateDissolve()
    {
        // The shadow shows only while the dissolve value is at or below 0.5: for example, 0.7
        // hides it and 0.3 shows it. The enabled checks avoid toggling it on every update.
        if (!Shadow.enabled && dissolveValue <= 0.5f)
        {
            Shadow.enabled = true;
        }
        if (Shadow.enabled && dissolveValue > 0.5f)
        {
            Shadow.enabled = false;
        }

        dissolveMaterialPropertyBlock.SetFloat(dissolveID, dissolveValue);
        Heart.SetPropertyBlock(dissolveMaterialPropertyBlock);
    }
}
