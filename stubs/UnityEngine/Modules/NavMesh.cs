// Stand-in for UnityEngine.AI (navigation): straight-line paths, agents that walk straight to their destination.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
    public enum NavMeshObstacleShape { Capsule = 0, Box = 1 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        public Vector3[] corners => (Vector3[])m_Corners.Clone();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        internal void SetStraight(Vector3 from, Vector3 to) { m_Corners = new[] { from, to }; status = NavMeshPathStatus.PathComplete; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Always succeeds at the source position itself. Unity finds the nearest NavMesh point
            // within maxDistance and returns false if there is none.
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
        }

        /// <summary>
        /// Always produces a complete two-corner straight path. Unity routes over the NavMesh and
        /// can report a partial or invalid path.
        /// </summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            if (path == null) return false;
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }

        /// <summary>
        /// Always reports no hit, whereas Unity returns true where the ray meets a NavMesh edge.
        /// </summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = (targetPosition - sourcePosition).magnitude, mask = 1, hit = false };
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool autoBraking { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public float baseOffset { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool isStopped { get; set; }
        /// <summary>
        /// True whenever the agent is active and enabled, whereas Unity requires the agent to stand
        /// on a NavMesh.
        /// </summary>
        public bool isOnNavMesh => isActiveAndEnabled;
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; set; }

        bool m_Placed;
        Vector3 m_Pos, m_Dest;
        NavMeshPath m_Path = new NavMeshPath();

        Vector3 Pos { get { if (!m_Placed) { m_Pos = transform.position; m_Placed = true; } return m_Pos; } }

        public Vector3 nextPosition
        {
            get => Pos;
            set { m_Pos = value; m_Placed = true; if (updatePosition) transform.position = value; }
        }

        public Vector3 destination
        {
            get => hasPath ? m_Dest : Pos;
            set => SetDestination(value);
        }

        public NavMeshPath path
        {
            get { var p = new NavMeshPath(); if (hasPath) p.SetStraight(Pos, m_Dest); return p; }
            set { if (value != null && value.m_Corners.Length > 0) SetDestination(value.m_Corners[value.m_Corners.Length - 1]); }
        }

        static Vector3 Flat(Vector3 v) { v.y = 0f; return v; }

        public Vector3 desiredVelocity
        {
            get
            {
                if (!hasPath || isStopped) return Vector3.zero;
                Vector3 d = Flat(m_Dest - Pos);
                float m = d.magnitude;
                return m <= Math.Max(stoppingDistance, 1e-3f) ? Vector3.zero : d / m * speed;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            m_Dest = target; hasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (path == null) return false;
            path.SetStraight(Pos, targetPosition);
            return true;
        }

        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }

        public bool Warp(Vector3 newPosition)
        {
            m_Pos = newPosition; m_Placed = true;
            transform.position = newPosition;
            velocity = Vector3.zero;
            return true;
        }

        public void Move(Vector3 offset) { m_Pos = Pos + offset; if (updatePosition) transform.position = m_Pos; }
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) => NavMesh.Raycast(Pos, targetPosition, out hit, areaMask);

        void OnEnable() { m_Pos = transform.position; m_Placed = true; }
        void OnDisable() { hasPath = false; velocity = Vector3.zero; }

        /// <summary>
        /// Moves in a straight line at full speed, ignoring acceleration, autoBraking and
        /// obstacles, unlike Unity's steering along the path.
        /// </summary>
        void Update()
        {
            float dt = Time.deltaTime;
            Vector3 dv = desiredVelocity;
            if (dv == Vector3.zero || dt <= 0f) { velocity = Vector3.zero; return; }
            Vector3 to = Flat(m_Dest - Pos);
            float step = Math.Min(speed * dt, to.magnitude);
            Vector3 move = to.normalized * step;
            m_Pos = Pos + move;
            velocity = dv;
            if (updatePosition) transform.position = m_Pos;
            if (updateRotation && move.sqrMagnitude > 1e-10f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(move.normalized), angularSpeed * dt);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Box;
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 1f;
        public Vector3 velocity { get; set; }
    }

    public class NavMeshSurface : Behaviour
    {
        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        public Vector3 center { get; set; }
        public LayerMask layerMask { get; set; } = -1;
    }
}
