/*
 * Sets up the player at run start and drives the opening sequence, plus small HUD, flashlight,
 * footstep-surface and weapon-model helpers. Init builds pools, ammo entries and animator hashes,
 * and calls InitializeCharacterModel to spawn the selected character, whose animation events call
 * back into this class. RunIntro picks the path: a normal start waits for HallIntro, while quick
 * start calls HallIntro directly, which plays the getting-up animation or skips straight to play
 * and then runs ExecuteCinematicIntro. SkipIntro and FadeInStartCinematic end the cinematic, equip
 * the default weapon and start the game timer. The flags intro and doingIntro keep HallIntro to
 * one run and gate ending the cinematic.
 */
using System;
using UnityEngine.Serialization;
using UnityEngine;
using UnityEngine.UI;
using RootMotion.FinalIK;
using TMPro;
// using Dreamteck.Splines;
using DG.Tweening;
using KinematicCharacterController;
using Rewired;
using MireZo;
// using Interactables;

public partial class PlayerBehaviour : MonoBehaviour, ICharacterController
{
    #region Dodge metter signals

    /// <summary>
    /// Flashes one glow and fades it out over 0.25 s after a 0.25 s hold: -1 is the whole meter, 0
    /// is streak 1 and 1 is streak 2. Any other id does nothing. Each tween is tagged with its
    /// target and killed before restarting, so repeated calls restart the flash instead of stacking
    /// fades. SetUpdate(true) keeps it running while time is scaled or paused.
    /// </summary>
    public void GlowDodgeMeter(int _id = -1)
    {
        if (_id == -1)
        {
            DOTween.Kill(dodgeMeter);
            DodgeMeterGlow.alpha = 1f;
            DodgeMeterGlow.DOFade(0f, 0.25f).SetDelay(0.25f).SetUpdate(true).SetId(dodgeMeter);
        }

        if (_id == 0)
        {
            DOTween.Kill(dodgeMeter.Streak1Glow);
            dodgeMeter.Streak1Glow.color = Color.white;
            // Only the first streak queues the dodge-streak tip, and only once its fade finishes.
            dodgeMeter.Streak1Glow.DOFade(0f, 0.25f).SetDelay(0.25f).SetUpdate(true).SetId(dodgeMeter.Streak1Glow).OnComplete(LaunchDodgeTip);
        }

        if (_id == 1)
        {
            DOTween.Kill(dodgeMeter.Streak2Glow);
            dodgeMeter.Streak2Glow.color = Color.white;
            dodgeMeter.Streak2Glow.DOFade(0f, 0.25f).SetDelay(0.25f).SetUpdate(true).SetId(dodgeMeter.Streak2Glow);
        }
    }

    private void LaunchDodgeTip()
    {
        MasterManager.Tips.ShowTip("DodgeStreak");
    }
    #endregion

    #region Last enemy timer
    private void SetHoldLastEnemyTimer()
    {
        float equippedWeaponAttackTime = GetEquippedWeaponAttackTime();
        // The clamp keeps the attack time unless it is below 0.4, so it acts as a 0.4 floor. For
        // example, 0.3 becomes 0.4, and with no weapon or a melee weapon that shrinks to 0.32.
        float calculatedAttackTime = Mathf.Clamp(0.4f, equippedWeaponAttackTime, float.MaxValue);

        if (!hasWeaponEquipped || EquippedWeapon.WeaponData.MeleeWeapon)
        {
            calculatedAttackTime *= 0.8f;
        }
        holdAimingTimer = calculatedAttackTime;
    }
    #endregion

    #region Boss Health signals
    public void ToggleBossHealth(bool _toggle)
    {
        BossHealthCanvasGroup.DOFade(_toggle ? 1f : 0f, 0.25f);
    }

    public void ToggleBossName(string _bossNameKey)
    {
        BossName.text = MasterManager.LocalizationManager.GetString(_bossNameKey);
        // The name fades in over 0.5 s, holds for 3.5 s and fades out over 0.5 s, 4.5 s in all, on
        // unscaled time.
        Sequence bossNameSequence = DOTween.Sequence();
        bossNameSequence.Append(BossNameCanvasGroup.DOFade(1f, 0.5f));
        bossNameSequence.AppendInterval(3.5f);
        bossNameSequence.Append(BossNameCanvasGroup.DOFade(0f, 0.5f));
        bossNameSequence.SetUpdate(true);
    }

