/*
 * Runs the player's message box, object-inspection exit, cutscene mode and multiple-choice dialog
 * options. The interaction-info alpha is shared through the DOTween id -666 by
 * StopObjectInspection, OnStopObjectInspection, StopCutscene, ShowDialog and HideMessage. Each of
 * them kills that id before starting its own fade, so only one fade runs at a time. A choice runs
 * in this order: ShowDialogOptions hooks ShowDialogOptionsEvent onto the typewriter's end, that
 * event fills the option slots, ChangeCurrentDialogOption moves the highlight, and
 * ConfirmDialogOption closes everything and invokes the chosen event. StartCutscene and
 * StopCutscene form a pair, and StopCutscene restores the camera, HUD and flags that StartCutscene
 * changed.
 */
using UnityEngine;
using UnityEngine.UI;
using KinematicCharacterController;
using RootMotion.FinalIK;
using RewiredConsts;
using MireZo;
// using MireZo.UI;
// using MireZo.Geometry;
// using MireZo.Enemies;
// using MireZo.Cameras;
using UnityEngine.Rendering.PostProcessing;
using DG.Tweening;
using UnityEngine.Events;
using static MasterManager;
using TMPro;

public partial class PlayerBehaviour : MonoBehaviour, ICharacterController
{
    /// <summary>
    /// With _closeAll false, it only acts further while a message is showing. It may hide just the
    /// message and return, or fall through to the full teardown in OnStopObjectInspection.
    /// </summary>
    public void StopObjectInspection(bool _closeAll = false)
    {

        // Captured on entry, before HideMessage can clear inspectingObject, so it reflects the
        // state the call started with.
        bool playerHadCameraAnchor = inspectingObject && lastInteractableObject.CameraAnchor;

        MasterManager.InputManager.ResetInputs();

        if (showingMessage || _closeAll)
        {
            
            // True when the inspected object has a dialog key and a long dialog is on screen. In
            // that case only the message is hidden, and the return below keeps the inspection
            // open.
            bool hidingDialogConfirmation = !_closeAll && inspectingObject && lastInteractableObject.DialogKey.Length > 0 && showingLongDialog;

            // A camera-anchored dialog that is not yet completed either closes fully or keeps a
            // back prompt.
            if (hasCameraAnchorCache && !dialogCompleted)
            {

                // Objects that don't stay after their last dialog are closed through a recursive
                // call with _closeAll true. That call skips this branch, because the check
                // requires !_closeAll.
                if (!_closeAll && !hidingDialogConfirmation && inspectingObject && !lastInteractableObject.StayAfterLastDialog)
                {
                    StopObjectInspection(true);
                    return;
                }

                MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton("UI_BACK", InputManager.PlayerAction.Menu_Back_B));
            }
            else
                MasterManager.InputManager.HideInfoButtons();


            bool callOnStopInspection = false;

            // Only objects without a camera anchor are notified here. Anchored ones are notified
            // by OnStopObjectInspection instead.
            if (!hidingDialogConfirmation && !playerHadCameraAnchor && inspectingObject && !dialogCompleted && lastInteractableObject != null)
                callOnStopInspection = true;

            // Leaves the pause only when no anchor is cached and the dialog is not completed.
            HideMessage(!hasCameraAnchorCache && !dialogCompleted);

            // Clearing lastInteractableObject after notifying it stops OnStopObjectInspection from
            // calling OnStopInspection a second time.
            if (callOnStopInspection)
            {
                lastInteractableObject.OnStopInspection();
                lastInteractableObject = null;
            }

            // For example, with _closeAll false, no anchor cache and the dialog not completed,
            // only the message closes here. Every other case falls through to the full teardown.
            if ((!_closeAll && !hasCameraAnchorCache && !dialogCompleted) || hidingDialogConfirmation)
                return;

        }

