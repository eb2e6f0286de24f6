/*
 * Runs the quick-time prompt that each ScareEvent hands control to. InitEvent raises fear, starts
 * the cinematic and camera effects, places a random target arc on a circular bar and picks a
 * random button. OnStart then sweeps an arrow back and forth while a separate timer tween counts
 * down. Update reads input each frame: any other listed button counts as a wrong press, and the
 * chosen one succeeds only while the arrow is over the arc. OnAction settles the result. Success
 * fades the prompt and ends the scene event after the camera transition, while a timeout calls
 * End(false), which plays the ScareEvent's scare. CurrentScareEvent is shared with
 * ScareEventAnimationEvent.
 */
using DG.Tweening;
using MireZo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

// AKA Quick Time Events

public class ScareEventSystem : MonoBehaviour
{
    #region general variables
    public CanvasGroup Group;
    public CanvasGroup GlyphGroup;

    public Image BarGlowImg;
    public Image BarInvalidImg;
    public Image BarFillImg;
    public Image ArrowImg;

    public TextMeshProUGUI TimeText;
    
    public RectTransform BarFillRect;
    public RectTransform ArrowRect;
    
    public InfoGlyph Glyph;
    
    [Space]
    public AudioObject InitAO;
    public AudioObject EndAO;
    public AudioObject ReactAO;
    public AudioObject FailedAO;
    public AudioObject SuccessAO;

    /// <summary>
    /// Colour of a fresh arc and of the glow on success.
    /// </summary>
    [SerializeField]
    private Color fillColor;

    [SerializeField]
    private Color fillColorValid;

    [SerializeField]
    private Color fillColorInvalid;

    [SerializeField]
    private Color fillColorGlowInvalid;

    [Space]
    private readonly float arrowRotationDuration = 0.35f;
    
    /// <summary>
    /// Degrees kept clear at each end of the sweep when SetRandomArea places the arc: y at the -323
    /// end, x at the zero end.
    /// </summary>
    private readonly Vector2 AreaOffset = new Vector2(50, 50);
    /// <summary>
    /// Minimum and maximum fillAmount of the arc, which is 0.04 × 360 = 14.4 to 0.08 × 360 = 28.8
    /// degrees.
    /// </summary>
    private readonly Vector2 AreaSize = new Vector2(0.04f, 0.08f);
    #endregion

    /// <summary>
    /// While true, the prompt does not fade in and ignoreInputs is never cleared, so Update skips
    /// input and only the timeout settles the prompt.
    /// </summary>
    private bool disableInputs = true;

    #region events
    [HideInInspector] public UnityAction OnScareEventStart;
    /// <summary>
    /// Receives true on success and false on a timeout.
    /// </summary>
    [HideInInspector] public UnityAction<bool /* correct */> OnScareEventEnd;
    #endregion

    #region private variables
    /// <summary>
    /// The button the player must press this round; both input checks compare against it.
    /// </summary>
    private InputManager.PlayerAction eventGlyphAction;

    /// <summary>
    /// Driven down to 0 by the countdown tween; reaching 0 calls OnArrowRotationCompleted.
    /// </summary>
    private float timer;

    /// <summary>
    /// Set in OnStart and cleared when the prompt resolves; Update reads input only while it is
    /// true.
    /// </summary>
    private bool started;

    private bool ignoreInputs;

    /// <summary>
    /// Read by ScareEvent.RandomScareEventOnEnter so a new scare can't begin during this one.
    /// </summary>
    public bool ScareEventStarted;

    public ScareEvent CurrentScareEvent;

    /// <summary>
    /// Reset in InitEvent so AddFear applies its fear once per event.
    /// </summary>
    private bool fearAdded;

    /// <summary>
    /// Limits the failure sound to the first wrong press of an event.
    /// </summary>
    private bool failedSound;
    #endregion

    #region Public Methods
    private void Update()
    {
        // A press of any other listed button counts as a miss. OnAction(false) kills the arrow
        // tween but leaves the countdown running, so the timeout still ends the prompt.
        if (started && !ignoreInputs)
        {
            if (!CorrectButtonDown())
            {
                OnAction(false);
            }
        }
        
        if (started && !ignoreInputs)
        {
            // The right button only succeeds while the arrow is over the arc; pressing it
            // elsewhere is also a miss.
            if (CheckButtonDown()) OnAction(ArrowInsideArea());
        }
    }