    public void UpdateBossHealth(int _currentHealth, int _maxHealth)
    {
        // The float casts avoid integer division, which would give 0 for anything below full
        // health. For example, 30 of 120 gives a fill of 0.25.
        BossHealthFill.fillAmount = (float)_currentHealth / (float)_maxHealth;
    }
    #endregion

    /// <summary>
    /// Spawns the selected character's model under this object at zero local offset and hooks up
    /// its animation events, weapons, IK and shadow targets. Init calls this before it reads
    /// lookAtIK, so the IK references must be set here first.
    /// </summary>
    public void InitializeCharacterModel()
    {
        for (int i = 0; i < PlayerGizmos.Length; i++)
        {
            PlayerGizmos[i].enabled = false;
        }

        CharacterModel playerModel = Instantiate(MasterManager.SelectedCharacterData.Model.gameObject).GetComponent<CharacterModel>();
        playerModel.Behaviour = this;
        Transform playerModelTransform = playerModel.transform;
        playerModelTransform.parent = transform;
        playerModelTransform.localPosition = Vector3.zero;
        playerModelTransform.localRotation = Quaternion.identity;
        playerModelTransform.SetSiblingIndex(0);

        playerAnimator = playerModel.PlayerAnimator;
        // Each registered method becomes callable from the model's animation events through its
        // MLPAS controller.
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(MeleeStart);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(Attack);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(Reload);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(ToggleReloading);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(ShowWeapon);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(TackleOff);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(Tackle);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(TackleHit);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(SetDodgeInvulnerability);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(ToggleConsumable);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(DoingDrawingAnimation);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(DestroyUnusedTweens);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(ConsumableEffectEvent);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(DestroyHeart);
        playerModel.MLPASAnimatorSfxController.RegisterCustomMethod(PlayHeartTimer);
        // Weapon model i is reparented to WeaponPositions[i], so the model must provide at least
        // as many positions as there are weapon models.
        for (int i = 0; i < weaponsModels.Length; i++)
        {
            Transform weaponModelTrf = weaponsModels[i].transform;
            weaponModelTrf.parent = playerModel.WeaponPositions[i];
            weaponModelTrf.localPosition = Vector3.zero;
            weaponModelTrf.localRotation = Quaternion.identity;
        }

        fullBodyIK = playerModel.FullBodyIK;
        lookAtIK = playerModel.LookAtIK;
        aimIK = playerModel.AimIK;

        ShadowDrawTargetObject.target = playerModel.Mesh.transform;

        ShadowAlignPosition.target = playerModel.Hip;

        CharacterModel = playerModel;

        // This must follow the CharacterModel assignment above, because it reads the aim point
        // from that property.
        aimIK.solver.transform = CharacterModel.AimIKPoint;
    }

    /// <summary>
    /// Animation-event callback registered in InitializeCharacterModel. The event parameters are
    /// ignored, as they are in DestroyHeart.
    /// </summary>
    public void PlayHeartTimer(MLPASACustomPlayMethodParameters _params)
    {
        LastHeart.UnpauseTimer();
    }

    public void DestroyHeart(MLPASACustomPlayMethodParameters _params)
    {
        LastHeart.Stomp();
    }

    public void HideFlashlight(bool _hide)
    {
        // Unhiding returns early while the flashlight flag is off, so the lights are not switched
        // on for a flashlight that is off.
        if(!_hide && !flashlight)
        {
            return;
        }
        FlashlightLights[0].enabled = !_hide;
        FlashlightLights[1].enabled = !_hide;
    }

    public void TogglePlayerReflection(bool _toggle)
    {
        CharacterModel.Mesh.gameObject.layer = _toggle ? 8 : 18;
    }

    public void PauseJiggleBones(bool _pause)
    {
        for(int i = 0; i < jiggleBones.Length; i++)
        {
            jiggleBones[i].enabled = !_pause;
        }
    }

