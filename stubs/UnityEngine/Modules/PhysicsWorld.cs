// Stand-in for the Unity physics scene: collider/body registry, plain body steps, trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        static readonly List<Collider> colliders = new List<Collider>();
        static readonly HashSet<Collider> colliderSet = new HashSet<Collider>(ReferenceEqualityComparer.Instance);
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly HashSet<Rigidbody> bodySet = new HashSet<Rigidbody>(ReferenceEqualityComparer.Instance);
        static int scannedFrame = int.MinValue;
        static bool hooked;

        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static readonly bool[,] layerIgnore = new bool[32, 32];

        static Dictionary<(Collider, Collider), bool> triggerPairs = new Dictionary<(Collider, Collider), bool>();
        static Dictionary<(Collider, Collider), bool> collisionPairs = new Dictionary<(Collider, Collider), bool>();

        [RuntimeInitializeOnLoadMethod]
        static void Init() => Hook();

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            EngineLoop.PostFixedUpdate += FixedStep;
        }

        public static void Reset()
        {
            ignored.Clear(); Array.Clear(layerIgnore, 0, layerIgnore.Length);
            triggerPairs = new Dictionary<(Collider, Collider), bool>(); collisionPairs = new Dictionary<(Collider, Collider), bool>();
        }

        public static void Register(Collider c) { Hook(); if (colliderSet.Add(c)) colliders.Add(c); }
        public static void Register(Rigidbody r) { Hook(); if (bodySet.Add(r)) bodies.Add(r); }

        static void Rescan()
        {
            int f = Time.frameCount;
            if (f == scannedFrame) return;
            scannedFrame = f;
            for (int i = colliders.Count - 1; i >= 0; i--) if ((Object)colliders[i] == null) { colliderSet.Remove(colliders[i]); colliders.RemoveAt(i); }
            for (int i = bodies.Count - 1; i >= 0; i--) if ((Object)bodies[i] == null) { bodySet.Remove(bodies[i]); bodies.RemoveAt(i); }
        }

        // The registry (destroyed ones pruned once a frame); callers filter live ones.
        public static List<Collider> Colliders() { Rescan(); return colliders; }

        static (Collider, Collider) Key(Collider a, Collider b) => a.GetInstanceID() <= b.GetInstanceID() ? (a, b) : (b, a);
        public static void SetIgnore(Collider a, Collider b, bool ignore)
        {
            if (a == null || b == null) return;
            if (ignore) ignored.Add(Key(a, b)); else ignored.Remove(Key(a, b));
        }
        public static bool IsIgnored(Collider a, Collider b) => a != null && b != null && ignored.Contains(Key(a, b));
        public static bool LayerIgnored(int l1, int l2) => l1 >= 0 && l1 < 32 && l2 >= 0 && l2 < 32 && layerIgnore[l1, l2];

        // One step's view of the live colliders: shape, bounds and body.
        sealed class Entry { public Collider c; public PhysShape s; public Bounds box; public Rigidbody rb; public bool rbKnown; }

        static Rigidbody BodyOf(Entry e)
        {
            if (!e.rbKnown) { e.rb = e.c.attachedRigidbody; e.rbKnown = true; }
            return e.rb;
        }

        static bool CanInteract(Entry a, Entry b)
        {
            if (ReferenceEquals(a.c, b.c) || a.c.gameObject == b.c.gameObject) return false;
            Rigidbody ra = BodyOf(a), rb = BodyOf(b);
            if (ra != null && ReferenceEquals(ra, rb)) return false;
            if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions)) return false;
            if (LayerIgnored(a.c.gameObject.layer, b.c.gameObject.layer)) return false;
            return !ignored.Contains(Key(a.c, b.c));
        }

        static void FixedStep() => Step(Time.fixedDeltaTime);

        public static void Step(float dt)
        {
            if (dt <= 0f) return;
            Rescan();
            var entries = new List<Entry>();
            var index = new Dictionary<Collider, Entry>(ReferenceEqualityComparer.Instance);
            foreach (var c in colliders)
            {
                var sh = c.Shape();
                if (sh.kind == ShapeKind.None) continue;
                var e = new Entry { c = c, s = sh, box = sh.Aabb() };
                entries.Add(e); index[c] = e;
            }
            var moving = StepBodies(dt, entries, index);
            Contacts(entries, moving);
        }

        static HashSet<Collider> StepBodies(float dt, List<Entry> entries, Dictionary<Collider, Entry> index)
        {
            var moving = new HashSet<Collider>(ReferenceEqualityComparer.Instance);
            foreach (var rb in bodies.ToArray())
            {
                if ((Object)rb == null || rb.gameObject is null || !rb.gameObject.Live || !rb.gameObject.activeInHierarchy) continue;
                Transform t = rb.transform;
                rb.m_PreContact = rb.velocity;
                if (rb.isKinematic)
                {
                    if (rb.m_HasMoveTarget) t.position = rb.m_MoveTarget;
                    if (rb.m_HasRotTarget) t.rotation = rb.m_RotTarget;
                    rb.m_HasMoveTarget = rb.m_HasRotTarget = false;
                    rb.m_Force = rb.m_Torque = Vector3.zero;
                    continue;
                }
                var own = new List<Entry>();
                foreach (var c in rb.GetComponentsInChildren<Collider>())
                    if (index.TryGetValue(c, out var e) && ReferenceEquals(BodyOf(e), rb)) { own.Add(e); moving.Add(c); }
                if (rb.m_HasMoveTarget) { t.position = rb.m_MoveTarget; rb.m_HasMoveTarget = false; }
                if (rb.m_HasRotTarget) { t.rotation = rb.m_RotTarget; rb.m_HasRotTarget = false; }
                if (!rb.m_Sleeping)
                {
                    Vector3 v = rb.velocity + (rb.m_Force + (rb.useGravity ? Physics.gravity : Vector3.zero)) * dt;
                    v *= Mathf.Clamp01(1f - rb.drag * dt);
                    Vector3 w = (rb.angularVelocity + rb.m_Torque * dt) * Mathf.Clamp01(1f - rb.angularDrag * dt);
                    if (w.magnitude > rb.maxAngularVelocity) w = w.normalized * rb.maxAngularVelocity;
                    var k = rb.constraints;
                    if ((k & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
                    if ((k & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
                    if ((k & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
                    if ((k & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
                    if ((k & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
                    if ((k & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
                    t.position += v * dt;
                    float wm = w.magnitude;
                    if (wm > 1e-6f) t.rotation = Quaternion.AngleAxis(wm * dt * Mathf.Rad2Deg, w / wm) * t.rotation;
                    rb.velocity = v; rb.angularVelocity = w; rb.m_PreContact = v;
                    Resolve(rb, own, entries);
                    // Only a body with useGravity off can fall asleep here, and the test compares
                    // squared linear and angular speed to a hundredth of sleepThreshold, unlike
                    // Unity, where any body sleeps once its mass-normalized kinetic energy drops
                    // below sleepThreshold.
                    if (!rb.useGravity && rb.velocity.sqrMagnitude < rb.sleepThreshold * 0.01f && rb.angularVelocity.sqrMagnitude < rb.sleepThreshold * 0.01f) rb.m_Sleeping = true;
                }
                rb.m_Force = rb.m_Torque = Vector3.zero;
                foreach (var e in own) { e.s = e.c.Shape(); e.box = e.s.Aabb(); }
            }
            return moving;
        }

        // Pushes a moving body out of solid colliders (static or kinematic) and removes the velocity into them.
        static void Resolve(Rigidbody rb, List<Entry> own, List<Entry> entries)
        {
            if (!rb.detectCollisions) return;
            foreach (var o in own)
            {
                if (o.c.isTrigger) continue;
                o.s = o.c.Shape(); o.box = o.s.Aabb();
                foreach (var other in entries)
                {
                    if (other.c.isTrigger || !o.box.Intersects(other.box) || !CanInteract(o, other)) continue;
                    var ob = BodyOf(other);
                    // Other non-kinematic bodies are skipped, so two dynamic rigidbodies pass
                    // through each other and only get collision messages, unlike Unity, where they
                    // push each other apart.
                    if (ob != null && !ob.isKinematic) continue;
                    if (!PhysMath.Penetration(o.s, other.s, out Vector3 n, out float d)) continue;
                    rb.transform.position += n * d;
                    o.s = o.c.Shape(); o.box = o.s.Aabb();
                    float vn = Vector3.Dot(rb.velocity, n);
                    if (vn < 0f)
                    {
                        // Contact response takes no physic material into account: the velocity
                        // into the surface is removed, with no bounce, and the rest of the linear
                        // and angular velocity is cut to 90 percent, unlike Unity, which applies
                        // friction and bounciness.
                        rb.velocity = (rb.velocity - n * vn) * 0.9f;
                        rb.angularVelocity *= 0.9f;
                    }
                }
            }
        }

        static void Contacts(List<Entry> live, HashSet<Collider> moving)
        {
            var newTriggers = new Dictionary<(Collider, Collider), bool>();
            var newCollisions = new Dictionary<(Collider, Collider), bool>();
            int n = live.Count;
            for (int i = 0; i < n; i++)
            {
                Entry ea = live[i];
                Collider a = ea.c;
                bool aDyn = moving.Contains(a);
                // A trigger is tested against every nearby collider even when neither side has a
                // Rigidbody, so a static trigger touching a static collider gets trigger messages
                // here; Unity sends trigger messages only when at least one of the two has a
                // Rigidbody.
                if (!a.isTrigger && !aDyn) continue;
                Bounds grown = ea.box; grown.Expand(0.02f);
                for (int j = 0; j < n; j++)
                {
                    if (i == j) continue;
                    Entry eb = live[j];
                    if (!grown.Intersects(eb.box)) continue;
                    Collider b = eb.c;
                    bool trig = a.isTrigger || b.isTrigger;
                    if (trig && b.isTrigger && !a.isTrigger) continue;
                    if (trig && a.isTrigger && b.isTrigger && j < i) continue;
                    if (!trig && moving.Contains(b) && j < i) continue;
                    if (!CanInteract(ea, eb)) continue;
                    var key = Key(a, b);
                    if (trig)
                    {
                        if (PhysMath.Overlap(ea.s, eb.s)) newTriggers[key] = true;
                    }
                    else
                    {
                        var sa = ea.s;
                        if (sa.kind == ShapeKind.Box) sa.half += Vector3.one * 0.01f; else sa.radius += 0.01f;
                        if (PhysMath.Overlap(sa, eb.s)) newCollisions[key] = true;
                    }
                }
            }
            var oldTriggers = triggerPairs; triggerPairs = newTriggers;
            var oldCollisions = collisionPairs; collisionPairs = newCollisions;
            foreach (var k in newTriggers.Keys) SendTrigger(k, oldTriggers.ContainsKey(k) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var k in oldTriggers.Keys)
                if (!newTriggers.ContainsKey(k) && k.Item1.IsLive && k.Item2.IsLive) SendTrigger(k, "OnTriggerExit");
            foreach (var k in newCollisions.Keys) SendCollision(k, oldCollisions.ContainsKey(k) ? "OnCollisionStay" : "OnCollisionEnter");
            foreach (var k in oldCollisions.Keys)
                if (!newCollisions.ContainsKey(k) && k.Item1.IsLive && k.Item2.IsLive) SendCollision(k, "OnCollisionExit");
        }

        static void SendTrigger((Collider, Collider) k, string msg)
        {
            SendPair(k.Item1, msg, k.Item2);
            SendPair(k.Item2, msg, k.Item1);
        }

        static void SendPair(Collider self, string msg, object arg)
        {
            if ((Object)self == null) return;
            GameObject go = self.gameObject;
            Messages.Send(go, msg, arg);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go) Messages.Send(rb.gameObject, msg, arg);
        }

        static void SendCollision((Collider, Collider) k, string msg)
        {
            Collider a = k.Item1, b = k.Item2;
            Vector3 va = a.attachedRigidbody != null ? a.attachedRigidbody.m_PreContact : Vector3.zero;
            Vector3 vb = b.attachedRigidbody != null ? b.attachedRigidbody.m_PreContact : Vector3.zero;
            Vector3 pa = PhysMath.ClosestPoint(a.Shape(), b.bounds.center), pb = PhysMath.ClosestPoint(b.Shape(), pa);
            Vector3 n = (pa - pb).sqrMagnitude > 1e-10f ? (pa - pb).normalized : Vector3.up;
            // Each Collision holds exactly one contact point, taken from closest points near b's
            // bounds center, and both sides get the same point with opposite normals; Unity can
            // report several contact points per collision.
            SendPair(a, msg, new Collision { m_Collider = b, m_RelativeVelocity = va - vb, m_Contacts = new[] { new ContactPoint { m_Point = pb, m_Normal = n, m_This = a, m_Other = b } } });
            SendPair(b, msg, new Collision { m_Collider = a, m_RelativeVelocity = vb - va, m_Contacts = new[] { new ContactPoint { m_Point = pb, m_Normal = -n, m_This = b, m_Other = a } } });
        }
    }

    // Calls engine messages (trigger, collision, animation events) on every MonoBehaviour of a GameObject, any access level.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        public static MethodInfo[] Find(Type t, string name)
        {
            if (cache.TryGetValue((t, name), out var m)) return m;
            var list = new List<MethodInfo>();
            for (Type x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(object); x = x.BaseType)
                foreach (var mi in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) list.Add(mi);
            return cache[(t, name)] = list.ToArray();
        }

        public static void Send(GameObject go, string name, object arg)
        {
            if (go == null) return;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                if ((Object)mb == null) continue;
                var ms = Find(mb.GetType(), name);
                if (ms.Length == 0) continue;
                MethodInfo pick = null;
                foreach (var mi in ms)
                {
                    var ps = mi.GetParameters();
                    if (ps.Length == 1 && (arg == null || ps[0].ParameterType.IsInstanceOfType(arg))) { pick = mi; break; }
                    if (ps.Length == 0 && pick == null) pick = mi;
                }
                if (pick == null) continue;
                Invoke(mb, pick, pick.GetParameters().Length == 1 ? new[] { arg } : null);
            }
        }

        public static void Invoke(object target, MethodInfo mi, object[] args)
        {
            try { mi.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }
}