    /// <summary>
    /// Registered on the cinematic's OnStart; it snaps the player to PlayerPoint, faces
    /// PlayerPoint.forward and plays the "Caution" animation.
    /// </summary>
    private void SetPlayerInitState()
    {
        MasterManager.Scene.Player.PlayScriptedAnimation("Caution", 1, 0, true);
        MasterManager.Scene.Player.CharacterMotor.SetPosition(CurrentScareEvent.PlayerPoint.position);
        MasterManager.Scene.Player.RotatePlayer(CurrentScareEvent.PlayerPoint.forward, true);
    }

    public void InitEvent(ScareEvent _scareEvent, int _loops = 2)
    {
        MasterManager.Scene.Player.SetFear(MasterManager.SCARE_EVENT_FEAR_INCREASE_AMOUNT, true, true, true);

        MasterManager.Scene.Player.ShowStatus = false;
        // A positive cooldown makes RandomScareEventOnEnter refuse new scares until it runs out.
        MasterManager.Scene.Player.ScareEventCoolDownTimer = 20;
        
        
        CurrentScareEvent = _scareEvent;
        
        InitAO.PlayIgnoringPause(transform.position);
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x,
            MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f,
            0.2f);
        MasterManager.Scene.Player.GameCamera.ToggleScareFX(true);
        ScareEventStarted = true;
        MasterManager.Scene.BGMLowpass = true;
        
        fearAdded = false;
        failedSound = false;
        
        // Clears earlier input so a button already held does not register as a press in the
        // prompt.
        MasterManager.InputManager.ResetInputs();
        
        // Added before StartCinematic so it is in place when the cinematic starts; OnStart removes
        // it again.
        CurrentScareEvent.Cinematic.OnStart.AddListener(SetPlayerInitState);
        CurrentScareEvent.Cinematic.StartCinematic();
        
        // Prevent rendering the sanity effects
        var _cullingMask = MasterManager.Scene.Player.GameCamera.CameraComponent.cullingMask;
        // Clears only bit 11 with AND-NOT, so all other layers keep their visibility.
        _cullingMask &= ~(1 << 11);
        MasterManager.Scene.Player.GameCamera.CameraComponent.cullingMask = _cullingMask;
        
        // Stays true until OnStart, which clears it only when disableInputs is false.
        ignoreInputs = true;
        OnScareEventStart?.Invoke();
        
        // Reset event objects
        SetImageAlpha(ref BarGlowImg, 0f); // Glow
        SetImageAlpha(ref BarInvalidImg, 0f); // Backing Invalid
        SetImageAlpha(ref ArrowImg, 1f); // Arrow

        // Stops any arrow tween left over from an earlier event before the arrow is reset.
        ArrowRect.DOKill();
        GlyphGroup.alpha = 1f;

        // With the default 2 loops this is 0.35 × 2 = 0.7 s, and "F1" formats it as "0.7".
        timer = arrowRotationDuration * _loops;
        TimeText.text = timer.ToString("F1");
        TimeText.color = Color.clear;
        
        ArrowRect.localEulerAngles = Vector3.forward * -37;
        // The arc is placed before the button is picked. Both rely on timer, and
        // SelectRandomActionButton does nothing when timer is 0.01 or less.
        SetRandomArea();
        SelectRandomActionButton();

