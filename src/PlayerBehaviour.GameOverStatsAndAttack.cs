/*
 * Runs the game-over stats screen and the player's death sequence, and resolves reloads and
 * attacks. The progress and coin updaters are driven each frame while the screen counts up; once
 * the coin count stops changing, a one-second unscaled delay unlocks the Exit and Quick Restart
 * buttons, pre-selects Quick Restart and starts its looping cursor pulse. DeathAnimation hands the
 * body to a physics capsule, tweens the camera, computes final run stats and schedules the screen.
 * Reload, SetDodgeInvulnerability and Attack take animation-event parameters: ranged attacks
 * spread over nearby enemies for shotguns, while melee attacks sweep every hitbox of the current
 * room's enemies.
 */
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController;
using Rewired;
using DG.Tweening;
using MireZo;
using System.Linq;
using static MasterManager;
using System.Xml.Serialization;
using UnityEngine.Rendering;
using Debug = UnityEngine.Debug;
using TMPro;
using UnityEngine.Profiling;

public partial class PlayerBehaviour : MonoBehaviour, ICharacterController {

    /// <summary>
    /// Called once per update while the stats screen counts up; advances the sound counter and
    /// redraws the text and the fill bar.
    /// </summary>
    private void UpdateGOSProgress() {

        // Frame counter that spaces out the tick sound; each play needs more than 8 calls since
        // the last one, so a tick plays at most every 9th call.
        GOSProgressSndLastFrame++;

        // The animated value may overshoot the target, so it is capped at GOSProgressPercentage.
        // The label shows this value even when the bar below is held back.
        float _clampedInicial = Mathf.Clamp(GOSProgressPercentageAnim, 0, GOSProgressPercentage);

        GOSProgressTxt.text = _clampedInicial.ToString() + "%";

        float _overrideCurrentPercentage = _clampedInicial;

        // Missing keys hold the bar at a gate even if the real percentage is higher. Each check
        // runs in order, and a check that applies replaces the value set by an earlier one.
        // Example with only the hourglass key missing: 60 stays past the 25 gate, is cut to 50 at
        // the second, is left alone at the third, and the fill becomes 0.5.
        if (_clampedInicial > 25 && !Scene.TreeKeyObtained) {

            _overrideCurrentPercentage = Mathf.Clamp(_clampedInicial, 0, 25);
        }

        if (_clampedInicial > 50 && !Scene.HourglassKeyObtained) {

            _overrideCurrentPercentage = Mathf.Clamp(_clampedInicial, 0, 50);
        }

        if (_clampedInicial > 75 && !Scene.PhoenixKeyObtained) {

            _overrideCurrentPercentage = Mathf.Clamp(_clampedInicial, 0, 75);
        }

        _overrideCurrentPercentage = Mathf.Clamp(_overrideCurrentPercentage, 0, 100);

        // Converts the 0–100 value to the 0–1 range that Image.fillAmount expects.
        _overrideCurrentPercentage /= 100;

        // While PhotoArgument is set and F is held, the raw animated percentage is shown with no
        // target cap and no key gates, and the tick plays on every allowed frame.
        if (PhotoArgument && Input.GetKey(KeyCode.F)) {

            GOSProgressFill.fillAmount = GOSProgressPercentageAnim / 100f;

            GOSProgressTxt.text = GOSProgressPercentageAnim.ToString() + "%";

            if (GOSProgressSndLastFrame > 8) {
                GOSProgressSnd.PlayIgnoringPause(55554, Vector3.zero);
                GOSProgressSndLastFrame = 0;
            }
        }
        else {

            GOSProgressFill.fillAmount = _overrideCurrentPercentage;

            // The tick only plays while the animation is still at or below the target, so it goes
            // silent once the count-up has finished.
            if (GOSProgressPercentageAnim <= GOSProgressPercentage && GOSProgressSndLastFrame > 8) {
                GOSProgressSnd.PlayIgnoringPause(55554, Vector3.zero);
                GOSProgressSndLastFrame = 0;
            }
        }
    }

