// Content: the fear objects as their prefabs held them: scare events and their cinematics, the Hand of Death, the scare UI and
// the player's fear animations, the lights-off fear event, the ghost, cursed containers, the heart fireplace, hanged and dead survivors.
using MireZo;
using RogueMansion;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;

public static class FearPrefabs
{
    static AnimationEvent E(float t, string f, int i = 0) => new AnimationEvent { time = t, functionName = f, intParameter = i };

    static AnimatorStateData State(RuntimeAnimatorController c, string name, float length, int layer, bool loop, params AnimationEvent[] events)
    {
        var s = c.states.Find(x => x.name == name && x.layer == layer);
        if (s != null) return s;
        return c.AddState(name, length, loop, layer, events);
    }

    /// <summary>
    /// The player's fear pieces: the stomp on a heart (the blow lands, then the heart's fade would resume), the caution pose and
    /// the fright of a scare (scripted layer 11), burning a heart with a match (consumables layer 6), the scare event UI on the
    /// HUD and the Hand of Death beside the player.
    /// </summary>
    public static void Player(PlayerBehaviour p)
    {
        var c = PlayerPrefab.Controller;
        State(c, "Stomp", 1.2f, PlayerAnimations.Scripted, false, E(0.55f, "DestroyHeart"), E(1.15f, "PlayHeartTimer"));
        State(c, "Caution", 1f, PlayerAnimations.Scripted, true);
        State(c, "Scared", 3f, PlayerAnimations.Scripted, false);
        State(c, "UseMatch", 1.2f, PlayerAnimations.Use, false, E(0.8f, "ConsumableEffectEvent", 5), E(1.1f, "ToggleConsumable", 0));

        if (p.ScareEvent != null) Object.DestroyImmediate(p.ScareEvent.gameObject);
        p.ScareEvent = ScareUI(p.GameplayHUD.transform);
        HandOfDeath(p);
    }

    /// <summary>The quick-time scare UI: a ring whose arrow sweeps toward a lit zone, with the button glyph to press.</summary>
    static ScareEventSystem ScareUI(Transform hud)
    {
        var s = Kit.Ui("Scare Event", hud).AddComponent<ScareEventSystem>();
        s.Group = s.gameObject.AddComponent<CanvasGroup>();
        s.Group.alpha = 0f;
        s.GlyphGroup = RunKit.Group("Glyph Group", s.transform, 1f);
        Image Img(string name, Transform parent)
        {
            var i = Kit.Ui(name, parent).AddComponent<Image>();
            i.sprite = Sprites.Blank("Scare " + name);
            return i;
        }
        s.BarGlowImg = Img("Bar Glow", s.transform);
        s.BarInvalidImg = Img("Bar Invalid", s.transform);
        s.BarFillImg = Img("Bar Fill", s.transform);
        s.BarFillImg.type = Image.Type.Filled;
        s.BarFillImg.fillMethod = Image.FillMethod.Radial360;
        s.BarFillImg.fillAmount = 0.06f;
        s.BarFillRect = s.BarFillImg.rectTransform;
        s.ArrowImg = Img("Arrow", s.transform);
        s.ArrowRect = s.ArrowImg.rectTransform;
        s.TimeText = Kit.Text("Time", s.transform);
        s.Glyph = (InfoGlyph)RunKit.Placeholder(typeof(InfoGlyph), "Glyph", s.GlyphGroup.transform);
        (s.InitAO, s.EndAO, s.ReactAO, s.FailedAO, s.SuccessAO) = (PlayerPrefab.Sound("Scare Init"), PlayerPrefab.Sound("Scare End"),
            PlayerPrefab.Sound("Scare React"), PlayerPrefab.Sound("Scare Failed"), PlayerPrefab.Sound("Scare Success"));
        Kit.Set(s, "fillColor", new Color(1f, 1f, 1f, 1f));
        Kit.Set(s, "fillColorValid", new Color(0.4f, 1f, 0.4f, 1f));
        Kit.Set(s, "fillColorInvalid", new Color(1f, 0.2f, 0.2f, 1f));
        Kit.Set(s, "fillColorGlowInvalid", new Color(1f, 0f, 0f, 0.6f));
        return s;
    }