    /// <summary>
    /// Writes one dodge window into the slot at dodgeableAttackIndex and stamps its start with
    /// Time.time. The string _dodgeDown is not stored: it only sets CantDodgeDown to true when
    /// non-empty. DodgeDown takes its value from _dodgeDownOnly.
    /// </summary>
    public void AddDodgeableAttack(Transform _trf, Vector3 _forward, float _time, int _id = 0, bool _dodgeSideways = false, string _dodgeDown = null, bool _dodgeDownOnly = false, bool _dodgeSidewaysWhileAiming = false)
    {
        dodgeableAttacks[dodgeableAttackIndex].Trf = _trf;
        dodgeableAttacks[dodgeableAttackIndex].Time = _time;
        dodgeableAttacks[dodgeableAttackIndex].StartTime = Time.time;
        dodgeableAttacks[dodgeableAttackIndex].DodgeSideways = _dodgeSideways;
        dodgeableAttacks[dodgeableAttackIndex].DodgeSidewaysWhileAiming = _dodgeSidewaysWhileAiming;
        dodgeableAttacks[dodgeableAttackIndex].DodgeDown = _dodgeDownOnly;
        dodgeableAttacks[dodgeableAttackIndex].CantDodgeDown = !string.IsNullOrEmpty(_dodgeDown);
        dodgeableAttacks[dodgeableAttackIndex].ID = _id;
        dodgeableAttacks[dodgeableAttackIndex].Active = true;
        dodgeableAttacks[dodgeableAttackIndex].Forward = _forward;

        // This only caps the index at 19 and never advances it.
        if (dodgeableAttackIndex > 19)
        {
            dodgeableAttackIndex = 19;
        }
    }

    #region Surface
    /// <summary>
    /// Picks the footstep sound for the collider underfoot, caching by instance id so the tag
    /// search runs only when the surface changes.
    /// </summary>
    private void GetSurfaceStepSound(Collider _col)
    {
        int colID = _col.GetInstanceID();

        bool hasChanged = false;
        if (colID != lastSurfaceID)
        {
            bool hasFound = false;
            for (int i = 0; i < SurfaceStepSounds.Length; i++)
            {
                if (_col.CompareTag(SurfaceStepSounds[i].tag))
                {
                    currentSurfaceStepSound = SurfaceStepSounds[i].audioObject;
                    hasFound = true;
                    break;
                }
            }

            // If no entry's tag matches, the room's default ground surface, cast to an int,
            // indexes SurfaceStepSounds.
            if (!hasFound)
            {
                currentSurfaceStepSound = SurfaceStepSounds[(int)MasterManager.Scene.CurrentRoom.DefaultGroundSurface].audioObject;
            }

            lastSurfaceID = colID;
            hasChanged = true;
        }

        // Outside safe rooms, organic rooms or a warp intensity above 20 switch steps on layer 9
        // to entry 8. Stepping onto layer 22 ends that.
        if ((MasterManager.Scene.OrganicRoom && !MasterManager.Scene.SafeRoom) || (MasterManager.Scene.WarpEffectIntensity > 20f && !MasterManager.Scene.SafeRoom))
        {
            if (_col.gameObject.layer == 9)
            {
                // hasChanged reapplies entry 8 after the tag lookup above has just overwritten it
                // for a new collider.
                if (!lastGoreStep || hasChanged)
                {
                    lastGoreStep = true;
                    currentSurfaceStepSound = SurfaceStepSounds[8].audioObject;
                }
            }
            else if (_col.gameObject.layer == 22 && lastGoreStep)
            {
                lastGoreStep = false;
                lastSurfaceID = int.MaxValue;  //To force resetting the last surface
            }
        }
        else if (lastGoreStep)
        {
            lastGoreStep = false;
            lastSurfaceID = int.MaxValue;  //To force resetting the last surface
        }
    }
    #endregion

    public void CreateBloodHit(Transform _point, Vector3 _forward, int _effectIndex = -1, bool _followPoint = true)
    {
        // The argument order in the array must match what BloodParticle's pooled activation
        // expects.
        MasterManager.PoolingSystem.ActivateEntity(typeof(BloodParticle), new object[] { _point, _forward, _followPoint, _effectIndex });
    }

    /// <summary>
    /// Hides the old model and selects the new one by index; a negative index means no weapon.
    /// Visibility is set through the ShowWeaponModel property rather than directly.
    /// </summary>
    private void UpdateWeaponModel(int _modelIndex)
    {
        if (currentWeaponModel)
        {
            currentWeaponModel.WeaponGO.SetActive(false);
        }
        else
        {
            playerAnimator.SetBool("WeaponShow", false);
        }

        if (_modelIndex >= 0)
        {
            currentWeaponModel = weaponsModels[_modelIndex];
            ShowWeaponModel = true;
        }
        else
        {
            currentWeaponModel = null;
            ShowWeaponModel = false;
        }
    }

