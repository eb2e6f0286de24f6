// Content: the puzzle, lock and trap objects as their prefabs held them (stand and cards, safe, gallery, piano, clocks, statue, armor, lockpicking, snap gun, traps).
using System;
using System.Linq;
using MireZo;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the scene objects for puzzles, locks and traps in code. Each factory creates a GameObject
/// tree, sets its component's references, sounds and materials, and wires its UnityEvents to the
/// other parts. Most factories also register with PuzzleView a text description that reads the
/// objects' live transforms, materials or animator values. The helpers at the top (At, Touch,
/// Anchor, Interactable, Cine, Anim, Hide) are reused across the factories.
/// </summary>
public static class PuzzlePrefabs
{
    // ---- helpers ----
    public static GameObject At(string name, Transform parent, Vector3 pos, float yaw = 0f)
    {
        var go = Kit.Go(name, parent);
        go.transform.localPosition = pos;
        // Only yaw is set; x and z rotation stay zero.
        go.transform.localEulerAngles = new Vector3(0f, yaw, 0f);
        return go;
    }

    /// <summary>
    /// Materials here carry only a name. The card description reads these names back, and the wheel
    /// description compares material references.
    /// </summary>
    public static Material Mat(string name) => new Material { name = name };

    static AudioObject Snd(string name) => (AudioObject)Kit.Blank(typeof(AudioObject), name, null);

    static MeshRenderer Rend(string name, Transform parent, Vector3 pos, params Material[] mats)
    {
        var r = At(name, parent, pos).AddComponent<MeshRenderer>();
        r.sharedMaterials = mats;
        return r;
    }

    /// <summary>The collider the player's interaction search finds (Interactable layer).</summary>
    public static BoxCollider Touch(GameObject go, Vector3 size)
    {
        var c = go.AddComponent<BoxCollider>();
        c.size = size;
        // The box is centred at half its height, so it rises from the object's pivot: a y size of
        // 1 gives a centre of 0.5 and a span from 0 to 1.
        c.center = new Vector3(0f, size.y / 2f, 0f);
        // As a trigger it reports overlaps without blocking movement.
        c.isTrigger = true;
        go.layer = 10;
        return c;
    }

    /// <summary>A camera point in front of the object (its local +z side), looking at it.</summary>
    public static Transform Anchor(string name, Transform obj, float distance = 0.6f, float height = 0.8f)
    {
        var a = Kit.Go(name, obj).transform;
        // The point sits 0.2 above the height it looks at. With the defaults it is at (0, 1.0,
        // 0.6) looking at (0, 0.8, 0), a slight downward view.
        a.localPosition = new Vector3(0f, height + 0.2f, distance);
        // The direction is computed in world space from the already placed anchor, so it holds for
        // any parent position and yaw.
        a.rotation = Quaternion.LookRotation(obj.TransformPoint(new Vector3(0f, height, 0f)) - a.position);
        return a;
    }

    public static InteractableObject Interactable(string name, Transform parent, Vector3 pos, float yaw = 0f, bool inspect = true, params string[] dialog)
    {
        var go = At(name, parent, pos, yaw);
        // Every interactable gets the same 0.6 by 1 by 0.6 touch box.
        Touch(go, new Vector3(0.6f, 1f, 0.6f));
        var io = go.AddComponent<InteractableObject>();
        io.InspectObject = inspect;
        // Dialog is shown only when at least one dialog key is passed. The camera anchor is
        // created only for inspected objects.
        io.ShowDialog = dialog.Length > 0;
        io.DialogKey = dialog;
        io.StayAfterLastDialog = false;
        if (inspect) io.CameraAnchorPoint = Anchor("Camera Anchor", go.transform);
        // Callers add their OnInteract listeners to the returned object, after Kit.Normalize has
        // run here.
        Kit.Normalize(io);
        return io;
    }

    public static Cinematic Cine(string name, Transform parent, float length, Transform point)
    {
        var c = Kit.Add<Cinematic>(name, parent);
        c.CinematicLength = length;
        c.CameraStates = new[] { new Cinematic.CameraState { Point = point } };
        Kit.Normalize(c);
        return c;
    }

