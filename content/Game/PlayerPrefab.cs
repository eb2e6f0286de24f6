// Content: the player prefab of a layout scene: the character model, the player rig, its cameras, HUD and inventory UI.
using System;
using System.Collections.Generic;
using KinematicCharacterController;
using MireZo;
using RootMotion.FinalIK;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the player rig for a layout scene. The character model and the player's animator
/// controller are built once, on first read, and kept in the static fields below, so every later
/// Build reuses the same pair.
/// </summary>
public static class PlayerPrefab
{
    /// <summary>
    /// Null until Model is first read, then holds the model prefab that EngineLoop.BuildPrefab
    /// returned.
    /// </summary>
    static CharacterModel model;
    /// <summary>
    /// Null until Controller is first read. MakeModel reads Controller, so building the model also
    /// builds the controller if it does not exist yet.
    /// </summary>
    static RuntimeAnimatorController controller;

    /// <summary>Other parts of the game add their pieces to the player here (called after the rig is built, before Fill).</summary>
    public static readonly List<Action<PlayerBehaviour>> Extras = new List<Action<PlayerBehaviour>>();

    /// <summary>The character model prefab (CharacterData.Model).</summary>
    public static CharacterModel Model => model ??= EngineLoop.BuildPrefab(MakeModel);

    /// <summary>The player's animator data; other parts add their states and events to it before a run starts.</summary>
    public static RuntimeAnimatorController Controller => controller ??= MakeController();

    /// <summary>
    /// Runs once, through the Controller getter. It adds the three base states, then lets
    /// PlayerAnimations add the combat states. Later callers such as InventoryUI.Build add their
    /// own states to this same instance.
    /// </summary>
    static RuntimeAnimatorController MakeController()
    {
        var c = new RuntimeAnimatorController { name = "Player Animator" };
        // Idle is marked as the default state, so the animator starts there.
        c.AddState("Idle", 1f, true, 0).isDefault = true;
        c.AddState("Idle Hurt", 1f, true, 0);
        // The 14 passed here is the same value as the intro cinematic's CinematicLength of 14 s,
        // which shows the character getting up.
        c.AddState("Getting Up", 14f, false, 11);
        // The combat states are added after the base states, on the same controller that every
        // player model shares.
        PlayerAnimations.AddCombatStates(c);
        return c;
    }

    /// <summary>
    /// Builds the model object for EngineLoop.BuildPrefab. It puts the animator, the IK and SFX
    /// components and the bone transforms on the CharacterModel fields that the player reads.
    /// </summary>
    static CharacterModel MakeModel()
    {
        var m = Kit.Go("Character Model").AddComponent<CharacterModel>();
        m.Trf = m.transform;
        m.PlayerAnimator = m.gameObject.AddComponent<Animator>();
        // Reading Controller here builds the shared animator controller on first use.
        m.PlayerAnimator.runtimeAnimatorController = Controller;
        m.FullBodyIK = m.gameObject.AddComponent<FullBodyBipedIK>();
        m.LookAtIK = m.gameObject.AddComponent<LookAtIK>();
        m.AimIK = m.gameObject.AddComponent<AimIK>();
        m.MLPASAnimatorSfxController = m.gameObject.AddComponent<MLPASAnimatorSFXController>();
        // The SFX controller and the animation events are pointed back at this model's own
        // animator and model.
        m.MLPASAnimatorSfxController.TargetAnimator = m.PlayerAnimator;
        m.PlayerAnimationsEvents = m.gameObject.AddComponent<PlayerAnimationsEvents>();
        m.PlayerAnimationsEvents.Model = m;
        m.Mesh = Kit.Go("Mesh", m.transform).AddComponent<SkinnedMeshRenderer>();
        m.Hip = Kit.Go("Hip", m.transform).transform;
        // The head hangs under the hip, so it ends up 0.95 + 0.65 = 1.6 above the model origin.
        // That is the same height as the player's head hit point, look-at target and FPS camera
        // position.
        m.Hip.localPosition = new Vector3(0, 0.95f, 0);
        m.HeadTrf = Kit.Go("Head", m.Hip).transform;
        m.HeadTrf.localPosition = new Vector3(0, 0.65f, 0);
        // The aim IK point and the remover bite point are children of the head, so they follow it.
        m.AimIKPoint = Kit.Go("Aim IK Point", m.HeadTrf).transform;
        m.LeftFoot = Kit.Go("Left Foot", m.transform).transform;
        m.RightFoot = Kit.Go("Right Foot", m.transform).transform;
        m.RemoverBitePoint = Kit.Go("Remover Bite Point", m.HeadTrf).transform;
        m.LightShine = Kit.Go("Light Shine", m.transform, false);
        // The array has WeaponModels (8) entries, one hip child for each index, named "Weapon
        // Position 0" to "Weapon Position 7".
        m.WeaponPositions = new Transform[WeaponModels];
        for (int i = 0; i < WeaponModels; i++) m.WeaponPositions[i] = Kit.Go("Weapon Position " + i, m.Hip).transform;
        Kit.Normalize(m);
        return m;
    }

