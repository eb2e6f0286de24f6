/*
 * Turns an InteractableObject on the same GameObject into a puzzle controller. Its interact event
 * starts a puzzle session, its stop-inspection event ends it, and its start-inspection event shows
 * the configured info buttons. While a session is active, Update polls the input manager each
 * frame and raises the matching UnityEvents, with each direction gated by its flag. Back is always
 * wired to ExitPuzzle with sound.
 */
using MireZo;
using UnityEngine;
using UnityEngine.Events;

[DisallowMultipleComponent]
public class PuzzleInteraction : MonoBehaviour
{
    [HideInInspector]
    InteractableObject interactableObject;

    [Header("Info Buttons")]
    public InputManager.InfoButton[] InfoButtons;

    [Space]
    public UnityEvent OnStartPuzzleInteraction;
    public UnityEvent OnStopPuzzleInteraction;

    [Header("Actions")]
    [Header("Input Events")]
    public UnityEvent OnConfirm;
    public UnityEvent OnBack;

    [Header("Directions")]
    public bool Up;
    public bool Down, Right, Left;
    public UnityEvent OnMoveUp, OnMoveDown, OnMoveRight, OnMoveLeft;

    bool usingInteraction;

    void Awake()
    {
        // Needs an InteractableObject on the same GameObject; without one, the AddListener calls
        // below fail.
        interactableObject = GetComponent<InteractableObject>();

        interactableObject.OnStopInspection.AddListener(StopInteraction);
        interactableObject.OnInteract.AddListener(StartInteraction);
        interactableObject.OnStartInspection.AddListener(StartInspection);

        // Added in code, so Cancel exits the puzzle in addition to any listeners assigned in the
        // inspector.
        OnBack.AddListener(() => ExitPuzzle(true));
    }

    public void ExitPuzzle(bool _playSound)
    {
        if (_playSound)
            MasterManager.Scene.Player.PlayerInventory.BackSnd.PlayIgnoringPause(4, Vector3.zero);
        
        MasterManager.Scene.Player.StopObjectInspection();
    }

    void ShowInfoGlyph()
    {
        if (InfoButtons.Length > 0)
            MasterManager.InputManager.ShowInfoButtons(InfoButtons);
    }

    void StartInteraction()
    {
        // Marks the player as busy with a puzzle; StopInteraction clears the flag again.
        MasterManager.Scene.Player.UsingPuzzle = true;
        usingInteraction = true;
        OnStartPuzzleInteraction?.Invoke();
    }

    void StartInspection() => ShowInfoGlyph();

    void StopInteraction()
    {
        MasterManager.Scene.Player.UsingPuzzle = false;
        usingInteraction = false;
        MasterManager.InputManager.HideInfoButtons();
        OnStopPuzzleInteraction?.Invoke();
    }

    void Update()
    {
        // Input is read only between StartInteraction and StopInteraction.
        if (usingInteraction)
        {
            if (MasterManager.InputManager.ConfirmButton)
                OnConfirm?.Invoke();

            if (MasterManager.InputManager.CancelButton)
                OnBack?.Invoke();

            if (Up && MasterManager.InputManager.CursorUp)
                OnMoveUp?.Invoke();

            if (Down && MasterManager.InputManager.CursorDown)
                OnMoveDown?.Invoke();

            if (Right && MasterManager.InputManager.CursorRight)
                OnMoveRight?.Invoke();

            if (Left && MasterManager.InputManager.CursorLeft)
                OnMoveLeft?.Invoke();
        }
    }
}
