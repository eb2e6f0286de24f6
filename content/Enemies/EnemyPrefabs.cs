// Content: the enemy prefabs (Ghoul, Twins, Combuster, Kardo, Remover, Armor boss) with their states, bodies and animator data.
using System;
using System.Collections.Generic;
using MireZo;
using KinematicCharacterController;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Builds each enemy prefab in code inside EngineLoop.BuildPrefab. Body creates the shared root:
/// motor, pathfinding, colliders, reference points, shadow, animator controller and the common
/// states. It returns a Rig, which the enemy's own method then extends. Each enemy method adds its
/// AI component and wires the states into it. It adds attack states through Melee and Simple, and
/// registers clips with timed animation events through Rig.Anim and the event helpers. Finish must
/// be the last step, because it gives blanks to whatever references are still empty and then
/// normalizes every component under the root.
/// </summary>
public static class EnemyPrefabs
{
    /// <summary>
    /// EnemyLayer goes on the root, HitboxLayer on the trigger hitbox and AICollisionLayer on the
    /// inner capsule. All three feed the motor's collision mask in Body.
    /// </summary>
    const int EnemyLayer = 12, HitboxLayer = 23, AICollisionLayer = 27;

    // One enemy under construction: its root, behaviour, animator data and the common states.
    public class Rig
    {
        public GameObject Root;
        public EnemyBehaviour B;
        /// <summary>
        /// Each Rig gets its own controller, so states added through Anim and AddState belong to
        /// one enemy only.
        /// </summary>
        public RuntimeAnimatorController Ctrl = new RuntimeAnimatorController();
        public EnemyIdleState Idle;
        public EnemyWanderState Wander;
        public EnemyChaseState Chase;
        public EnemyFlinchState Flinch;
        public EnemyStunState Stun;
        public EnemyDeathState Death;
        public Transform Model, Aim;
        /// <summary>
        /// Creates an empty child at a local position, under the root unless a parent is given. For
        /// example, T("Target Point", 0, 1.2f, 0) sits 1.2 units above the feet.
        /// </summary>
        public Transform T(string name, float x, float y, float z, Transform parent = null)
        {
            var t = Kit.Go(name, parent ?? Root.transform).transform;
            t.localPosition = new Vector3(x, y, z);
            return t;
        }
        /// <summary>
        /// Passes false where Body's looping Idle and Movement states pass true. The layer is 0 for
        /// the base layer and 1 for the upper body.
        /// </summary>
        public void Anim(string name, float length, int layer, params AnimationEvent[] events) => Ctrl.AddState(name, length, false, layer, events);
    }

    // Animation events: MLPAS custom methods take the int as layer or event index.
    public static AnimationEvent Ev(float t, string fn, int i = 0) => new AnimationEvent { time = t, functionName = fn, intParameter = i };
    public static AnimationEvent Play(float t, int id) => Ev(t, "PlayEvent", id);
    public static AnimationEvent Next(float t, int layer = 0) => Ev(t, "NextState", layer);
    public static AnimationEvent Empty(float t, int layer) => Ev(t, "EmptyState", layer);
    /// <summary>
    /// Packs id, window and sideways flag into a new parameter asset per call, for example "Dodge
    /// 3", and sends it as the event's object parameter.
    /// </summary>
    public static AnimationEvent Dodge(float t, float window, int id, bool sideways = false)
    {
        var p = Kit.Asset<MLPASCustomParametersAsset>("Dodge " + id);
        p.Parameters = new MLPASACustomParameters { IntParameter = id, FloatParameter = window, BoolParameter = sideways, StringParameter = "" };
        return new AnimationEvent { time = t, functionName = "AddDodgeableAttack", objectReferenceParameter = p };
    }

    public static AnimationCurve Curve(params float[] kv)
    {
        var c = new AnimationCurve();
        // Reads the values as time/value pairs, and a trailing odd value is ignored. Curve(0, 1,
        // 0.5f, 0.6f, 1, 0) gives three keys: 1 at time 0, 0.6 at 0.5 and 0 at 1.
        for (int i = 0; i + 1 < kv.Length; i += 2) c.AddKey(kv[i], kv[i + 1]);
        return c;
    }

    /// <summary>
    /// The stun states and melee impulses of every enemy built here get this one curve object.
    /// </summary>
    static readonly AnimationCurve Pulse = Curve(0, 1, 0.5f, 0.6f, 1, 0);