    /// <summary>
    /// The saved coin total already includes this run's coins, so subtracting GOSCollectedCoins and
    /// adding back the animated part counts up to the saved total. Example: saved 150, collected
    /// 30, animated 10 shows 130 in the wallet and 10 earned.
    /// </summary>
    private void UpdateGOSCoins() {

        GOSCurrentCoinsText.text = (MasterManager.SaveGameManager.CurrentData.GameData.Coins - GOSCollectedCoins + Mathf.Clamp(GOSCollectedCoinsAnim, 0, GOSCollectedCoins)).ToString();
        GOSCoinsEarnedTxt.text = Mathf.Clamp(GOSCollectedCoinsAnim, 0, GOSCollectedCoins).ToString();

        // Holds the last shown value. When two calls in a row show the same count, the count-up
        // has stopped, and the button delay starts.
        if (lastGOSCoins != Mathf.Clamp(GOSCollectedCoinsAnim, 0, GOSCollectedCoins)) {

            lastGOSCoins = Mathf.Clamp(GOSCollectedCoinsAnim, 0, GOSCollectedCoins);
        }
        else if (!ignoreGOSButtons) {

            GameOverStatsButtonDelay();
        }
    }

    /// <summary>
    /// The flag makes this start once; repeated calls while the count is still are ignored.
    /// </summary>
    private void GameOverStatsButtonDelay() {

        if (ignoreGOSButtons) return;

        ignoreGOSButtons = true;
        gosButtonTimer = 0;

        // Tweens a dummy timer from 0 to 1 over one second as a delay. SetUpdate(true) runs it on
        // unscaled time, so a paused timeScale does not stop it. The buttons are enabled on
        // completion.
        DOTween.To(() => gosButtonTimer, x => gosButtonTimer = x, 1, 1).SetUpdate(true).SetEase(Ease.Linear).OnComplete(() => EnableGameOverStatsButtons());
    }

    /// <summary>
    /// Unlocks both canvas groups, then fades the Quick Restart text from white to black and its
    /// cursor to the selected colour over 0.5 s. Quick Restart is pre-selected with no sound when
    /// the fade ends.
    /// </summary>
    public void EnableGameOverStatsButtons() {

        GOSExitCanvasGroup.interactable = true;
        GOSExitCanvasGroup.blocksRaycasts = true;

        GOSQuickRestartCanvasGroup.interactable = true;
        GOSQuickRestartCanvasGroup.blocksRaycasts = true;

        GOSExitCursor.color = GOSCursorDefaultColor;
        GOSExitText.font = GOSRegularFont;

        GOSQuickRestartCursor.color = GOSCursorDefaultColor;
        GOSQuickRestartText.font = GOSBoldFont;
        GOSQuickRestartText.color = Color.white;

        GOSQuickRestartText.DOColor(Color.black, 0.5f).SetUpdate(true).SetEase(Ease.OutCubic);

        GOSQuickRestartCursor.DOColor(GOSCursorSelectedColor, 0.5f).SetUpdate(true).SetEase(Ease.OutCubic).OnComplete(() => SelectGOSOption());
    }

    /// <summary>
    /// Parameterless overload used as the tween callback; it selects Quick Restart without a sound.
    /// </summary>
    private void SelectGOSOption() {

        SelectGOSOption(false, false);
    }

    /// <summary>
    /// Mouse entry point; plays the move sound through the default _playSfx.
    /// </summary>
    public void SelectGOSOptionMouse(bool _exit) {
        SelectGOSOption(_exit);
    }