        // Start event
        Group.DOKill();
        // The prompt starts hidden. It fades in over 0.2 s after a 0.5 s unscaled delay and then
        // calls OnStart, or OnStart runs at once when inputs are disabled.
        Group.alpha = 0;
        if (!disableInputs) {
            Group.DOFade(1, 0.2f).SetDelay(0.5f).SetUpdate(true).SetId(Group).OnComplete(OnStart);
        }
        else {
            OnStart();
        }
    }

    private void OnStart()
    {
        started = true;
        if (!disableInputs) {
            ignoreInputs = false;
        }

        StartArrowRotation();
        CurrentScareEvent.Cinematic.OnStart.RemoveListener(SetPlayerInitState);
    }

    /// <summary>
    /// _correct marks a hit, and _launchEvent marks a timeout. A plain miss passes neither flag,
    /// changes only the colours and sound, and leaves the prompt running.
    /// </summary>
    private void OnAction(bool _correct, bool _launchEvent = false)
    {
        ArrowRect.DOKill();

        // The same as _correct || _launchEvent: a success or a timeout ends the prompt here.
        if (_correct || !_correct && _launchEvent) // success or timeout
        {
            started = false;

            // Kills the countdown tween, whose id is this, so OnArrowRotationCompleted cannot fire
            // after the prompt has ended.
            DOTween.Kill(this);
            Group.DOKill();
            if (!_correct) {
                // A timeout calls End(false) only after the 0.2 s fade that starts 0.3 s later.
                Group.DOFade(0, 0.2f).SetDelay(0.3f).SetUpdate(true).SetId(Group).OnComplete(() => End(_correct));
            }
            else {
                // On success the fade only plays the character's sound; End(true) is called from
                // the camera transition below.
                Group.DOFade(0, 0.2f).SetDelay(0.3f).SetUpdate(true).SetId(Group).OnComplete(() => {
                    MasterManager.SelectedCharacterData.HuhSound.Play(1, MasterManager.Scene.Player.ThisTransform);
                });
            }
                
        }

        if (_correct) // success
        {
            SetImageColorAndAlpha(ref BarGlowImg, fillColor, 0.25f); // Glow
            SetImageColorAndAlpha(ref BarFillImg, fillColorValid, 1);
            
            SuccessAO.PlayIgnoringPause(transform.position);
            
            // The scene event, cinematic, end sound and music low-pass are all closed inside the
            // transition callback, and End(true) runs last.
            MasterManager.Scene.Player.GameCamera.DoScareTransition(false, () => {
                
                CurrentScareEvent.EndEvent();
                CurrentScareEvent.Cinematic.EndCinematic();
                
                EndAO.PlayIgnoringPause(transform.position);
                MasterManager.Scene.BGMLowpass = false;
                
                End(_correct);
            
            });
        }
        else
        {
            SetImageColorAndAlpha(ref BarGlowImg, fillColorGlowInvalid, 1); // Glow
            SetImageColorAndAlpha(ref BarFillImg, fillColorInvalid, 1);

            // Plays at most once per event, and never while inputs are disabled.
            if (!failedSound && !disableInputs) {
                FailedAO.PlayIgnoringPause(transform.position);
                failedSound = true;
            }
                
            TimeText.color = Color.clear;

            // Only a timeout plays the "Scared" animation; a wrong press just recolours the bar.
            if (_launchEvent) 
            {
                MasterManager.Scene.Player.PlayScriptedAnimation("Scared", 3, 0.2f, true);
            }
        }
    }

    /// <summary>
    /// Passed to the camera transition by ScareEventAnimationEvent; fearAdded keeps repeated calls
    /// from adding fear more than once per event.
    /// </summary>
    public void AddFear()
    {
        if(!fearAdded)
        {
            MasterManager.Scene.Player.ScareEventFear();
            fearAdded = true;
        }
    }

    /// <summary>
    /// Clears ScareEventStarted, turns the scare camera effects off and notifies listeners. On a
    /// failure it also plays the ScareEvent's scare and reaction sounds.
    /// </summary>
    private void End(bool _correct)
    {
        ScareEventStarted = false;
        MasterManager.Scene.Player.GameCamera.ToggleScareFX(false);
        OnScareEventEnd?.Invoke(_correct);

        if (!_correct)
        {
            CurrentScareEvent.DoScare();
            ReactAO.PlayIgnoringPause(transform.position);
            // The gasp is skipped once fear has reached 100.
            if (MasterManager.Scene.Player.NumericFear < 100) {
                MasterManager.SelectedCharacterData.GaspSound.Play(1, MasterManager.Scene.Player.ThisTransform);
            }
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Unity reports these angles in 0–360, so the arrow's sweep reads as 323 down to 37, and the
    /// arc covers from its angle minus fill × 360 up to its angle, with 0.5 degrees of slack on
    /// each side. For example, an arc at 200 with fill 0.05 (18 degrees) accepts arrow angles
    /// between 181.5 and 200.5.
    /// </summary>
    private bool ArrowInsideArea()
    {
        return ArrowRect.localEulerAngles.z < BarFillRect.localEulerAngles.z + 0.5f && ArrowRect.localEulerAngles.z > BarFillRect.localEulerAngles.z - BarFillImg.fillAmount * 360 - 0.5f;
    }

    /// <summary>
    /// Completion of the countdown tween, treated as a miss that also ends the prompt.
    /// </summary>
    private void OnArrowRotationCompleted()
    {
        OnAction(false, true);
    }

    private void SelectRandomActionButton()
    {
        // Keeps the previous button when there is no time left on the countdown.
        if (timer <= 0.01f) return;
        
        var _array = new[] {
            InputManager.PlayerAction.Aim_LT,
            InputManager.PlayerAction.Attack_RT,
            InputManager.PlayerAction.Dodge_B,
            InputManager.PlayerAction.Reload_X,
            InputManager.PlayerAction.Run_RB,
            InputManager.PlayerAction.Inventory_Y,
            InputManager.PlayerAction.Interact_A,
            InputManager.PlayerAction.Map_LB,
        };
        // The integer Random.Range excludes its upper bound, so any of the 8 actions can be
        // picked.
        eventGlyphAction = _array[Random.Range(0, _array.Length)];
        Glyph.InfoButton = new InputManager.InfoButton(string.Empty, eventGlyphAction);
    }

    /// <summary>
    /// Returns false when the chosen action is one of the 8 listed and any of the other 7 buttons
    /// reads as down. Otherwise it returns true, so pressing the right button alone never counts as
    /// a miss here.
    /// </summary>
    private bool CorrectButtonDown()
    {
        if (eventGlyphAction == InputManager.PlayerAction.Aim_LT) {
            if (MasterManager.InputManager.AttackButtonDown || MasterManager.InputManager.DodgeButton ||
                MasterManager.InputManager.ActionButton || MasterManager.InputManager.InventoryButton ||
                MasterManager.InputManager.ReloadButton || MasterManager.InputManager.RunButtonDown ||
                MasterManager.InputManager.MapButton) {
                return false;
            }
        }

        if (eventGlyphAction == InputManager.PlayerAction.Attack_RT) {
            if (MasterManager.InputManager.AimButtonDown || MasterManager.InputManager.DodgeButton ||
                MasterManager.InputManager.ActionButton || MasterManager.InputManager.InventoryButton ||
                MasterManager.InputManager.ReloadButton || MasterManager.InputManager.RunButtonDown ||
                MasterManager.InputManager.MapButton) {
                return false;
            }
        }

        if (eventGlyphAction == InputManager.PlayerAction.Dodge_B) {
            if (MasterManager.InputManager.AimButtonDown || MasterManager.InputManager.AttackButtonDown ||
                MasterManager.InputManager.ActionButton || MasterManager.InputManager.InventoryButton ||
                MasterManager.InputManager.ReloadButton || MasterManager.InputManager.RunButtonDown ||
                MasterManager.InputManager.MapButton) {
                return false;
            }
        }

        if (eventGlyphAction == InputManager.PlayerAction.Interact_A) {
            if (MasterManager.InputManager.AimButtonDown || MasterManager.InputManager.AttackButtonDown ||
                MasterManager.InputManager.DodgeButton || MasterManager.InputManager.InventoryButton ||
                MasterManager.InputManager.ReloadButton || MasterManager.InputManager.RunButtonDown ||
                MasterManager.InputManager.MapButton) {
                return false;
            }
        }

        if (eventGlyphAction == InputManager.PlayerAction.Inventory_Y) {
            if (MasterManager.InputManager.AimButtonDown || MasterManager.InputManager.AttackButtonDown ||
                MasterManager.InputManager.DodgeButton || MasterManager.InputManager.ActionButton ||
                MasterManager.InputManager.ReloadButton || MasterManager.InputManager.RunButtonDown ||
                MasterManager.InputManager.MapButton) {
                return false;
            }
        }

        if (eventGlyphAction == InputManager.PlayerAction.Reload_X) {
            if (MasterManager.InputManager.AimButtonDown || MasterManager.InputManager.AttackButtonDown ||
                MasterManager.InputManager.DodgeButton || MasterManager.InputManager.ActionButton ||
                MasterManager.InputManager.InventoryButton || MasterManager.InputManager.RunButtonDown ||
                MasterManager.InputManager.MapButton) {
                return false;
            }
        }

        if (eventGlyphAction == InputManager.PlayerAction.Run_RB) {
            if (MasterManager.InputManager.AimButtonDown || MasterManager.InputManager.AttackButtonDown ||
                MasterManager.InputManager.DodgeButton || MasterManager.InputManager.ActionButton ||
                MasterManager.InputManager.InventoryButton || MasterManager.InputManager.ReloadButton ||
                MasterManager.InputManager.MapButton) {
                return false;
            }
        }

        if (eventGlyphAction == InputManager.PlayerAction.Map_LB) {
            if (MasterManager.InputManager.AimButtonDown || MasterManager.InputManager.AttackButtonDown ||
                MasterManager.InputManager.DodgeButton || MasterManager.InputManager.ActionButton ||
                MasterManager.InputManager.InventoryButton || MasterManager.InputManager.ReloadButton ||
                MasterManager.InputManager.RunButtonDown) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Maps the chosen action to its input flag; it returns false for an action outside the 8
    /// listed.
    /// </summary>
    private bool CheckButtonDown()
    {
        if (eventGlyphAction == InputManager.PlayerAction.Aim_LT) return MasterManager.InputManager.AimButtonDown;
        if (eventGlyphAction == InputManager.PlayerAction.Attack_RT) return MasterManager.InputManager.AttackButtonDown;
        if (eventGlyphAction == InputManager.PlayerAction.Dodge_B) return MasterManager.InputManager.DodgeButton;
        if (eventGlyphAction == InputManager.PlayerAction.Interact_A) return MasterManager.InputManager.ActionButton;
        if (eventGlyphAction == InputManager.PlayerAction.Inventory_Y) return MasterManager.InputManager.InventoryButton;
        if (eventGlyphAction == InputManager.PlayerAction.Reload_X) return MasterManager.InputManager.ReloadButton;
        if (eventGlyphAction == InputManager.PlayerAction.Run_RB) return MasterManager.InputManager.RunButtonDown;
        if (eventGlyphAction == InputManager.PlayerAction.Map_LB) return MasterManager.InputManager.MapButton;
        return false;
    }

    /// <summary>
    /// Starts two unscaled linear tweens: one that counts timer down to 0 over
    /// arrowRotationDuration × _loops, and one that sweeps the arrow.
    /// </summary>
    private void StartArrowRotation(int _loops = 2)
    {
        ArrowRect.DOKill();
        ArrowRect.localEulerAngles = Vector3.forward * -37;
        
        DOTween.To(() => timer, x => timer = x, 0, arrowRotationDuration * _loops).SetEase(Ease.Linear)
            .SetUpdate(true).OnUpdate(UpdateTimerText).OnComplete(OnArrowRotationCompleted).SetId(this);

        // The getter always returns -37, so each sweep starts from -37 rather than from the
        // arrow's current angle. A yoyo with 2 loops takes the arrow to -323 and back in 0.7 s, as
        // the countdown ends.
        DOTween.To(() => -37f, x => ArrowRect.localEulerAngles = Vector3.forward * x, -323f, arrowRotationDuration).SetId(ArrowRect).SetEase(Ease.Linear).SetUpdate(true)
            .SetLoops(_loops, LoopType.Yoyo);
    }

    /// <summary>
    /// Called on each countdown update, but its body is empty, so TimeText keeps the text set in
    /// InitEvent.
    /// </summary>
    private void UpdateTimerText()
    {
        
    }

    private void SetRandomArea()
    {
        // Reset to initial rotation
        var newRotation = Vector3.zero;
        BarFillRect.localEulerAngles = newRotation;
        // This reads fillAmount before the next line sets the new size. The arc's top edge
        // therefore lands between -273 + fill × 360 and -50 degrees.
        newRotation.z = Random.Range(-323 + AreaOffset.y + BarFillImg.fillAmount * 360, -AreaOffset.x);
        BarFillRect.Rotate(newRotation, Space.Self);

        BarFillImg.fillAmount = Random.Range(AreaSize.x, AreaSize.y);

        SetImageColorAndAlpha(ref BarFillImg, fillColor, 1);
    }

    // Takes a reference to an UnityEngine. Image component and sets its alpha level to the specified value.
    private void SetImageAlpha(ref Image _image, float _alpha)
    {
        // Image.color returns a Color struct, so the alpha is changed on a copy and then written
        // back.
        Color newColor = _image.color;
        newColor.a = _alpha;
        _image.color = newColor;
    }

    /// <summary>
    /// Replaces the whole colour, including RGB, and then sets the alpha separately.
    /// </summary>
    private void SetImageColorAndAlpha(ref Image _image, Color _color, float _alpha)
    {
        var newColor = _color;
        newColor.a = _alpha;
        _image.color = newColor;
    }
    #endregion
}