    /// <summary>The body every enemy shares: motor, pathfinding, colliders, points, shadow, animator and the common states.</summary>
    public static Rig Body(string name, int health, float stunLength, params string[] visuals)
    {
        var r = new Rig { Root = Kit.Go(name) };
        var root = r.Root;
        root.layer = EnemyLayer;
        var b = r.B = root.AddComponent<EnemyBehaviour>();
        var capsule = root.AddComponent<CapsuleCollider>();
        var motor = root.AddComponent<KinematicCharacterMotor>();
        motor.Capsule = capsule;
        motor.CapsuleRadius = 0.4f; motor.CapsuleHeight = 1.8f; motor.CapsuleYOffset = 0.9f;
        // Motor and collider share one capsule: radius 0.4, height 1.8, centre 0.9, so the capsule
        // runs from the feet (0.9 − 0.9 = 0) up to 1.8.
        capsule.radius = 0.4f; capsule.height = 1.8f; capsule.center = new Vector3(0, 0.9f, 0);
        // The mask holds layers 0, 8, 9, 12 and 27; the hitbox layer 23 is left out, so motors do
        // not collide with hitbox triggers.
        motor.CollidableLayers = (1 << 0) | (1 << 8) | (1 << 9) | (1 << EnemyLayer) | (1 << AICollisionLayer);
        b.CharacterMotor = motor;

        var pf = Kit.Go("Pathfinding", root.transform);
        // The NavMeshAgent lives on a child next to the Pathfinding component, so the behaviour
        // reaches it through that component.
        pf.AddComponent<NavMeshAgent>();
        Kit.Set(b, "pathfinding", pf.AddComponent<Pathfinding>());

        var animator = root.AddComponent<Animator>();
        animator.runtimeAnimatorController = r.Ctrl;
        r.Ctrl.name = name + " Controller";
        // Layer names are indexed in order, so the layer numbers 0 and 1 passed to Anim mean base
        // and upper body.
        r.Ctrl.layerNames.AddRange(new[] { "Base Layer", "Upper Body" });
        Kit.Set(b, "animator", animator);
        Kit.Set(b, "animatorSFX", root.AddComponent<MLPASAnimatorSFXController>());

        r.Idle = root.AddComponent<EnemyIdleState>();
        r.Wander = root.AddComponent<EnemyWanderState>();
        r.Chase = root.AddComponent<EnemyChaseState>();
        r.Flinch = root.AddComponent<EnemyFlinchState>();
        r.Stun = root.AddComponent<EnemyStunState>();
        r.Stun.StunImpulseCurve = Pulse;
        r.Death = root.AddComponent<EnemyDeathState>();
        Kit.Set(b, "layeredEmptyState", root.AddComponent<EnemyEmptyState>());
        b.EmptyStateAnimationLayer[1] = 1; // the upper-body layer's empty state (the end of a flinch) plays on that layer

        var ai = Kit.Go("AI Collision", root.transform);
        ai.layer = AICollisionLayer; // only the enemies' motors collide with it, so a grab that holds the player on it does not push the player
        var aic = ai.AddComponent<CapsuleCollider>();
        // Slightly smaller than the body capsule (0.35 against 0.4 radius, 1.7 against 1.8
        // height).
        aic.radius = 0.35f; aic.height = 1.7f; aic.center = new Vector3(0, 0.9f, 0);
        Kit.Set(b, "aiCollision", aic);
        // The body's hitbox sits on the chest, where the player's blows and shots aim.
        var hb = Kit.Go("Hitbox", root.transform);
        hb.layer = HitboxLayer;
        hb.transform.localPosition = new Vector3(0, 1f, 0);
        var hbc = hb.AddComponent<CapsuleCollider>();
        // The object sits at y 1 and its centre at −0.1, so the 1.8-tall capsule spans roughly y 0
        // to 1.8.
        hbc.isTrigger = true; hbc.radius = 0.3f; hbc.height = 1.8f; hbc.center = new Vector3(0, -0.1f, 0);
        b.Hitboxes = new Collider[] { hbc };

        r.Model = Kit.Go("Model", root.transform).transform;
        var rs = new List<Renderer>();
        // The renderers keep the order of the names, so a later index such as 1 refers to the
        // second name passed in.
        foreach (var v in visuals) rs.Add(Kit.Go(v, r.Model).AddComponent<SkinnedMeshRenderer>());
        Kit.Set(b, "visuals", rs.ToArray());

        Kit.Set(b, "targetPointTrf", r.T("Target Point", 0, 1.2f, 0));
        r.Aim = b.AimingPoint = r.T("Aiming Point", 0, 1.2f, 0.1f);
        // Blood effects spawn at the aiming point, because both use the same transform.
        b.BloodPoint = r.Aim;
        b.CriticalAimingPoint = r.T("Critical Point", 0, 1.55f, 0.1f);
        b.HeartPoint = r.T("Heart Point", 0, 0.5f, 0.3f);
        b.TargetIndicatorPoint = r.T("Target Indicator", 0, 2.1f, 0);

        var sh = Kit.Go("Shadow", root.transform);
        var smc = sh.AddComponent<ShadowMeshController>();
        smc.Shadow = sh.AddComponent<MeshRenderer>();
        smc.EaseCurve = Curve(0, 0, 1, 1);
        Kit.Set(b, "shadow", smc);
        var al = sh.AddComponent<AlignPosition>();
        // With AlignY off, the shadow follows the root only horizontally.
        al.target = root.transform; al.AlignY = false;
        Kit.Set(b, "shadowAlignPosition", al);

        b.Health = health;
        b.StunIntervalTime = 2f;
        b.DeathDissolveDelay = 3f;
        // The default senses are a 110° view and 14 units of sight; the armor boss overrides both.
        Kit.Set(b, "visionAngle", 110f);
        Kit.Set(b, "maxSightDistance", 14f);
        b.WaitForAttackTurn = true;

        // Base layer: idle and movement loop; stun returns to the queued state at its end.
        r.Ctrl.AddState("Idle", 2f, true, 0).isDefault = true;
        r.Ctrl.AddState("Movement", 1f, true, 0);
        // NextState fires 0.02 s before the clip ends, for example at 1.18 for a 1.2 s stun, so
        // the event is not lost at the clip's end.
        r.Anim("Stun", stunLength, 0, Next(stunLength - 0.02f));
        r.Anim("Death", 2.5f, 0);
        // The upper-body layer starts in "None", so it stays empty until a flinch or an attack
        // plays there.
        r.Ctrl.AddState("None", 0.1f, false, 1).isDefault = true;
        return r;
    }

