// Stand-in for Kinematic Character Controller: the motor that drives an ICharacterController each fixed step on stable ground.
using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>
    /// A single motor moves the character in its own FixedUpdate. It takes over a pose set from
    /// outside, pushes the capsule sideways out of overlaps and probes the ground with a downward
    /// raycast. It then lets the controller set rotation and velocity, moves along the ground and
    /// slides on walls. It keeps the height at the probed ground and writes the pose back.
    /// </summary>
    public struct CharacterGroundingReport
    {
        public bool FoundAnyGround, IsStableOnGround, SnappingPrevented;
        public Vector3 GroundNormal, InnerGroundNormal, OuterGroundNormal, GroundPoint;
        public Collider GroundCollider;
    }

    public struct CharacterTransientGroundingReport
    {
        public bool FoundAnyGround, IsStableOnGround, SnappingPrevented;
        public Vector3 GroundNormal, InnerGroundNormal, OuterGroundNormal;
        public void CopyFrom(CharacterGroundingReport r)
        {
            FoundAnyGround = r.FoundAnyGround; IsStableOnGround = r.IsStableOnGround; SnappingPrevented = r.SnappingPrevented;
            GroundNormal = r.GroundNormal; InnerGroundNormal = r.InnerGroundNormal; OuterGroundNormal = r.OuterGroundNormal;
        }
    }

    public class KinematicCharacterMotor : MonoBehaviour
    {
        const float SnapDown = 0.3f, FallProbe = 10f, Skin = 0.02f, CollisionOffset = 0.01f;

        public CapsuleCollider Capsule;
        public float CapsuleRadius = 0.5f, CapsuleHeight = 2f, CapsuleYOffset = 1f;
        public float GroundDetectionExtraDistance = 0f, MaxStableSlopeAngle = 60f;
        public LayerMask StableGroundLayers = -1;
        public LayerMask CollidableLayers = -1;
        public StepHandlingMethod StepHandling = StepHandlingMethod.Standard;
        public float MaxStepHeight = 0.5f, MinRequiredStepDepth = 0.1f;
        public bool AllowSteppingWithoutStableGrounding;
        public float MaxVelocityForLedgeSnap = 0f, MaxStableDenivelationAngle = 180f;
        public RigidbodyInteractionType RigidbodyInteractionType;
        public bool HasPlanarConstraint;
        public Vector3 PlanarConstraintAxis = Vector3.forward;
        public int MaxDecollisionIterations = 1;
        public bool KillVelocityWhenExceedMaxMovementIterations = true, KillRemainingMovementWhenExceedMaxMovementIterations = true;

        [System.NonSerialized] public CharacterGroundingReport GroundingStatus;
        [System.NonSerialized] public CharacterTransientGroundingReport LastGroundingStatus;
        [System.NonSerialized] public ICharacterController CharacterController;
        [System.NonSerialized] public bool LastMovementIterationFoundAnyGround;
        [System.NonSerialized] public Rigidbody AttachedRigidbodyOverride;
        [System.NonSerialized] public Vector3 BaseVelocity;

        bool initialized, movePositionDirty;
        float groundHeight;
        Vector3 movePositionTarget, lastWrittenPosition;
        Quaternion lastWrittenRotation;
        readonly Collider[] overlaps = new Collider[32];

        public Transform Transform => transform;
        public Vector3 TransientPosition { get; private set; }
        public Quaternion TransientRotation { get; private set; } = Quaternion.identity;
        public Vector3 InitialSimulationPosition { get; private set; }
        public Quaternion InitialSimulationRotation { get; private set; } = Quaternion.identity;
        public Vector3 InitialTickPosition { get; private set; }
        public Quaternion InitialTickRotation { get; private set; } = Quaternion.identity;
        public Vector3 CharacterUp => TransientRotation * Vector3.up;
        public Vector3 Velocity => BaseVelocity + AttachedRigidbodyVelocity;
        public Rigidbody AttachedRigidbody => AttachedRigidbodyOverride;
        /// <summary>
        /// The velocity of an attached rigidbody is always zero here, unlike KCC, which uses the
        /// velocity of the body the character stands on.
        /// </summary>
        public Vector3 AttachedRigidbodyVelocity => Vector3.zero;

        void Awake() { initialized = false; Init(); }

        void Init()
        {
            if (initialized) return;
            initialized = true;
            if (Capsule == null) Capsule = GetComponent<CapsuleCollider>();
            if (Capsule == null) Capsule = gameObject.AddComponent<CapsuleCollider>();
            SetCapsuleDimensions(CapsuleRadius, CapsuleHeight, CapsuleYOffset);
            GroundingStatus = StableReport(transform.position, null);
            SetPositionAndRotation(transform.position, transform.rotation);
        }

        public void SetCapsuleDimensions(float radius, float height, float yOffset)
        {
            CapsuleRadius = Mathf.Max(radius, 0f); CapsuleHeight = Mathf.Max(height, CapsuleRadius * 2f); CapsuleYOffset = yOffset;
            if (Capsule == null) return;
            Capsule.radius = CapsuleRadius; Capsule.height = CapsuleHeight; Capsule.center = new Vector3(0f, CapsuleYOffset, 0f);
        }
        public void SetCapsuleCollisionsActivation(bool collisionsActive) { Init(); Capsule.isTrigger = !collisionsActive; }

        /// <summary>
        /// bypassInterpolation is ignored, because this motor writes the transform directly and
        /// never interpolates.
        /// </summary>
        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            transform.position = position;
            InitialSimulationPosition = InitialTickPosition = TransientPosition = lastWrittenPosition = position;
            groundHeight = position.y;
            movePositionDirty = false;
        }
        public void SetRotation(Quaternion rotation, bool bypassInterpolation = true)
        {
            transform.rotation = rotation;
            InitialSimulationRotation = InitialTickRotation = TransientRotation = lastWrittenRotation = rotation;
        }
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation, bool bypassInterpolation = true)
        {
            SetPosition(position, bypassInterpolation);
            SetRotation(rotation, bypassInterpolation);
        }
        public void MoveCharacter(Vector3 toPosition) { movePositionDirty = true; movePositionTarget = toPosition; }

        public Vector3 GetDirectionTangentToSurface(Vector3 direction, Vector3 surfaceNormal)
        {
            Vector3 right = Vector3.Cross(direction, CharacterUp);
            return Vector3.Cross(surfaceNormal, right).normalized;
        }
        public bool IsStableOnNormal(Vector3 normal) => Vector3.Angle(CharacterUp, normal) <= MaxStableSlopeAngle;

        /// <summary>
        /// Here the motor steps itself each physics step, unlike KCC, where the
        /// KinematicCharacterSystem runs the simulation for all motors.
        /// </summary>
        void FixedUpdate()
        {
            Init();
            if (CharacterController == null) return;
            float dt = Time.fixedDeltaTime;
            if (dt <= 0f) return;
            // The motor owns the pose, but a pose set on the transform from outside is taken over.
            if (transform.position != lastWrittenPosition) { TransientPosition = transform.position; groundHeight = TransientPosition.y; }
            if (transform.rotation != lastWrittenRotation) TransientRotation = transform.rotation;
            InitialSimulationPosition = InitialTickPosition = TransientPosition;
            InitialSimulationRotation = InitialTickRotation = TransientRotation;

            CharacterController.BeforeCharacterUpdate(dt);
            Decollide();
            LastGroundingStatus = Transient(GroundingStatus);
            ProbeGround(dt);
            LastMovementIterationFoundAnyGround = GroundingStatus.FoundAnyGround;
            CharacterController.PostGroundingUpdate(dt);

            Quaternion rot = TransientRotation;
            CharacterController.UpdateRotation(ref rot, dt);
            TransientRotation = rot;

            Vector3 velocity = BaseVelocity;
            CharacterController.UpdateVelocity(ref velocity, dt);
            Vector3 move = velocity * dt;
            if (movePositionDirty) { move = movePositionTarget - TransientPosition; movePositionDirty = false; }
            if (HasPlanarConstraint) move = Vector3.ProjectOnPlane(move, PlanarConstraintAxis.normalized);

            Vector3 pos = TransientPosition;
            bool grounded = GroundingStatus.IsStableOnGround;
            // While grounded, vertical movement is dropped and the height snaps to groundHeight,
            // so slopes and steps change height only through the ground probe.
            Vector3 vertical = grounded ? Vector3.zero : new Vector3(0f, move.y, 0f);
            Vector3 planar = new Vector3(move.x, 0f, move.z);
            Vector3 done = SolvePlanar(pos, planar);
            pos += done + vertical;
            if (pos.y <= groundHeight) { pos.y = groundHeight; grounded = true; }
            if (grounded) pos.y = groundHeight;
            TransientPosition = pos;
            if (grounded && !GroundingStatus.IsStableOnGround) GroundingStatus = StableReport(pos, null);

            BaseVelocity = velocity;
            if (grounded) BaseVelocity.y = 0f;
            if ((done - planar).sqrMagnitude > 1e-8f) { BaseVelocity.x = done.x / dt; BaseVelocity.z = done.z / dt; }

            transform.SetPositionAndRotation(TransientPosition, TransientRotation);
            lastWrittenPosition = transform.position; lastWrittenRotation = transform.rotation;
            CharacterController.AfterCharacterUpdate(dt);
        }

        CharacterGroundingReport StableReport(Vector3 pos, Collider ground) => new CharacterGroundingReport
        {
            FoundAnyGround = true, IsStableOnGround = true, GroundNormal = Vector3.up, InnerGroundNormal = Vector3.up,
            OuterGroundNormal = Vector3.up, GroundPoint = pos, GroundCollider = ground
        };
        static CharacterTransientGroundingReport Transient(CharacterGroundingReport r) { var t = new CharacterTransientGroundingReport(); t.CopyFrom(r); return t; }

        // Ground under the feet within a step up or a short drop grounds the character; ground further below lets it fall onto it;
        // no ground at all keeps it stable at the last ground height.
        void ProbeGround(float dt)
        {
            Vector3 pos = TransientPosition;
            var air = new CharacterGroundingReport { GroundNormal = Vector3.up, InnerGroundNormal = Vector3.up, OuterGroundNormal = Vector3.up };
            Vector3 origin = pos + Vector3.up * (MaxStepHeight + Skin);
            var hits = Physics.RaycastAll(origin, Vector3.down, MaxStepHeight + Skin + FallProbe, StableGroundLayers, QueryTriggerInteraction.Ignore);
            System.Array.Sort(hits, (x, y) => x.distance.CompareTo(y.distance));
            foreach (var hit in hits)
            {
                if (hit.collider == null || IsOwn(hit.collider) || !CharacterController.IsColliderValidForCollisions(hit.collider) || !IsStableOnNormal(hit.normal)) continue;
                if (pos.y - hit.point.y > SnapDown + GroundDetectionExtraDistance) { groundHeight = hit.point.y + CollisionOffset; GroundingStatus = air; return; }
                var report = new HitStabilityReport { IsStable = true, InnerNormal = hit.normal, OuterNormal = hit.normal };
                CharacterController.OnGroundHit(hit.collider, hit.normal, hit.point, ref report);
                CharacterController.ProcessHitStabilityReport(hit.collider, hit.normal, hit.point, pos, TransientRotation, ref report);
                if (!report.IsStable) continue;
                groundHeight = hit.point.y + CollisionOffset;
                GroundingStatus = StableReport(hit.point, hit.collider);
                GroundingStatus.GroundNormal = GroundingStatus.InnerGroundNormal = GroundingStatus.OuterGroundNormal = hit.normal;
                return;
            }
            // Ground is found only by vertical raycasts, not by capsule sweeps, and every stable
            // report uses an up normal unless a hit supplies one.
            GroundingStatus = pos.y > groundHeight + SnapDown ? air : StableReport(new Vector3(pos.x, groundHeight, pos.z), null);
        }

        bool IsOwn(Collider c) => c == Capsule || (c.transform != null && c.transform.IsChildOf(transform));

        bool Blocking(Collider c) => c != null && c.enabled && !c.isTrigger && !IsOwn(c) && !Physics.GetIgnoreCollision(Capsule, c)
            && !Physics.GetIgnoreLayerCollision(gameObject.layer, c.gameObject.layer) && CharacterController.IsColliderValidForCollisions(c);

        int Overlaps(Vector3 at, Collider[] results)
        {
            float r = CapsuleRadius * 0.95f;
            // StepHandling affects only how far up the overlap capsule starts, which lets the
            // character walk into obstacles lower than MaxStepHeight.
            float lift = StepHandling == StepHandlingMethod.None ? Skin : MaxStepHeight;
            Vector3 bottom = at + Vector3.up * (CapsuleYOffset - CapsuleHeight * 0.5f + CapsuleRadius + lift);
            Vector3 top = at + Vector3.up * (CapsuleYOffset + CapsuleHeight * 0.5f - CapsuleRadius);
            if (bottom.y > top.y) bottom = top;
            return Physics.OverlapCapsuleNonAlloc(bottom, top, r, results, CollidableLayers, QueryTriggerInteraction.Ignore);
        }

        Collider FirstNewBlocker(Vector3 from, Vector3 to)
        {
            int n = Overlaps(to, overlaps);
            if (n == 0) return null;
            var atTarget = new Collider[n];
            System.Array.Copy(overlaps, atTarget, n);
            int m = Overlaps(from, overlaps);
            foreach (var c in atTarget)
            {
                if (!Blocking(c)) continue;
                bool already = false;
                for (int i = 0; i < m; i++) if (overlaps[i] == c) { already = true; break; }
                if (!already) return c;
            }
            return null;
        }

        // No collider that the character does not already overlap lies on the way; the way is checked at steps of the capsule's radius.
        bool PathClear(Vector3 from, Vector3 to)
        {
            int steps = Mathf.CeilToInt(Vector3.Distance(from, to) / CapsuleRadius);
            for (int i = 1; i <= steps; i++) if (FirstNewBlocker(from, Vector3.Lerp(from, to, (float)i / steps)) != null) return false;
            return true;
        }

        // Moves the character out of the colliders it already overlaps, along the ground, by their penetration, unless a wall is on the way.
        void Decollide()
        {
            for (int it = 0; it < MaxDecollisionIterations; it++)
            {
                Vector3 pos = TransientPosition;
                int n = Overlaps(pos, overlaps);
                for (int i = 0; i < n; i++)
                {
                    var c = overlaps[i];
                    if (!Blocking(c) || !Physics.ComputePenetration(Capsule, pos, TransientRotation, c, c.transform.position, c.transform.rotation, out Vector3 dir, out float dist)) continue;
                    Vector3 push = dir * (dist + CollisionOffset);
                    // Only the horizontal part of the penetration is applied, so overlaps are
                    // never resolved upward or downward.
                    pos += new Vector3(push.x, 0f, push.z);
                }
                if (pos == TransientPosition || !PathClear(TransientPosition, pos)) return;
                TransientPosition = pos;
            }
        }

        // Moves along the ground; a wall stops the move or lets it slide along the wall.
        Vector3 SolvePlanar(Vector3 pos, Vector3 planar)
        {
            if (planar.sqrMagnitude < 1e-10f) return Vector3.zero;
            Collider wall = FirstNewBlocker(pos, pos + planar);
            if (wall == null) return planar;

            Vector3 normal = -planar.normalized;
            if (Physics.ComputePenetration(Capsule, pos + planar, TransientRotation, wall, wall.transform.position, wall.transform.rotation, out Vector3 dir, out float dist))
            {
                dir.y = 0f;
                if (dir.sqrMagnitude > 1e-6f) normal = dir.normalized;
            }
            var report = new HitStabilityReport { IsStable = false, InnerNormal = normal, OuterNormal = normal };
            Vector3 point = pos + planar + Vector3.up * CapsuleYOffset - normal * CapsuleRadius;
            CharacterController.OnMovementHit(wall, normal, point, ref report);

            Vector3 slide = planar - normal * Vector3.Dot(planar, normal);
            if (Vector3.Dot(planar, normal) < 0f && slide.sqrMagnitude > 1e-8f && FirstNewBlocker(pos, pos + slide) == null) return slide;
            Vector3 x = new Vector3(planar.x, 0f, 0f), z = new Vector3(0f, 0f, planar.z);
            if (Mathf.Abs(planar.x) >= Mathf.Abs(planar.z))
            {
                if (x.sqrMagnitude > 1e-10f && FirstNewBlocker(pos, pos + x) == null) return x;
                if (z.sqrMagnitude > 1e-10f && FirstNewBlocker(pos, pos + z) == null) return z;
            }
            else
            {
                if (z.sqrMagnitude > 1e-10f && FirstNewBlocker(pos, pos + z) == null) return z;
                if (x.sqrMagnitude > 1e-10f && FirstNewBlocker(pos, pos + x) == null) return x;
            }
            return Vector3.zero;
        }
    }
}