    private void UpdateWeaponModelVisibility(bool _value)
    {
        // The field is stored even when there is no model, so a later model pick can consult it.
        showWeaponModel = _value;
        if (currentWeaponModel)
        {
            currentWeaponModel.WeaponGO.SetActive(_value);
            playerAnimator.SetBool("WeaponShow", _value);
        }
        else
        {
            playerAnimator.SetBool("WeaponShow", false);
        }
    }

    /// <summary>
    /// The switch is delayed 0.6 s. CancelInvoke clears every pending Invoke on this behaviour, not
    /// just flashlight ones, so rapid toggles leave only the last request. While dead, earlier
    /// invokes are left pending.
    /// </summary>
    public void ToggleFlashlight(bool _toggle)
    {
        if (!isDead)
        {
            CancelInvoke();
        }
        if (_toggle)
        {
            Invoke("EnableFlashlight", 0.6f);
        }
        else
        {
            Invoke("DisableFlashlight", 0.6f);
        }
    }

    public void EnableFlashlight()
    {
        if (!isDead)
        {
            CancelInvoke();
        }
        // The switch sound plays only on an actual state change. The same holds in
        // DisableFlashlight.
        if (!Flashlight)
        {
            FlashLightSwitchSnd.Play(thisTransform.position);
        }
        Flashlight = true;
    }

    public void DisableFlashlight()
    {
        if (!isDead)
        {
            CancelInvoke();
        }
        if (Flashlight)
        {
            FlashLightSwitchSnd.Play(thisTransform.position);
        }
        Flashlight = false;
    }

    /// <summary>
    /// Subscribed to room changes in Start, so the spike overlap count restarts at zero in every
    /// room. Both room arguments are ignored.
    /// </summary>
    private void ResetSpikes(RoomController _prevRoom, RoomController _room)
    {
        spikesOverlap = 0;
    }

    void Awake()
    {
        SetStopTime(500f, true, true, true);
    }

    void Start()
    {
        StopObjectInspection(true);
        MasterManager.Scene.OnRoomChange += ResetSpikes;
        ThisTransform.localPosition = new Vector3(0, 0.003394842f, 0);
        PlayerInventory.QuickSlotsAlpha.alpha = 0f;
    }

    public void RunIntro()
    {
        // The normal start clears the black screen, fades the menu out, raises OnRunStart and
        // stops the room's ambient music. The hall intro then waits to be started separately.
        if (!MasterManager.SaveGameManager.CurrentData.UsingQuickStart())
        {
            MasterManager.Scene.SetMenuControllerMapState(true);

            BlackScreen.color = Color.clear;
            MasterManager.Menu.FadeOut(3f, 0.5f, null, Ease.InCirc);

            MasterManager.Scene.OnRunStart?.Invoke();
            MasterManager.Scene.CurrentRoom.StopAmbientMusic(false);
        }

        MasterManager.LoadingScreen.ToggleLoadingComponents(false);

        // Quick start hides the intro object and goes straight into HallIntro.
        if (MasterManager.SaveGameManager.CurrentData.UsingQuickStart())
        {
            LazarusIntroGO.gameObject.SetActive(false);
            HallIntro();
        }
    }

    #region Intro
    public void HallIntro()
    {
        // The intro flag keeps the hall intro to a single run even if it is triggered again.
        if (intro)
        {
            return;
        }

        intro = true;

        MasterManager.Menu.KillBlackScreen();
        MasterManager.Scene.PlayGeneralAmbient(MasterManager.Scene.CurrentRoom.AmbientAO, MasterManager.Scene.CurrentRoom.ExtraAmbientSources.ToArray());

        if (!MasterManager.SaveGameManager.CurrentData.UsingQuickStart())
        {
            BlackScreen.color = Color.black;

            MasterManager.Scene.SetMenuControllerMapState(true);
            CinematicFade(false, 2f, 1f);
            PlayGettingUpAnimation();
        }
        else
        {
            // The listener is muted first so FadeVolumeON can bring the sound up from silence.
            UnityEngine.AudioListener.volume = 0f;
            MasterManager.Scene.FadeVolumeON();
            // On quick start the game timer starts once this fade completes, and control is handed
            // back at once by clearing doingIntro and the menu controller map.
            CinematicFade(false, 2f, 1f, true, () =>
            {
            MasterManager.GameTimer.StartTimer();
            });

            doingIntro = false;
            MasterManager.Scene.SetMenuControllerMapState(false);

            // Stop time is set to 0 and then to the real value, a pattern PlayGettingUpAnimation
            // and SkipIntro also use. The camera gets the same 2.5 s.
            SetStopTime(0f, true, true, true);
            SetStopTime(2.5f, true, true, true);
            GameCamera.StopTime = 2.5f;
        }
        ExecuteCinematicIntro();
    }

