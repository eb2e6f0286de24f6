// Stand-in for UnityEngine physics components: colliders as simple shapes, Rigidbody as a plain body, layers and hits.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        // Layer table: Unity's builtin layers plus the numbered layers the game's code uses.
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            names[8] = "Player"; names[9] = "Solid"; names[10] = "Interactable"; names[12] = "Enemy"; names[15] = "Dynamic";
            names[17] = "Obstruction"; names[18] = "Mirror"; names[20] = "Trigger"; names[22] = "Floor"; names[23] = "Hitbox";
            names[26] = "PlayerHurtbox"; names[27] = "Walls";
        }
        public override string ToString() => m_Mask.ToString();
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Transform transform { get { var rb = rigidbody; return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal; internal Collider m_This, m_Other; internal float m_Separation;
        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
        public float separation => m_Separation;
    }

    public class Collision
    {
        internal Collider m_Collider; internal Vector3 m_RelativeVelocity, m_Impulse; internal ContactPoint[] m_Contacts = new ContactPoint[0];
        public Collider collider => m_Collider;
        public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : m_Collider != null ? m_Collider.transform : null;
        public Vector3 relativeVelocity => m_RelativeVelocity;
        public Vector3 impulse => m_Impulse;
    }

    public class ControllerColliderHit
    {
        internal CharacterController m_Controller; internal Collider m_Collider; internal Vector3 m_Point, m_Normal, m_MoveDirection;
        public CharacterController controller => m_Controller;
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
        public Vector3 moveDirection => m_MoveDirection;
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public Collider() { PhysicsWorld.Register(this); }
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => this == null ? null : GetComponentInParent<Rigidbody>();

        [ThreadStatic] static Transform[] chain;

        // One walk up the hierarchy: false when the object is not active in a live scene; else its world pose.
        internal bool World(out Vector3 pos, out Quaternion rot, out Vector3 scale, bool requireLive = true)
        {
            pos = Vector3.zero; rot = Quaternion.identity; scale = Vector3.one;
            var g = gameObject;
            if (g is null || g.m_Destroyed || m_Destroyed) return false;
            if (chain == null) chain = new Transform[32];
            int n = 0;
            for (var t = g.tr; t is not null; t = t.parentT)
            {
                if (!t.go.m_Active) return false;
                if (n == chain.Length) Array.Resize(ref chain, n * 2);
                chain[n++] = t;
            }
            var sd = chain[n - 1].go.sceneData;
            if (requireLive && (sd == null || !sd.live)) return false;
            for (int i = n - 1; i >= 0; i--)
            {
                var t = chain[i];
                pos = pos + rot * Vector3.Scale(scale, t.lp);
                rot = rot * t.lr;
                scale = Vector3.Scale(scale, t.ls);
            }
            return true;
        }

        internal virtual PhysShape Build(Vector3 pos, Quaternion rot, Vector3 scale) => default;
        internal static Vector3 Point(Vector3 pos, Quaternion rot, Vector3 scale, Vector3 local) => pos + rot * Vector3.Scale(scale, local);

        // The world shape, or kind None when the collider is disabled or not live.
        internal PhysShape Shape() => m_Enabled && World(out var p, out var r, out var sc) ? Build(p, r, sc) : default;
        internal PhysShape AnyShape() => gameObject is null ? default : Build(transform.position, transform.rotation, transform.lossyScale);

        internal PhysShape ShapeAt(Vector3 pos, Quaternion rot)
        {
            // The shape as if the transform stood at pos/rot (for ComputePenetration).
            return Build(pos, rot, transform.lossyScale);
        }
        internal bool IsLive => m_Enabled && World(out _, out _, out _);
        internal static float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        public Bounds bounds { get { var sh = m_Enabled && World(out var p, out var r, out var sc, false) ? Build(p, r, sc) : default; return sh.kind == ShapeKind.None ? new Bounds(Vector3.zero, Vector3.zero) : sh.Aabb(); } }
        public Vector3 ClosestPoint(Vector3 position) => PhysMath.ClosestPoint(AnyShape(), position);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!PhysMath.Cast(Shape(), ray.origin, ray.direction, 0f, maxDistance, out float t, out Vector3 n, out Vector3 p)) return false;
            hitInfo = new RaycastHit { m_Collider = this, point = p, normal = n, distance = t };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override PhysShape Build(Vector3 pos, Quaternion rot, Vector3 scale)
            => PhysShape.Box(Point(pos, rot, scale, center), rot, Abs(Vector3.Scale(size, scale)) * 0.5f);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override PhysShape Build(Vector3 pos, Quaternion rot, Vector3 scale)
            => PhysShape.Sphere(Point(pos, rot, scale, center), radius * MaxAbs(scale));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override PhysShape Build(Vector3 pos, Quaternion rot, Vector3 scale) => CapsuleShape(pos, rot, scale, center, radius, height, direction);

        internal static PhysShape CapsuleShape(Vector3 pos, Quaternion rot, Vector3 scale, Vector3 center, float radius, float height, int direction)
        {
            Vector3 s = Abs(scale);
            int d = Mathf.Clamp(direction, 0, 2);
            float axisScale = s[d], radScale = Math.Max(s[(d + 1) % 3], s[(d + 2) % 3]);
            float r = radius * radScale, half = Math.Max(0f, height * axisScale * 0.5f - r);
            Vector3 axis = Vector3.zero; axis[d] = 1f;
            Vector3 w = (rot * axis).normalized, c = Point(pos, rot, scale, center);
            return PhysShape.Capsule(c - w * half, c + w * half, r);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        /// <summary>
        /// The collider is approximated by an oriented box around the mesh bounds, and convex is
        /// ignored. Unity collides against the mesh's triangles, or its convex hull when convex is
        /// set.
        /// </summary>
        internal override PhysShape Build(Vector3 pos, Quaternion rot, Vector3 scale)
        {
            if (sharedMesh == null) return default;
            Bounds b = sharedMesh.bounds;
            return PhysShape.Box(Point(pos, rot, scale, b.center), rot, Abs(Vector3.Scale(b.extents, scale)));
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool detectCollisions { get; set; } = true;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        internal override PhysShape Build(Vector3 pos, Quaternion rot, Vector3 scale) => CapsuleCollider.CapsuleShape(pos, rot, scale, center, radius, height, 1);

        /// <summary>
        /// The transform moves by the full motion, and nothing blocks or slides it. Grounded is set
        /// whenever motion.y is zero or negative. Unity resolves collisions and reports Below only
        /// on real ground contact.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            float dt = Time.deltaTime;
            transform.position += motion;
            velocity = dt > 0f ? motion / dt : Vector3.zero;
            isGrounded = motion.y <= 0f;
            collisionFlags = isGrounded ? CollisionFlags.Below : CollisionFlags.None;
            return collisionFlags;
        }

        /// <summary>
        /// No gravity is applied, and the result is always true with isGrounded forced on. Unity
        /// applies gravity and returns whether the controller is grounded.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            speed.y = 0f;
            Move(speed * Time.deltaTime);
            velocity = speed;
            isGrounded = true;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Rigidbody() { PhysicsWorld.Register(this); }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public float sleepThreshold { get; set; } = 0.005f;
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }
        public RigidbodyInterpolation interpolation { get; set; }
        /// <summary>
        /// Reads and writes the transform directly. In Unity, setting Rigidbody.position moves the
        /// body, and the transform follows after the next physics step.
        /// </summary>
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        internal Vector3 m_Force, m_Torque, m_PreContact;
        internal bool m_Sleeping, m_HasMoveTarget, m_HasRotTarget;
        internal Vector3 m_MoveTarget;
        internal Quaternion m_RotTarget;

        /// <summary>
        /// Impulse and VelocityChange change velocity at once here, and Force and Acceleration only
        /// accumulate into m_Force. In Unity all modes take effect during the next simulation step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            m_Sleeping = false;
            float m = mass > 0f ? mass : 1f, dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: m_Force += force / m; break;
                case ForceMode.Acceleration: m_Force += force; break;
                case ForceMode.Impulse: velocity += force / m; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        /// <summary>
        /// Torque is divided by mass here, whereas Unity divides by the body's inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            m_Sleeping = false;
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: m_Torque += torque / m; break;
                case ForceMode.Acceleration: m_Torque += torque; break;
                case ForceMode.Impulse: angularVelocity += torque / m; break;
                case ForceMode.VelocityChange: angularVelocity += torque; break;
            }
        }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Vector3 best = position; float bd = float.MaxValue;
            foreach (var c in GetComponentsInChildren<Collider>())
            {
                if (c.attachedRigidbody != this) continue;
                Vector3 p = c.ClosestPointOnBounds(position); float d = (p - position).sqrMagnitude;
                if (d < bd) { bd = d; best = p; }
            }
            return best;
        }
    }
}