    public void SelectGOSOption(bool _exit, bool _playSfx = true) {

        // Both looping pulses are tagged with GOSExitCursor as their id, even the one on the
        // restart cursor. This single kill therefore stops whichever pulse is running before a new
        // one starts.
        DOTween.Kill(GOSExitCursor);

        // The move sound plays only when the selection actually changes, so hovering the current
        // option again is silent.
        if (_playSfx && GOSExitOptionSelected != _exit)
            Menu.PlayUISound(Menu.MoveSelectorSnd);

        // The selected option gets the selected cursor colour, black text and the bold font; the
        // other gets the default cursor, white text and the regular font.
        GOSExitCursor.color = (_exit) ? GOSCursorSelectedColor : GOSCursorDefaultColor;
        GOSQuickRestartCursor.color = (!_exit) ? GOSCursorSelectedColor : GOSCursorDefaultColor;

        GOSExitText.color = (!_exit) ? Color.white : Color.black;
        GOSQuickRestartText.color = (_exit) ? Color.white : Color.black;

        GOSExitText.font = (_exit) ? GOSBoldFont : GOSRegularFont;
        GOSQuickRestartText.font = (!_exit) ? GOSBoldFont : GOSRegularFont;

        if (!_exit) {

            GOSQuickRestartCursor.color = GOSCursorSelectedColor;

            // Infinite yoyo between the selected colour and the anim colour on unscaled time, so
            // the pulse keeps running while the game is paused.
            GOSQuickRestartCursor.DOColor(GOSCursorSelectedAnimColor, 0.65f).SetEase(Ease.OutCubic).SetLoops(-1, LoopType.Yoyo).SetUpdate(true).SetId(GOSExitCursor);
        }

        else {

            GOSExitCursor.color = GOSCursorSelectedColor;

            GOSExitCursor.DOColor(GOSCursorSelectedAnimColor, 0.65f).SetEase(Ease.OutCubic).SetLoops(-1, LoopType.Yoyo).SetUpdate(true).SetId(GOSExitCursor);
        }

        // Remembered so the next call can tell whether the selection changed.
        GOSExitOptionSelected = _exit;
    }

    /// <summary>
    /// Confirms the highlighted option; true means Exit and false means Quick Restart.
    /// </summary>
    public void ChooseGOSOption(bool _exit) {

        Menu.PlayUISound(Menu.ConfirmSnd, true);

        if (!_exit) {

            Menu.PlayUISound(Menu.ConfirmSnd);

            // Every tween is killed, including the infinite cursor pulses, before the scene
            // changes.
            DOTween.KillAll();

            // Choosing Quick Restart turns the QuickStart setting on in the current save data if
            // it was off, and also sets MasterManager.TempQuickStart.
            if (!MasterManager.SaveGameManager.CurrentData.UsingQuickStart()) {
                MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.QuickStart = true;
                MasterManager.TempQuickStart = true;
            }

            // With quick start in use, this loads the generator scene directly; otherwise it loads
            // the character's intro scene. The second argument is the negation of
            // UsingQuickStart().
            MasterManager.LoadingScreen.LoadScene((MasterManager.SaveGameManager.CurrentData.UsingQuickStart()) ? Scene.GeneratorScene : (SelectedCharacterData.IntroScene), !MasterManager.SaveGameManager.CurrentData.UsingQuickStart());

            return;
        }

        //Exit game
        Menu.PlayUISound(Menu.ConfirmSnd);
        // Exit kills all tweens and loads scene index 1.
        DOTween.KillAll();
        MasterManager.LoadingScreen.LoadScene(1);
    }

    /// <summary>
    /// Ends the running cutscene with false and closes the inventory menu.
    /// </summary>
    public void GameOverExit() {

        StopCutscene(false);
        PlayerInventory.OnExitMenu();
    }