    static Animator Anim(GameObject go, string name, Action<RuntimeAnimatorController> states)
    {
        var a = go.AddComponent<Animator>();
        var rc = (RuntimeAnimatorController)Kit.Blank(typeof(RuntimeAnimatorController), name, null);
        // The callback fills the blank controller with states and transitions before it is
        // assigned to the Animator.
        states(rc);
        a.runtimeAnimatorController = rc;
        return a;
    }

    /// <summary>
    /// Builds one animator condition. The default mode If requires the parameter to be true, and
    /// IfNot requires it to be false.
    /// </summary>
    static AnimatorConditionData If(string p, AnimatorConditionMode m = AnimatorConditionMode.If) => new AnimatorConditionData { parameter = p, mode = m };

    static void Hide(GameObject reward, Transform at, UnityEvent show)
    {
        // A null reward leaves the event untouched.
        if (reward == null) return;
        // Parenting with worldPositionStays false and then zeroing the local position puts the
        // reward exactly on the point. It stays inactive until show fires and the listener
        // re-enables it.
        reward.transform.SetParent(at, false);
        reward.transform.localPosition = Vector3.zero;
        reward.SetActive(false);
        show.AddListener(() => reward.SetActive(true));
    }

    // ---- the card wheel stand and its cards (clue: the cards, photographed into the cards file) ----
    public static PuzzleStand CardsStand(Transform room, Vector3 cardsAt, Vector3 standAt, float yaw, FileObject cardsFile, GameObject reward)
    {
        var cards = Interactable("Cards", room, cardsAt, yaw, true, "Puzzle_CardsInspect");
        // The cards are added to the player's files only when a file is given.
        cards.AddToFiles = cardsFile != null;
        cards.FileData = cardsFile;
        var rnd = cards.gameObject.AddComponent<PuzzleCardsRandomizer>();
        rnd.cardBack = Mat("Card Back");
        // Set(n) makes one material per PuzzleView symbol for card n, named "Card n: " followed by
        // the symbol. The four sets go to wind, leaf, water and fire.
        Material[] Set(int card) => PuzzleView.Symbols.Select(symbol => Mat("Card " + card + ": " + symbol)).ToArray();
        rnd.windCards = Set(1); rnd.leafCards = Set(2); rnd.waterCards = Set(3); rnd.fireCards = Set(4);
        // Four slots lie along x at -0.3, -0.1, 0.1 and 0.3, 0.8 high, each starting with only the
        // card back.
        rnd.Cards = Enumerable.Range(0, 4).Select(i => Rend("Card Slot " + (i + 1), cards.transform, new Vector3(-0.3f + 0.2f * i, 0.8f, 0f), rnd.cardBack)).ToArray();
        Kit.Normalize(rnd);
        cards.OnInteract.AddListener(rnd.SetInspect);
        // A slot with a second material reports that material's name as its dealt card, and a slot
        // with the back alone reads as face down. The photo id is the first page's runtime texture
        // id, or null when there is no file or no page.
        PuzzleView.Add(cards.transform, () => string.Join(", ", rnd.Cards.Select(c => c.sharedMaterials.Length > 1 ? c.sharedMaterials[1].name : "face down")),
            photo: cardsFile != null && cardsFile.Pages.Length > 0 ? cardsFile.Pages[0].RuntimeTextureID : null);

        var go = At("Card Stand", room, standAt, yaw);
        Touch(go, new Vector3(0.6f, 1f, 0.6f));
        var stand = go.AddComponent<PuzzleStand>();
        stand.PuzzleIdentifier = go.AddComponent<PuzzleIdentifier>();
        stand.cardsFile = cardsFile;
        stand.LookPoint = go.transform;
        stand.CameraAnchorPoint = Anchor("Camera Anchor", go.transform);
        stand.SolvedCameraAnchorPoint = Anchor("Solved Camera Anchor", go.transform, 0.9f);
        stand.WheelMat = Mat("Wheel");
        stand.SelectedWheelMat = Mat("Wheel Selected");
        stand.Wheels = new Transform[4];
        stand.WheelsRenderer = new MeshRenderer[4];
        for (int w = 0; w < 4; w++)
        {
            // Wheels sit at x -0.15, -0.05, 0.05 and 0.15, all at z 0.2078285.
            stand.WheelsRenderer[w] = Rend("Wheel " + (w + 1), go.transform, new Vector3(-0.15f + 0.1f * w, 0.8f, 0.2078285f), stand.WheelMat);
            stand.Wheels[w] = stand.WheelsRenderer[w].transform;
        }
        stand.SecretCompartment = At("Secret Compartment", go.transform, new Vector3(0f, 0.1f, 0f)).transform;
        stand.PickupPoint = At("Pickup Point", stand.SecretCompartment, new Vector3(0f, 0.1f, 0.3f)).transform;
        stand.SecretCompartmentSound = Snd("Stand Compartment"); stand.WheelSound = Snd("Stand Wheel");
        stand.WheelSetSound = Snd("Stand Wheel Set"); stand.WheelsResetSound = Snd("Stand Wheels Reset");
        Kit.Normalize(stand);
        // The reward waits inactive at the pickup point, inside the compartment, until OnSolve
        // fires.
        Hide(reward, stand.PickupPoint, stand.OnSolve);
        // A wheel counts as selected while it wears SelectedWheelMat, and as pushed in once its z
        // drops below 0.19, about 0.018 behind where it was built. The compartment, built at y
        // 0.1, reads as open above 0.29.
        PuzzleView.Add(go.transform, () => string.Join(", ", stand.Wheels.Select((t, w) =>
                "wheel " + (w + 1) + " " + PuzzleView.WheelSymbol(t) + (stand.WheelsRenderer[w].sharedMaterial == stand.SelectedWheelMat ? " (selected)" : "") + (t.localPosition.z < 0.19f ? " (pushed in)" : "")))
            + (stand.SecretCompartment.localPosition.y > 0.29f ? "; the compartment is open" : ""));
        return stand;
    }