        MasterManager.InputManager.HideInfoButtons();
        OnStopObjectInspection();
    }


    public void OnStopObjectInspection()
    {
        // Recomputed because this public method can also be called directly, not only from
        // StopObjectInspection.
        bool playerHadCameraAnchor = inspectingObject && lastInteractableObject.CameraAnchor;

        SearchInteractables();

        // The false argument kills any running -666 fade without completing it, so its OnComplete
        // does not fire.
        DOTween.Kill(-666, false);

        // Fades the info alpha to 0 over 0.2s on unscaled time, pushing each step to the UI and
        // disabling the info panel at the end.
        DOTween.To(() => interactionInfoCanvasGroupAlpha, x => interactionInfoCanvasGroupAlpha = x, 0f, 0.2f)
        .SetId(-666).SetUpdate(true).SetEase(Ease.InOutSine).OnComplete(() => { DisableInteractionInfo(); }).OnUpdate(() => { UpdateInteractionInfoAlpha(); });
        InteractionMessageCanvasGroup.alpha = interactionInfoCanvasGroupAlpha;


        // For anchored objects that are added to files, each page whose runtime texture ID
        // contains "[RT]" is registered with the inventory.
        if (lastInteractableObject != null && lastInteractableObject.AddToFiles && lastInteractableObject.AddToFiles && lastInteractableObject.CameraAnchor != null)
        {
            for (int i = 0; i < lastInteractableObject.FileData.Pages.Length; i++)
            {
                if (lastInteractableObject.FileData.Pages[i].UseRuntimeTexture)
                {
                    if(lastInteractableObject.FileData.Pages[i].RuntimeTextureID.Contains("[RT]"))
                        Scene.Player.PlayerInventory.AddFileRuntimeTexture(lastInteractableObject, lastInteractableObject.FileData.Pages[i].RuntimeTextureID);
                }
            }
        }

        interactionInputWaitTimer = 0.2f;
        ShowStatus = true;
        Scene.InGameMenu = false;
        inspectingObject = false;
        UsingCameraAnchor = false;



        MasterManager.InputManager.HideInfoButtons();
        // Camera follow and the gameplay culling mask are restored only if an anchor was in use on
        // entry.
        if (playerHadCameraAnchor)
        {
            GameCamera.FollowTarget = true;
            GameCamera.CameraComponent.cullingMask = GameCamera.GameplayLayerMask;

            StopAllAnimations();
            
            GameCamera.CameraFollow(false);
        }

        Scene.Player.SetStopTime(0.25f, true, false, true);

        // Notifies the object once and drops the reference.
        if (lastInteractableObject != null)
        {
            lastInteractableObject.OnStopInspection();
            lastInteractableObject = null;
        }
    }



    /// <summary>
    /// The camera pose is read before follow is switched off and written back after, so the
    /// cutscene starts from the current view.
    /// </summary>
    public void StartCutscene(bool _changeCullingMask = true, bool _realtime = false)
    {
        PlayerInventory.KillQuickSlot();
        Vector3 camPos = GameCamera.ThisTransform.position;
        Quaternion camRot = GameCamera.ThisTransform.rotation;

        // Non-realtime cutscenes set InGameMenu and MenuID 4, the same menu ID that ShowDialog
        // uses outside cutscenes and inspection.
        Scene.InGameMenu = !_realtime;
        GameCamera.FollowTarget = false;

        ShowStatus = false;

        GameCamera.transform.position = camPos;
        GameCamera.transform.rotation = camRot;

        // The puzzle mask is paired with UsingCameraAnchor. StopCutscene clears both no matter
        // which branch ran.
        if (_changeCullingMask)
        {
            GameCamera.CameraComponent.cullingMask = GameCamera.PuzzleLayerMask;
            UsingCameraAnchor = true;
        }
        else
            GameCamera.CameraComponent.cullingMask = GameCamera.GameplayLayerMask;

        if (Scene.Player.GameCamera.FirstPerson)
            Scene.Player.GameCamera.SetFirstPerson(false, false);

        if (!_realtime)
            Scene.MenuID = 4;

        CancelAllAnimations();
        cutscene = true;
        GameplayHUD.enabled = false;
        // Set directly with no tween, and no -666 tween is killed here.
        interactionInfoCanvasGroupAlpha = 0;

        MasterManager.InputManager.ShowCursor = false;

    }

    /// <summary>
    /// Reverses StartCutscene. cutscene is cleared before HideMessage(true), so HideMessage runs
    /// its non-cutscene branches: it searches interactables and leaves the menu pause.
    /// </summary>
    public void StopCutscene(bool _rotate = false)
    {
        DOTween.Kill(-666, false);

        DOTween.To(() => interactionInfoCanvasGroupAlpha, x => interactionInfoCanvasGroupAlpha = x, 0f, 0.2f)
        .SetId(-666).SetUpdate(true).SetEase(Ease.InOutSine).OnComplete(DisableInteractionInfo).OnUpdate(UpdateInteractionInfoAlpha);
        InteractionMessageCanvasGroup.alpha = interactionInfoCanvasGroupAlpha;

        interactionInputWaitTimer = 0.2f;
        ShowStatus = true;

        StopAllAnimations();
        GameCamera.FollowTarget = true;
        GameCamera.CameraComponent.cullingMask = GameCamera.GameplayLayerMask;
        UsingCameraAnchor = false;

        GameCamera.CameraFollow(false);
        Scene.InGameMenu = false;
        cutscene = false;
        GameplayHUD.enabled = !HudHidden;
        HideMessage(true);

        Scene.Player.SetStopTime(0.25f, true, false, true);


    }

    /// <summary>
    /// Only restores the HUD and clears the flag. Camera, culling mask and fades are left as they
    /// are.
    /// </summary>
    public void KillCutscene()
    {
        GameplayHUD.enabled = !HudHidden;
        cutscene = false;
    }

    public void ToggleCutsceneBars(bool _toggle)
    {
        CinematicTop.enabled = _toggle;
        CinematicBottom.enabled = _toggle;
    }

    /// <summary>
    /// Tweens BlackScreen to black when fadeIn is true, or to clear otherwise, over time seconds on
    /// unscaled time. The tween id is the BlackScreen object. A callback is attached only when
    /// hasCallback is true.
    /// </summary>
    public void CinematicFade(bool fadeIn, float time = 0.5F, float delay = 0.0F, bool hasCallback = false, TweenCallback onCompleteCallback = null)
    {
        if (!hasCallback)
        {
            if (delay > 0)
                BlackScreen.DOColor(fadeIn ? Color.black : Color.clear, time).SetDelay(delay).SetUpdate(true).SetId(BlackScreen);
            else
                BlackScreen.DOColor(fadeIn ? Color.black : Color.clear, time).SetUpdate(true).SetId(BlackScreen);
        }
        else
        {
            if (delay > 0)
                BlackScreen.DOColor(fadeIn ? Color.black : Color.clear, time).SetDelay(delay).SetUpdate(true).SetId(BlackScreen).OnComplete(() => onCompleteCallback?.Invoke());
            else
                BlackScreen.DOColor(fadeIn ? Color.black : Color.clear, time).SetUpdate(true).SetId(BlackScreen).OnComplete(() => onCompleteCallback?.Invoke());
        }
    }

    /// <summary>
    /// Interrupts any tackle, dodge, melee, reload or consumable use. It then crossfades animator
    /// layers 3 through 8 to the empty state over 0.05s, leaving layers 0 to 2 alone.
    /// </summary>
    public void CancelAllAnimations()
    {
        if (tackling)
            CancelTackle(true);

        if (Dodging)
            CancelDodge(true);

        if (meleeTimer > 0)
            CancelMeleeAttack(true);

        if (reloading)
            reloading = false;

        // An interrupted consumable would otherwise leave the weapon model hidden.
        if (UsingConsumable)
        {
            UsingConsumable = false;
            ShowWeaponModel = true;
        }

        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05F, 3, 0);
        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05F, 4, 0);
        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05F, 5, 0);
        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05F, 6, 0);
        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05F, 7, 0);
        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05F, 8, 0);

        if (hasWeaponEquipped && currentWeaponModel && currentWeaponModel.HasMuzzleFlash)
            currentWeaponModel.MuzzleFlash.Stop();
    }


    /// <summary>
    /// Runs cinematicDialogTime from 0 to 1 over _time seconds of unscaled time, then calls
    /// CinematicDialogEnds. For example, with _time 3 the box closes after 3s. The timer is keyed
    /// to the canvas group, so a new call replaces the old timer, and the old _onEnd never fires.
    /// </summary>
    public void ShowCinematicDialog(string _message, float _time = 1F, UnityAction _onEnd = null)
    {
        DOTween.Kill(InteractionMessageCanvasGroup);
        cinematicDialogTime = 0;
        DOTween.To(() => cinematicDialogTime, x => cinematicDialogTime = x, 1f, _time).SetUpdate(true).OnComplete(() => { CinematicDialogEnds(_onEnd); }).SetId(InteractionMessageCanvasGroup);

        // Fades in only when the box is mostly hidden, so back-to-back lines don't flicker.
        if(interactionInfoCanvasGroupAlpha < 0.5F)
        {
            interactionInfoCanvasGroupAlpha = 0;

            DOTween.Kill(InteractionMessageBG);
            DOTween.To(() => interactionInfoCanvasGroupAlpha, x => interactionInfoCanvasGroupAlpha = x, 1f, 0.2f)
            .SetId(InteractionMessageBG).SetUpdate(true).SetEase(Ease.InOutSine).OnUpdate(() => { UpdateInteractionInfoAlpha(); });

            InteractionMessageCanvasGroup.alpha = interactionInfoCanvasGroupAlpha;
            InteractionMessageCanvasGroup.interactable = true;
            InteractionMessageCanvasGroup.blocksRaycasts = true;
        }

        InteractionMessage.alignment = TextAlignmentOptions.TopLeft;
        // The confirm button stays hidden because cinematic lines close on the timer, not on
        // input.
        InteractionMessageButton.enabled = false;
        InteractionMessage.text = _message;
        // An empty message hides the text and background, but the timer still runs and still calls
        // _onEnd.
        InteractionMessage.enabled = !string.IsNullOrEmpty(_message);

        if (InteractionMessage.enabled)
        {
            InteractionMessageTypewriterEffect.WriteText();
        }

        InteractionMessageBG.enabled = !string.IsNullOrEmpty(_message);
    }


    /// <summary>
    /// Fades the box out under the InteractionMessageBG id and invokes _onEnd once the fade
    /// finishes. Unlike HideMessage, it does not call DisableInteractionInfo.
    /// </summary>
    public void CinematicDialogEnds(UnityAction _onEnd = null)
    {
        DOTween.Kill(InteractionMessageBG);
        DOTween.Kill(InteractionMessageCanvasGroup);
        DOTween.To(() => interactionInfoCanvasGroupAlpha, x => interactionInfoCanvasGroupAlpha = x, 0f, 0.2f)
        .SetId(InteractionMessageBG).SetUpdate(true).SetEase(Ease.InOutSine).OnComplete(() => { _onEnd?.Invoke(); }).OnUpdate(() => { UpdateInteractionInfoAlpha(); });
        InteractionMessageCanvasGroup.alpha = interactionInfoCanvasGroupAlpha;
        InteractionMessageCanvasGroup.interactable = false;
        InteractionMessageCanvasGroup.blocksRaycasts = false;

    }

    /// <summary>
    /// With _time &gt; 0 the message is only stored in delayedMessageStr and flagged, not shown.
    /// With _time of 0 or less it is shown at once, top-left aligned.
    /// </summary>
    public void ShowDelayedDialog(string _message, float _time)
    {
        if(_time > 0)
        {
            SetStopTime(0f);
            SetStopTime(_time);
            delayedMessageStr = _message;
            delayedMessage = true;
        }
        else
        {
            delayedMessage = false;
            ShowDialog(_message, TextAlignmentOptions.TopLeft);
        }
    }
    

    /// <summary>
    /// Marks a message as showing and enters menu pause with MenuID 4 unless a cutscene or
    /// inspection is already active. The sound plays on every call, including pages of a long
    /// dialog.
    /// </summary>
    public void ShowDialog(string _message, TextAlignmentOptions _textAlignment = TextAlignmentOptions.TopLeft)
    {
        showingMessage = true;
        messageConfirmIcon.enabled = true;
        PlayerInventory.KillQuickSlot();
        MasterManager.InputManager.HideCursor = true;

        if (!cutscene && !inspectingObject)
        {
            Scene.InGameMenu = true;
            Scene.MenuID = 4;
        }

        // A long dialog keeps the box visible between pages, so the fade-in runs only for the
        // first message.
        if (!showingLongDialog)
        {
            interactionInfoCanvasGroupAlpha = 0;
            DOTween.Kill(-666, false);

            DOTween.To(() => interactionInfoCanvasGroupAlpha, x => interactionInfoCanvasGroupAlpha = x, 1f, 0.2f)
            .SetId(-666).SetUpdate(true).SetEase(Ease.InOutSine).OnUpdate(() => { UpdateInteractionInfoAlpha(); });
            InteractionMessageCanvasGroup.alpha = interactionInfoCanvasGroupAlpha;
            InteractionMessageCanvasGroup.interactable = true;
            InteractionMessageCanvasGroup.blocksRaycasts = true;
        }

        InteractionMessage.alignment = _textAlignment;
        // The confirm button follows the HUD-hidden setting.
        InteractionMessageButton.enabled = !Scene.Player.HudHidden;
        InteractionMessage.text = _message;
        InteractionMessage.enabled = !string.IsNullOrEmpty(_message);

        if (InteractionMessage.enabled)
        {
            InteractionMessageTypewriterEffect.WriteText();
        }

        InteractionMessageBG.enabled = !string.IsNullOrEmpty(_message);

        PlayerInventory.InventoryOpenSnd.PlayIgnoringPause();

    }



    /// <summary>
    /// Runs when the typewriter finishes, because ShowDialogOptions assigns it to OnAnimationEnd.
    /// All slots are disabled first, then at most 4 are filled, and the first one is highlighted.
    /// For example, 6 options show only the first 4.
    /// </summary>
    void ShowDialogOptionsEvent()
    {
        MasterManager.InputManager.HideCursor = false;
        MasterManager.InputManager.CanMoveCursor = true;
        optionSelected = 0;

        DOTween.Kill(-129, false);
        QuestionMsgGroupFade.alpha = 0f;
        DOTween.To(() => questionMsgAlpha, x => questionMsgAlpha = x, 1f, 0.25f).SetId(-129)
            .SetUpdate(true).SetEase(Ease.InOutSine).OnUpdate(() => { UpdateDialogOptionssAlpha(); });

        optionsLength = Mathf.Clamp(interactionMessageOptions.Length, 0, 4);

        for (int i = 0; i < Options.Length; i++)
        {
            Options[i].optionSelector.enabled = false;
            Options[i].optionText.enabled = false;
            Options[i].optionSelector.color = Color.clear;
        }


        for (int i = 0; i < optionsLength; i++)
        {
            // optionsEvents keeps each slot's event so that ConfirmDialogOption can invoke it by
            // index.
            optionsEvents[i] = interactionMessageOptions[i].optionEvent;
            Options[i].optionSelector.enabled = true;
            Options[i].optionText.text = MasterManager.LocalizationManager.GetString(interactionMessageOptions[i].optionKey);
            Options[i].optionText.enabled = true;
        }

        Options[0].optionSelector.color = Color.white;
    }

    /// <summary>
    /// Stores the options and hides the confirm icon. The option slots only appear once the
    /// typewriter's end callback fires.
    /// </summary>
    public void ShowDialogOptions(params OptionItem[] _options)
    {
        MasterManager.InputManager.HideCursor = true;
        PlayerInventory.PickupSnd.PlayIgnoringPause();
        interactionMessageOptions = _options;
        messageConfirmIcon.enabled = false;
        showOptions = true;
        InteractionMessageTypewriterEffect.OnAnimationEnd = ShowDialogOptionsEvent;
    }

    /// <summary>
    /// Clears showOptions first, so selection and confirm calls are ignored while the options fade
    /// out under id -129.
    /// </summary>
    public void HideDialogOptions()
    {
        showOptions = false;
        HideMessage(true);
        

        DOTween.Kill(-129, false);
        DOTween.To(() => questionMsgAlpha, x => questionMsgAlpha = x, 0f, 0.25f).SetId(-129)
            .SetUpdate(true).SetEase(Ease.InOutSine).OnUpdate(() => { UpdateDialogOptionssAlpha(); });
    }

    /// <summary>
    /// Wraps around the visible options. With 3 options, moving right from 2 goes to 0, and moving
    /// left from 0 goes to 2. The sound plays only when the index changed, so a single option moves
    /// silently.
    /// </summary>
    public void ChangeCurrentDialogOption(bool _right)
    {
        
        if (!showOptions)
            return;

        int tempoOption = optionSelected;

        Options[optionSelected].optionSelector.color = Color.clear;
        if (_right)
            optionSelected += 1;
        else
            optionSelected -= 1;

        if (optionSelected > optionsLength - 1)
            optionSelected = 0;

        if (optionSelected <= -1)
            optionSelected = optionsLength - 1;

        if(tempoOption != optionSelected)
        {
            PlayerInventory.CursorMoveSnd.PlayIgnoringPause();
        }

        Options[optionSelected].optionSelector.color = Color.white;
    }


    /// <summary>
    /// Out-of-range indices wrap the same way. Above the last option goes to 0, for example index 5
    /// with 3 options, and a negative index goes to the last option.
    /// </summary>
    public void ChangeCurrentDialogOption(int _index)
    {
        if (!showOptions)
            return;

        int tempoOption = optionSelected;

        Options[optionSelected].optionSelector.color = Color.clear;
        optionSelected = _index;

        if (optionSelected > optionsLength - 1)
            optionSelected = 0;

        if (optionSelected <= -1)
            optionSelected = optionsLength - 1;

        if (tempoOption != optionSelected)
        {
            PlayerInventory.CursorMoveSnd.PlayIgnoringPause();
        }

        Options[optionSelected].optionSelector.color = Color.white;
    }


    /// <summary>
    /// A negative index means cancel. Both paths close the inspection with _closeAll true before
    /// the options are hidden, and a chosen option's event runs in between.
    /// </summary>
    public void ConfirmDialogOption(int _optionIndex)
    {
        if (!showOptions)
            return;
        if (_optionIndex > -1)
        {
            //Select dialog option
            PlayerInventory.ConfirmSnd.PlayIgnoringPause();
            StopObjectInspection(true);

            _optionIndex = Mathf.Clamp(_optionIndex, 0, optionsEvents.Length);

            Debug.Log(_optionIndex);

            // An empty event slot is skipped.
            optionsEvents[_optionIndex]?.Invoke();
            HideDialogOptions();
        }
        else
        {
            //Cancel
            PlayerInventory.BackSnd.PlayIgnoringPause();
            StopObjectInspection(true);
            HideDialogOptions();
        }
    }

    void UpdateDialogOptionssAlpha()
    {
        QuestionMsgGroupFade.alpha = questionMsgAlpha;
    }
    

    /// <summary>
    /// Called with _exitPause true outside a cutscene, it searches interactables and, unless a long
    /// dialog is showing, ends inspection and the menu pause. A long dialog keeps the box and its
    /// flags. OnDialogClose fires once and is cleared. onNextDialogClose fires when
    /// hasNextDialogEvent is set, and is cleared otherwise.
    /// </summary>
    void HideMessage(bool _exitPause = true)
    {

        // The non-short-circuit & on two bools gives the same result as &&.
        if (!cutscene & _exitPause)
        {
            SearchInteractables();
        }

        interactionInputWaitTimer = 0.2f;

        if (!showingLongDialog)
        {
            showingMessage = false;
            hasCameraAnchorCache = false;

            if (!cutscene & _exitPause)
            {
                
                inspectingObject = false;
                UsingCameraAnchor = false;
                Scene.InGameMenu = false;
            }

        }

        if (!showingLongDialog)
        {
            DOTween.Kill(-666);
            DOTween.To(() => interactionInfoCanvasGroupAlpha, x => interactionInfoCanvasGroupAlpha = x, 0f, 0.2f)
            .SetId(-666).SetUpdate(true).SetEase(Ease.InOutSine).OnComplete(() => { DisableInteractionInfo(); }).OnUpdate(() => { UpdateInteractionInfoAlpha(); });
            InteractionMessageCanvasGroup.alpha = interactionInfoCanvasGroupAlpha;
            InteractionMessageCanvasGroup.interactable = false;
            InteractionMessageCanvasGroup.blocksRaycasts = false;
        }


        OnDialogClose?.Invoke();
        OnDialogClose = null;

        if (hasNextDialogEvent)
        {
            onNextDialogClose?.Invoke();
        }
        else
        {
            onNextDialogClose = null;
        }
    }

    /// <summary>
    /// Succeeds only when an interactable is in pickup range and its type matches. The component is
    /// cast with as, so a component of another type comes back null even though the method returns
    /// true.
    /// </summary>
    public bool TryGetCurrentInteractable<T>(MasterManager.InteractionType _type, out T _interactableComponent) where T : Component
    {
        if (InteractableObjectInPickupRange && interactableObject.InteractableType == _type)
        {
            _interactableComponent = interactableObject.InteractableComponent as T;
            return true;
        }

        _interactableComponent = default;
        return false;

    }
}