    /// <summary>
    /// A scare: the figure's animator (idle, the slow intro, then the scare whose event ends it), the cinematic it plays in
    /// (ended by the scare itself, so no timer of its own), the points the player is put on and looks at, and its sounds.
    /// Launched from script (the Hand of Death) or by its room trigger, a box `zone` wide in front of the figure.
    /// </summary>
    public static ScareEvent Scare(string name, Transform parent, Vector3 pos, float yaw, bool fromScript, Vector3 zone = default)
    {
        var go = PuzzlePrefabs.At(name, parent, pos, yaw);
        var s = go.AddComponent<ScareEvent>();
        s.LaunchFromScript = fromScript;
        s.Anim = go.AddComponent<Animator>();
        s.Anim.updateMode = AnimatorUpdateMode.UnscaledTime;
        var c = new RuntimeAnimatorController { name = name + " Animator" };
        c.AddState(name + " Idle", 2f, true, 0).isDefault = true;
        c.AddState(name + " Intro", 12f, false, 0);
        c.AddState(name + " Scare", 3f, false, 0, E(1.5f, "End"));
        s.Anim.runtimeAnimatorController = c;
        go.AddComponent<ScareEventAnimationEvent>();
        s.IdleAnimation = name + " Idle";
        s.Intro = new ScareEvent.State { Animation = name + " Intro", AudioObject = PlayerPrefab.Sound(name + " Intro"), SoundPoint = go.transform, OnStateStart = new UnityEvent() };
        s.Scare = new ScareEvent.State { Animation = name + " Scare", AudioObject = PlayerPrefab.Sound(name + " Scare"), SoundPoint = go.transform, OnStateStart = new UnityEvent() };
        s.LookPoint = PuzzlePrefabs.At("Look Point", go.transform, new Vector3(0f, 1.5f, 0f)).transform;
        s.PlayerPoint = PuzzlePrefabs.At("Player Point", go.transform, new Vector3(0f, 0f, 1.2f), 180f).transform;
        var shot = Kit.Go("Scare Shot", go.transform).transform;
        shot.localPosition = new Vector3(-1.2f, 1.6f, 2.6f);
        shot.rotation = Quaternion.LookRotation(go.transform.TransformPoint(new Vector3(0f, 1.3f, 0.5f)) - shot.position);
        s.Cinematic = PuzzlePrefabs.Cine("Scare Cinematic", go.transform, 0.01f, shot);
        s.Cinematic.CinematicBars = true;
        if (!fromScript)
        {
            var t = Kit.Go("Scare Trigger", go.transform);
            t.transform.localPosition = new Vector3(0f, 0.9f, 1.2f + zone.z / 2f);
            t.AddComponent<BoxCollider>().size = new Vector3(zone.x, 2f, zone.z);
            s.Trigger = t.AddComponent<EventTrigger>();
            s.Trigger.OneTime = false;
        }
        s.OnEnd = new UnityEvent();
        Kit.Normalize(s);
        if (!fromScript)
            FearView.Show(() =>
            {
                if (s == null || !s.gameObject.activeInHierarchy) return null;
                var st = s.Anim.GetCurrentAnimatorStateInfo(0);
                return st.IsName(name + " Intro") ? name + ": a shape stirs in the dark before you"
                    : st.IsName(name + " Scare") ? name + ": it lunges at you, screaming" : null;
            });
        return s;
    }