    // ---- the safe: a dial turned left/right, the combination in the safe's clue file ----
    public static SafeboxBehaviour Safe(Transform room, Vector3 at, float yaw, FileObject combinationFile, GameObject reward)
    {
        var io = Interactable("Safe", room, at, yaw, true);
        var inputs = io.gameObject.AddComponent<PuzzleInteraction>();
        // The safe logic lives on its own child and is driven by the PuzzleInteraction added to
        // the interactable.
        var safe = Kit.Add<SafeboxBehaviour>("Safebox", io.transform);
        safe.CombinationFile = combinationFile;
        safe.PuzzleInputs = inputs;
        var door = At("Safe Door", io.transform, new Vector3(0.3f, 0.5f, 0.3f));
        var hinge = door.AddComponent<ObjectMover>();
        safe.DialTrf = At("Dial", door.transform, new Vector3(-0.3f, 0.3f, 0.05f)).transform;
        safe.DialTrf.localEulerAngles = new Vector3(90f, 0f, 30f);
        safe.HandleTrf = At("Handle", door.transform, new Vector3(-0.3f, 0.1f, 0.05f)).transform;
        safe.HandleTrf.localEulerAngles = new Vector3(90f, 0f, 0f);
        safe.Cinematic = Cine("Safe Opening", io.transform, 2f, Anchor("Opening Camera", io.transform, 1f));
        // When the opening cinematic starts, the door's hinge turns to -100 degrees on y and the
        // safe plays sound 3.
        safe.Cinematic.OnStart.AddListener(() => hinge.LocalRotationY(-100f));
        safe.Cinematic.OnStart.AddListener(() => safe.PlaySound(3));
        safe.DialMoveSnd = Snd("Safe Dial"); safe.HandleOpenSnd = Snd("Safe Handle Open");
        safe.HandleLockedSnd = Snd("Safe Handle Locked"); safe.DoorOpenSnd = Snd("Safe Door Open");
        inputs.Left = inputs.Right = true;
        inputs.InfoButtons = new[]
        {
            new InputManager.InfoButton("UI_Rotate", InputManager.PlayerAction.HorizontalMovement_LeftStickX),
            new InputManager.InfoButton("UI_Open", InputManager.PlayerAction.Menu_Confirm_A),
            new InputManager.InfoButton("UI_Close", InputManager.PlayerAction.Menu_Back_B),
        };
        Kit.Normalize(inputs);
        // Left input turns the dial with false and right input with true. Confirm, start and stop
        // go straight to the safe's own handlers.
        inputs.OnMoveLeft.AddListener(() => safe.RotateWheel(false));
        inputs.OnMoveRight.AddListener(() => safe.RotateWheel(true));
        inputs.OnConfirm.AddListener(safe.OnConfirm);
        inputs.OnStartPuzzleInteraction.AddListener(safe.OnStartInteraction);
        inputs.OnStopPuzzleInteraction.AddListener(safe.OnStopInteraction);
        // The reward sits on a shelf inside the safe and appears when the opening cinematic ends.
        // At the same moment the interactable is switched off.
        Hide(reward, At("Shelf", io.transform, new Vector3(0f, 0.4f, 0.1f)).transform, safe.Cinematic.OnEnd);
        safe.Cinematic.OnEnd.AddListener(() => io.Active = false);
        // localEulerAngles reports the hinge's -100 as 260, so the check goes through DeltaAngle.
        // DeltaAngle(260, 0) is 100, which is above 45, so the door reads open; at 0 it reads
        // shut.
        PuzzleView.Add(io.transform, () => Mathf.Abs(Mathf.DeltaAngle(door.transform.localEulerAngles.y, 0f)) > 45f ? "the door is open" : "the door is shut; a dial with twelve marks and a handle");
        return safe;
    }