    /// <summary>
    /// Switches the player from the kinematic controller to a physics body and plays the death
    /// animation and camera effects. With _showGameOverScreen true, it also queues the stats
    /// screen.
    /// </summary>
    public void DeathAnimation(bool _showGameOverScreen = true) {

        ShowStatus = false;

        MasterManager.SelectedCharacterData.DeathSound.Play(1, thisTransform);

        ShowWeaponModel = false;

        // The motor and its capsule are disabled and DeathRigidbody is made non-kinematic, so
        // DeathCapsule collides in their place.
        CharacterMotor.enabled = false;
        CharacterMotor.Capsule.enabled = false;

        CharacterMotor.SetCapsuleCollisionsActivation(false);
        DeathRigidbody.isKinematic = false;
        DeathCapsule.enabled = true;

        fullBodyIK.enabled = false;
        lookAtIK.enabled = false;

        gameObject.layer = 15;

        // Reset before tweening so every death starts from the same capsule shape.
        deathCapsuleZPosition = 0;
        deathCapsuleHeight = 1;

        // Over 2.4 s the capsule centre slides forward to 0.875 and its height grows to 2.75. Both
        // tweens carry id 0.1f so they can be killed together.
        DOTween.To(() => deathCapsuleZPosition, x => deathCapsuleZPosition = x, 0.875f, 2.4f).SetEase(Ease.Linear).OnUpdate(() => DeathCapsule.center = Vector3.forward * deathCapsuleZPosition).SetId(0.1f);

        DOTween.To(() => deathCapsuleHeight, x => deathCapsuleHeight = x, 2.75f, 2.4f).SetEase(Ease.Linear).OnUpdate(() => DeathCapsule.height = deathCapsuleHeight).SetId(0.1f);

        // An interrupted reload or item use would otherwise leave its flag set after death.
        if (reloading || UsingConsumable) {
            if (reloading) reloading = false;
            if (UsingConsumable) UsingConsumable = false;
        }

        playerAnimator.SetBool(animDeathID, true);

        PlayScriptedAnimation("Death");

        // The current field of view is copied into a local, tweened to 60 over 1.2 s and written
        // back each update.
        float _cameraZoom = GameCamera.CameraComponent.fieldOfView;

        DOTween.To(() => _cameraZoom, x => _cameraZoom = x, 60f, 1.2f).SetEase(Ease.Linear).OnUpdate(() => GameCamera.CameraComponent.fieldOfView = _cameraZoom);

        float _deathCameraEffect = 0;

        // Fades the camera's death effect weight from 0 to 1 over 2 s.
        DOTween.To(() => _deathCameraEffect, x => _deathCameraEffect = x, 1.0f, 2f).SetEase(Ease.Linear).OnUpdate(() => GameCamera.DeathFX.weight = _deathCameraEffect);

        GameCamera.Target = CameraTarget;

        ToggleStamina = false;

        // Final stats are computed now, before the game-over screen opens 3.5 s later.
        CalculateFinalRunStats();

        // Invoke runs on scaled time, so the screen opens 3.5 game seconds after death.
        if (_showGameOverScreen)
            Invoke("LaunchGameOverScreen", 3.5f);
    }

    /// <summary>
    /// Animation event: the invulnerability flag is taken from the event's bool parameter, so the
    /// dodge clip turns it on and off itself.
    /// </summary>
    public void SetDodgeInvulnerability(MireZo.MLPASACustomPlayMethodParameters _params) {
        DodgeInvulnerability = _params.CustomParameters.BoolParameter;
    }

    /// <summary>
    /// Animation event that moves rounds from inventory ammo stacks into the equipped weapon.
    /// </summary>
    public void Reload(MireZo.MLPASACustomPlayMethodParameters _param) {

        // Rounds needed to fill the magazine. Shotguns load at most 2 per event. Example: magazine
        // 6 holding 3 needs 3, so a shotgun loads 2 and any other weapon loads 3.
        int _fullMagazine = EquippedWeapon.WeaponData.MagazineSize - equippedWeapon.Quantity;
        int _reloadAmount = EquippedWeapon.WeaponData.WeaponType == WeaponObject.RangedWeaponTypes.Shotgun ? Mathf.Clamp(2, 1, _fullMagazine) : _fullMagazine;

        bool _invalidItem = false;

        // Each pass draws from one stack until the need is met or no usable stack remains.
        while (_reloadAmount > 0 && !_invalidItem) {

            int _maxQuantity = int.MaxValue;
            bool _itemFound = false;
            ConsumableItemInstance _currentItem = null;

            for (int i = 0; i < Inventory.Count; i++) {

                ConsumableObject _obj = Inventory[i].ItemData as ConsumableObject;

                // Picks the matching ammo stack with the smallest quantity (strict <, so on a tie
                // the earlier slot wins), so partial stacks are used up first.
                if (_obj && _obj.Ammo && _obj.AmmoType == EquippedWeapon.WeaponData.WeaponType && Inventory[i].Quantity < _maxQuantity) {

                    _currentItem = Inventory[i] as ConsumableItemInstance;
                    _maxQuantity = _currentItem.Quantity;
                    _itemFound = true;
                }
            }

            if (!_itemFound)
                _invalidItem = true;

            if (_itemFound) {

                // An empty stack is removed and ends the reload; the loop condition fails because
                // _invalidItem is set.
                if (_currentItem.Quantity <= 0) {
                    _invalidItem = true;
                    Inventory.Remove(_currentItem);
                    PlayerInventory.SortInventory();
                    continue;
                }

                // Takes only what the stack holds. Example: a need of 3 against a stack of 2 uses
                // 2, and the next pass finds another stack for the last round.
                int _using = Mathf.Clamp(_reloadAmount, 0, _currentItem.Quantity);

                _reloadAmount -= _using;

                _currentItem.Quantity -= _using;

                EquippedWeapon.Quantity += _using;

                // AmmoCache keeps a per-type total, so it is reduced by the same amount as the
                // stack.
                AmmoCache[_currentItem.ConsumableData.AmmoType] -= _using;

                if (_currentItem.Quantity <= 0) {
                    Inventory.Remove(_currentItem);
                    PlayerInventory.SortInventory();
                }
            }
        }

        // Shotguns reload in a looping clip; the loop stops once the magazine is full or the
        // cached ammo total for this weapon type is 0.
        if (EquippedWeapon.WeaponData.WeaponType == WeaponObject.RangedWeaponTypes.Shotgun) {

            if (EquippedWeapon.WeaponData.MagazineSize - equippedWeapon.Quantity <= 0 || AmmoCache[EquippedWeapon.WeaponData.WeaponType] <= 0) {
                playerAnimator.SetBool("LoopReload", false);
            }

        }

        // Refreshes the quantity shown in every quick slot.
        for (int i = 0; i < PlayerInventory.QuickSlotsUI.Length; i++)
            PlayerInventory.QuickSlotsUI[i].RefreshInventorySlot(InventorySlot.UpdateFlags.Quantity);
    }