    /// <summary>
    /// The Hand of Death: kept hidden beside the player's spawn; after fear has stayed at 100 it is brought to the player
    /// (if the spheres around the player are free of walls) and launches its scare, which hides it again when it ends.
    /// </summary>
    static void HandOfDeath(PlayerBehaviour p)
    {
        var s = Scare("Hand of Death", p.transform.parent, Vector3.zero, 0f, true);
        var hand = s.gameObject.AddComponent<HandOfDeathBehaviour>();
        hand.Trf = s.transform;
        hand.ScareEvent = s;
        hand.Rndr = Kit.Go("Hand", s.transform).AddComponent<SkinnedMeshRenderer>();
        hand.Rndr.transform.localPosition = new Vector3(0f, 1f, 0.6f);
        s.PlayerPoint.localPosition = Vector3.zero;
        s.PlayerPoint.localRotation = Quaternion.identity;
        s.LookPoint.localPosition = new Vector3(0f, 1.4f, 0.8f);
        s.OnEnd.AddListener(() => hand.Rndr.enabled = false);
        var space = Kit.Go("Hand Space", p.transform);
        space.layer = 2;
        hand.SphereColliders = new SphereCollider[2];
        for (int i = 0; i < 2; i++)
        {
            var sc = Kit.Go("Space " + i, space.transform).AddComponent<SphereCollider>();
            sc.transform.localPosition = new Vector3(0f, 1.2f, i == 0 ? 0.7f : -0.7f);
            sc.radius = 0.4f;
            sc.isTrigger = true;
            sc.enabled = false;
            hand.SphereColliders[i] = sc;
        }
        FearView.Show(() => hand.Rndr.enabled ? "Hand of Death: a black hand closes on your shoulder" : null);
    }

    /// <summary>The scene's fear events (children of the scene controller): the lights go out while fear is at 25 or more.</summary>
    public static void FearEvents(Transform sceneController)
    {
        var root = Kit.Go("Fear Events", sceneController);
        var lights = Kit.Add<LightsOffFE>("Lights Off", root.transform);
        lights.LightsOffSound = PlayerPrefab.Sound("Lights Off");
        lights.LightsOnSound = PlayerPrefab.Sound("Lights On");
    }

    /// <summary>A ghost seen from afar while fear warps the mansion; it fades when approached and, once looked at, is gone.</summary>
    public static GhostEntity Ghost(string name, Transform parent, Vector3 pos, float yaw)
    {
        var g = PuzzlePrefabs.At(name, parent, pos, yaw).AddComponent<GhostEntity>();
        g.Visuals = new Renderer[] { Kit.Go("Body", g.transform).AddComponent<SkinnedMeshRenderer>() };
        FearView.Show(() => g != null && g.gameObject.activeInHierarchy && (float)Kit.Get(g, "alphaValue") > 0.5f ? name + ": a pale woman watches you from afar" : null);
        return g;
    }

    /// <summary>
    /// A container holding an item (its contents are placed by the room): now and then the mansion curses one of them, which
    /// glows with particles until opened and frightens the one who opens it.
    /// </summary>
    public static FearInteraction CursedContainer(string name, Transform parent, Vector3 pos, float yaw, string dialogKey, ItemObject item)
    {
        var io = PuzzlePrefabs.Interactable(name, parent, pos, yaw, true, dialogKey);
        io.ContainsItem = true;
        var inside = ItemAssets.Place(item, io.transform, new Vector3(0f, 0.8f, 0.2f));
        inside.gameObject.SetActive(false);
        io.OnStopInspection.AddListener(() => { if (inside != null) inside.gameObject.SetActive(true); });
        var f = io.gameObject.AddComponent<FearInteraction>();
        f.interaction = io;
        f.Part = Kit.Go("Fear Particles", io.transform).AddComponent<ParticleSystem>();
        f.FearAO = PlayerPrefab.Sound("Fear Interaction");
        Kit.Normalize(f);
        io.OnInteract.AddListener(f.Interaction);
        io.OnStopInspection.AddListener(f.OnStopInteraction);
        f.FearEffectStart.AddListener(f.PlayGaspSound);
        f.FearEffectStart.AddListener(f.Vibrate);
        return f;
    }

