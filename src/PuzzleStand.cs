/*
 * Combination lock with four wheels of eight positions each, worked by the player while inspecting
 * it. OnInteract starts the inspection and selects wheel 0. Update then polls input to step the
 * selected wheel or push it in with SetWheel, which moves on to the next wheel. When the fourth
 * push tween finishes, CheckResult compares the wheels with the "Cards" glyphs from
 * PuzzleCardsRandomizer and records the attempt as "Cards Last". On success it starts an
 * unscaled-time chain that opens the secret compartment and ends the inspection; a wrong
 * combination, or any combination tried without cardsFile, resets all wheels.
 */
using MireZo;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using static InputManager;
using TMPro;

public class PuzzleStand : MonoBehaviour, IInspectable, IInteractable, IPuzzle
{
    public PuzzleIdentifier PuzzleIdentifier;
    public FileObject cardsFile;
    /// <summary>
    /// Counts attempts made without cardsFile; CheckResult ends the inspection once this reaches
    /// one.
    /// </summary>
    int tries;


    public InteractionsController ParentController;
    public bool UsingParentController;

    [Space]
    public Transform LookPoint;

    [Space]
    public Transform CameraAnchorPoint;

    /// <summary>
    /// Wheels and WheelsRenderer are paired by index; CheckResult, SetWheel and CheckSolution use
    /// indices 0–3, so four entries are needed.
    /// </summary>
    [Space]
    public Transform[] Wheels;
    public MeshRenderer[] WheelsRenderer;
    public Transform SecretCompartment;
    public Transform PickupPoint;

    [Space]
    public bool Active = true;
    public float IndicatorYOffset = 0.25f;
    public float CameraFOV = 55f;
    public float AnimationDistance = 0.05f;
    public Transform SolvedCameraAnchorPoint;

    /// <summary>
    /// Per wheel, wheelSet marks a pushed-in wheel and wheelsIndex holds its position 0–7.
    /// </summary>
    bool[] wheelSet;
    bool lockPick;
    bool damaged;
    bool rangeChecked;
    bool solvingPuzzle;
    int[] wheelsIndex;
    int selectedWheelIndex;
    /// <summary>
    /// Seconds of unscaled time before the next input is accepted; set after each wheel step.
    /// </summary>
    float inputWaitTimer;
    public Material WheelMat;
    public Material SelectedWheelMat;

    /// <summary>
    /// Solve sequence: solvedTimer delays OnSolve, and solvedStopAnimation with its timer delays
    /// ending the inspection after the compartment opens.
    /// </summary>
    float solvedTimer;
    bool solved;
    bool solvedAnimation;
    bool solvedStopAnimation;
    float solvedStopAnimationTimer;

    [Space]
    public AudioObject SecretCompartmentSound;
    public AudioObject WheelSound;
    public AudioObject WheelSetSound;
    public AudioObject WheelsResetSound;

    [Space]
    public UnityEvent OnSolve;

    /// <summary>
    /// These interface members return this stand's fields or fixed values; NeedLockpick, Damaged
    /// and OnRangeExecuted only store what callers set.
    /// </summary>
    bool IInteractable.Active => Active;
    bool IInteractable.NeedLockpick
    {
        get { return lockPick; }
        set { lockPick = value; }
    }
    bool IInteractable.Door => false;
    Transform IInteractable.LockPoint => null;
    MasterManager.InteractionType IInteractable.InteractableType => MasterManager.InteractionType.Default ;
    float IInteractable.IndicatorYOffset => IndicatorYOffset;
    bool IInteractable.Damaged
    {
        get { return damaged; }
        set { damaged = value; }
    }
    float IInteractable.MinInteractableDistance => -1;
    Transform IInspectable.CameraAnchor => CameraAnchorPoint;
    float IInspectable.CameraFOV => CameraFOV;
    float IInspectable.AnimationDistance => AnimationDistance;
    bool IInspectable.StayAfterLastDialog => false;
    bool IInspectable.ShowDialog => false;
    string[] IInspectable.DialogKey => new string[] { string.Empty };
    bool IInspectable.AddToFiles => false;
    FileObject IInspectable.FileData => null;