    /// <summary>Weapon positions on the model (at least as many as the player's weapon models).</summary>
    public const int WeaponModels = 8;

    /// <summary>
    /// Builds the player, its cameras, HUD and inventory in the current scene, at the given spawn point.
    /// The player object sits under a root at the spawn point (Start puts it at the root's origin).
    /// </summary>
    public static PlayerBehaviour Build(Vector3 spawn, Quaternion rotation)
    {
        // The root is placed at the spawn point and the player object is its child, so the
        // player's local origin is the spawn point.
        var root = Kit.Go("Player Root");
        root.transform.SetPositionAndRotation(spawn, rotation);
        var go = Kit.Go("Player", root.transform);
        // Layer 8 is the layer that BuildCamera's first-person mask leaves out.
        go.layer = 8;
        go.tag = "Player";
        var p = go.AddComponent<PlayerBehaviour>();
        var capsule = go.AddComponent<CapsuleCollider>();
        // A height of 1.7 centred at 0.85 makes the capsule span 0 to 1.7 above the feet. The
        // motor repeats these same three numbers on its next line, so the two must change
        // together.
        capsule.radius = 0.3f; capsule.height = 1.7f; capsule.center = new Vector3(0, 0.85f, 0);
        var motor = go.AddComponent<KinematicCharacterMotor>();
        motor.Capsule = capsule;
        motor.CapsuleRadius = 0.3f; motor.CapsuleHeight = 1.7f; motor.CapsuleYOffset = 0.85f;
        // 1 << 9 is 512, a mask with only layer 9. The collidable mask adds layer 12: 512 | 4096 =
        // 4608.
        motor.StableGroundLayers = 1 << 9;
        motor.CollidableLayers = (1 << 9) | (1 << 12);
        p.CharacterMotor = motor;

        // These are local offsets from the player's origin: the camera, aim and body hit points at
        // 1.1, the head hit point at 1.6 and the bottoms hit point at 0.3.
        p.CameraTarget = Point("Camera Target", go.transform, 0, 1.1f, 0);
        p.AimingPoint = Point("Aiming Point", go.transform, 0, 1.1f, 0);
        p.HitPointTransform = Point("Hit Point", go.transform, 0, 1.1f, 0);
        p.HeadHitPointTransform = Point("Head Hit Point", go.transform, 0, 1.6f, 0);
        p.BottomsHitPointTransform = Point("Bottoms Hit Point", go.transform, 0, 0.3f, 0);
        // The look and aim targets sit one unit ahead of the player (z = 1). They are passed to
        // PlayerBehaviour by field name through Kit.Set.
        Kit.Set(p, "lookAtTarget", Point("Look At Target", go.transform, 0, 1.6f, 1));
        Kit.Set(p, "aimAtTarget", Point("Aim At Target", go.transform, 0, 1.3f, 1));
        Kit.Set(p, "defaultAimTargetPoint", Point("Default Aim Target", go.transform, 0, 1.3f, 1));
        p.ShadowSphere = Point("Shadow Sphere", go.transform, 0, 0.25f, 0);
        // Both flashlight lights start disabled, through the Light helper below.
        p.FlashlightLights = new[] { Light("Flashlight", go.transform), Light("Flashlight Fill", go.transform) };
        // Step sounds are chosen by the surface tag. "Untagged" covers surfaces that carry no tag.
        p.SurfaceStepSounds = new[]
        {
            new PlayerBehaviour.SurfaceStepSound { tag = "Untagged", audioObject = Sound("Step Concrete") },
            new PlayerBehaviour.SurfaceStepSound { tag = "fsGore", audioObject = Sound("Step Gore") },
        };
        p.MovementSpeed = 3f;
        Kit.Set(p, "runningStaminaDrainTime", 0.5f);
        Kit.Set(p, "runningStaminaCost", 1);

        // BuildCamera reads p.CameraTarget, so it must run after the points above are made.
        var camera = BuildCamera(p, go.transform);
        p.GameCamera = camera;
        // The audio listener sits on the game camera's object, not on the player.
        p.AudioListener = camera.gameObject.AddComponent<MultiAudioListener>();
        // The UI and files cameras are root-level objects. InventoryUI.Build later parents the
        // inspect anchor and the map canvas under UICamera, so it must exist before that call.
        p.UICamera = Kit.Add<Camera>("UI Camera");
        p.FilesCamera = Kit.Add<Camera>("Files Camera");

        // BuildHud creates p.StatusCanvas, which CombatPlayer.Configure needs on the next line.
        BuildHud(p);
        CombatPlayer.Configure(p, p.StatusCanvas.transform);
        p.PlayerInventory = InventoryUI.Build(p);
        // Both intros sit under the player object and call back into p (FadeInStartCinematic,
        // HallIntro).
        p.IntroCinematic = IntroCinematic(p, go.transform);
        p.LazarusIntroGO = LazarusIntro(p, go.transform);

        // The extras run after the rig is complete and before Fill. Whatever they assign is
        // therefore not replaced by a placeholder.
        foreach (var extra in Extras) extra(p);
        // Fill puts hidden placeholders under the player object for every still-empty reference on
        // PlayerBehaviour. With n = 2, each empty object array gets two entries. The four names
        // listed stay empty.
        RunKit.Fill(p, 2, "CharacterModel", "LastHeart", "FirstEnemy", "CombusterData");
        // The placeholders made under the player object for what the HUD shows belong on the HUD.
        var over = Kit.Ui("Overlays", p.GameplayHUD.transform);
        // The children are copied into a list first, because SetParent changes the child list that
        // is being walked. Only children that carry a Graphic, a CanvasGroup or a Canvas move.
        // Passing false keeps their local layout.
        foreach (Transform t in new List<Transform>(Children(p.transform)))
            if (t.GetComponent<Graphic>() != null || t.GetComponent<CanvasGroup>() != null || t.GetComponent<Canvas>() != null)
                t.SetParent(over.transform, false);
        // These are the separate root-level objects that Build creates: the player root, the
        // camera, the HUD, the cinematic canvas (reached through BlackScreen) and the inventory
        // root. Each is normalized on its own.
        Kit.NormalizeAll(root, camera.gameObject, p.GameplayHUD.gameObject, p.BlackScreen.canvas.gameObject, p.PlayerInventory.gameObject);
        return p;
    }