    // ---- the gallery: twelve paintings around a clock; the clock's hands name the two to press ----
    public static PuzzleGallery Gallery(Transform room, Vector3 center, FileObject clockFile, UnityAction onOpen)
    {
        var g = At("Gallery", room, center).AddComponent<PuzzleGallery>();
        g.gameObject.AddComponent<PropPuzzle>();
        g.clockFile = clockFile;
        g.ButtonMat = Mat("Painting Frame");
        g.ButtonReleased = (AudioClip)Kit.Blank(typeof(AudioClip), "Frame Released", null);
        var pressed = Mat("Painting Frame Pressed");
        g.Buttons = new PuzzleGallery.PaintingButton[12];
        for (int i = 0; i < 12; i++)
        {
            // Round the room's middle like the numbers of a clock face (12 to the north), each facing the middle.
            float angle = (i + 1) * 30f;
            // For painting 3 (i = 2) the angle is 90, and rotating (0, 0, 1.4) gives (1.4, 0, 0):
            // 1.4 east of the centre, with yaw 270. Painting 12 lands at 360, straight along +z.
            var pos = Quaternion.Euler(0f, angle, 0f) * new Vector3(0f, 0f, 1.4f);
            var io = Interactable("Painting " + (i + 1), g.transform, pos, angle + 180f, false);
            var frame = Rend("Frame", io.transform, new Vector3(0f, -0.00055835f, 0f), g.ButtonMat);
            var b = new PuzzleGallery.PaintingButton { Interaction = io, Rndr = frame, Mover = frame.gameObject.AddComponent<ObjectMover>(), AS = frame.gameObject.AddComponent<MultiAudioSource>() };
            // The copy is needed because a for loop shares one variable across iterations. Lambdas
            // capturing i directly would all see 12 once the loop ends.
            int index = i;
            // A press switches the painting's interaction off, swaps in the pressed material,
            // sinks the frame by 0.02, and then reports the index (0 to 11) to the gallery, in
            // that order.
            io.OnInteract.AddListener(() => b.Interaction.Active = false);
            io.OnInteract.AddListener(() => b.Rndr.sharedMaterial = pressed);
            io.OnInteract.AddListener(() => b.Mover.LocalMoveY(-0.02f));
            io.OnInteract.AddListener(() => g.ButtonPressed(index));
            g.Buttons[i] = b;
        }
        g.Cinematic = Cine("Gallery Opening", g.transform, 2f, Anchor("Opening Camera", g.transform, 2f, 1.2f));
        // The caller's onOpen action, if any, runs when the opening cinematic starts. The end of
        // the cinematic raises the PropPuzzle solve event.
        if (onOpen != null) g.Cinematic.OnStart.AddListener(onOpen);
        g.Cinematic.OnEnd.AddListener(g.GetComponent<PropPuzzle>().LaunchOnPuzzleSolveEvent);

        // The clock stands 4.5 along x from the centre, turned -90. Its clue file is attached the
        // same way as the cards' file.
        var clockIO = Interactable("Gallery Clock", g.transform, new Vector3(4.5f, 0f, 0f), -90f, true, "Puzzle_GalleryClock");
        clockIO.AddToFiles = clockFile != null;
        clockIO.FileData = clockFile;
        var clock = Kit.Add<GalleryClock>("Clock Face", clockIO.transform);
        clock.transform.localPosition = new Vector3(0f, 1.4f, 0f);
        clock.HoursHand = Kit.Go("Hour Hand", clock.transform).transform;
        clock.MinutesHand = Kit.Go("Minute Hand", clock.transform).transform;
        clock.HoursHand.localEulerAngles = clock.MinutesHand.localEulerAngles = new Vector3(90f, 0f, 0f);
        PuzzleView.Add(clockIO.transform, () => "a clock; the hour hand points at " + PuzzleView.ClockNumber(clock.HoursHand) + ", the minute hand at " + PuzzleView.ClockNumber(clock.MinutesHand),
            photo: clockFile != null && clockFile.Pages.Length > 0 ? clockFile.Pages[0].RuntimeTextureID : null);
        // A painting reads as pressed in once its frame is below -0.01, half the 0.02 a press
        // moves it.
        foreach (var b in g.Buttons) PuzzleView.Add(b.Interaction.transform, () => b.Interaction.name.ToLowerInvariant() + (b.Mover.transform.localPosition.y < -0.01f ? " (pressed in)" : ""), 1.6f);
        return g;
    }