    Component IInteractable.InteractableComponent => this;

    MasterManager.InteractionVisibility IInteractable.InteractionVisibility => MasterManager.InteractionVisibility.Normal;
    bool IInteractable.UsingParentController => UsingParentController;
    bool IInteractable.OnRangeExecuted
    {
        get => rangeChecked;
        set => rangeChecked = value;
    }
    UnityAction IInteractable.OnRange => null;

    InteractionsController IInteractable.ParentController() => ParentController;

    GameObject IInteractable.Go() => gameObject;

    Sprite IInteractable.InteractionIcon() => null;

    /// <summary>
    /// Starts the inspection, shows the push/rotate/close prompts, registers this as the player's
    /// last puzzle and highlights wheel 0.
    /// </summary>
    void IInteractable.OnInteract()
    {
        solvingPuzzle = true;
        MasterManager.Scene.Player.StartObjectInspection(this);
        MasterManager.InputManager.ShowInfoButtons(new InfoButton("UI_Push", PlayerAction.Menu_Confirm_A), new InfoButton("UI_Rotate", PlayerAction.VerticalMovement_LeftStickY), new InfoButton("UI_Close", PlayerAction.Menu_Back_B));
        MasterManager.Scene.Player.UsingPuzzle = true;
        MasterManager.Scene.Player.LastPuzzle = this;
        SelectWheel(0);
        MasterManager.InputManager.HideCursor = true;
    }

    void IInspectable.OnStopInspection()
    {
        MasterManager.InputManager.HideInfoButtons();
        solvingPuzzle = false;
        MasterManager.Scene.Player.UsingPuzzle = false;
        // UnsetWheels re-highlights wheel 0, so the loop after it clears every highlight while the
        // stand is not in use.
        UnsetWheels();
        
        for (int w = 0; w < WheelsRenderer.Length; w++)
        {
            WheelsRenderer[w].sharedMaterial = WheelMat;
        }
    }

    void IPuzzle.OnMiss()
    {
    }

    void IPuzzle.OnSolve()
    {
        MasterManager.InputManager.HideInfoButtons();
        Active = false;
        // Snaps the camera to the solved view before the compartment opens.
        MasterManager.Scene.Player.GameCamera.transform.position = SolvedCameraAnchorPoint.position;
        MasterManager.Scene.Player.GameCamera.transform.rotation = SolvedCameraAnchorPoint.rotation;

        Vector3 compartmentPos = SecretCompartment.localPosition;
        compartmentPos.y = 0.295f;

        // A 2 s linear lift independent of time scale, with vibration starting alongside; its
        // completion starts the 0.8 s stop delay in SolvedDelay.
        SecretCompartment.DOLocalMove(compartmentPos, 2).SetEase(Ease.Linear).SetUpdate(true).OnComplete(SolvedDelay).OnStart(()=> MasterManager.InputManager.Vibrate(MasterManager.InputManager.LOW_LEVEL_VIBRATION.x, MasterManager.InputManager.LOW_LEVEL_VIBRATION.y, 2, 2));
        SecretCompartmentSound.PlayIgnoringPause(Vector3.zero);

        OnSolve?.Invoke();
    }

    Transform IInteractable.Trf() => LookPoint;
    Transform IInteractable.LookAtPoint() => LookPoint;
    bool IInteractable.LookAt => true;
    Transform IInspectable.InspectableForward => null;

    /// <summary>
    /// Starts each wheel at a random position 0–7 (int Random.Range excludes 8) and rotates it
    /// there.
    /// </summary>
    void Awake()
    {
        wheelsIndex = new int[Wheels.Length];
        wheelSet = new bool[Wheels.Length];

        for (int w = 0; w < wheelsIndex.Length; w++)
        {
            wheelsIndex[w] = Random.Range(0, 8);
            AnimateWheel(w);
        }
    }

    void Start() { }