    /// <summary>A melee attack state with its impulse and hit.</summary>
    public static EnemyMeleeAttackState Melee(Rig r, string anim, int animLayer, int damage, float distance, float heading = 0.3f)
    {
        var m = r.Root.AddComponent<EnemyMeleeAttackState>();
        m.AttackAnimationName = anim;
        m.AnimLayer = animLayer;
        m.Damage = damage;
        m.Distance = distance;
        m.Heading = heading;
        // These defaults cover most attacks: a 1-unit hit distance and a force-4 pulse over 0.4 s.
        // The Remover's dash and the boss's stab raise them afterwards.
        m.PlayerHitDistance = 1f;
        m.ImpulseCurve = Pulse;
        m.ImpulseDuration = 0.4f;
        m.ImpulseForce = 4f;
        return m;
    }

    /// <summary>
    /// An EnemyIdleState retyped as General serves as a state that plays a single clip, such as a
    /// taunt, throw, grab, charge or block.
    /// </summary>
    public static EnemyIdleState Simple(Rig r, string stateName, string anim, int layer = 0)
    {
        var s = r.Root.AddComponent<EnemyIdleState>();
        s.type = EnemyState.StateType.General;
        s.stateName = stateName;
        s.animationName = anim;
        s.animationLayer = layer;
        return s;
    }

    static T Part<T>(string name, Transform parent) where T : Component => Kit.Go(name, parent).AddComponent<T>();

    // Sounds, materials and looks left empty get blank placeholders; then what the deserializer fills.
    static void Finish(Rig r)
    {
        // Only the behaviour, melee states and components whose type name ends in "AI" get
        // placeholders. Fields named in the except list stay empty instead of getting a blank
        // object.
        foreach (var c in r.Root.GetComponents<MonoBehaviour>())
            if (c is EnemyBehaviour || c is EnemyMeleeAttackState || c.GetType().Name.EndsWith("AI"))
                Kit.Blanks(c, "FirstEnemyCinematic", "Flare", "behaviour");
        // Normalizing after Blanks also covers the components on the placeholder children it just
        // created.
        Kit.NormalizeAll(r.Root);
    }