    // ---- the piano: the sheet music placed, a performance, then its event ----
    public static PianoInteraction Piano(Transform room, Vector3 at, float yaw, ItemObject sheet, params UnityAction[] afterPerformance)
    {
        var go = At("Piano", room, at, yaw);
        Touch(go, new Vector3(1.2f, 1f, 0.6f));
        var p = go.AddComponent<PianoInteraction>();
        // The same item serves as both the item the piano requires and its sheet data.
        p.RequiredItem = p.sheetData = sheet;
        p.CameraTransform = Anchor("Inventory Camera", go.transform, 1.2f);
        p.PlayingCameraPosition = Anchor("Playing Camera 1", go.transform, 1.5f, 1f);
        p.PlayingCameraPosition2 = Anchor("Playing Camera 2", go.transform, 0.8f, 1.2f);
        p.PlayingCameraPosition3 = Anchor("Playing Camera 3", go.transform, 2f, 1.4f);
        p.UnlockDoorCameraPosition = Anchor("Unlock Camera", go.transform, 3f, 1.5f);
        p.PlayerPianoIdleAnimName = "Piano Idle";
        p.PlayerPianoAnimName = "Piano Playing";
        p.PlayerPianoGO = At("Player At Piano", go.transform, new Vector3(0f, 0f, 0.5f));
        p.PlayerPianoAnim = Anim(p.PlayerPianoGO, "Player Piano", rc =>
        {
            // Idle is the default state. The bool Playing set to true moves to Playing, and set to
            // false moves back to Idle.
            rc.AddState("Piano Idle", 1f, true).isDefault = true;
            rc.AddState("Piano Playing", 2f, true);
            rc.AddTransition("Piano Idle", "Piano Playing", 0, false, 1f, If("Playing"));
            rc.AddTransition("Piano Playing", "Piano Idle", 0, false, 1f, If("Playing", AnimatorConditionMode.IfNot));
        });
        // The seated player and the sheet on the stand both start hidden. The description reads
        // the sheet object's active state.
        p.PlayerPianoGO.SetActive(false);
        p.SheetGO = At("Sheet Music On Stand", go.transform, new Vector3(0f, 1.1f, 0.1f));
        p.SheetGO.SetActive(false);
        p.Song = Snd("Piano Song");
        p.eventHelper = Kit.Add<EventHelper>("After Performance", go.transform);
        Kit.Normalize(p);
        Kit.Normalize(p.eventHelper);
        // When the helper's event fires, PlayUnlockCinematic is called first, then each
        // afterPerformance action in the order given.
        p.eventHelper.Event.AddListener(p.PlayUnlockCinematic);
        foreach (var a in afterPerformance) p.eventHelper.Event.AddListener(a);
        PuzzleView.Add(go.transform, () => "a piano" + (p.SheetGO.activeSelf ? " with sheet music on its stand" : "; its music stand is empty"), 2.5f);
        return p;
    }