    /// <summary>
    /// Decides whether a shot may start a critical. Empty weapons, flares and magnums never crit.
    /// </summary>
    public bool CheckForCritical() {

        if (equippedWeapon.Quantity <= 0) return false;
        if (equippedWeapon.WeaponData.WeaponType == WeaponObject.RangedWeaponTypes.Flare) return false;
        if (equippedWeapon.WeaponData.WeaponType == WeaponObject.RangedWeaponTypes.Magnum) return false;

        // Random.Range(0, 101) with ints returns 0–100, so the chance is 25/101 after a special
        // hit, 18/101 for melee and 10/101 otherwise. A roll that passes still fails while the
        // critical cooldown is above zero.
        if (UnityEngine.Random.Range(0, 101) < (LastSpecialHit ? 25 : (equippedWeapon.WeaponData.MeleeWeapon ? 18 : 10))) {

            return (criticalHitCooldownTimer <= 0);
        }

        return false;
    }

    /// <summary>
    /// Animation event for the attack frame: ranged weapons fire at CurrentTarget and nearby
    /// enemies, melee weapons test reach against every hitbox in the room.
    /// </summary>
    public void Attack(MireZo.MLPASACustomPlayMethodParameters _param) {

        if (!EquippedWeapon.WeaponData.MeleeWeapon) {

            // Counts successful hits this shot; zero means the first target has not been resolved
            // yet.
            ShotgunBulletsFired = 0;

            //Invoke shoot event
            currentWeaponModel.Events[0].Action.Invoke();

            MasterManager.InputManager.Vibrate(EquippedWeapon.WeaponData.VibrationData.leftMotorLevel, EquippedWeapon.WeaponData.VibrationData.rightMotorLevel, EquippedWeapon.WeaponData.VibrationData.leftMotorDuration, EquippedWeapon.WeaponData.VibrationData.rightMotorDuration, EquippedWeapon.WeaponData.VibrationData.stopOtherMotors);

            //Reduce weapon ammo
            if (EquippedWeapon.Quantity > 0)
                EquippedWeapon.Quantity--;

            //Weapon sound
            EquippedWeapon.WeaponData.AttackSfx.Play(2, thisTransform);

            bool _canCritical = CheckForCritical();
            bool _critical = CurrentTarget.IsAnEnemy() && (LastSpecialHit | _canCritical);
            _critical = false;

            ITargetable _lastTarget = CurrentTarget;

            // Only shotguns hit more than one enemy; every other ranged weapon has a limit of 1.
            int _maxEnemiesAffected = EquippedWeapon.WeaponData.IsShotgun() ? EquippedWeapon.WeaponData.MaxAffectedEnemies : 1;

            List<ITargetable> _otherTargets = new List<ITargetable>();

            if (_maxEnemiesAffected > 1)
                _otherTargets = GetNearestTargetsFromPoint(CurrentTarget);

            int _otherTargetsCount = _otherTargets.Count;

            int _enemyCount = 0;

            List<ITargetable> _allTargets = new List<ITargetable>();
            // The main target always takes the first slot and counts toward the limit.
            _allTargets.Add(CurrentTarget);
            _enemyCount++;
            EnemyBehaviour _lastEnemyHitboxActive = null;

            for (int i = 0; i < _otherTargetsCount; i++) {

                if (_enemyCount >= _maxEnemiesAffected) break;

                _lastTarget = _otherTargets[i];

                Vector3 _flatPosition = thisTransform.position;
                _flatPosition.y = 0;

                Vector3 _enemyFlatPosition = (_critical) ? (_lastTarget.EnemyBehaviour().CriticalPoint.position) : (_lastTarget.EnemyBehaviour().TargetPoint.position);
                _enemyFlatPosition.y = 0;

                // A nearby enemy is added to the spread only if it lies ahead of the player by
                // more than 0.35 in heading value. It must also be
                // within 2.8 units of the main target and able to take hits.
                bool _playerMoved = MathTools.HeadingValue(_flatPosition, _enemyFlatPosition, thisTransform.forward) > 0.35f;

                if (((MathTools.Distance(CurrentTarget.TargetPoint().position, _lastTarget.TargetPoint().position) < 2.8f) && _playerMoved && _lastTarget.IsAnEnemy() && _lastTarget.EnemyBehaviour().active && !_lastTarget.EnemyBehaviour().IgnoreHits && !_lastTarget.EnemyBehaviour().IsDead)) {

                    // Candidates are compared by EnemyBehaviour, so one enemy found through
                    // several targetables is added only once.
                    bool _alreadyNear = _allTargets.Exists(x => x.EnemyBehaviour() == _lastTarget.EnemyBehaviour());

                    if (!_alreadyNear) {

                        _allTargets.Add(_lastTarget);
                        _enemyCount++;
                    }
                }
            }

            RaycastHit _shootHit;

            // The targets are resolved in list order, main target first.
            for (int a = 0; a < _allTargets.Count; a++) {

                _lastTarget = _allTargets[a];

                // The enemy hit in the previous pass had its hitboxes switched off, so they are
                // switched back on here unless it died.
                if (ShotgunBulletsFired > 0 && !_lastEnemyHitboxActive.IsDead)
                    _lastEnemyHitboxActive.ToggleHitboxes(true);

                // Before the first hit, the ray toward the target must hit something or the target
                // is skipped. After a hit, a second ray with a different mask must be clear of
                // obstacles for the pellet to land.
                if (ShotgunBulletsFired != 0 || !Physics.Linecast(AimingPoint.position, (_critical) ? _lastTarget.EnemyBehaviour().CriticalPoint.position : _lastTarget.TargetPoint().position, out _shootHit, 8389120, QueryTriggerInteraction.Collide)) {

                    if (ShotgunBulletsFired <= 0)
                        continue;

                    if (Physics.Linecast(AimingPoint.position, (_critical) ? _lastTarget.EnemyBehaviour().CriticalPoint.position : _lastTarget.TargetPoint().position, out _shootHit, 512, QueryTriggerInteraction.Collide))
                        continue;
                }

                var _closestTarget = _lastTarget;

                // On the first hit, if the ray reached the aimed transform the listed target is
                // used; otherwise the hit goes to whatever targetable owns the collider the ray
                // struck, which may be a different enemy or null. Later hits go straight to the
                // listed target.
                if (ShotgunBulletsFired == 0)
                    _closestTarget = ((_critical ? _lastTarget.EnemyBehaviour().CriticalPoint : _lastTarget.TargetPoint()) == _shootHit.transform) ? _lastTarget : _shootHit.collider.GetComponentInParent<ITargetable>();

                if (_closestTarget != null && _closestTarget.IsAnEnemy() && !_closestTarget.EnemyBehaviour().IgnoreHits && !_closestTarget.EnemyBehaviour().IsDead) {

                    // Critical state is cleared on every hit so a new critical only begins from
                    // this shot.
                    CriticalEnemyAffected = null;
                    Critical = false;

                    //If you are hitting the target and can critical this shot
                    if (_canCritical && _lastTarget == _closestTarget && _closestTarget.EnemyBehaviour().Health > EquippedWeapon.WeaponData.Damage && !_closestTarget.EnemyBehaviour().Invulnerable) {

                        StartCritical(_closestTarget.EnemyBehaviour());
                    }

                    //Blood hit effect
                    if (_closestTarget.EnemyBehaviour().ShowHitEffect)
                        CreateBloodHit(_closestTarget.EnemyBehaviour().BloodPoint, _closestTarget.EnemyBehaviour().HitEffectUseLocalRotation ? _closestTarget.EnemyBehaviour().BloodPoint.forward : -thisTransform.forward, (int)_closestTarget.EnemyBehaviour().HitFX);

                    _closestTarget.OnHit(EquippedWeapon, LastSpecialHit);

                    // Only the first resolved hit of a flare shot applies the flare effect, and
                    // not on enemies whose hit effect is sparks.
                    if (ShotgunBulletsFired == 0 && EquippedWeapon.WeaponData.WeaponType == WeaponObject.RangedWeaponTypes.Flare && _closestTarget.EnemyBehaviour().HitFX != EnemyBehaviour.HitEffect.Sparks && !_closestTarget.EnemyBehaviour().IgnoreHits) {

                        //Flare weapon effect here

                        if (!_closestTarget.EnemyBehaviour().HasFlare) {

                            // Takes the first free projectile from the pool. If none is free, no
                            // flare is attached. An enemy that already burns just has its flare
                            // timer restarted.
                            for (int i = 0; i < FlareProjectiles.Length; i++) {

                                if (FlareProjectiles[i].Available) {
                                    FlareProjectiles[i].Activate(_closestTarget.EnemyBehaviour());
                                    break;
                                }
                            }
                        }
                        else {
                            _closestTarget.EnemyBehaviour().Flare.ResetTimer();
                        }
                    }

                    ShotgunBulletsFired++;

                    // With targets still to resolve, this enemy's hitboxes are switched off until
                    // the start of the next pass.
                    if ((a + 1) < _allTargets.Count) {

                        _lastEnemyHitboxActive = _lastTarget.EnemyBehaviour();
                        _lastEnemyHitboxActive.ToggleHitboxes(false);
                    }
                }

            }
        }
        else {

            bool _hitConfirmed = false;

            // Melee attack: every hitbox of every enemy spawned in the current room is tested for
            // reach, facing and line of sight.
            for (int i = 0; i < MasterManager.Scene.CurrentRoom.SpawnedEnemies.Count; i++) {
                //For all enemies in the current room
                EnemyBehaviour _enemy = MasterManager.Scene.CurrentRoom.SpawnedEnemies[i];

                for (int j = 0; j < _enemy.Hitboxes.Length; j++) {
                    //For hitboxes in the current enemy
                    Transform _transform = _enemy.Hitboxes[j].transform;
                    // Reach is 1.6, or 1.75 for two-handed weapons; while using animation index
                    // 850 the reach is 2 and the facing threshold drops from 0.5 to 0.4.
                    float _maxDistance = 1.6f;

                    if (EquippedWeapon.WeaponData.TwoHands)
                        _maxDistance = 1.75f;

                    float _aimingDistance = 2f;
                    bool _isAiming = EquippedWeapon.WeaponData.AimingAnimationIndex == 850;

                    bool _critical = CheckForCritical();
                    _critical = (LastSpecialHit) || _critical;
                    _critical = false;

                    Vector3 _flatPosition = thisTransform.position;
                    _flatPosition.y = 0;

                    Vector3 _enemyFlatPosition = (_critical) ? (_enemy.CriticalPoint.position) : (_transform.position);
                    _enemyFlatPosition.y = 0;

                    // ignoreTackle blocks every melee hit, and dead or hit-ignoring enemies are
                    // skipped.
                    if (!ignoreTackle && !_enemy.IsDead && !_enemy.IgnoreHits) {

                        if (MathTools.Distance((_critical ? _enemy.CriticalPoint.position : _transform.position), thisTransform.position) < (_isAiming ? _aimingDistance : _maxDistance)) {

                            if ((MathTools.HeadingValue(_flatPosition, _enemyFlatPosition, thisTransform.forward) > (_isAiming ? 0.4f : 0.5f))) {

                                Vector3 _position = (_critical) ? (_enemy.CriticalPoint.position) : (_transform.position);

                                // If the ray hits nothing, the next hitbox of the same enemy is
                                // tried.
                                if (Physics.Linecast(AimingPoint.position, _position, out var _hit, 8389120)) {

                                    // Resolves the hit like the ranged path: the enemy itself if
                                    // its aimed transform was struck, otherwise the targetable
                                    // owning the collider that was hit.
                                    ITargetable _target = (_critical ? _enemy.CriticalPoint : _transform) == _hit.transform ? _enemy : _hit.collider.GetComponentInParent<ITargetable>();

                                    if (_target != null && _target.IsAnEnemy()) {

                                        CriticalEnemyAffected = null;
                                        Critical = false;

                                        //If you are hitting the target and can critical this shot
                                        if (_critical && currentEnemy == _enemy && _target.EnemyBehaviour().Health > EquippedWeapon.WeaponData.Damage && !_target.EnemyBehaviour().Invulnerable) {

                                            StartCritical(_target.EnemyBehaviour());
                                        }

                                        //If the enemy wears armour
                                        if (_target.EnemyBehaviour().HitFX == EnemyBehaviour.HitEffect.Armour)
                                            EquippedWeapon.WeaponData.HitSfx.Play(thisTransform);

                                        // For melee weapons Quantity acts as durability; a value
                                        // of 1 on a weapon with Durability above 0 means this
                                        // swing breaks it.
                                        bool _durabilityReached = EquippedWeapon.Quantity == 1 && EquippedWeapon.WeaponData.Durability > 0;

                                        //Blood hit effect
                                        if (_target.EnemyBehaviour().ShowHitEffect)
                                            CreateBloodHit(_target.EnemyBehaviour().BloodPoint, _target.EnemyBehaviour().HitEffectUseLocalRotation ? _target.EnemyBehaviour().BloodPoint.forward : -thisTransform.forward, (int)(_durabilityReached ? EnemyBehaviour.HitEffect.Sparks : _target.EnemyBehaviour().HitFX));

                                        _target.OnHit(EquippedWeapon, LastSpecialHit);

                                        //Player ignore attacked enemy dodge movement
                                        ignoreDodge = true;

                                        //Reduce weapon durability
                                        if (EquippedWeapon.Quantity > 1)
                                            EquippedWeapon.Quantity--;
                                        else if (EquippedWeapon.Quantity == 1) {

                                            //Reduce weapon quantity
                                            EquippedWeapon.Quantity = 0;

                                            //If the weapon has Durability, break it
                                            if (EquippedWeapon.WeaponData.Durability > 0) {
                                                BreakCurrentWeapon();
                                            }
                                        }

                                        // The hit above is already applied when this check runs,
                                        // so a second enemy in the same swing still takes damage;
                                        // only the vibration below is limited to the first hit.
                                        if (_hitConfirmed) break;

                                        // A normal hit uses the weapon's vibration profile; a
                                        // breaking hit uses the mid-level preset for 0.2 s on both
                                        // motors.
                                        if (!_durabilityReached)
                                            MasterManager.InputManager.Vibrate(EquippedWeapon.WeaponData.VibrationData.leftMotorLevel, EquippedWeapon.WeaponData.VibrationData.rightMotorLevel, EquippedWeapon.WeaponData.VibrationData.leftMotorDuration, EquippedWeapon.WeaponData.VibrationData.rightMotorDuration, EquippedWeapon.WeaponData.VibrationData.stopOtherMotors);
                                        else
                                            MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f);

                                        _hitConfirmed = true;

                                        // Whether or not an enemy was confirmed, a ray that hit
                                        // something stops this enemy's hitbox loop and moves on to
                                        // the next enemy.
                                        break;
                                    }
                                    else
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