    // ---- Ghoul: the first enemy; single or double swing, taunt that primes a double attack ----
    public static GameObject Ghoul() => EngineLoop.BuildPrefab(() =>
    {
        var r = Body("Ghoul", 100, 1.2f, "Ghoul Body");
        r.B.StunFactor = 15;
        var ai = r.Root.AddComponent<GhoulAI>();
        ai.Behaviour = r.B;
        // The Ghoul's attacks use animation layer 1. The single swing deals 12 and each hit of the
        // double deals 9.
        var normal = Melee(r, "Attack", 1, 12, 2.2f);
        var dbl = Melee(r, "Double Attack", 1, 9, 2.2f);
        var taunt = Simple(r, "Taunt", "Taunt");
        ai.IdleState = r.Idle; ai.WanderState = r.Wander; ai.ChaseState = r.Chase; ai.FlinchState = r.Flinch;
        ai.StunState = r.Stun; ai.DeathState = r.Death; ai.NormalAttackState = normal; ai.DoubleAttackState = dbl; ai.TauntState = taunt;
        r.Anim("Flinch", 0.4f, 1, Empty(0.38f, 1));
        foreach (var layer in new[] { 0, 1 })
        {
            // The swing plays on the upper layer while moving, or on the base layer when standing.
            var end = layer == 0 ? Next(1.08f) : Empty(1.08f, 1);
            // Hit events fire at 0.2, 0.3 and 0.5, and the end event fires at 1.08, just before
            // the 1.1 s clip ends.
            r.Anim("Attack", 1.1f, layer, Dodge(0.05f, 0.45f, 1), Play(0.2f, 1), Play(0.3f, 2), Play(0.5f, 0), end);
            var end2 = layer == 0 ? Next(1.58f) : Empty(1.58f, 1);
            // The second half repeats the first pattern 0.5 s later (0.7, 0.8, 1.0) under its own
            // dodge id 3.
            r.Anim("Double Attack", 1.6f, layer, Dodge(0.05f, 0.45f, 2), Play(0.2f, 1), Play(0.3f, 2), Play(0.5f, 0),
                Dodge(0.6f, 0.4f, 3), Play(0.7f, 1), Play(0.8f, 2), Play(1.0f, 0), end2);
        }
        r.Anim("Taunt", 1.8f, 0, Play(1.6f, 3), Next(1.78f));
        // The cinematic is built before Finish, so its field is already set when the except list
        // keeps it out of Blanks.
        FirstEnemyCinematic(r);
        Finish(r);
        return r.Root;
    });

    // The first enemy's cinematic: the camera looks at it for a moment, then the combat tip shows.
    static void FirstEnemyCinematic(Rig r)
    {
        var c = Part<Cinematic>("First Enemy Cinematic", r.Root.transform);
        c.EndCameraForward = r.T("End Camera Forward", 0, 0, 0, c.transform);
        c.CameraStates = new[] { new Cinematic.CameraState { Point = r.T("Camera Point", 0, 1.5f, 2.2f, c.transform), FOV = 45f, StateTime = 1.5f, AnimationTime = 0.5f, AnimationDistance = 0.05f } };
        // The point stands 2.2 units in front at head height. Turning it 180° makes it face back
        // at the enemy, tilted down by 10°.
        c.CameraStates[0].Point.localRotation = Quaternion.Euler(10f, 180f, 0f);
        c.CinematicLength = 1.5f;
        c.CinematicBars = true;
        c.OnEnd = Kit.Event(r.B.ShowCombatTip);
        r.B.FirstEnemyCinematic = c;
        Kit.NormalizeAll(c.gameObject);
    }

    // ---- Twins: two faces; the taunt turns it around, and the reversed face reaches further ----
    public static GameObject Twins() => EngineLoop.BuildPrefab(() =>
    {
        var r = Body("Twins", 140, 1.2f, "Twins Body", "Twins Second Body");
        var ai = r.Root.AddComponent<TwinsAI>();
        ai.Behaviour = r.B;
        ai.ModelTrf = r.Model;
        ai.NormalHitPoint = r.Aim;
        // Mirrors the aiming point behind the model (z −0.1 against 0.1) for the turned-around
        // face.
        ai.RotatedHitPoint = r.T("Rotated Hit Point", 0, 1.2f, -0.1f);
        ai.Symbol = Part<MeshRenderer>("Fear Symbol", r.Model);
        ai.Symbol.enabled = false;
        var normal = Melee(r, "Attack", 0, 14, 2.2f);
        // The reversed face hits harder (18 against 14) and reaches further (3.0 against 2.2),
        // both on the base layer.
        var reverse = Melee(r, "Reverse Attack", 0, 18, 3.0f);
        ai.IdleState = r.Idle; ai.WanderState = r.Wander; ai.ChaseState = r.Chase; ai.FlinchState = r.Flinch;
        ai.StunState = r.Stun; ai.DeathState = r.Death; ai.NormalAttackState = normal; ai.ReverseAttackState = reverse;
        ai.TauntState = Simple(r, "Taunt", "Taunt");
        r.Anim("Flinch", 0.4f, 1, Empty(0.38f, 1));
        r.Anim("Attack", 1.1f, 0, Dodge(0.05f, 0.45f, 1), Play(0.2f, 1), Play(0.3f, 2), Play(0.5f, 0), Next(1.08f));
        // The reverse attack's dodge is flagged sideways, unlike the Twins' normal attack.
        r.Anim("Reverse Attack", 1.4f, 0, Play(0.05f, 5), Dodge(0.3f, 0.45f, 2, true), Play(0.35f, 6), Play(0.45f, 1), Play(0.55f, 2), Play(0.75f, 0), Next(1.38f));
        r.Anim("Taunt", 1.6f, 0, Play(0.8f, 3), Next(1.58f));
        Finish(r);
        return r.Root;
    });