    private void FadeToBlackStartCinematic()
    {
        CinematicFade(true, 1f, 10f);
    }

    /// <summary>
    /// Hands control back and fades in from black. The slow path equips the default weapon and
    /// starts the game timer inside its callback. The fast path does neither, so SkipIntro does
    /// both itself after calling it.
    /// </summary>
    public void FadeInStartCinematic(bool _fast)
    {
        doingIntro = false;

        MasterManager.Scene.SetMenuControllerMapState(false);
        if (!_fast)
        {
            CinematicFade(false, 0.8f, 0.2f, true, () =>
            {
                stopAimingTime = 0f;
                StopCutscene(false);
                EquipDefaultWeapon();
                DOTween.Kill(BlackScreen);
                MasterManager.GameTimer.StartTimer();
            });
        }
        else
        {
            CinematicFade(false, 0.5f, 0f, true, () =>
            {
                stopAimingTime = 0f;
                StopCutscene(false);
                DOTween.Kill(BlackScreen);
            });
        }
    }

    public void PlayGettingUpAnimation()
    {
        SetStopTime(0f, true, true, true);
        // The 14 s given to the animation is also given to the camera's stop time, so both stay
        // locked for the same span.
        PlayScriptedAnimation("Getting Up", 14f);
        GameCamera.StopTime = 14f;
    }

