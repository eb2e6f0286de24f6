/*
 * Runs a piano interaction and its cutscene. Before the sheet is placed, interacting shows a
 * dialog; if the player holds `RequiredItem`, closing that dialog opens the puzzle inventory,
 * whose retrieve event calls `PlaceSheet`. Afterwards, interacting asks yes/no, and Yes starts a
 * callback chain: fade → `StartSequence` → fade → `StartPlayingPiano` → timed camera cuts in
 * `CheckCamera` → `LastNote` → `StopSequence` → `StopAnimation` → `DoEvent`. Most of these tweens
 * use unscaled time through `SetUpdate(true)`.
 */
using MireZo;
using DG.Tweening;
using static MasterManager;
using RogueMansion;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class PianoInteraction : MonoBehaviour, IInteractable, IRetrieve
{
    [Space]
    public bool Active = true;
    [Space]
    public float IndicatorYOffset = 0.25f;
    public InteractionsController ParentController;
    public bool UsingParentController;
    /// <summary>
    /// The explicit `IInteractable` members return fixed values (default type, 1.5 range, normal
    /// visibility, no door, lock point or range callback), except those backed by the fields shown.
    /// </summary>
    InteractionType IInteractable.InteractableType
    {
        get { return InteractionType.Default; }
    }
    float IInteractable.IndicatorYOffset
    {
        get { return IndicatorYOffset; }
    }
    float IInteractable.MinInteractableDistance
    {
        get { return 1.5f; }
    }


    bool lockPick;
    bool IInteractable.NeedLockpick
    {
        get { return lockPick; }
        set { lockPick = value; }
    }
    bool IInteractable.Door
    {
        get { return false; }
    }
    Transform IInteractable.LockPoint
    {
        get
        {
            return null;
        }
    }
    InteractionVisibility IInteractable.InteractionVisibility
    {
        get { return InteractionVisibility.Normal; }
    }

    bool damaged;
    bool IInteractable.Damaged
    {
        get
        {
            return damaged;
        }
        set { damaged = value; }
    }

    bool IInteractable.Active
    {
        get { return Active; }
    }
    Component IInteractable.InteractableComponent
    {
        get { return this; }
    }
    bool IInteractable.UsingParentController
    {
        get { return UsingParentController; }
    }
    bool rangeChecked;
    bool IInteractable.OnRangeExecuted
    {
        get
        {
            return rangeChecked;
        }
        set
        {
            rangeChecked = value;
        }
    }
    UnityAction IInteractable.OnRange
    {
        get { return null; }
    }

	InteractionsController IInteractable.ParentController()
	{
		return ParentController;
	}

    /// <summary>
    /// Used both as the inventory check in `OnInteract` and as the only entry of `RequiredObjects`.
    /// </summary>
    public ItemObject RequiredItem;

    public Transform CameraTransform;
    /// <summary>
    /// The three playing shots are used in order: the first in `StartSequence`, the others from
    /// `CheckCamera`.
    /// </summary>
    public Transform PlayingCameraPosition;
    public Transform PlayingCameraPosition2;
    public Transform PlayingCameraPosition3;
    public Transform UnlockDoorCameraPosition;

    public string PlayerPianoAnimName;
    public string PlayerPianoIdleAnimName;
    public Animator PlayerPianoAnim;

    public GameObject PlayerPianoGO;
    public GameObject SheetGO;
    public AudioObject Song;
    public UnityEvent OnPlay;

    /// <summary>
    /// Both values are in seconds. The hands stop at the last note (18.6 s by default) before the
    /// 22 s song timer ends the sequence.
    /// </summary>
    public float SongDuration = 22;
    public float SongLastNote = 18.6f;

    public ItemObject sheetData;
    public EventHelper eventHelper;

    [Space]
    bool sheetPlaced;
    /// <summary>
    /// Only used as a tween target that times the 1.25 s unlock cinematic.
    /// </summary>
    float stopCinematicTime;

	/// <summary>
	/// Reached through `OnRetrieveEvents`. Setting `sheetPlaced` switches `OnInteract` to the play
	/// branch.
	/// </summary>
	public void PlaceSheet()
	{
        SheetGO.SetActive(true);
        sheetPlaced = true;
	}

    public void PlayUnlockCinematic()
    {
        var player = MasterManager.Scene.Player;
        player.StartCutscene(true);
        player.GameCamera.transform.position = UnlockDoorCameraPosition.position;
        player.GameCamera.transform.rotation = UnlockDoorCameraPosition.rotation;
        DOTween.To(() => stopCinematicTime, x => stopCinematicTime = x, 1, 1.25f).SetUpdate(true).SetEase(Ease.OutCirc).OnComplete(StopUnlockCinematic);
    }

    void StopUnlockCinematic()
    {
        MasterManager.Scene.Player.StopCutscene();
    }

    Sprite IInteractable.InteractionIcon()
    {
        return null;
    }

    GameObject IInteractable.Go()
    {
        return gameObject;
    }

    void IInteractable.OnInteract()
    {
        if(!sheetPlaced)
		{
            // Matches inventory entries whose `ItemData` equals `RequiredItem`.
            if(!Scene.Player.Inventory.Exists(x => x.ItemData == RequiredItem))
			{
                MasterManager.Scene.Player.ShowDialog(MasterManager.LocalizationManager.GetString("Interaction_Piano"),TextAlignmentOptions.TopLeft);
                return;
			}


			// This is the same dialog as without the item; only here does closing it open the
			// puzzle inventory, passing this component as the retrieve target.
			Scene.Player.ShowDialog(MasterManager.LocalizationManager.GetString("Interaction_Piano"), TextAlignmentOptions.TopLeft);
			PlayerBehaviour player = Scene.Player;
			player.OnDialogClose += delegate

            {
                Scene.Player.PlayerInventory.ShowInventoryForPuzzle(this);


            };

            return;
        }

        Scene.Player.ShowDialog(MasterManager.LocalizationManager.GetString("Interaction_PlayPiano"));

        // Yes runs `Interaction`; No has no action.
        MasterManager.Scene.Player.ShowDialogOptions(new PlayerBehaviour.OptionItem("UI_Yes", Interaction),

			new PlayerBehaviour.OptionItem("UI_No"));



	}

    Transform IInteractable.Trf()
    {
        return transform;
    }

    Transform IInteractable.LookAtPoint()
    {
        return transform;
    }

    bool IInteractable.LookAt
    {
        get
        {
            return true;
        }
    }

    ItemObject[] IRetrieve.RequiredObjects
    {
        get
        {
            return new ItemObject[]
            {
                RequiredItem
            };
        }
    }

    RetrieveEvent[] IRetrieve.OnRetrieveEvents
    {
        get
        {
            return new RetrieveEvent[]
            {
                new RetrieveEvent(PlaceSheet)
            };
        }
    }

	CameraController.CameraParameters IRetrieve.InventoryCamera
	{
		get
		{
            // Frames the inventory view from `CameraTransform` at FOV 60.
            return new CameraController.CameraParameters(CameraTransform, 60);
		}
	}

	public void Interaction () {

        // Disables further interaction through `IInteractable.Active`, so the sequence cannot be
        // restarted from here.
        Active = false;
		var player = MasterManager.Scene.Player;
        MasterManager.Scene.InGameMenu = true;
        if (MasterManager.Scene.Player.GameCamera.FirstPerson) MasterManager.Scene.Player.GameCamera.SetFirstPerson(false, false);
        MasterManager.Scene.MenuID = 6;
        // The sequence continues in `StartSequence`, which is passed as the fade callback.
        player.CinematicFade(true, 0.5f, 0.5f, true, StartSequence);
    }

    void StartSequence ()
    {
        var player = MasterManager.Scene.Player;
        player.StartCutscene(true);
        PlayerPianoGO.SetActive(true);
        // Layer 0 at normalized time 0 restarts the idle state from its beginning.
        PlayerPianoAnim.Play(PlayerPianoIdleAnimName, 0, 0);
        player.CinematicFade(false, 0.5f, 0.5f, true, StartPlayingPiano);
        player.ToggleCutsceneBars(true);
        player.GameCamera.transform.position = PlayingCameraPosition.position;
        player.GameCamera.transform.rotation = PlayingCameraPosition.rotation;
        player.GameCamera.CameraComponent.fieldOfView = 55;
        OnPlay?.Invoke();
    }

    float songTimer;
    float songNoteTimer;

    void StartPlayingPiano ()
    {
        MasterManager.Scene.GeneralAmbient.FadeOut(1);
        PlayerPianoAnim.SetBool("Playing", true);
        // `songTimer` runs 0→1 over `SongDuration`, so it is the elapsed fraction of the song.
        // With 22 s, the second shot comes at about 7.5 s and the third at about 15.4 s.
        DOTween.To(() => songTimer, x => songTimer = x, 1, SongDuration).SetUpdate(true).SetEase(Ease.Linear).OnComplete(StopSequence).OnUpdate(CheckCamera);
        // A separate timer that only fires `LastNote`.
        DOTween.To(() => songNoteTimer, x => songNoteTimer = x, 1, SongLastNote).SetUpdate(true).SetEase(Ease.Linear).OnComplete(LastNote);
        MultiAudioManager.PlayAudioObject(Song, transform.position).IgnoreListenerPause = true;
    }

    /// <summary>
    /// Once set, these flags stay set, so each camera cut happens once.
    /// </summary>
    bool changeCamera;
    bool changeCamera2;

    void CheckCamera()
    {
        if(!changeCamera)
        {
            if(songTimer>0.34f)
            {
                changeCamera = true;
                var player = MasterManager.Scene.Player;

                player.GameCamera.transform.position = PlayingCameraPosition2.position;
                player.GameCamera.transform.rotation = PlayingCameraPosition2.rotation;
                player.GameCamera.CameraComponent.fieldOfView = 55;
            }
        }

        // This is checked in the same call as the first cut, so a jump past 0.7 applies both cuts
        // in one update, and the third shot wins.
        if (!changeCamera2)
        {
            if (songTimer > 0.7f)
            {
                changeCamera2 = true;
                var player = MasterManager.Scene.Player;

                player.GameCamera.transform.position = PlayingCameraPosition3.position;
                player.GameCamera.transform.rotation = PlayingCameraPosition3.rotation;
                player.GameCamera.CameraComponent.fieldOfView = 55;
            }
        }
    }

    void LastNote()
    {
        PlayerPianoAnim.SetBool("Playing", false);
    }

    void StopSequence ()
    {
        // Fades out over 1 s and then continues in `StopAnimation`.
        MasterManager.Scene.Player.CinematicFade(true, 1, 0, true, StopAnimation);
    }

    void StopAnimation()
    {
        PlayerPianoGO.SetActive(false);
        MasterManager.Scene.GeneralAmbient.PlayFadeIn(0.5f);
        var player = MasterManager.Scene.Player;

        player.CinematicFade(false, 0.5f, 0, false);
        player.ToggleCutsceneBars(false);

        // Counts `songTimer` back down to 0 over 2 s of scaled time (no `SetUpdate`), which works
        // as a delay before `DoEvent`.
        DOTween.To(() => songTimer, x => songTimer = x, 0, 2).SetEase(Ease.OutCirc).OnComplete(DoEvent);
        // Ends the cutscene at once, while the delay tween keeps running.
        player.StopCutscene(false);
    }

    void DoEvent()
    {
        eventHelper.ExecuteEvent();
    }
}