    // ---- Combuster: runs at the player, charges and explodes ----
    public static GameObject Combuster() => EngineLoop.BuildPrefab(() =>
    {
        // The Combuster has low health (60) and a short 0.8 s stun, with a second visual for the
        // burst.
        var r = Body("Combuster", 60, 0.8f, "Combuster Body", "Combuster Burst");
        r.B.StunFactor = 20;
        var ai = r.Root.AddComponent<CombusterAI>();
        ai.Behaviour = r.B;
        ai.IdleState = r.Idle; ai.WanderState = r.Wander; ai.ChaseState = r.Chase; ai.FlinchState = r.Flinch;
        ai.StunState = r.Stun; ai.DeathState = r.Death;
        ai.ChargingState = r.Root.AddComponent<CombusterChargingState>();
        // Index 1 is "Combuster Burst", the second visual name, which stays hidden until it is
        // shown.
        r.B.Visuals[1].enabled = false;
        var fx = Kit.Go("Explosion", r.Root.transform).transform;
        ai.ExplosionEffect = fx.gameObject.AddComponent<ParticleSystem>();
        ai.ExplosionAnim = fx.gameObject.AddComponent<Animation>();
        ai.ExplosionAnim.playAutomatically = false;
        ai.AnimComponent = ai.ExplosionAnim;
        ai.ExplosionAnim.clip = new AnimationClip { name = "Combuster Explosion Anim", length = 1f };
        // The fear clip is kept only as a reference; it is not added to the Animation component.
        ai.FearExplosionAnim = new AnimationClip { name = "Combuster Explosion Fear Anim", length = 1f };
        ai.ExplosionRenderer = Part<MeshRenderer>("Explosion Glow", fx);
        ai.ExplosionLight = Part<Light>("Explosion Light", fx);
        ai.ExplosionFearLightColor = new Color(0.8f, 0.1f, 0.6f);
        ai.BloodSplat = Part<MeshRenderer>("Blood Splat", r.Root.transform);
        ai.BloodSplat.enabled = false;
        ai.BreathAS = Part<MultiAudioSource>("Breath", r.Root.transform);
        ai.BreathAS.AudioObject = Kit.Asset<AudioObject>("Combuster Breath");
        var parts = new List<CombusterAI.BodyPart>();
        foreach (var n in new[] { "Head Chunk", "Torso Chunk", "Arm Chunk" })
        {
            var p = Kit.Go(n, r.Model);
            var rb = p.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            var col = p.AddComponent<MeshCollider>();
            col.enabled = false;
            var mesh = p.AddComponent<MeshRenderer>();
            mesh.enabled = false;
            var s = Part<ShadowMeshController>("Shadow", p.transform);
            s.Shadow = s.gameObject.AddComponent<MeshRenderer>();
            s.EaseCurve = Curve(0, 0, 1, 1);
            // Each chunk starts kinematic with its collider and mesh off, and is pushed from its
            // own transform.
            parts.Add(new CombusterAI.BodyPart { rb = rb, mesh = mesh, trf = p.transform, col = col, forceTrf = p.transform, shadow = s });
        }
        ai.bodyParts = parts.ToArray();
        r.Anim("Flinch", 0.4f, 1, Empty(0.38f, 1));
        // The charge glows for a second; its end is the explosion.
        r.Anim("Charge", 1f, 0, Play(0.98f, 0));
        Finish(r);
        return r.Root;
    });