    /// <summary>
    /// Runs the opening cinematic only on a non-quick start when IntroCinematic is set.
    /// introSkipTimer tweens from 0 to 1 over 1 s on unscaled time under a fixed tween id, and
    /// doingIntro turns true only when it completes. Until then SkipIntro skips EndCinematic.
    /// </summary>
    public void ExecuteCinematicIntro()
    {
        stopAimingTime = 1.5f;
        StopCutscene(false);

        if(!MasterManager.SaveGameManager.CurrentData.UsingQuickStart())
        {
            if (IntroCinematic != null)
            {
                doingLazarusIntro = false;
                introSkipTimer = 0f;
                DOTween.To(() => introSkipTimer, x => introSkipTimer = x, 1f, 1f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(-77844528).OnComplete(() =>
                {
                    doingIntro = true;
                });

                IntroCinematic.StartCinematic();
                FadeToBlackStartCinematic();
                MasterManager.Scene.SetMenuControllerMapState(true);
            }
        }
    }

    /// <summary>
    /// Ends dialog, clears the scripted animation and gives only 0.5 s of stop time before play
    /// resumes. EndCinematic runs only once doingIntro has been set by the tween in
    /// ExecuteCinematicIntro.
    /// </summary>
    public void SkipIntro()
    {
        CinematicDialogEnds(null);
        MasterManager.Scene.Player.PlayScriptedAnimation("Empty", 0.2f);
        SetStopTime(0f, true, true, true);
        SetStopTime(0.5f, true, true, true);
        GameCamera.StopTime = 0.5f;

        if (doingIntro)
        {
            IntroCinematic.EndCinematic();
        }
        FadeInStartCinematic(true);
        EquipDefaultWeapon();
        MasterManager.GameTimer.StartTimer();
    }

    public void ShowMovementTip()
    {
        MasterManager.InputManager.HideInfoButtons();
        MasterManager.Tips.ShowTip("Movement");
    }
    #endregion

    /// <summary>
    /// Sets up the player at run start. InitializeCharacterModel is called before lookAtIK is used,
    /// because that is where lookAtIK gets assigned.
    /// </summary>
    public void Init()
    {
        DestinationIndicatorRenderer.enabled = false;
        inventorySize = MasterManager.SelectedCharacterData.InventorySize;

        // Five flares are created up front and parented beside the player, so flares come from
        // this fixed set.
        FlareProjectiles = new AttachedFlare[5];
        for (int i = 0; i < FlareProjectiles.Length; i++)
        {
            AttachedFlare flareInstance = Instantiate(FlareProjectile).GetComponent<AttachedFlare>();
            flareInstance.transform.parent = transform.parent;
            FlareProjectiles[i] = flareInstance;
        }

        currentSurfaceStepSound = SurfaceStepSounds[0].audioObject;

        UICamera.gameObject.SetActive(true);

        tackleInstance = new MasterManager.WeaponInstance
        {
            ItemData = tackleData,
            WeaponData = tackleData
        };

        InitializeCharacterModel();

        // Every slot is created inactive with id -1, so AddDodgeableAttack can fill slots in
        // place.
        for (int i = 0; i < dodgeableAttacks.Length; i++)
        {
            dodgeableAttacks[i] = new DodgeableAttack(null, Vector3.zero, 0f, 0f, -1, false ,false ,false, false);
            dodgeableAttacks[i].Active = false;
        }

        thisTransform = transform;
        CharacterMotor = GetComponent<KinematicCharacterMotor>();
        CharacterMotor.CharacterController = this;
        UICameraTransform = UICamera.transform;
        noTargets = true;
        hasWeaponEquipped = false;
        multipliedMovementSpeed = MovementSpeed;
        lookAtIK.solver.target = lookAtTarget;
        BlackScreen.color = Color.black;

        if (MasterManager.Scene.Player.GameCamera.FirstPerson)
        {
            MasterManager.Scene.Player.GameCamera.SetFirstPerson(false, false);
        }

        // Each ranged weapon type starts with 0 cached ammo.
        AmmoCache.Add(WeaponObject.RangedWeaponTypes.Crossbow, 0);
        AmmoCache.Add(WeaponObject.RangedWeaponTypes.Magnum, 0);
        AmmoCache.Add(WeaponObject.RangedWeaponTypes.Pistol, 0);
        AmmoCache.Add(WeaponObject.RangedWeaponTypes.Shotgun, 0);
        AmmoCache.Add(WeaponObject.RangedWeaponTypes.SMG, 0);
        AmmoCache.Add(WeaponObject.RangedWeaponTypes.SpecialWeapon, 0);
        AmmoCache.Add(WeaponObject.RangedWeaponTypes.Flare, 0);

        finalRotation = thisTransform.rotation;
        finalVelocity = Vector3.zero;

        // Parameter names are hashed once here so per-frame animator calls can use the integer
        // ids.
        animAimingWeaponIndexId = Animator.StringToHash("Aiming Weapon Index");
        animNormalWeaponIndexId = Animator.StringToHash("Normal Weapon Index");
        animHurtWeaponIndexId = Animator.StringToHash("Hurt Weapon Index");
        animMovementBlendingId = Animator.StringToHash("Movement Blending");
        animWalkingId = Animator.StringToHash("Walking");
        animHurtId = Animator.StringToHash("Hurt");
        animMovingId = Animator.StringToHash("Moving");
        animWallInFrontId = Animator.StringToHash("Wall In Front");
        animAimingId = Animator.StringToHash("Aiming");
        animMovementX = Animator.StringToHash("Movement X");
        animMovementY = Animator.StringToHash("Movement Y");
        animDodgeDirectionId = Animator.StringToHash("DodgeDirection");
        animReloadWalkSpeedID = Animator.StringToHash("Reload Walk Speed");
        animReloadSpeedID = Animator.StringToHash("Reload Speed");
        animDeathID = Animator.StringToHash("Death");

        SetDefaultItems();

        FakeDynamicShadowRootGO.SetActive(true);

        // Starting values: 100 health, no fear and a stamina of 6.
        health = 100;
        fear = 0;
        stamina = 6;
    }

    /// <summary>
    /// Pushes other CharacterControllers that are bumped into sideways, away from the player.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        CharacterController _cc = hit.transform.GetComponent<CharacterController>();
        if (_cc == null)
        {
            return;
        }

        // Hits while moving mostly downward, with y below -0.3, such as landing on top, do not
        // push.
        if (hit.moveDirection.y < -0.3f)
        {
            return;
        }

        Vector3 _pushDir = (hit.point - transform.position).normalized;
        _pushDir.y = 0;
        // The push speed is 0.5 units per second while walking and 1.25 while tackling or dodging,
        // scaled by deltaTime, because this runs once per collision frame.
        _cc.Move(_pushDir * 1f * Time.deltaTime * ((!tackling && !dodging) ? 0.5f : 1.25f));
    }
}