    public static HallClock HallClock(Transform room, Vector3 at, float yaw, Vector3Int time)
    {
        var go = At("Hall Clock", room, at, yaw);
        var c = go.AddComponent<HallClock>();
        c.CustomTime = time;
        var face = At("Face", go.transform, new Vector3(0f, 1.8f, 0f)).transform;
        c.hourHand = Kit.Go("Hour Hand", face).transform;
        c.minuteHand = Kit.Go("Minute Hand", face).transform;
        c.secondhand = Kit.Go("Second Hand", face).transform;
        c.clockSfxChime = Snd("Clock Chime"); c.clockTick = Snd("Clock Tick"); c.clockTack = Snd("Clock Tack");
        // The time is read off the hands' angles and truncated: readings of 7.4 on the hour hand
        // and 5.9 on the minute hand show as 7:05.
        PuzzleView.Add(go.transform, () => "a tall clock showing " + (int)PuzzleView.Dial(c.hourHand, 12f) + ":" + ((int)PuzzleView.Dial(c.minuteHand, 60f)).ToString("00"), 5f);
        return c;
    }

    public static StatueHeadMovement Statue(Transform room, Vector3 at, float yaw)
    {
        var go = At("Statue", room, at, yaw);
        var head = At("Head", go.transform, new Vector3(0f, 1.7f, 0f));
        // The LookAtIK on the head 1.7 up is handed to StatueHeadMovement. The description calls
        // the head turned once the IK weight passes 0.5.
        var ik = head.AddComponent<LookAtIK>();
        var s = go.AddComponent<StatueHeadMovement>();
        s.ForwardTransform = go.transform;
        s.LookAtIK = ik;
        PuzzleView.Add(go.transform, () => ik.solver.IKPositionWeight > 0.5f ? "a statue; its head has turned toward you" : "a statue looking ahead", 4f);
        return s;
    }

    public static ArmorSecretPath ArmorPath(Transform room, Vector3 at, float yaw, Vector3 aside)
    {
        var go = At("Armor Secret Path", room, at, yaw);
        var a = go.AddComponent<ArmorSecretPath>();
        a.ArmorTrf = At("Armor", go.transform, Vector3.zero).transform;
        a.FinalPos = At("Armor Aside", go.transform, aside).transform;
        // The armor starts at the path's origin and counts as moved aside once it is within 0.05
        // of FinalPos.
        PuzzleView.Add(a.ArmorTrf, () => Vector3.Distance(a.ArmorTrf.position, a.FinalPos.position) < 0.05f ? "a suit of armor, moved aside from a passage" : "a suit of armor against the wall", 5f);
        return a;
    }