    /// <summary>A fireplace: the jarred hearts the player carries are burnt in it, each lowering fear by 15.</summary>
    public static BurnHeartsInteraction Fireplace(Transform parent, Vector3 pos, float yaw)
    {
        var io = PuzzlePrefabs.Interactable("Fireplace", parent, pos, yaw, false);
        var b = io.gameObject.AddComponent<BurnHeartsInteraction>();
        b.ObjectData = FearAssets.HeartJar;
        b.OnBurn = new UnityEvent();
        var fire = Kit.Go("Burning Hearts", io.transform).AddComponent<ParticleSystem>();
        b.OnBurn.AddListener(() => fire.Play());
        io.OnInteract.AddListener(b.Interact);
        return b;
    }

    static Animator Body(string id, Transform parent, string pose)
    {
        var m = Kit.Go(id, parent, false);
        m.AddComponent<SkinnedMeshRenderer>();
        var a = m.AddComponent<Animator>();
        var c = new RuntimeAnimatorController { name = id + " Animator" };
        c.AddState(pose, 2f, true, 0).isDefault = true;
        a.runtimeAnimatorController = c;
        return a;
    }

    /// <summary>A survivor hanged from the ceiling (one not met alive this run), swaying; shown on room spawn with the given chance.</summary>
    public static HangingMissingOne Hanging(Transform parent, Vector3 pos, float chance, params string[] ids)
    {
        var h = PuzzlePrefabs.At("Hanged Survivor", parent, pos).AddComponent<HangingMissingOne>();
        h.ActivationPercentage = chance;
        h.GO = Kit.Go("Rope", h.transform, false);
        h.NeckRopeTrf = Kit.Go("Neck Rope", h.GO.transform).transform;
        h.Models = new HangingMissingOne.MissingOneModel[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            var a = Body(ids[i], h.GO.transform, "Hanging");
            var head = Kit.Go("Head", a.transform).transform;
            head.localPosition = new Vector3(0f, 1.6f, 0f);
            h.Models[i] = new HangingMissingOne.MissingOneModel { MissingOneID = ids[i], Anim = a, HeadTrf = head };
        }
        h.Rotate = h.GO.AddComponent<DynamicShadowProjector.Sample.Rotate>();
        h.Rotate.enabled = false;
        h.NavObstacle = h.gameObject.AddComponent<NavMeshObstacle>();
        h.NavObstacle.enabled = false;
        h.Col = h.gameObject.AddComponent<CapsuleCollider>();
        h.Col.enabled = false;
        Kit.Normalize(h);
        FearView.Show(() => h != null && h.GO.activeInHierarchy ? "Hanged Survivor: " + ShownModel(h.Models) + " hangs from the ceiling, swaying" : null);
        return h;
    }

    static string ShownModel(HangingMissingOne.MissingOneModel[] models)
    {
        foreach (var m in models) if (m.Anim.gameObject.activeSelf) return m.MissingOneID;
        return "someone";
    }

    /// <summary>A dead survivor (one not met alive this run) lying in its blood; shown when EnableModel is called.</summary>
    public static DeathMissingOne Dead(Transform parent, Vector3 pos, float yaw, params string[] ids)
    {
        var d = PuzzlePrefabs.At("Dead Survivor", parent, pos, yaw).AddComponent<DeathMissingOne>();
        d.Models = new DeathMissingOne.MissingOneModel[ids.Length];
        for (int i = 0; i < ids.Length; i++) d.Models[i] = new DeathMissingOne.MissingOneModel { MissingOneID = ids[i], Anim = Body(ids[i], d.transform, "Death Down") };
        d.BloodGO = new[] { Kit.Go("Blood Pool", d.transform).AddComponent<MeshRenderer>() };
        Kit.Normalize(d);
        FearView.Show(() =>
        {
            if (d == null || !d.gameObject.activeInHierarchy) return null;
            foreach (var m in d.Models) if (m.Anim.gameObject.activeSelf) return "Dead Survivor: " + m.MissingOneID + " lies dead in a pool of blood";
            return null;
        });
        return d;
    }
}
