// Content: the player prefab's combat data: tackle, melee and dodge motion, weapon models, flares, health/fear bars and the game over screen.
using MireZo;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class CombatPlayer
{
    /// <summary>
    /// This stays null until Tackle is first read. After that, every read returns the same
    /// instance.
    /// </summary>
    static WeaponObject tackle;

    /// <summary>The tackle as a weapon: aiming index 850 makes OnHit stun instead of damaging.</summary>
    public static WeaponObject Tackle
    {
        get
        {
            if (tackle != null) return tackle;
            tackle = Kit.Asset<WeaponObject>("Tackle");
            // Here Kit.Normalize runs before the fields are assigned, not after as in the other
            // builders, so the values set below come after it.
            Kit.Normalize(tackle);
            tackle.MeleeWeapon = true;
            tackle.AimingAnimationIndex = 850;
            tackle.AttackSpeed = 60;
            tackle.Durability = 0;
            tackle.ItemNameKey = "Item_Tackle";
            // Both motors run at half strength for 0.15 s.
            tackle.VibrationData = new InputManager.VibrationData { leftMotorLevel = 0.5f, rightMotorLevel = 0.5f, leftMotorDuration = 0.15f, rightMotorDuration = 0.15f };
            return tackle;
        }
    }

    /// <summary>
    /// The curve starts at 1, reaches 0.7 at 60% of the duration and ends at 0. Fall(0.5), for
    /// example, has keys (0, 1), (0.3, 0.7) and (0.5, 0). Each call makes a new curve, so no two
    /// fields share one.
    /// </summary>
    static AnimationCurve Fall(float duration) => new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(duration * 0.6f, 0.7f), new Keyframe(duration, 0f));

    static AttachedFlare flare;

    /// <summary>The flare gun's burning flare (pooled five times by PlayerBehaviour.Init).</summary>
    public static AttachedFlare Flare => flare ??= EngineLoop.BuildPrefab(() =>
    {
        // The flare's hierarchy is Attached Flare > Flare Effect > particles, light and burn
        // sound. The light starts switched off.
        var f = Kit.Go("Attached Flare").AddComponent<AttachedFlare>();
        var e = Kit.Go("Flare Effect", f.transform).AddComponent<FlareEffect>();
        e.FlarePar = Kit.Go("Flare Particles", e.transform).AddComponent<ParticleSystem>();
        e.FlareLight = Kit.Go("Flare Light", e.transform).AddComponent<Light>();
        e.FlareLight.enabled = false;
        e.BurnAS = Kit.Go("Burn Source", e.transform).AddComponent<MultiAudioSource>();
        f.Effect = e;
        Kit.Normalize(f);
        return f;
    });

    /// <summary>
    /// Fills the player prefab's combat fields, as the inspector held them: tackle, melee and dodge motion, weapon
    /// models, flares and the combat sounds; the health and fear bars under the status HUD, and the game over screen.
    /// </summary>
    public static void Configure(PlayerBehaviour p, Transform statusHud)
    {
        // Kit.Set finds each field by its name, so these strings have to keep matching
        // PlayerBehaviour's field names.
        Kit.Set(p, "tackleData", Tackle);
        // Each impulse curve is built with the same length as its paired duration: melee 0.3,
        // heavy melee 0.4, tackle 0.5, dodge 0.45 and front dodge 0.5.
        Kit.Set(p, "meleeImpulseCurve", Fall(0.3f));
        Kit.Set(p, "meleeDurationTime", 0.3f);
        Kit.Set(p, "meleeHeavyImpulseCurve", Fall(0.4f));
        Kit.Set(p, "meleeHeavyDurationTime", 0.4f);
        Kit.Set(p, "meleeDistance", 2f);
        Kit.Set(p, "tackleImpulseCurve", Fall(0.5f));
        Kit.Set(p, "tackleDurationTime", 0.5f);
        Kit.Set(p, "tackleDistance", 5f);
        Kit.Set(p, "dodgeImpulseCurve", Fall(0.45f));
        Kit.Set(p, "dodgeDurationTime", 0.45f);
        Kit.Set(p, "dodgeDistance", 5f);
        Kit.Set(p, "dodgeFrontImpulseCurve", Fall(0.5f));
        Kit.Set(p, "dodgeFrontDurationTime", 0.5f);
        Kit.Set(p, "dodgeFrontDistance", 5f);
        p.SmallHit = new PlayerBehaviour.FlinchMovement { animationCurve = Fall(0.3f), animationDuration = 0.3f, animationName = "Flinch" };
        p.FlareProjectile = Flare;

        var models = Kit.Go("Weapon Models", p.transform).transform;
        // The array length comes from PlayerPrefab.WeaponModels, and model i is named "Weapon
        // Model i".
        p.weaponsModels = new WeaponModel[PlayerPrefab.WeaponModels];
        for (int i = 0; i < p.weaponsModels.Length; i++) p.weaponsModels[i] = WeaponModel(i, models);

        // Each pair is a PlayerBehaviour field name and the name of the AudioObject asset it gets.
        foreach (var (field, name) in new[] { ("dodgeSound", "Dodge"), ("SwitchWeaponSound", "Switch Weapon"), ("WeaponBreakSound", "Weapon Break"), ("GameOverSnd", "Game Over"), ("GOSProgressSnd", "Progress Tick"), ("GOS1ooSnd", "Full Progress") })
            Kit.Set(p, field, Kit.Asset<AudioObject>(name));

        // The dodge meter and the two bars are built only when their fields are empty, so parts
        // that already exist are kept.
        if (p.dodgeMeter == null) DodgeMeter(p, statusHud);
        // The broken-weapon group is added only when a gameplay HUD exists. Without one,
        // BrokenWeaponCG stays empty.
        if (p.BrokenWeaponCG == null && p.GameplayHUD != null)
        {
            p.BrokenWeaponCG = Group("Broken Weapon", p.GameplayHUD.transform);
            p.BrokenWeaponImg = Kit.Ui("Icon", p.BrokenWeaponCG.transform).AddComponent<Image>();
            Kit.LText("Label", p.BrokenWeaponCG.transform, "UI_WeaponBroken");
        }
        // The healthbar gets the back fill, hurt overlays and heartbeat pulse (health true), while
        // the fear bar does not.
        if (p.healthbar == null) p.healthbar = Bar("Healthbar", statusHud, "Health", true);
        if (p.fearBar == null) p.fearBar = Bar("Fear Bar", statusHud, "Fear", false);
        // Unlike the HUD parts above, the game over screen has no guard: each call builds a new
        // root canvas, since the parent passed is null.
        GameOverScreen(p, null);
    }

    /// <summary>The dodge streak beside the bars: three balls fill with the room's dodges, two glows flash.</summary>
    static void DodgeMeter(PlayerBehaviour p, Transform parent)
    {
        // There are three streak balls showing the empty sprite at full alpha and two glows at
        // alpha 0. The local Img places each one under the meter.
        var meter = Kit.Ui("Dodge Meter", parent).transform;
        p.DodgeMeterBall = Sprites.Blank("Dodge Ball");
        p.DodgeMeterEmpty = Sprites.Blank("Dodge Empty");
        Image Img(string n, Sprite s, float alpha)
        {
            var i = Kit.Ui(n, meter).AddComponent<Image>();
            i.sprite = s;
            i.color = new Color(1f, 1f, 1f, alpha);
            return i;
        }
        p.dodgeMeter = new PlayerBehaviour.DodgeMeter
        {
            Streak1 = Img("Streak 1", p.DodgeMeterEmpty, 1f), Streak2 = Img("Streak 2", p.DodgeMeterEmpty, 1f), Streak3 = Img("Streak 3", p.DodgeMeterEmpty, 1f),
            Streak1Glow = Img("Streak 1 Glow", Sprites.Blank("Dodge Glow"), 0f), Streak2Glow = Img("Streak 2 Glow", Sprites.Blank("Dodge Glow"), 0f),
        };
    }

    static WeaponModel WeaponModel(int index, Transform parent)
    {
        // Each model has a Weapon child with a mesh renderer and a muzzle flash under it. Its
        // single "Shoot" event plays that flash's particles.
        var m = Kit.Go("Weapon Model " + index, parent).AddComponent<WeaponModel>();
        m.WeaponGO = Kit.Go("Weapon", m.transform, false);
        m.WeaponGO.AddComponent<MeshRenderer>();
        m.HasMuzzleFlash = true;
        m.MuzzleFlash = Kit.Go("Muzzle Flash", m.WeaponGO.transform).AddComponent<ParticleSystem>();
        var shot = new WeaponModel.WeaponEvent { EventName = "Shoot", Action = new UnityEngine.Events.UnityEvent(), Anim = new WeaponModel.WeaponAnimation() };
        var muzzle = m.MuzzleFlash;
        shot.Action.AddListener(() => muzzle.Play());
        m.Events = new[] { shot };
        return m;
    }

    /// <summary>A HUD bar: the filled image shows the value, the edge follows it; the healthbar also beats and shows the hurt overlays.</summary>
    public static HealthbarController Bar(string name, Transform parent, string sprite, bool health)
    {
        // The images are created back, fill, edge, so in Unity UI sibling order the fill draws
        // over its back and the edge over both. The controller sits on the edge object, and the
        // edge image starts disabled.
        var root = Kit.Ui(name, parent).transform;
        Image Img(string n, string s, float alpha)
        {
            var i = Kit.Ui(n, root).AddComponent<Image>();
            i.sprite = Sprites.Blank(s);
            i.color = new Color(1f, 1f, 1f, alpha);
            return i;
        }
        var back = Img("Fill Back", sprite + " Back", 1f);
        back.type = Image.Type.Filled;
        var fill = Img("Fill", sprite, 1f);
        fill.type = Image.Type.Filled;
        var edge = Img("Edge", sprite + " Edge", 1f);
        edge.enabled = false;
        var h = edge.gameObject.AddComponent<HealthbarController>();
        // Normalization runs before the settings below, so the values assigned afterwards are the
        // ones that stay.
        Kit.Normalize(h);
        h.Active = true;
        h.UseBackFill = health;
        h.FillImage = fill;
        h.FillBackImage = back;
        h.StartEdgePos = new Vector2(-100f, 0f);
        // The edge runs over a 200-unit span, from x -100 to x 100.
        h.EndEdgePos = new Vector2(100f, 0f);
        h.PulseTrf = root;
        h.HitScaleTrf = root;
        h.DamageOverlay = Img("Damage Overlay", "Damage Overlay", 0f);
        h.HurtOverlay = Img("Hurt Overlay", "Hurt Overlay", 0f);
        h.CanBeHurt = health;
        h.doPulseAnimation = health;
        // Both bars get the three heartbeat sounds, but only the healthbar has its pulse animation
        // switched on.
        h.BeatSfxs = new[] { Kit.Asset<AudioObject>("Beat Slow"), Kit.Asset<AudioObject>("Beat Fast"), Kit.Asset<AudioObject>("Beat Faster") };
        return h;
    }

    /// <summary>
    /// Groups start hidden (alpha 0) unless another alpha is passed, as Option does with 1.
    /// </summary>
    static CanvasGroup Group(string name, Transform parent, float alpha = 0f)
    {
        var g = Kit.Ui(name, parent).AddComponent<CanvasGroup>();
        g.alpha = alpha;
        return g;
    }

    /// <summary>A canvas of its own (cutscenes switch the gameplay HUD off): "You are dead", then the run's stats (time, progress, coins earned, coin total) and the restart / exit options.</summary>
    public static void GameOverScreen(PlayerBehaviour p, Transform parent)
    {
        var canvas = Kit.Ui("Game Over Canvas", parent).AddComponent<Canvas>();
        // A sorting order of 50 draws this canvas over canvases with a lower order. The raycaster
        // lets its options receive pointer events.
        canvas.sortingOrder = 50;
        canvas.gameObject.AddComponent<GraphicRaycaster>();
        var root = canvas.transform;

        p.GameOverTextGroup = Group("Game Over Text Group", root);
        p.GameOverText = Kit.Text("Game Over Text", p.GameOverTextGroup.transform);
        p.GameOverTextAnim = p.GameOverText.gameObject.AddComponent<Animator>();

        // The stats panel is hidden twice over at first: it is made through Kit.Ui with false, and
        // its canvas group also starts at alpha 0.
        p.GameOverStatsGO = Kit.Ui("Game Over Stats", root, false);
        p.GOSParentGroup = p.GameOverStatsGO.AddComponent<CanvasGroup>();
        p.GOSParentGroup.alpha = 0f;
        var stats = p.GameOverStatsGO.transform;
        Kit.LText("Title", stats, "UI_GOSTitle");

        p.GOSTimeGroup = Group("Time", stats);
        Kit.LText("Label", p.GOSTimeGroup.transform, "UI_GOSTime");
        p.GOSTimeTxt = Kit.Text("Value", p.GOSTimeGroup.transform);

        p.GOSProgressGroup = Group("Progress", stats);
        Kit.LText("Label", p.GOSProgressGroup.transform, "UI_GOSProgress");
        p.GOSProgressTxt = Kit.Text("Value", p.GOSProgressGroup.transform);
        p.GOSProgressFill = Kit.Ui("Bar", p.GOSProgressGroup.transform).AddComponent<Image>();
        p.GOSProgressFill.sprite = Sprites.Blank("Progress");
        p.GOSProgressFill.type = Image.Type.Filled;
        // The progress bar starts empty (fill amount 0).
        p.GOSProgressFill.fillAmount = 0f;

        p.GOSCoinsEarnedGroup = Group("Coins Earned", stats);
        Kit.LText("Label", p.GOSCoinsEarnedGroup.transform, "UI_GOSCoinsEarned");
        p.GOSCoinsEarnedTxt = Kit.Text("Value", p.GOSCoinsEarnedGroup.transform);

        p.GOSCurrentCoinsGroup = Group("Coins", stats);
        Kit.LText("Label", p.GOSCurrentCoinsGroup.transform, "UI_GOSCoins");
        p.GOSCurrentCoinsText = Kit.Text("Value", p.GOSCurrentCoinsGroup.transform);

        p.GOSBoldFont = Kit.Asset<TMP_FontAsset>("Bold Font");
        p.GOSRegularFont = Kit.Asset<TMP_FontAsset>("Regular Font");
        p.GOSCursorDefaultColor = new Color(1f, 1f, 1f, 0f);
        p.GOSCursorSelectedColor = Color.white;
        // A cursor is invisible by default, solid white when selected, and white at 0.6 alpha as
        // the selected animation colour.
        p.GOSCursorSelectedAnimColor = new Color(1f, 1f, 1f, 0.6f);

        (p.GOSQuickRestartCanvasGroup, p.GOSQuickRestartCursor, p.GOSQuickRestartText) = Option("GOS Quick Restart", stats, "UI_GOSQuickRestart", new Vector3(0f, -200f, 0f));
        (p.GOSExitCanvasGroup, p.GOSExitCursor, p.GOSExitText) = Option("GOS Exit", stats, "UI_GOSExit", new Vector3(0f, -260f, 0f));
        // Hovering passes false for restart and true for exit. Clicking restart calls
        // ChooseGOSOption(false), while clicking exit goes straight to GameOverExit.
        Wire(p.GOSQuickRestartCanvasGroup.gameObject, () => p.SelectGOSOptionMouse(false), () => p.ChooseGOSOption(false));
        Wire(p.GOSExitCanvasGroup.gameObject, () => p.SelectGOSOptionMouse(true), p.GameOverExit);
    }

    /// <summary>
    /// Each option is visible (alpha 1) but starts with interactable and blocksRaycasts off. Until
    /// code turns these on, the pointer passes through the option's graphics and its Button does
    /// not react.
    /// </summary>
    static (CanvasGroup, Image, TextMeshProUGUI) Option(string name, Transform parent, string key, Vector3 pos)
    {
        var g = Group(name, parent, 1f);
        g.interactable = false;
        g.blocksRaycasts = false;
        g.transform.localPosition = pos;
        var cursor = Kit.Ui(name + " Cursor", g.transform).AddComponent<Image>();
        cursor.sprite = Sprites.Blank("Option Cursor");
        cursor.color = new Color(1f, 1f, 1f, 0f);
        var text = Kit.LText("Text", g.transform, key).TextComponent;
        return (g, cursor, text);
    }

    /// <summary>
    /// A transparent Image gives the pointer something to hit. Its Button handles clicks, and a new
    /// EventTrigger handles pointer enter.
    /// </summary>
    static void Wire(GameObject go, UnityEngine.Events.UnityAction hover, UnityEngine.Events.UnityAction click)
    {
        go.AddComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        go.AddComponent<Button>().onClick.AddListener(click);
        var t = go.AddComponent<EventTrigger>();
        var e = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
        e.callback.AddListener(_ => hover());
        t.triggers.Add(e);
    }
}