    // ---- Kardo: armoured front, throws spikes from range, strikes up close ----
    public static GameObject Kardo() => EngineLoop.BuildPrefab(() =>
    {
        var r = Body("Kardo", 120, 1.0f, "Kardo Body", "Kardo Shell", "Kardo Spikes");
        r.B.ShowInvulnerableTip = true;
        var ai = r.Root.AddComponent<KardoAI>();
        ai.Behaviour = r.B;
        // The x and y values give a range of 1.2 to 2 seconds between attacks.
        ai.AttackIntervalTime = new Vector2(1.2f, 2f);
        ai.Aiming = r.T("Aiming", 0, 1.2f, 0);
        ai.FrontTarget = r.Aim;
        ai.BackTarget = r.T("Back Target", 0, 1.2f, -0.25f);
        ai.Symbol = Part<MeshRenderer>("Fear Symbol", r.Model);
        ai.Symbol.enabled = false;
        var melee = Melee(r, "Melee Attack", 0, 20, 2.3f);
        // Unlike the other melee states, this one sets IgnoreTackle.
        melee.IgnoreTackle = true;
        ai.IdleState = r.Idle; ai.WanderState = r.Wander; ai.ChaseState = r.Chase; ai.FlinchState = r.Flinch;
        ai.StunState = r.Stun; ai.DeathState = r.Death; ai.MeleeAttackState = melee;
        ai.RangeAttackState = Simple(r, "Range Attack", "Throw Spikes");
        ai.Projectile = KardoSpikes(r, ai);
        r.Anim("Flinch", 0.4f, 1, Empty(0.38f, 1));
        r.Anim("Throw Spikes", 1.3f, 0, Play(0.35f, 5), Play(0.55f, 6), Next(1.28f));
        r.Anim("Melee Attack", 1.6f, 0, Dodge(0.05f, 0.45f, 1), Play(0.3f, 2), Play(0.45f, 7), Play(0.5f, 0), Play(0.7f, 9), Play(1.3f, 4), Play(1.4f, 8), Next(1.58f));
        Finish(r);
        return r.Root;
    });

    static KardoProjectile KardoSpikes(Rig r, KardoAI ai)
    {
        // The origin sits 1.3 up and 0.5 forward, and the projectile starts as its child.
        var origin = r.T("Spikes Origin", 0, 1.3f, 0.5f);
        var go = Kit.Go("Kardo Spikes Projectile", origin);
        var p = go.AddComponent<KardoProjectile>();
        p.Origin = origin;
        p.Behaviour = ai;
        p.Velocity = 12f;
        p.DodgePoint = go.transform;
        p.RB = go.AddComponent<Rigidbody>();
        p.RB.useGravity = false; p.RB.isKinematic = true;
        p.Col = go.AddComponent<SphereCollider>();
        p.Col.radius = 0.25f; p.Col.isTrigger = true;
        p.Spike = go.AddComponent<MeshRenderer>();
        p.Trail = Part<TrailRenderer>("Trail", go.transform);
        p.Lgt = Part<Light>("Light", go.transform);
        p.Anim = go.AddComponent<Animation>();
        p.Anim.playAutomatically = false;
        // The spikes fly for a second and a half; then they drop out.
        p.Anim.clip = new AnimationClip { name = "Kardo_Spikes_Anim", length = 1.5f, events = new[] { Ev(1.5f, "Deactivate") } };
        // KardoProjectile's name does not end in "AI", so Finish would skip it; its blanks are
        // made here. Its normalization still comes from Finish, because it sits under the root.
        Kit.Blanks(p);
        return p;
    }

    // ---- Remover: floats, dashes and grabs the player, then bites ----
    public static GameObject Remover() => EngineLoop.BuildPrefab(() =>
    {
        var r = Body("Remover", 90, 1.0f, "Remover Body");
        var ai = r.Root.AddComponent<RemoverAI>();
        ai.Behaviour = r.B;
        ai.thisTransform = r.Root.transform;
        ai.VisualTrf = r.Model;
        // The model is lowered by one unit under the root.
        r.Model.localPosition = new Vector3(0, -1f, 0);
        // The dash deals no damage and gets a stronger push (7) over a 2.6 reach.
        var dash = Melee(r, "Dash", 0, 0, 2.6f);
        dash.ImpulseForce = 7f;
        ai.IdleState = r.Idle; ai.WanderState = r.Wander; ai.ChaseState = r.Chase; ai.FlinchState = r.Flinch;
        ai.StunState = r.Stun; ai.DeathState = r.Death; ai.DashState = dash;
        ai.TauntState = Simple(r, "Taunt", "Taunt");
        ai.GrabState = Simple(r, "Grab", "Grab");
        r.Anim("Flinch", 0.4f, 1, Empty(0.38f, 1));
        // The dash is announced as dodgeable (id +1000); the grab only lands while it is still live.
        r.Anim("Dash", 1.2f, 0, Dodge(0.05f, 0.6f, 1000), Play(0.15f, 7), Play(0.2f, 2), Play(0.25f, 3), Play(0.5f, 0), Play(0.7f, 6), Next(1.18f));
        r.Anim("Grab", 1.8f, 0, Play(0.5f, 8), Play(0.55f, 4), Play(1.7f, 5));
        r.Anim("Taunt", 1.5f, 0, Next(1.48f));
        Finish(r);
        return r.Root;
    });