    // ---- locks: the lockpicking minigame and the snap gun ----
    public static LockpickingLogic Lockpicking(Transform parent)
    {
        var lp = Kit.Add<LockpickingLogic>("Lockpicking", parent);
        lp.Root = Kit.Go("Lock", lp.transform);
        // Layer 0 holds idle (the default), start, which returns to idle, and finish, reached from
        // any state when Finish is set. Layer 1 holds empty (the default) and error, which returns
        // to empty.
        lp.Anim = Anim(lp.Root, "Lockpicking", rc =>
        {
            rc.AddState("Lockpicking_idle", 1f, true).isDefault = true;
            rc.AddState("Lockpicking_start", 0.5f);
            rc.AddState("Lockpicking_finish", 0.4f);
            rc.AddTransition("Lockpicking_start", "Lockpicking_idle", 0, true);
            rc.AddTransition("Any State", "Lockpicking_finish", 0, false, 1f, If("Finish"));
            rc.AddState("Lockpicking_empty", 1f, true, 1).isDefault = true;
            rc.AddState("Lockpicking_error", 0.3f, false, 1);
            rc.AddTransition("Lockpicking_error", "Lockpicking_empty", 1, true);
        });
        var pins = new Transform[5];
        var dividers = new MeshRenderer[5];
        for (int i = 0; i < 5; i++)
        {
            // Five pins are placed 0.1 apart along x. Kit.Set stores each pin, its spring and its
            // divider in the fields named pin1 to pin5, spring1 to spring5 and pin1Divider to
            // pin5Divider.
            pins[i] = At("Pin " + (i + 1), lp.Root.transform, new Vector3(0.1f * i, 0f, 0f)).transform;
            Kit.Set(lp, "pin" + (i + 1), pins[i]);
            Kit.Set(lp, "spring" + (i + 1), At("Spring", pins[i], new Vector3(0f, 0.05f, 0f)).transform);
            dividers[i] = Rend("Divider", pins[i], Vector3.zero, Mat("Pin Divider"));
            // Dividers start disabled, and the description counts a pin as set when its divider
            // renderer is enabled.
            dividers[i].enabled = false;
            Kit.Set(lp, "pin" + (i + 1) + "Divider", dividers[i]);
        }
        lp.UILight = Kit.Add<Light>("Lock Light", lp.Root.transform);
        lp.PuzzleCamera = Kit.Add<Camera>("Lock Camera", lp.Root.transform);
        var canvas = Kit.Ui("Lockpicking Canvas", lp.transform).AddComponent<Canvas>();
        lp.PuzzleTexture = Kit.Ui("Lock View", canvas.transform).AddComponent<RawImage>();
        // The light, camera and view image start switched off, and the lock root is deactivated
        // below.
        lp.UILight.enabled = lp.PuzzleCamera.enabled = lp.PuzzleTexture.enabled = false;
        lp.PushSnd = Snd("Pin Push"); lp.LockResetSnd = Snd("Lock Reset"); lp.StopPinSnd = Snd("Pin Stop"); lp.UnlockPinSnd = Snd("Pin Unlock");
        lp.MoveSnd = Snd("Pick Move"); lp.FinishSnd = Snd("Lock Open"); lp.LockpickStart = Snd("Lockpick Start"); lp.BreakSnd = Snd("Lockpick Break");
        lp.Root.SetActive(false);
        PuzzleView.Add(lp.Root.transform, () =>
        {
            // The pick's pin is the animator float PinIndex, rounded. For example, PinIndex 2.6
            // gives pin 3, and that pin reads as pushed to the top when the float Pin3 is 0.7 or
            // more.
            int at = Mathf.RoundToInt(lp.Anim.GetFloat("PinIndex"));
            var set = Enumerable.Range(0, 5).Where(i => dividers[i].enabled).Select(i => (i + 1).ToString()).ToArray();
            return "a lock with five pins; the pick is under pin " + at + (lp.Anim.GetFloat("Pin" + at) >= 0.7f ? ", pushed to the top" : "")
                + "; pins set: " + (set.Length > 0 ? string.Join(" ", set) : "none");
        }, 0f, () => lp.PuzzleTexture.enabled);
        return lp;
    }

    /// <summary>The snap gun cinematic: its animation fires CheckUnlock (MLPAS custom method) at the lock.</summary>
    public static Cinematic SnapGun(Transform parent)
    {
        var go = Kit.Go("Snap Gun Cinematic", parent);
        var model = Kit.Go("Snap Gun", go.transform);
        var snap = go.AddComponent<SnapGunCinematic>();
        snap.Anim = Anim(model, "Snap Gun", rc =>
        {
            rc.AddState("Empty", 1f, true).isDefault = true;
            // One second into the 1.5 second Snap Gun state, an animation event calls CheckUnlock.
            // The state then returns to Empty.
            rc.AddState("Snap Gun", 1.5f, false, 0, new AnimationEvent { time = 1f, functionName = "CheckUnlock" });
            rc.AddTransition("Snap Gun", "Empty", 0, true);
        });
        model.AddComponent<MLPASAnimatorSFXController>();
        var cam = Kit.Go("Snap Gun Camera", go.transform).transform;
        cam.localPosition = new Vector3(0.3f, 0.2f, 0.6f);
        // The camera sits at (0.3, 0.2, 0.6), and LookRotation of its negated position aims it
        // back at the cinematic's origin.
        cam.localRotation = Quaternion.LookRotation(-cam.localPosition);
        var c = go.AddComponent<Cinematic>();
        c.CinematicLength = 2f;
        c.CameraStates = new[] { new Cinematic.CameraState { Point = cam } };
        Kit.Normalize(c);
        // Starting the cinematic's only camera state starts the snap gun animation.
        c.CameraStates[0].OnStateStart.AddListener(snap.StartAnimation);
        return c;
    }

