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

        public static List<Collider> Colliders()
        {
            Rescan();
            var live = new List<Collider>(colliders.Count);
            foreach (var c in colliders) if (c.IsLive) live.Add(c);
            return live;
        }

        static (Collider, Collider) Key(Collider a, Collider b) => a.GetInstanceID() <= b.GetInstanceID() ? (a, b) : (b, a);
        public static void SetIgnore(Collider a, Collider b, bool ignore)
        {
            if (a == null || b == null) return;
            if (ignore) ignored.Add(Key(a, b)); else ignored.Remove(Key(a, b));
        }
        public static bool IsIgnored(Collider a, Collider b) => a != null && b != null && ignored.Contains(Key(a, b));
        public static void SetLayerIgnore(int l1, int l2, bool ignore)
        {
            if (l1 < 0 || l1 > 31 || l2 < 0 || l2 > 31) return;
            layerIgnore[l1, l2] = layerIgnore[l2, l1] = ignore;
        }
        public static bool LayerIgnored(int l1, int l2) => l1 >= 0 && l1 < 32 && l2 >= 0 && l2 < 32 && layerIgnore[l1, l2];

        static bool CanInteract(Collider a, Collider b)
        {
            if (ReferenceEquals(a, b) || a.gameObject == b.gameObject) return false;
            Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            if (ra != null && ReferenceEquals(ra, rb)) return false;
            if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions)) return false;
            if (LayerIgnored(a.gameObject.layer, b.gameObject.layer)) return false;
            return !ignored.Contains(Key(a, b));
        }

        static void FixedStep() => Step(Time.fixedDeltaTime);

        public static void Step(float dt)
        {
            if (dt <= 0f) return;
            Rescan();
            var live = Colliders();
            StepBodies(dt, live);
            Contacts(live);
        }

        static void StepBodies(float dt, List<Collider> live)
        {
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
                if (rb.m_HasMoveTarget) { t.position = rb.m_MoveTarget; rb.m_HasMoveTarget = false; }
                if (rb.m_HasRotTarget) { t.rotation = rb.m_RotTarget; rb.m_HasRotTarget = false; }
                if (rb.m_Sleeping) { rb.m_Force = rb.m_Torque = Vector3.zero; continue; }
                Vector3 v = rb.velocity + (rb.m_Force + (rb.useGravity ? Physics.gravity : Vector3.zero)) * dt;
                v *= Mathf.Clamp01(1f - rb.drag * dt);
                Vector3 w = (rb.angularVelocity + rb.m_Torque * dt) * Mathf.Clamp01(1f - rb.angularDrag * dt);
                if (w.magnitude > rb.maxAngularVelocity) w = w.normalized * rb.maxAngularVelocity;
                var c = rb.constraints;
                if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
                if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
                if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
                if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
                if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
                if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
                rb.m_Force = rb.m_Torque = Vector3.zero;
                t.position += v * dt;
                float wm = w.magnitude;
                if (wm > 1e-6f) t.rotation = Quaternion.AngleAxis(wm * dt * Mathf.Rad2Deg, w / wm) * t.rotation;
                rb.velocity = v; rb.angularVelocity = w; rb.m_PreContact = v;
                Resolve(rb, live);
                if (rb.velocity.sqrMagnitude < rb.sleepThreshold * 0.01f && rb.angularVelocity.sqrMagnitude < rb.sleepThreshold * 0.01f && !rb.useGravity) rb.m_Sleeping = true;
            }
        }

        // Pushes a moving body out of solid colliders and removes the velocity into them.
        static void Resolve(Rigidbody rb, List<Collider> live)
        {
            if (!rb.detectCollisions) return;
            foreach (var own in rb.GetComponentsInChildren<Collider>())
            {
                if (!own.IsLive || own.isTrigger || !ReferenceEquals(own.attachedRigidbody, rb)) continue;
                Bounds box = own.Shape().Aabb();
                foreach (var other in live)
                {
                    if (other.isTrigger || !box.Intersects(other.Shape().Aabb()) || !CanInteract(own, other)) continue;
                    var ob = other.attachedRigidbody;
                    if (ob != null && !ob.isKinematic) continue;
                    if (!PhysMath.Penetration(own.Shape(), other.Shape(), out Vector3 n, out float d)) continue;
                    rb.transform.position += n * d;
                    float vn = Vector3.Dot(rb.velocity, n);
                    if (vn < 0f)
                    {
                        Vector3 tangential = rb.velocity - n * vn;
                        rb.velocity = tangential * 0.9f;
                        rb.angularVelocity *= 0.9f;
                    }
                }
            }
        }

        static void Contacts(List<Collider> live)
        {
            var newTriggers = new Dictionary<(Collider, Collider), bool>();
            var newCollisions = new Dictionary<(Collider, Collider), bool>();
            int n = live.Count;
            var shapes = new PhysShape[n]; var boxes = new Bounds[n]; var dyn = new bool[n]; var rbs = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                shapes[i] = live[i].Shape(); boxes[i] = shapes[i].Aabb();
                rbs[i] = live[i].attachedRigidbody; dyn[i] = rbs[i] != null && !rbs[i].isKinematic;
            }
            for (int i = 0; i < n; i++)
            {
                Collider a = live[i];
                if (!a.isTrigger && !dyn[i]) continue;
                Bounds ea = boxes[i]; ea.Expand(0.02f);
                for (int j = 0; j < n; j++)
                {
                    if (i == j || !ea.Intersects(boxes[j])) continue;
                    Collider b = live[j];
                    bool trig = a.isTrigger || b.isTrigger;
                    if (trig && b.isTrigger && !a.isTrigger) continue;
                    if (trig && a.isTrigger && b.isTrigger && j < i) continue;
                    if (!trig && dyn[j] && j < i) continue;
                    if (ReferenceEquals(a, b) || a.gameObject == b.gameObject || (rbs[i] != null && ReferenceEquals(rbs[i], rbs[j]))) continue;
                    if ((rbs[i] != null && !rbs[i].detectCollisions) || (rbs[j] != null && !rbs[j].detectCollisions)) continue;
                    if (LayerIgnored(a.gameObject.layer, b.gameObject.layer)) continue;
                    var key = Key(a, b);
                    if (ignored.Contains(key)) continue;
                    if (trig)
                    {
                        if (PhysMath.Overlap(shapes[i], shapes[j])) newTriggers[key] = true;
                    }
                    else
                    {
                        var sa = shapes[i];
                        if (sa.kind == ShapeKind.Box) sa.half += Vector3.one * 0.01f; else sa.radius += 0.01f;
                        if (PhysMath.Overlap(sa, shapes[j])) newCollisions[key] = true;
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