    /// <summary>
    /// Makes an empty child at a local offset and returns its transform.
    /// </summary>
    static Transform Point(string name, Transform parent, float x, float y, float z)
    {
        var t = Kit.Go(name, parent).transform;
        t.localPosition = new Vector3(x, y, z);
        return t;
    }

    /// <summary>
    /// Lights made here always start disabled. Gameplay code turns them on.
    /// </summary>
    static Light Light(string name, Transform parent)
    {
        var l = Kit.Add<Light>(name, parent);
        l.enabled = false;
        return l;
    }

    /// <summary>
    /// Public so that other parts can look up step and effect sounds by asset name.
    /// </summary>
    public static AudioObject Sound(string name) => Kit.Asset<AudioObject>(name);

    /// <summary>
    /// Builds a root-level main camera that follows p.CameraTarget. The FPS camera position is
    /// placed on the player, and the layer masks and smoothing are set by field name.
    /// </summary>
    static CameraController BuildCamera(PlayerBehaviour p, Transform player)
    {
        var go = Kit.Go("Game Camera");
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        var cam = go.AddComponent<CameraController>();
        cam.Target = p.CameraTarget;
        cam.RealTarget = Kit.Go("Camera Real Target", go.transform).transform;
        // The first-person position sits at head height (1.6) and 0.1 ahead, on the player rather
        // than on the camera.
        cam.FPSCameraPOS = Point("FPS Camera Pos", player, 0, 1.6f, 0.1f);
        cam.FlyCameraGO = Kit.Go("Fly Camera", go.transform, false);
        cam.CameraFlashlight = Light("Camera Flashlight", go.transform);
        Kit.Set(cam, "smoothTime", 8f);
        // ~0 selects every layer. The first-person mask is every layer except 8, the layer that
        // Build gives the player object.
        Kit.Set(cam, "gameplayLayerMask", (LayerMask)(~0));
        Kit.Set(cam, "firstPersonLayerMask", (LayerMask)(~(1 << 8)));
        Kit.Set(cam, "puzzleLayerMask", (LayerMask)(~0));
        // CameraComponent is excluded, so Fill does not put a placeholder there.
        RunKit.Fill(cam, 2, "CameraComponent");
        return cam;
    }