    void Update()
    {
        // All timers and input run only during a session; they count down with unscaledDeltaTime,
        // so they keep running when time scale is zero.
        if (solvingPuzzle)
        {
            if (solved)
            {
                // solvedAnimation makes OnSolve fire once, 0.8 s after the solve.
                if (solvedTimer > 0)
                    solvedTimer -= Time.unscaledDeltaTime;
                else if (solvedAnimation)
                {
                    solvedAnimation = false;
                    (this as IPuzzle).OnSolve();
                }
            }

            // Fires once the compartment tween has finished and the extra 0.8 s has passed,
            // closing the inspection and the cutscene.
            if (solvedStopAnimation)
            {
                if (solvedStopAnimationTimer >= 0)
                    solvedStopAnimationTimer -= Time.unscaledDeltaTime;
                else if (solvedStopAnimation)
                {
                    solvedStopAnimation = false;
                    MasterManager.Scene.Player.StopObjectInspection(true);
                    MasterManager.Scene.Player.StopCutscene(false);
                }
            }

            if (inputWaitTimer > 0)
                inputWaitTimer -= Time.unscaledDeltaTime;

            // Blocks input while waiting, after solving, when inactive and while the selected
            // wheel is pushed in. After the fourth push this lasts until CheckResult either solves
            // or resets the wheels, so Cancel is ignored meanwhile too.
            if (inputWaitTimer <= 0 && Active && !solved && !wheelSet[selectedWheelIndex])
            {
                if (MasterManager.InputManager.CancelButton)
                {
                    MasterManager.Scene.Player.StopObjectInspection(true);
                    MasterManager.Scene.Player.StopCutscene(false);
                    MasterManager.Scene.Player.PlayerInventory.BackSnd.Play(Vector3.zero);
                }

                if (MasterManager.InputManager.CursorUp)
                    RotateWheel(true);
                
                if (MasterManager.InputManager.CursorDown)
                    RotateWheel(false);

                if (MasterManager.InputManager.ConfirmButton)
                    SetWheel();
            }
        }
    }

    void SolvedDelay()
    {
        solvedStopAnimation = true;
        solvedStopAnimationTimer = 0.8f;
    }

    void SetWheel()
    {
        // Each wheel's move tween uses id -200 plus its index, so killing by id stops only that
        // wheel's previous push or release.
        wheelSet[selectedWheelIndex] = true;
        Vector3 plus = Wheels[selectedWheelIndex].localPosition;
        plus.z = 0.1795f;
        DOTween.Kill(-200 + selectedWheelIndex);
        // CheckResult runs after every push but returns early until wheel 3 is set.
        Wheels[selectedWheelIndex].DOLocalMove(plus, 0.2f).SetUpdate(true).SetId(-200 + selectedWheelIndex).OnComplete(CheckResult);
        WheelSetSound.PlayIgnoringPause(Vector3.zero);
        // Advances to the next wheel; after wheel 3 the selection stays there.
        if (selectedWheelIndex < 3)
            SelectWheel(selectedWheelIndex + 1);
    }

    void CheckResult()
    {
        // Also returns if already solved, so a second completion after solving does nothing.
        if (!wheelSet[3] || solved) return;

        bool hasCards = MasterManager.Scene.Player.Files.Contains(cardsFile);
        
        // Without cardsFile no combination is accepted, even the right one.
        if (hasCards && CheckSolution())
        {
            solvedTimer = 0.8f;
            solved = true;
            solvedAnimation = true;
            for (int w = 0; w < WheelsRenderer.Length; w++)
            {
                WheelsRenderer[w].sharedMaterial = WheelMat;
            }

            // Removes this puzzle from the room count and raises the room's puzzle-solved event
            // right away; OnSolve itself waits for the timer in Update.
            PuzzleIdentifier.RemovePuzzle();
            MasterManager.Scene.CurrentRoom.OnPuzzleSolve?.Invoke();
        }
        else
        {
            WheelsResetSound.PlayIgnoringPause(Vector3.zero);
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f);
            UnsetWheels();
        }

        // After the first attempt without the cards file, the inspection ends and a dialog is
        // shown.
        if (!hasCards)
        {
            tries++;
            if (tries >= 1)
            {
                MasterManager.Scene.Player.StopObjectInspection(true);
                MasterManager.Scene.Player.StopCutscene(false);
                MasterManager.Scene.Player.PlayerInventory.BackSnd.Play(Vector3.zero);
                MasterManager.Scene.Player.ShowDialog( MasterManager.LocalizationManager.GetString("Puzzle_PuzzleMaxTriesReached", false, false), TextAlignmentOptions.TopLeft);
            }
        }