    // ---- Armor boss: block and counter, stab, swings, energy slash; explodes on death ----
    public static GameObject ArmorBoss() => EngineLoop.BuildPrefab(() =>
    {
        var r = Body("Armor Boss", 120, 1.4f, "Armor Body", "Armor Helmet");
        var b = r.B;
        // The boss turns off fear enhancement, heart drops, group weakening and waiting for an
        // attack turn, and uses sparks on hit.
        b.Boss = true; b.StunFactor = 5; b.CanBeFearEnhanced = false; b.DropHeart = false; b.NerfEnemyOnGroup = false;
        b.WaitForAttackTurn = false; b.HitFX = EnemyBehaviour.HitEffect.Sparks;
        // A 360° view and 30 units of sight replace Body's 110° and 14.
        Kit.Set(b, "visionAngle", 360f);
        Kit.Set(b, "maxSightDistance", 30f);
        var ai = r.Root.AddComponent<ArmorBossAI>();
        ai.Behaviour = b;
        ai.AttackIntervalTime = new Vector2(2.5f, 4f);
        ai.IdleState = r.Idle; ai.WanderState = r.Wander; ai.ChaseState = r.Chase; ai.FlinchState = r.Flinch;
        ai.StunState = r.Stun; ai.DeathState = r.Death;
        ai.NormalAttackState = Melee(r, "Attack", 0, 12, 2.4f);
        ai.DoubleAttackState = Melee(r, "Double Attack", 0, 8, 2.4f);
        var stab = Melee(r, "Stab", 0, 18, 4.5f);
        // The stab reaches 4.5 units with the strongest impulse here, force 9 over 0.5 s.
        stab.ImpulseForce = 9f; stab.ImpulseDuration = 0.5f;
        ai.StabState = stab;
        ai.EnergySlashState = Melee(r, "Energy Slash", 0, 20, 2.4f);
        ai.ChargingState = Simple(r, "Charging", "Charge Sword");
        // Block plays on the upper-body layer, so it can overlap base-layer movement.
        ai.BlockState = Simple(r, "Block", "Block", 1);
        ai.EnergySlashTrf = r.T("Energy Slash Point", 0, 1.2f, 1f);
        ai.EnergySlashProjectile = EnergySlash(r.Root.transform);
        ai.EnergyChargeParticle = Part<ParticleSystem>("Energy Charge", r.Model);
        // The shadow was stored only in a private field by Body, so it is read back through
        // reflection.
        var shadow = (ShadowMeshController)Kit.Get(b, "shadow");
        ai.Shadow = shadow.Shadow;
        ai.ShadowTrf = shadow.transform;
        // MeshesToDisable is the same array as the behaviour's visuals.
        ai.MeshesToDisable = b.Visuals;
        ai.HeartAnim = Part<Animation>("Heart Glow", r.Model);
        ai.ExplosionGlowAnim = Part<Animation>("Explosion Glow", r.Model);
        ai.HeartAnim.playAutomatically = ai.ExplosionGlowAnim.playAutomatically = false;
        ai.PreExplosionEffect = Part<ParticleSystem>("Pre Explosion", r.Model);
        ai.FinalImpactAnim = Part<Animation>("Final Impact", r.Model);
        ai.FinalImpactAnim.playAutomatically = false;
        var dc = Part<BoxCollider>("Death Collider", r.Root.transform);
        // The box is 1.2 × 1 × 1.2 with its centre at 0.5, so it rests on the ground. It starts
        // disabled on layer 9.
        dc.size = new Vector3(1.2f, 1f, 1.2f); dc.center = new Vector3(0, 0.5f, 0); dc.enabled = false;
        dc.gameObject.layer = 9;
        ai.DeathCollider = dc;
        // The camera rig follows the boss's end point when the death teleports it there.
        var rig = Kit.Go("Death Camera Rig");
        rig.transform.SetParent(r.Root.transform, false);
        ai.FollowPtn = rig.AddComponent<FollowPoint>();
        ai.FollowPtn.PointToFollow = r.Root.transform;
        ai.FollowPtn.SyncRotation = true;
        ai.Cutscene = Part<Cinematic>("Death Cutscene", rig.transform);
        ai.Cutscene.CameraStates = new[]
        {
            new Cinematic.CameraState { Point = r.T("Cutscene Point A", 0, 1.6f, 3f, rig.transform), FOV = 50f, StateTime = 2f, AnimationTime = 0.5f },
            new Cinematic.CameraState { Point = r.T("Cutscene Point B", 1.5f, 1.2f, 2f, rig.transform), FOV = 40f, StartTime = 0.5f, StateTime = 2f, AnimationTime = 0.5f },
        };
        ai.Cutscene.CinematicLength = 4f;
        ai.Cutscene.CinematicBars = true;
        ai.Cutscene.OnEnd = Kit.Event(ai.OnCutsceneEnd);
        Kit.NormalizeAll(rig);
        var parts = new List<ArmorBossAI.BodyPart>();
        foreach (var n in new[] { "Helmet Plate", "Chest Plate", "Shoulder Plate", "Sword" })
        {
            var p = Kit.Go(n, r.Model);
            var rb = p.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            var col = p.AddComponent<MeshCollider>();
            col.enabled = false;
            var mesh = p.AddComponent<MeshRenderer>();
            mesh.enabled = false;
            // Unlike the Combuster's chunks, these plates get no shadow of their own.
            parts.Add(new ArmorBossAI.BodyPart { rb = rb, mesh = mesh, trf = p.transform, col = col, forceTrf = p.transform });
        }
        ai.bodyParts = parts.ToArray();

        // The boss flinches faster, in 0.35 s, and the empty event comes at 0.33.
        r.Anim("Flinch", 0.35f, 1, Empty(0.33f, 1));
        r.Anim("Attack", 1.2f, 0, Dodge(0.05f, 0.5f, 1), Play(0.25f, 1), Play(0.35f, 2), Play(0.6f, 0), Next(1.18f));
        r.Anim("Double Attack", 1.8f, 0, Dodge(0.05f, 0.5f, 2), Play(0.25f, 1), Play(0.35f, 2), Play(0.6f, 0),
            Dodge(0.75f, 0.4f, 3), Play(0.85f, 1), Play(0.95f, 2), Play(1.2f, 0), Next(1.78f));
        r.Anim("Stab", 1.4f, 0, Dodge(0.05f, 0.55f, 4, true), Play(0.4f, 8), Play(0.45f, 1), Play(0.5f, 2), Play(0.65f, 0), Next(1.38f));
        r.Anim("Energy Slash", 1.6f, 0, Play(0.1f, 4), Play(0.7f, 1), Play(0.75f, 0), Play(0.8f, 3), Play(0.85f, 5), Next(1.58f));
        r.Anim("Charge Sword", 1.5f, 0, Play(0.2f, 4), Next(1.48f));
        // Guard up (6) and down (7); a hit taken behind the guard is answered with a stab.
        r.Anim("Block", 2.2f, 1, Play(0.1f, 6), Ev(1.1f, "CounterAttack"), Play(2.0f, 7), Empty(2.18f, 1));
        // Removes Body's 2.5 s Death state, so the 4 s version with its events below is the only
        // Death state.
        r.Ctrl.states.RemoveAll(s => s.name == "Death");
        r.Anim("Death", 4f, 0, Play(1.0f, 9), Play(3.0f, 10));
        Finish(r);
        return r.Root;
    });