    /// <summary>A HUD bar: a HealthbarController with its edge image and a filled image.</summary>
    public static HealthbarController Bar(string name, Transform parent)
    {
        // The edge image comes from RunKit.Img, so it starts disabled. The bar's Fill and Fill
        // Back images are its children.
        var edge = RunKit.Img(name, parent);
        edge.sprite = Sprites.Blank(name + " Edge");
        // The HealthbarController sits on the edge image's object, which is how Build reads the
        // edge back with GetComponent<Image>().
        var bar = edge.gameObject.AddComponent<HealthbarController>();
        bar.Active = true;
        bar.FillImage = Kit.Ui("Fill", edge.transform).AddComponent<Image>();
        bar.FillImage.sprite = Sprites.Blank(name + " Fill");
        // The filled type is what lets the controller show a fraction of the bar.
        bar.FillImage.type = Image.Type.Filled;
        bar.HideWhenNotFilled = false;
        bar.FillBackImage = Kit.Ui("Fill Back", edge.transform).AddComponent<Image>();
        bar.FillBackImage.type = Image.Type.Filled;
        // The back fill starts fully transparent.
        bar.FillBackImage.color = Color.clear;
        // With n = 3, any empty object array on the bar gets three placeholder entries.
        RunKit.Fill(bar, 3);
        return bar;
    }

