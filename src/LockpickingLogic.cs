/*
 * Runs a five-pin lockpicking minigame. ToggleLockpicking(true) resets every pin, sets the
 * required lock order for a new interactable and shows the puzzle view; closing it hands control
 * back to the player. Each frame, Update reads the input manager, raises the selected pin's
 * position value while no cursor input is recent, and uses CanLock to decide whether confirm may
 * lock it; it then sends all five positions and the index to the animator. LateUpdate then holds
 * locked pins' transforms in place over the animation. LockPin accepts a pin only when it is the
 * next entry of pinOrder, and wrong attempts count toward breaking the pick. Timed pauses from
 * SetDelay, run through DOTween on unscaled time, gate input through waitForDelay between steps.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using MireZo;

/// <summary>
/// Pins are numbered 1 to 5 and each has its own set of parallel fields (position, last position,
/// range, locked and completed flags, transforms, divider), picked by pinIndex in repeated if
/// chains.
/// </summary>
public class LockpickingLogic : MonoBehaviour
{
    /// <summary>
    /// The current interactable object to open with a lock pick
    /// </summary>
    [HideInInspector]
    public IInteractable interaction = null;

    /// <summary>
    /// The last interactable object that the player has interacted with a lockpick
    /// </summary>
    [HideInInspector]
    public IInteractable lastInteraction = null;

    /// <summary>
    /// Quick & Dirty to change the pin that the player is handling. If you are handling a lot of pins, there are more reliable and cleaner solutions, but i don't think we need anything else, and will keep it simple
    /// </summary>
    int pinIndex = 1;

    /// <summary>
    /// Parameters Ids for each pin animation
    /// </summary>
    int pin1ID = Animator.StringToHash("Pin1"), pin2ID = Animator.StringToHash("Pin2"), pin3ID = Animator.StringToHash("Pin3"), pin4ID = Animator.StringToHash("Pin4"), pin5ID = Animator.StringToHash("Pin5");

    /// <summary>
    /// We mute sounds when the lockpick has been broken
    /// </summary>
    bool playSounds = true;

    /// <summary>
    /// Parameters Ids for each boolean animator condition
    /// </summary>
    int moveLeftID = Animator.StringToHash("MoveLeft"), moveRightID = Animator.StringToHash("MoveRight"), finishID = Animator.StringToHash("Finish"), startAnimationID = Animator.StringToHash("Lockpicking_start"), errorAnimationID = Animator.StringToHash("Lockpicking_error"), wiggleID = Animator.StringToHash("PinWiggle"), pinIndexAnimID = Animator.StringToHash("PinIndex");

    /// <summary>
    /// Parameters Ids for each LockpickingLogic method and DOTween coroutine
    /// </summary>
    int pin1PosTweenID = 90000, pin2PosTweenID = 90001, pin3PosTweenID = 90002, pin4PosTweenID = 90003, pin5PosTweenID = 90004, tweenDelayID = 90005;

    /// <summary>
    /// Animator that control most of the lockpicking tool behavior
    /// </summary>
    public Animator Anim;

    /// <summary>
    /// We change the intensity of this light when we start lockpicking
    /// </summary>
    public Light UILight;

    /// <summary>
    /// Root of the lockpicking system
    /// </summary>
    public GameObject Root;

    /// <summary>
    /// Where we render the view of the lockpicking system
    /// </summary>
    public RawImage PuzzleTexture;

    /// <summary>
    /// Lockpicking system camera
    /// </summary>
    public Camera PuzzleCamera;

    /// <summary>
    /// This is the quick way
    /// </summary>
    [Space(5)]
    public Transform pin1, spring1, pin2, spring2, pin3, spring3, pin4, spring4, pin5, spring5;

    // Used to hide the little stone left by the pin
    [Space]
    public MeshRenderer pin1Divider;
    public MeshRenderer pin2Divider, pin3Divider, pin4Divider, pin5Divider;

    // Private transforms just to manage pins when locked
    Vector3 pin1LockedPos, spring1LockedScale;
    /// <summary>
    /// Each pair is captured in LockPin from the animated transforms at the moment of locking, then
    /// written back every LateUpdate while that pin stays locked.
    /// </summary>
    Vector3 pin2LockedPos, spring2LockedScale;
    Vector3 pin3LockedPos, spring3LockedScale;
    Vector3 pin4LockedPos, spring4LockedScale;
    Vector3 pin5LockedPos, spring5LockedScale;
    /// <summary>
    /// The pinNPos values start at 0 and are sent to the animator each frame; pushing caps them at
    /// the pin's range y (0.7), and locking or resetting tweens them back to 0. pinNLastPos keeps
    /// the value a pin had when it was locked.
    /// </summary>
    float pin1Pos, pin2Pos, pin3Pos, pin4Pos, pin5Pos, pin1LastPos, pin2LastPos, pin3LastPos, pin4LastPos, pin5LastPos; // animation parameters handling the offset of each pin.

    /// <summary>
    /// Set only in LockPin after the order check passes; a locked pin takes no pushes and no
    /// confirms, is frozen in LateUpdate and counts toward completion.
    /// </summary>
    bool pin1Locked, pin2Locked, pin3Locked, pin4Locked, pin5Locked; // Flags to see if the pin is locked
    /// <summary>
    /// Set together with the locked flag on a correct lock; it forces insideRange to false for that
    /// pin, so CanLock cannot turn on for it until it is reset.
    /// </summary>
    bool pin1Completed, pin2Completed, pin3Completed, pin4Completed, pin5Completed; // Flags to see if the pin is over the correct range

    /// <summary>
    /// lockedPins counts correctly locked pins and indexes pinOrder for the next required pin. The
    /// other two hold the last two locked pin numbers, so a single-pin reset can step back once.
    /// Zero means no pin.
    /// </summary>
    int prevLastLockedPinIndex = 0, lastLockedPinIndex = 0, lockedPins = 0; // Bunch of flags to set some rules about pins and pin index.

    /// <summary>
    /// Various sounds used in tool animations
    /// </summary>
    [Space]
    public AudioObject PushSnd;
    /// <summary>
    /// StopPinSnd, UnlockPinSnd, MoveSnd and LockResetSnd are guarded by playSounds; PushSnd,
    /// FinishSnd, BreakSnd and LockpickStart are played without that check. All play through
    /// PlayIgnoringPause at the origin.
    /// </summary>
    public AudioObject LockResetSnd, StopPinSnd, UnlockPinSnd, MoveSnd, FinishSnd, LockpickStart, BreakSnd;

    /// <summary>
    /// show gates Update and LateUpdate. start blocks pin input from opening until the first delay
    /// ends. settingPin marks a pin that has begun moving under a push, and settingPinButtonDown
    /// marks that pushing is active for the selected pin. waitForDelay blocks confirms, pushes and
    /// single resets while a delay timer or reset tween runs.
    /// </summary>
    bool show = false, start = false, settingPin = false, settingPinButtonDown = false, waitForDelay = false, canLock = false;
    /// <summary>
    /// Only zeroed when ranges are recalculated or the pick breaks, so wrong tries carry over when
    /// the same interactable is reopened.
    /// </summary>
    int tries = 0; // Player tries before breaking the lockpick.
    /// <summary>
    /// Reopening on the same interaction keeps both the ranges and the shuffled pinOrder.
    /// </summary>
    bool rangesCalculated = false; // boolean to control we just calculate pin ranges once as they are not supposed to change until the player finishes the lockpicking operation or cancel it.
    /// <summary>
    /// All five get the same (0.4, 0.7) from GetRandomRangeBetweenLimits; the y value is both the
    /// push cap in PushPin and the threshold for CanLock in Update.
    /// </summary>
    Vector2 pin1Range, pin2Range, pin3Range, pin4Range, pin5Range; // Ranges so the pin position is >= this ranges to accept lock input.
    /// <summary>
    /// Tweened from 0 to 1 by SetDelay purely as a timer for the pause.
    /// </summary>
    float tweenDelay = 0f;
    float safeInitDelay = 0f;
    bool safeInit = false;
    float rangeWaitTime = 0f;
    /// <summary>
    /// Recomputed every frame for the selected pin; it is false for an index above 5.
    /// </summary>
    bool insideRange = false; // Controls if the current pin is inside it's range
    float inputWaitTimer = 0f;

    bool focusing = false;

    /// <summary>
    /// Set to 0.1 s whenever a cursor button is seen and counted down on unscaled time even while
    /// the puzzle is hidden. While it is above zero, pushing stops and a pin already moving is
    /// reset.
    /// </summary>
    float ignoreUpTime = 0f; // Quick answer not to push pin if we are flipping pin

    /// <summary>
    /// Used for visual feedback.
    /// </summary>
    public bool CanLock
    {
        get
        {
            return canLock;
        }
        set
        {
            // The stop sound plays only on a false-to-true change, so holding the pin in range
            // does not repeat it, and not at all once sounds are muted.
            if (canLock == false && value == true && playSounds)
            {
                StopPinSnd.PlayIgnoringPause(Vector3.zero);
            }

            canLock = value;
        }
    }

    /// <summary>
    /// Used as OnComplete by the reset tweens and the delay timer, ending the input pause.
    /// </summary>
    void SetDelayOff() => waitForDelay = false;

    readonly Vector2 pinRangeLimits = new Vector2(0.5f, 0.5f);

    /// <summary>
    /// PushPin adds unscaledDeltaTime × this × 2 per frame, i.e. 4 units per second, so a pin
    /// climbs from 0 to range y 0.7 in about 0.175 s.
    /// </summary>
    float movingPinSpeedMultiplier = 2f; // Setting up pin pushing

    void Update()
    {
        if(ignoreUpTime > 0)
        {
            ignoreUpTime -= Time.unscaledDeltaTime;
        }

        if (!show) return;

        if(inputWaitTimer > 0)
        {
            inputWaitTimer -= Time.unscaledDeltaTime;
        }

        // start stays true from opening until the opening delay clears waitForDelay, which keeps
        // the pin and selection input below from running during the start animation.
        if(!waitForDelay)
        {
            start = false;
        }

        // Cancel closes the puzzle and returns before any pin input or animator update that frame.
        if (MasterManager.InputManager.CancelButton)
        {
            ToggleLockpicking(false); // Exit lockpicking and restore UI
            return;
        }

        // A pin can be locked only while a push has raised it to its range y or above, it is
        // neither completed nor locked, and no delay runs. Example: pin 1 pushed to 0.7 with
        // settingPin true turns CanLock on; if a delay then starts, the second check turns it off
        // the same frame.
        if (pinIndex == 1)
        {
            insideRange = pin1Pos >= pin1Range.y && !pin1Completed;
            if (!CanLock && settingPin && insideRange && !waitForDelay && !pin1Locked) CanLock = true;
            if (CanLock && (!settingPin || !insideRange || waitForDelay || pin1Locked)) CanLock = false;
        }
        else if (pinIndex == 2)
        {
            insideRange = pin2Pos >= pin2Range.y && !pin2Completed;
            if (!CanLock && settingPin && insideRange && !waitForDelay && !pin2Locked) CanLock = true;
            if (CanLock && (!settingPin || !insideRange || waitForDelay || pin2Locked)) CanLock = false;
        }
        else if (pinIndex == 3)
        {
            insideRange = pin3Pos >= pin3Range.y && !pin3Completed;
            if (!CanLock && settingPin && insideRange && !waitForDelay && !pin3Locked) CanLock = true;
            if (CanLock && (!settingPin || !insideRange || waitForDelay || pin3Locked)) CanLock = false;
        }
        else if (pinIndex == 4)
        {
            insideRange = pin4Pos >= pin4Range.y && !pin4Completed;
            if (!CanLock && settingPin && insideRange && !waitForDelay && !pin4Locked) CanLock = true;
            if (CanLock && (!settingPin || !insideRange || waitForDelay || pin4Locked)) CanLock = false;
        }
        else if (pinIndex == 5)
        {
            insideRange = pin5Pos >= pin5Range.y && !pin5Completed;
            if (!CanLock && settingPin && insideRange && !waitForDelay && !pin5Locked) CanLock = true;
            if (CanLock && (!settingPin || !insideRange || waitForDelay || pin5Locked)) CanLock = false;
        }
        else if (pinIndex > 5) { insideRange = false; }

        // True when the selected pin is already locked; it blocks confirm and pushing for that
        // pin.
        bool pinLocked = pinIndex == 1 && pin1Locked || pinIndex == 2 && pin2Locked || pinIndex == 3 && pin3Locked || pinIndex == 4 && pin4Locked || pinIndex == 5 && pin5Locked; // Quick & Dirty to prevent code from flooding with "if" statements.

        // Confirm locks only when CanLock already holds this frame; LockPin then decides whether
        // it is the right pin.
        if (!waitForDelay && MasterManager.InputManager.ConfirmButton)
        {
            if (!pinLocked)
            {
                if (CanLock) LockPin();
            }
        }

        // All pin and selector input below is skipped while start is set.
        if (!start)
        {
            // These buttons only open the 0.1 s window; the selection itself changes from
            // CursorRight and CursorLeft further down.
            if(MasterManager.InputManager.cursorRightButton)
            {
                ignoreUpTime = 0.1f;
            }

            if (MasterManager.InputManager.cursorLeftButton)
            {
                ignoreUpTime = 0.1f;
            }

            // Pushing starts without any button check once ignoreUpTime has run out and the
            // selected pin is unlocked, so the pin rises on its own each frame.
            if (!startPushing && !pinLocked && ignoreUpTime <= 0)
            {
                startPushing = true;
                settingPinButtonDown = true;
            }

            if (!pinLocked)
            {
                if (settingPinButtonDown && ignoreUpTime <= 0)
                {
                    PushPin(); // Pin setting animation
                }
                else
                {
                    // When a cursor press interrupts an active push, the wiggle stops and the pin
                    // is tweened back to 0.
                    if(settingPinButtonDown) { Anim.SetBool(wiggleID, false);ResetPin(); }
                    settingPinButtonDown = false;
                    startPushing = false;
                }
            }
            else
            {
                settingPinButtonDown = false;
                startPushing = false;
            }

            // A confirm that did not lock still runs the order check. If the last locked pin is
            // not pinOrder[lockedPins - 1], it counts as a wrong try. With lastLockedPinIndex 0,
            // the && stops before pinOrder[-1] would be read.
            if (!settingPinButtonDown && !settingPin && !waitForDelay && MasterManager.InputManager.ConfirmButton)
            {
                if (lastLockedPinIndex > 0 && pinOrder[lockedPins - 1] != lastLockedPinIndex)
                {
                    tries++;
                    if (tries < maxTries)
                    {
                        ShowVisualFeedback(false);
                        ErrorPin();
                    }
                    else
                    {
                        // Sounds are muted before exiting so the reset sound in
                        // ToggleLockpicking(false) does not play over the break sound.
                        playSounds = false;
                        BreakSnd.PlayIgnoringPause(Vector3.zero);
                        Anim.Play(errorAnimationID, 1, 0f);
                        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y);
                        tries = 0;
                        ExitLockPicking();
                        MasterManager.Scene.Player.BreakLockpick();
                    }
                }
            }

            // "Right" lowers pinIndex and "left" raises it, so pin 1 is at the right end, matching
            // the cross positions in ShowVisualFeedback. A pin that is mid-push is reset before
            // the selector moves.
            if (!settingPinButtonDown && MasterManager.InputManager.CursorRight && pinIndex > 1)
            {
                // Single pin foreword & backwards selection
                if (settingPin)
                {
                    ResetPin();
                }
                MoveLockpick(true); // Pin selector
            }
            if (!settingPinButtonDown && MasterManager.InputManager.CursorLeft && pinIndex < 5)
            {
                if (settingPin)
                {
                    ResetPin();
                }
                MoveLockpick(false); // Pin selector
            }
        }

        /// <summary>
        /// Take a look at the animator, we only need to set these parameters, right?
        /// </summary>
        Anim.SetFloat(pin1ID, pin1Pos);
        Anim.SetFloat(pin2ID, pin2Pos);
        Anim.SetFloat(pin3ID, pin3Pos);
        Anim.SetFloat(pin4ID, pin4Pos);
        Anim.SetFloat(pin5ID, pin5Pos);
        // The index goes to the animator as a float; these values are sent on every shown frame,
        // also while start is set.
        Anim.SetFloat(pinIndexAnimID, pinIndex);
    }

    /// <summary>
    /// Success fades in the snap-gun success image; failure places the cross image over the
    /// selected pin. Both start fully white and fade alpha to 0 over 0.2 s after a 0.5 s delay, on
    /// unscaled time.
    /// </summary>
    public void ShowVisualFeedback(bool _valid)
    {
        Image visual;
        if(_valid)
        {
            visual = MasterManager.Scene.Player.SnapGunSuccessImg;
            visual.enabled = true;

            visual.color = Color.white;
            visual.DOColor(new Color(1f, 1f, 1f, 0f), 0.2f).SetEase(Ease.OutSine).SetUpdate(true).SetDelay(0.5f);

            return;
        }

        visual = MasterManager.Scene.Player.FailureCrossImg;

        float ogZPos = visual.transform.localPosition.z;
        // Pin 1's position is set first and stays as the fallback for an index outside 1 to 5; the
        // original z is kept.
        visual.transform.localPosition = new Vector3(406f, 159f, ogZPos);

        #region Sadly not the most readable way
        // x steps from 406 for pin 1 down to -429 for pin 5, at a fixed y of 159.
        switch (pinIndex)
        {
            case 1:
                visual.transform.localPosition = new Vector3(406f, 159f, ogZPos);
                break;
            case 2:
                visual.transform.localPosition = new Vector3(213f, 159f, ogZPos);
                break;
            case 3:
                visual.transform.localPosition = new Vector3(1f, 159f, ogZPos);
                break;
            case 4:
                visual.transform.localPosition = new Vector3(-208f, 159f, ogZPos);
                break;
            case 5:
                visual.transform.localPosition = new Vector3(-429f, 159f, ogZPos);
                break;
        }
        #endregion

        visual.enabled = true;
        visual.color = Color.white;
        visual.DOColor(new Color(1f, 1f, 1f, 0f), 0.2f).SetEase(Ease.OutSine).SetUpdate(true).SetDelay(0.5f);
    }


    /// <summary>
    /// Runs after the animator has posed the tool. Writing the stored position and spring scale
    /// here overrides the animation for locked pins, even though their position values have been
    /// tweened back to 0.
    /// </summary>
    void LateUpdate()
    {

        if (!show) return;

        /// <summary>
        /// Lock pins in their position, they are not able to be moved this way
        /// </summary>
        if (pin1Locked)
        {
            pin1.transform.localPosition = pin1LockedPos;
            spring1.transform.localScale = spring1LockedScale;
        }

        if (pin2Locked)
        {
            pin2.transform.localPosition = pin2LockedPos;
            spring2.transform.localScale = spring2LockedScale;
        }

        if (pin3Locked)
        {
            pin3.transform.localPosition = pin3LockedPos;
            spring3.transform.localScale = spring3LockedScale;
        }

        if (pin4Locked)
        {
            pin4.transform.localPosition = pin4LockedPos;
            spring4.transform.localScale = spring4LockedScale;
        }
        if (pin5Locked)
        {
            pin5.transform.localPosition = pin5LockedPos;
            spring5.transform.localScale = spring5LockedScale;
        }
    } // Handle pins



    #region   PUZZLE METHODS

    /// <summary>
    /// Restarts the layer-1 error state from its beginning; the reset sound and the mid-level
    /// vibration happen only while sounds are on.
    /// </summary>
    void ErrorPin()
    {
        if (playSounds)
        {
            LockResetSnd.PlayIgnoringPause(Vector3.zero);
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y);
        }
        Anim.Play(errorAnimationID, 1, 0f);
    }

    bool startPushing = false;

    /// <summary>
    /// If _all is true, reset all pins to position 0. Otherwise Reset just the current selected pin in pinIndex
    /// </summary>
    /// <param name="_all"></param>
    void ResetPin(bool _all = false)
    {
        if (!_all && waitForDelay)
            return;

        if (_all)
        {
            // Reset the time until we are able to interact again
            waitForDelay = false;

            SetDelay(false, 0.2f);
        }

        settingPin = false;
        settingPinButtonDown = false;
        startPushing = false;

        // We repeat the same operation for each pin, it's ok.

        if ((pinIndex == 1 || _all) && !waitForDelay)
        {
            settingPinButtonDown = false;
            startPushing = false;

            // Quick & Dirty, could be improved
            pin1Divider.enabled = false;
            if (!_all)
                waitForDelay = true;
            else if (pinIndex != 1) pin1Pos = pin1LastPos;

            DOTween.To(() => { return pin1Pos; }, x => pin1Pos = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(pin1PosTweenID).OnComplete(SetDelayOff);

            // If the pin was locked, it leaves the count and the last-locked index steps back.
            // Example: pins 3 then 1 locked (prev 3, last 1); resetting pin 1 leaves lockedPins 1,
            // last 3 and prev 0, so only one step back is kept.
            if (pin1Locked)
            {
                lockedPins--;
                lastLockedPinIndex = prevLastLockedPinIndex;
                prevLastLockedPinIndex = 0;
            }

            pin1Locked = false;
            pin1Completed = false;
        }
        if ((pinIndex == 2 || _all) && !waitForDelay)
        {
            settingPinButtonDown = false;
            startPushing = false;

            // Quick & Dirty, could be improved
            pin2Divider.enabled = false;
            if (!_all)
                waitForDelay = true;
            else if (pinIndex != 2) pin2Pos = pin2LastPos;

            DOTween.To(() => { return pin2Pos; }, x => pin2Pos = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(pin2PosTweenID).OnComplete(SetDelayOff);

            if (pin2Locked)
            {
                lockedPins--;
                lastLockedPinIndex = prevLastLockedPinIndex;
                prevLastLockedPinIndex = 0;
            }

            pin2Locked = false;
            pin2Completed = false;
        }
        if ((pinIndex == 3 || _all) && !waitForDelay)
        {
            settingPinButtonDown = false;
            startPushing = false;

            // Quick & Dirty, could be improved
            pin3Divider.enabled = false;
            if (!_all)
                waitForDelay = true;
            else if (pinIndex != 3) pin3Pos = pin3LastPos;

            DOTween.To(() => { return pin3Pos; }, x => pin3Pos = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(pin3PosTweenID).OnComplete(SetDelayOff);

            if (pin3Locked)
            {
                lockedPins--;
                lastLockedPinIndex = prevLastLockedPinIndex;
                prevLastLockedPinIndex = 0;
            }

            pin3Locked = false;
            pin3Completed = false;
        }
        if ((pinIndex == 4 || _all) && !waitForDelay)
        {
            settingPinButtonDown = false;
            startPushing = false;

            // Quick & Dirty, could be improved
            pin4Divider.enabled = false;
            if (!_all)
                waitForDelay = true;
            else if (pinIndex != 4) pin4Pos = pin4LastPos;


            DOTween.To(() => { return pin4Pos; }, x => pin4Pos = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(pin4PosTweenID).OnComplete(SetDelayOff);

            if (pin4Locked)
            {
                lockedPins--;
                lastLockedPinIndex = prevLastLockedPinIndex;
                prevLastLockedPinIndex = 0;
            }

            pin4Locked = false;
            pin4Completed = false;
        }
        if ((pinIndex == 5 || _all) && !waitForDelay)
        {
            settingPinButtonDown = false;
            startPushing = false;

            // Quick & Dirty, could be improved
            pin5Divider.enabled = false;
            if (!_all)
                waitForDelay = true;
            else if (pinIndex != 5) pin5Pos = pin5LastPos;

            DOTween.To(() => { return pin5Pos; }, x => pin5Pos = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(pin5PosTweenID).OnComplete(SetDelayOff);

            if (pin5Locked)
            {
                lockedPins--;
                lastLockedPinIndex = prevLastLockedPinIndex;
                prevLastLockedPinIndex = 0;
            }

            pin5Locked = false;
            pin5Completed = false;
        }

        if (_all)
        {
            if (playSounds)
            {
                LockResetSnd.PlayIgnoringPause(Vector3.zero);
                MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y);
            }

            // Reset the rest of variables
            pin1Locked = pin2Locked = pin3Locked = pin4Locked = pin5Locked = false;
            pin1Completed = pin2Completed = pin3Completed = pin4Completed = pin5Completed = false;

            Anim.SetBool(wiggleID, false);
            pin1Divider.enabled = false;
            pin2Divider.enabled = false;
            pin3Divider.enabled = false;
            pin4Divider.enabled = false;
            pin5Divider.enabled = false;

            lockedPins = 0;
            prevLastLockedPinIndex = lastLockedPinIndex = 0;

            Anim.ResetTrigger(moveRightID);
            Anim.ResetTrigger(moveLeftID);
            Anim.ResetTrigger(finishID);
            Anim.Play(errorAnimationID, 1, 0f);

            waitForDelay = true;
        }
        else
        {
            if (playSounds) UnlockPinSnd.PlayIgnoringPause(Vector3.zero);
        }
    }

    /// <summary>
    /// Push and processes pin values
    /// </summary>
    void PushPin()
    {
        // Once five pins are locked nothing moves.
        if (lockedPins > 4)
            return;

        // True when the last locked pin is not the one pinOrder expects at this count;
        // lastLockedPinIndex 0 short-circuits before pinOrder[-1]. In that state the cap drops to
        // 0.05, or to 0.2 with a wiggle for the pin pinOrder lists last. Both caps are below range
        // y, so CanLock cannot turn on.
        bool nopeBreak = lastLockedPinIndex > 0 && pinOrder[lockedPins - 1] != lastLockedPinIndex;

        // At 60 fps this is about 0.067 per frame.
        float mul = Time.unscaledDeltaTime * movingPinSpeedMultiplier * 2;

        if (pinIndex == 5)
        {
            float max = pin5Range.y;
            if(nopeBreak)
            {
                if (pinOrder[lockedPins - 1] != pinIndex) max = 0.05f;
                else
                {
                    max = 0.2f;
                    Anim.SetBool(wiggleID, true);
                }
            }

            // The value is clamped to [0, max]. The push sound plays only on the first frame of a
            // push, while settingPin is still false, and no push happens during a delay.
            if (!waitForDelay && pin5Pos < max)
            {
                pin5Pos += mul;
                pin5Pos = Mathf.Clamp(pin5Pos, 0, max);
                if (!settingPin)
                {
                    PushSnd.PlayIgnoringPause(Vector3.zero);
                }
                settingPin = true;
            }
        }

        if (pinIndex == 4)
        {
            float max = pin4Range.y;
            if (nopeBreak)
            {
                if (pinOrder[lockedPins - 1] != pinIndex) max = 0.05f;
                else
                {
                    max = 0.2f;
                    Anim.SetBool(wiggleID, true);
                }
            }

            if (!waitForDelay && pin4Pos < max)
            {
                pin4Pos += mul;
                pin4Pos = Mathf.Clamp(pin4Pos, 0, max);
                if (!settingPin)
                {
                    PushSnd.PlayIgnoringPause(Vector3.zero);
                }
                settingPin = true;
            }
        }

        if (pinIndex == 3)
        {
            float max = pin3Range.y;
            if (nopeBreak)
            {
                if (pinOrder[lockedPins - 1] != pinIndex) max = 0.05f;
                else
                {
                    max = 0.2f;
                    Anim.SetBool(wiggleID, true);
                }
            }

            if (!waitForDelay && pin3Pos < max)
            {
                pin3Pos += mul;
                pin3Pos = Mathf.Clamp(pin3Pos, 0, max);
                if (!settingPin)
                {
                    PushSnd.PlayIgnoringPause(Vector3.zero);
                }
                settingPin = true;
            }
        }

        if (pinIndex == 2)
        {
            float max = pin2Range.y;
            if (nopeBreak)
            {
                if (pinOrder[lockedPins - 1] != pinIndex) max = 0.05f;
                else
                {
                    max = 0.2f;
                    Anim.SetBool(wiggleID, true);
                }
            }

            if (!waitForDelay && pin2Pos < max)
            {
                pin2Pos += mul;
                pin2Pos = Mathf.Clamp(pin2Pos, 0, max);
                if (!settingPin)
                {
                    PushSnd.PlayIgnoringPause(Vector3.zero);
                }
                settingPin = true;
            }
        }

        if (pinIndex == 1)
        {
            float max = pin1Range.y;
            if (nopeBreak)
            {
                if (pinOrder[lockedPins - 1] != pinIndex) max = 0.05f;
                else
                {
                    max = 0.2f;
                    Anim.SetBool(wiggleID, true);
                }
            }

            if (!waitForDelay && pin1Pos < max)
            {
                pin1Pos += mul;
                pin1Pos = Mathf.Clamp(pin1Pos, 0, max);
                if (!settingPin)
                {
                    PushSnd.PlayIgnoringPause(Vector3.zero);
                }
                settingPin = true;
            }
        }
    }

    /// <summary>
    /// Actually lock pin in place so it's not possible to move it anyway.
    /// </summary>
    void LockPin()
    {
        // The order check is skipped only when five pins are already locked; with
        // lastLockedPinIndex 0, the && stops before pinOrder[-1].
        if (lockedPins < 5)
        {
            if (lastLockedPinIndex > 0 && pinOrder[lockedPins - 1] != lastLockedPinIndex) return;
        }

        Anim.SetBool(wiggleID, false);

        // The pin is right when it equals pinOrder[lockedPins]. Example: with pinOrder {4, 2, 5,
        // 1, 3} and two pins locked, only pin 5 is accepted next.
        if (pinOrder[lockedPins] == pinIndex)
        {
            if (pinIndex == 1) pin1Completed = true;
            if (pinIndex == 2) pin2Completed = true;
            if (pinIndex == 3) pin3Completed = true;
            if (pinIndex == 4) pin4Completed = true;
            if (pinIndex == 5) pin5Completed = true;

            // lockedPins still holds the count before this lock, so pinOrder[lockedPins - 1] is
            // the previously locked pin and its divider is switched on again; this is skipped when
            // at most one pin was locked.
            if (lockedPins > 1) // Quick & Dirty, could be improved
            {
                if (pinOrder[lockedPins - 1] == 1) pin1Divider.enabled = true;
                if (pinOrder[lockedPins - 1] == 2) pin2Divider.enabled = true;
                if (pinOrder[lockedPins - 1] == 3) pin3Divider.enabled = true;
                if (pinOrder[lockedPins - 1] == 4) pin4Divider.enabled = true;
                if (pinOrder[lockedPins - 1] == 5) pin5Divider.enabled = true;
            }
        }
        else
        {
            // A wrong pin is never locked; each one adds a try. With maxTries 5, tries 1 to 4 show
            // the cross and the error animation. The fifth breaks the pick, closes the puzzle and
            // sets tries back to 0.
            tries++;

            if (tries < maxTries)
            {
                ShowVisualFeedback(false);
                ErrorPin();
                return;
            }
            else
            {
                playSounds = false;
                BreakSnd.PlayIgnoringPause(Vector3.zero);
                Anim.Play(errorAnimationID, 1, 0f);

                tries = 0;

                MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y);

                ExitLockPicking();
                MasterManager.Scene.Player.BreakLockpick();
                return;
            }
        }

        // Only a pin that passed the order check reaches here.
        lockedPins++; // Increment locked pins count and set bool for specific pin locked flag
        settingPin = false;

        if (pinIndex == 1)
        {
            // The pose is captured before the value tween starts. LateUpdate holds it while
            // pinNPos falls to 0, so the pin stays raised on screen.
            pin1LockedPos = pin1.transform.localPosition;
            spring1LockedScale = spring1.transform.localScale;
            pin1Divider.enabled = true;
            pin1Locked = true;
            pin1LastPos = pin1Pos;
            DOTween.To(() => { return pin1Pos; }, x => pin1Pos = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(pin1PosTweenID);
        }
        if (pinIndex == 2)
        {
            pin2LockedPos = pin2.transform.localPosition;
            spring2LockedScale = spring2.transform.localScale;
            pin2Divider.enabled = true;
            pin2Locked = true;
            pin2LastPos = pin2Pos;
            DOTween.To(() => { return pin2Pos; }, x => pin2Pos = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(pin2PosTweenID);
        }
        if (pinIndex == 3)
        {
            pin3LockedPos = pin3.transform.localPosition;
            spring3LockedScale = spring3.transform.localScale;
            pin3Divider.enabled = true;
            pin3Locked = true;
            pin3LastPos = pin3Pos;
            DOTween.To(() => { return pin3Pos; }, x => pin3Pos = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(pin3PosTweenID);
        }
        if (pinIndex == 4)
        {
            pin4LockedPos = pin4.transform.localPosition;
            spring4LockedScale = spring4.transform.localScale;
            pin4Divider.enabled = true;
            pin4Locked = true;
            pin4LastPos = pin4Pos;
            DOTween.To(() => { return pin4Pos; }, x => pin4Pos = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(pin4PosTweenID);
        }
        if (pinIndex == 5)
        {
            pin5LockedPos = pin5.transform.localPosition;
            spring5LockedScale = spring5.transform.localScale;
            pin5Divider.enabled = true;
            pin5Locked = true;
            pin5LastPos = pin5Pos;
            DOTween.To(() => { return pin5Pos; }, x => pin5Pos = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(pin5PosTweenID);
        }

        // Shifting keeps the previous pin so a later single reset can step back to it.
        prevLastLockedPinIndex = lastLockedPinIndex;
        lastLockedPinIndex = pinIndex;

        // On completion, NeedLockpick is cleared on the current interaction, and SetDelay(true)
        // fires the finish trigger and closes the puzzle after 0.4 s.
        bool completed = pin1Locked && pin2Locked && pin3Locked && pin4Locked && pin5Locked; // All pins locked we have complete the puzzle
        if (completed)
        {
            ShowVisualFeedback(true);

            playSounds = false;
            FinishSnd.PlayIgnoringPause(Vector3.zero);
            Anim.Play(errorAnimationID, 1, 0f);
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y);
            // interaction is dereferenced here, so it has to be set before the last pin is locked.
            interaction.NeedLockpick = false;
        }
        else
        {
            if (playSounds)
            {
                LockResetSnd.PlayIgnoringPause(Vector3.zero);
            }
            // We simply lock the pin at it's current position
        }

        // A lock that is not the last pauses input for 0.4 s.
        SetDelay(completed); // Set stuff to return to puzzle after locking / finishing the puzzle
    }

    /// <summary>
    /// Quick & Dirty to have a single pin selector
    /// </summary>
    /// <param name="_right"></param>
    void MoveLockpick(bool _right = true)
    {
        // Refused at either end, once all five pins are locked, or during start. Example: pinIndex
        // 3 moving right becomes 2 with the MoveRight trigger, then input waits 0.2 s.
        if (_right && pinIndex == 1 || !_right && pinIndex == 5 || lockedPins == 5 || start)
            return;

        if (playSounds) MoveSnd.PlayIgnoringPause(Vector3.zero);

        Anim.SetBool(wiggleID, false);
        settingPin = false;
        settingPinButtonDown = false;
        startPushing = false;

        if (!_right) { pinIndex++; Anim.SetTrigger(moveLeftID); }
        else { pinIndex--; Anim.SetTrigger(moveRightID); }

        SetDelay(false, 0.2f);
    }

    /// <summary>
    /// Show the puzzle and set up stuff.
    /// </summary>
    /// <param name="_toggle"></param>
    public void ToggleLockpicking(bool _toggle)
    {
        // Calling with the current state does nothing, so a repeated cancel or a second open is
        // ignored.
        if (show == _toggle)
            return;

        show = _toggle;

        Root.SetActive(_toggle); // lockpicking system

        if (_toggle)
        {
            MasterManager.Scene.Player.StartCutscene(false, false);
        }
        else
        {
            MasterManager.Scene.Player.StopCutscene(false);
        }

        UILight.enabled = _toggle; // Lights
        PuzzleCamera.enabled = _toggle;
        PuzzleTexture.enabled = _toggle;

        if (_toggle)
        {
            playSounds = true;
            LockpickStart.PlayIgnoringPause(Vector3.zero);
            MasterManager.InputManager.ShowInfoButtons(
                new InputManager.InfoButton("UI_LockPickMoveTool", InputManager.PlayerAction.HorizontalMovement_LeftStickX),
                new InputManager.InfoButton("UI_LockPickSetPin", InputManager.PlayerAction.Menu_Confirm_A),
                new InputManager.InfoButton("UI_Close", InputManager.PlayerAction.Menu_Back_B));

            // Kills any leftover delay timer, such as one still waiting to call ExitLockPicking,
            // before the puzzle is reset.
            StopDelay();

            settingPin = false;
            settingPinButtonDown = false;
            startPushing = false;
            insideRange = false;
            inputWaitTimer = 0;

            // Reset the puzzle
            pin1Pos = pin2Pos = pin3Pos = pin4Pos = pin5Pos = 0f;
            pin1Locked = pin2Locked = pin3Locked = pin4Locked = pin5Locked = false;
            pin1Completed = pin2Completed = pin3Completed = pin4Completed = pin5Completed = false;
            // The animator floats are written at once so the start animation does not begin from
            // old pin positions.
            Anim.SetFloat(pin1ID, pin1Pos);
            Anim.SetFloat(pin2ID, pin2Pos);
            Anim.SetFloat(pin3ID, pin3Pos);
            Anim.SetFloat(pin4ID, pin4Pos);
            Anim.SetFloat(pin5ID, pin5Pos);
            pin1Divider.enabled = false;
            pin2Divider.enabled = false;
            pin3Divider.enabled = false;
            pin4Divider.enabled = false;
            pin5Divider.enabled = false;
            lockedPins = 0;

            // Ranges, order and tries are renewed only the first time or when a different
            // interactable is opened; reopening the same one keeps its order and counted tries.
            if (!rangesCalculated || lastInteraction != interaction)
            {
                CalculateRanges();
                tries = 0;
            }

            lastInteraction = interaction;

            MasterManager.Scene.MenuID = 3;
            pinIndex = 1;
            prevLastLockedPinIndex = lastLockedPinIndex = 0;

            Anim.ResetTrigger(moveRightID);
            Anim.ResetTrigger(moveLeftID);
            Anim.ResetTrigger(finishID);
            Anim.SetBool(wiggleID, false);
            Anim.SetFloat(pinIndexAnimID, pinIndex);

            // The start state plays on layer 0 from its beginning; start stays set until the 0.4 s
            // SetDelay below ends.
            Anim.Play(startAnimationID, 0, 0f);
            start = true;

            SetDelay();
        }
        else
        {
            MasterManager.Scene.Player.SetStopTime(0.4f, true, false, true);

            // The reset sound plays only if a break or finish has not already muted sounds; muting
            // then lasts until the next open.
            if (playSounds) LockResetSnd.PlayIgnoringPause(Vector3.zero);
            playSounds = false;

            MasterManager.InputManager.HideInfoButtons();
        }

    } // Toggle function enabling / disabling the lockpicking system

    #endregion

    #region   LOCKPICKING METHODS


    void CalculateRanges()
    {
        pin1Range = GetRandomRangeBetweenLimits();
        pin2Range = GetRandomRangeBetweenLimits();
        pin3Range = GetRandomRangeBetweenLimits();
        pin4Range = GetRandomRangeBetweenLimits();
        pin5Range = GetRandomRangeBetweenLimits();

        // In-place Fisher–Yates shuffle. Random.Range with int arguments excludes the max, so r
        // lies between i and 4. Each call reshuffles the previous permutation instead of starting
        // from {1, 2, 3, 4, 5}.
        for (int i = 0; i < pinOrder.Length; i++)
        {
            int tmp = pinOrder[i];
            int r = Random.Range(i, pinOrder.Length);
            pinOrder[i] = pinOrder[r];
            pinOrder[r] = tmp;
        }

        rangesCalculated = true;
    }

    Vector2 GetRandomRangeBetweenLimits()
    {
        // Returns the same (0.4, 0.7) on every call, so all pins share one threshold.
        return new Vector2(0.4f, 0.7f);
    }




    void SetDelay(bool _exit = false, float _delay = 0.4f)
    {
        // Killing the running timer first means only the newest delay decides when waitForDelay
        // clears.
        DOTween.Kill(tweenDelayID);
        tweenDelay = 0;

        waitForDelay = true;

        if (!_exit)
        {
            // The timer tweens tweenDelay from 0 to 1 over _delay on unscaled time and clears
            // waitForDelay when it completes.
            DOTween.To(() => { return tweenDelay; }, x => tweenDelay = x, 1f, _delay).SetEase(Ease.Linear).SetUpdate(true).SetId(tweenDelayID).OnComplete(SetDelayOff);
        }
        else
        {
            // With _exit, the finish trigger fires now and the puzzle closes when the timer
            // completes; waitForDelay stays set until then.
            Anim.SetTrigger(finishID);
            DOTween.To(() => { return tweenDelay; }, x => tweenDelay = x, 1f, _delay).SetEase(Ease.Linear).SetUpdate(true).SetId(tweenDelayID).OnComplete(ExitLockPicking);
        }
    }

    void ExitLockPicking()
    {
        // Used as the OnComplete of the exit delay and called directly when the pick breaks.
        ToggleLockpicking(false);
    }

    void StopDelay()
    {
        // Unlike SetDelayOff, this also clears start and kills the pending timer, so that timer's
        // OnComplete never runs.
        start = false;
        DOTween.Kill(tweenDelayID);
        tweenDelay = 0;
        waitForDelay = false;
    }

    /// <summary>
    /// Maximum number unsuccessful attempts to unlock pins
    /// </summary>
    int maxTries = 5;

    #endregion

    /// <summary>
    /// Array with the order to move pins, this means you add the solutions combination here
    /// </summary>
    int[] pinOrder = { 1, 2, 3, 4, 5 };
}