    // ---- traps ----
    static RogueMansion.EventTrigger HurtZone(Transform parent, Vector3 size)
    {
        var go = Kit.Go("Hurt Trigger", parent);
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        // The hurt box begins 0.1 below the pivot: a height of 1.5 gives a centre of 0.65,
        // spanning -0.1 to 1.4.
        box.center = new Vector3(0f, size.y / 2f - 0.1f, 0f);
        var t = go.AddComponent<RogueMansion.EventTrigger>();
        Kit.Normalize(t);
        return t;
    }

    public static SpikeTrap Spikes(Transform room, Vector3 at)
    {
        var s = At("Spike Trap", room, at).AddComponent<SpikeTrap>();
        s.SpikesTrf = At("Spikes", s.transform, Vector3.zero).transform;
        // The spikes are built at 0 and hide at -0.5. The description treats anything above -0.25,
        // the halfway point, as raised.
        s.SpikesHidePosition = new Vector3(0f, -0.5f, 0f);
        var col = At("Spikes Collider", s.SpikesTrf, Vector3.zero).AddComponent<BoxCollider>();
        col.size = new Vector3(1.5f, 0.5f, 1.5f);
        // The solid spike collider is on layer 9, separate from the hurt trigger's box.
        col.gameObject.layer = 9;
        s.Colliders = new Collider[] { col };
        s.HurtTrigger = HurtZone(s.transform, new Vector3(1.5f, 1.5f, 1.5f));
        s.ShowAO = Snd("Spikes Up"); s.HideAO = Snd("Spikes Down"); s.HitAO = Snd("Spikes Hit");
        Kit.Normalize(s);
        PuzzleView.Add(s.transform, () => s.SpikesTrf.localPosition.y > -0.25f ? "spikes stick up from the floor" : "holes in the floor", 6f);
        return s;
    }

    public static PendulumTrap Pendulum(Transform room, Vector3 at, float yaw, bool swinging = true)
    {
        var p = At("Pendulum Trap", room, at, yaw).AddComponent<PendulumTrap>();
        // The pivot hangs 3 above the trap and the blade 2.5 below the pivot, so the blade is 0.5
        // above the trap's origin.
        p.PendulumTrf = At("Pendulum", p.transform, new Vector3(0f, 3f, 0f)).transform;
        p.SwingTrf = At("Blade", p.PendulumTrf, new Vector3(0f, -2.5f, 0f)).transform;
        p.HurtTrigger = HurtZone(p.transform, new Vector3(3f, 2f, 0.8f));
        p.SwingAO = Snd("Pendulum Swing"); p.HitAO = Snd("Pendulum Hit");
        // Active follows swinging, which defaults to true.
        p.Active = swinging;
        Kit.Normalize(p);
        PuzzleView.Add(p.transform, () => Mathf.Abs(Mathf.DeltaAngle(p.PendulumTrf.localEulerAngles.y, 0f)) < 85f ? "a pendulum blade, sweeping over the floor" : "a pendulum blade, at the end of its swing", 6f);
        return p;
    }

    public static TrapLogic TrapSequence(Transform room, float wait, params TrapEntity[][] steps)
    {
        var t = Kit.Add<TrapLogic>("Trap Logic", room);
        // Each step gets the same wait time. Traps lists each trap once, even when several steps
        // reuse it.
        t.Sequence = steps.Select(s => new TrapLogic.Step { ActivateTraps = s, WaitTime = wait }).ToList();
        t.Traps = steps.SelectMany(s => s).Distinct().ToArray();
        return t;
    }
}