        // Records every completed attempt, reduced to 0–3 with Mathf.Repeat (position 6 becomes
        // 2), so PuzzleCardsRandomizer can avoid dealing the same combination.
        SceneController.DataSet ints = new SceneController.DataSet();
        ints.SetInts(new int[]
            {
                (int)Mathf.Repeat(wheelsIndex[0],4),
                (int)Mathf.Repeat(wheelsIndex[1],4),
                (int)Mathf.Repeat(wheelsIndex[2],4),
                (int)Mathf.Repeat(wheelsIndex[3],4)
            });

        MasterManager.Scene.AddPersistentRunDataSet("Cards Last", ints);
    }

    /// <summary>
    /// Pulls every wheel back out, cancelling any push still running, and returns the selection to
    /// wheel 0.
    /// </summary>
    void UnsetWheels()
    {
        for (int w = 0; w < wheelSet.Length; w++)
        {
            wheelSet[w] = false;
            Vector3 plus = Wheels[w].localPosition;
            plus.z = 0.2078285f;
            DOTween.Kill(-200 + w);
            Wheels[w].DOLocalMove(plus, 0.2f).SetUpdate(true).SetId(-200 + w);
        }
        SelectWheel(0);
    }

    void SelectWheel(int _index)
    {
        // Restores the previous wheel's material before highlighting the new one, so only one
        // wheel is highlighted.
        WheelsRenderer[selectedWheelIndex].sharedMaterial = WheelMat;
        selectedWheelIndex = _index;
        WheelsRenderer[selectedWheelIndex].sharedMaterial = SelectedWheelMat;

    }

    void RotateWheel(bool _up)
    {
        if (!_up)
        {
            // Positions wrap around: stepping down from 0 gives 7, and stepping up from 7 gives 0.
            wheelsIndex[selectedWheelIndex]--;
            if (wheelsIndex[selectedWheelIndex] < 0)
                wheelsIndex[selectedWheelIndex] = 7;
            AnimateWheel(selectedWheelIndex);
        }
        else
        {
            wheelsIndex[selectedWheelIndex]++;
            if (wheelsIndex[selectedWheelIndex] > 7)
                wheelsIndex[selectedWheelIndex] = 0;
            AnimateWheel(selectedWheelIndex);
        }

        // Adds a 0.2 s pause before the next input is read.
        inputWaitTimer = 0.2f;
        WheelSound.PlayIgnoringPause(Vector3.zero);
    }

    void AnimateWheel(int _index)
    {
        // Cancels tweens targeting this wheel, so a new step starts from where the wheel currently
        // is.
        DOTween.Kill(Wheels[_index]);
        // Each position turns the wheel 45° about X: position 0 is -45° and position 7 is -360°.
        Wheels[_index].DOLocalRotateQuaternion(Quaternion.Euler(Vector3.right * -45 * (wheelsIndex[_index] + 1) + Vector3.forward * 360), 0.1f).SetUpdate(true);
    }


    bool CheckSolution(bool _checkCards = true)
    {
        // When the "Cards" set doesn't exist, no combination passes.
        if(_checkCards && !MasterManager.Scene.PersistentRunDataSetExists("Cards")) return false;

        var values = MasterManager.Scene.GetPersistentRunDataSet("Cards");
        // Eight wheel positions cover the four glyphs twice, so glyph g matches position g or g+4;
        // for example, glyph 2 accepts positions 2 and 6.
        if (wheelsIndex[0] == values.IntValues[0] || wheelsIndex[0] == values.IntValues[0] + 4)
            if (wheelsIndex[1] == values.IntValues[1] || wheelsIndex[1] == values.IntValues[1] + 4)
                if (wheelsIndex[2] == values.IntValues[2] || wheelsIndex[2] == values.IntValues[2] + 4)
                    if (wheelsIndex[3] == values.IntValues[3] || wheelsIndex[3] == values.IntValues[3] + 4)
                        return true;

        return false;
    }
}