    /// <summary>
    /// The energy slash is a kinematic, gravity-free trigger box 1.6 wide, moving at 15 and dealing
    /// 20 damage.
    /// </summary>
    static ArmorBossProjectile EnergySlash(Transform parent)
    {
        var go = Kit.Go("Energy Slash Projectile", parent);
        var p = go.AddComponent<ArmorBossProjectile>();
        p.DodgePoint = go.transform;
        p.RB = go.AddComponent<Rigidbody>();
        p.RB.useGravity = false; p.RB.isKinematic = true;
        var col = go.AddComponent<BoxCollider>();
        col.isTrigger = true; col.size = new Vector3(1.6f, 0.4f, 0.4f);
        p.Col = col;
        p.Velocity = 15f;
        p.Damage = 20;
        p.Anim = go.AddComponent<Animation>();
        p.Anim.playAutomatically = false;
        // The slash fades after flying for two seconds.
        p.Anim.clip = new AnimationClip { name = "Energy Slash Anim", length = 2f, events = new[] { Ev(2f, "Deactivate") } };
        // The slash mesh is a plain child; the projectile keeps no field for it.
        Part<MeshRenderer>("Slash", go.transform);
        // ArmorBossProjectile is not among the types Finish gives blanks to, so its blanks are
        // made here.
        Kit.Blanks(p);
        return p;
    }
}