    /// <summary>
    /// Builds two root-level canvases. The gameplay HUD holds status, coins, indicators and scare
    /// UI; the cinematic canvas holds the fade, the bars and the interaction message. The
    /// UIIndicators fields are wired by name.
    /// </summary>
    static void BuildHud(PlayerBehaviour p)
    {
        // The parent is null, so the HUD is a root-level canvas. Build normalizes it separately.
        var hud = Kit.Ui("Player HUD", null).AddComponent<Canvas>();
        p.GameplayHUD = hud;
        p.StatusCanvas = Kit.Ui("Status", hud.transform).AddComponent<Canvas>();
        p.StatusCanvasGroup = p.StatusCanvas.gameObject.AddComponent<CanvasGroup>();
        // The status group starts fully transparent.
        p.StatusCanvasGroup.alpha = 0f;
        p.CoinsCG = RunKit.Group("Coins", hud.transform);
        p.CoinsQuantityText = Kit.Text("Quantity", p.CoinsCG.transform);

        var indicators = Kit.Ui("Indicators", hud.transform);
        var ui = indicators.AddComponent<UIIndicators>();
        Kit.Set(ui, "player", p);
        Kit.Set(ui, "uiCanvas", hud);
        Kit.Set(ui, "uiCanvasRectTransform", hud.GetComponent<RectTransform>());
        var stamina = Kit.Ui("Stamina", indicators.transform);
        var staminaBar = Bar("Stamina Bar", stamina.transform);
        Kit.Set(ui, "staminaTrf", stamina.transform);
        Kit.Set(ui, "staminaController", staminaBar);
        // The stamina images are the bar's edge image and its fill image.
        Kit.Set(ui, "staminaImages", new[] { staminaBar.GetComponent<Image>(), staminaBar.FillImage });
        ui.InteractableCanvas = Kit.Ui("Interactables", indicators.transform).AddComponent<Canvas>();
        // Twenty icon slots are made up front. Each starts with a clear colour, so none shows
        // until the indicators use it.
        var icons = new UIIndicators.InteractableIndicatorIcon[20];
        for (int i = 0; i < icons.Length; i++)
        {
            var icon = Kit.Ui("Icon " + i, ui.InteractableCanvas.transform).AddComponent<Image>();
            icon.sprite = Sprites.Blank("Interactable Icon");
            icon.color = Color.clear;
            icons[i] = new UIIndicators.InteractableIndicatorIcon { Icon = icon, Transform = icon.transform };
        }
        ui.InteractableIndicatorIcons = icons;
        var button = Kit.Ui("Interact Prompt", ui.InteractableCanvas.transform);
        ui.InteractableIndicatorButtonTrf = button.transform;
        ui.InteractableIndicatorButtonCanvasGroup = button.AddComponent<CanvasGroup>();
        // The interact prompt starts transparent.
        ui.InteractableIndicatorButtonCanvasGroup.alpha = 0f;
        ui.InteractableIndicatorNormal = Kit.Ui("Icon", button.transform).AddComponent<Image>();
        ui.InteractableIndicatorNormal.color = Color.clear;
        ui.InteractableIndicatorHidden = Kit.Ui("Hidden Icon", button.transform).AddComponent<Image>();
        ui.InteractableIndicatorHidden.sprite = Sprites.Blank("Hidden Interaction");
        ui.InteractableIndicatorHidden.color = Color.clear;
        // Fills whatever UIIndicators still has empty, with two entries for each empty array.
        RunKit.Fill(ui, 2);
        p.UIIndicators = ui;

        var scare = Kit.Ui("Scare Event", hud.transform);
        p.ScareEvent = scare.AddComponent<ScareEventSystem>();
        p.ScareEvent.Group = scare.AddComponent<CanvasGroup>();
        // The scare event's group starts transparent.
        p.ScareEvent.Group.alpha = 0f;
        RunKit.Fill(p.ScareEvent);

        // Cutscenes switch the gameplay HUD off: the fade, the cinematic bars and the dialog panel sit on a canvas of their own above it.
        var cinematic = Kit.Ui("Cinematic HUD", null).AddComponent<Canvas>();
        // A sorting order of 10 draws this canvas above the HUD canvas, which keeps the default
        // order.
        cinematic.sortingOrder = 10;
        p.BlackScreen = Kit.Ui("Black Screen", cinematic.transform).AddComponent<Image>();
        p.BlackScreen.sprite = Sprites.Blank("Black Screen");
        // The black screen starts opaque black, so the scene opens covered.
        p.BlackScreen.color = Color.black;
        p.CinematicTop = RunKit.Img("Cinematic Top", cinematic.transform);
        p.CinematicBottom = RunKit.Img("Cinematic Bottom", cinematic.transform);
        // The crosshair and the dodge meter go on the gameplay HUD, not the cinematic canvas, so
        // they hide with it.
        p.FPSCrosshair = RunKit.Img("FPS Crosshair", hud.transform);
        p.DodgeMeterUsed = RunKit.Img("Dodge Meter Used", hud.transform);
        p.DodgeMeterGlow = RunKit.Group("Dodge Meter Glow", hud.transform);

        var message = RunKit.Group("Interaction Message", cinematic.transform);
        p.InteractionMessageCanvasGroup = message;
        p.InteractionMessage = Kit.Text("Text", message.transform);
        p.InteractionMessageTypewriterEffect = p.InteractionMessage.gameObject.AddComponent<TypewriterEffect>();
        // The typewriter effect is pointed at the same text it animates.
        p.InteractionMessageTypewriterEffect.textMesh = p.InteractionMessage;
        p.InteractionMessageBG = RunKit.Img("Background", message.transform);
        p.InteractionMessageButton = RunKit.Img("Button", message.transform);
    }

    /// <summary>
    /// Yields the children lazily by index. Build copies them into a list before moving any of
    /// them.
    /// </summary>
    static IEnumerable<Transform> Children(Transform t)
    {
        for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i);
    }

    /// <summary>
    /// The Lazarus intro of a full start: an animation whose event, 1 s in, starts the first of its five dialogs; the
    /// last dialog goes on to the hall intro. Quick start hides it (RunIntro).
    /// </summary>
    static GameObject LazarusIntro(PlayerBehaviour p, Transform player)
    {
        // Builds the intro with a fresh UnityEvent for its last dialog, wired to p.HallIntro.
        // MansionScene also adds HallIntro to the skip event, so both ways reach the hall intro.
        var intro = Kit.Go("Lazarus Intro", player).AddComponent<LazarusIntro>();
        intro.OnLastDialogEnds = new UnityEngine.Events.UnityEvent();
        intro.OnLastDialogEnds.AddListener(p.HallIntro);
        var c = new RuntimeAnimatorController { name = "Lazarus Intro" };
        // This single state is the default, so the animation plays as soon as the animator starts.
        // The event fires ShowFirstDialogue on the intro's object.
        c.AddState("Lazarus Intro", 1f, false, 0, new AnimationEvent { time = 1f, functionName = "ShowFirstDialogue" }).isDefault = true;
        intro.gameObject.AddComponent<Animator>().runtimeAnimatorController = c;
        return intro.gameObject;
    }

    /// <summary>
    /// The intro cinematic of a full start: the shot of the character getting up (in real time, 14 s); its last shot
    /// hands control back (FadeInStartCinematic: fade in, default weapon, run timer). A skip ends it before that shot.
    /// </summary>
    static Cinematic IntroCinematic(PlayerBehaviour p, Transform player)
    {
        // Builds the intro cinematic under the player with two camera states. The second state
        // calls FadeInStartCinematic(false) when it starts.
        var c = Kit.Go("Intro Cinematic", player).AddComponent<Cinematic>();
        // The first shot is 2.2 up and 2.5 in front, turned 180° about y to face back at the
        // player, and pitched down 25°.
        var shot = Point("Shot", c.transform, 0, 2.2f, 2.5f);
        shot.localRotation = Quaternion.Euler(25f, 180f, 0f);
        // The end shot is 3 units behind the player at 2.6 up, facing forward, pitched down 30°.
        var end = Point("End Shot", c.transform, 0, 2.6f, -3f);
        end.localRotation = Quaternion.Euler(30f, 0f, 0f);
        var handOver = new UnityEngine.Events.UnityEvent();
        handOver.AddListener(() => p.FadeInStartCinematic(false));
        c.CameraStates = new[]
        {
            new Cinematic.CameraState { Point = shot, FOV = 55f, AnimationDistance = 0.05f, AnimationTime = 0.5f },
            new Cinematic.CameraState { Point = end, StartTime = 0.93f, FOV = 55f, AnimationDistance = 0.05f, AnimationTime = 0.5f, OnStateStart = handOver },
        };
        // Realtime, with a length of 14, the same number the Getting Up state uses.
        c.Realtime = true;
        c.CinematicLength = 14f;
        c.CinematicBars = true;
        Kit.Normalize(c);
        return c;
    }
}
