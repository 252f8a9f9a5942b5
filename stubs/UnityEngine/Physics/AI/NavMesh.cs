// Stand-in for the Unity engine (UnityEngine.AI navigation): all is open water, so paths are straight lines; written for this project's callers.
using System;

namespace UnityEngine.AI
{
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

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Always succeeds and puts the hit at sourcePosition itself, ignoring maxDistance and
        /// areaMask; Unity moves it to the nearest NavMesh point and returns false when none lies
        /// within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
        }

        /// <summary>
        /// Always returns true with just the start and the target as corners; Unity routes over the
        /// NavMesh and can fail or give a partial path.
        /// </summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.m_Corners = new[] { sourcePosition, targetPosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public int avoidancePriority = 50;

        Vector3 m_Destination, m_Velocity;
        bool m_HasPath, m_Stopped;
        static bool hooked;

        public NavMeshAgent()
        {
            if (hooked)
                return;
            hooked = true;
            Engine.OnUpdate += UpdateAgents;
        }

        bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }

        public Vector3 destination
        {
            get { return m_Destination; }
            set { SetDestination(value); }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!Live)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public bool isOnNavMesh { get { return Live; } }
        /// <summary>
        /// Always false in this stub, while in Unity it stays true until a requested path has been
        /// computed.
        /// </summary>
        public bool pathPending { get { return false; } }
        public bool hasPath { get { return m_HasPath; } }
        public bool isStopped { get { return m_Stopped; } set { m_Stopped = value; } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        /// <summary>
        /// A straight-line distance here, where Unity measures along the path's corners.
        /// </summary>
        public float remainingDistance { get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

        public NavMeshPath path
        {
            get
            {
                NavMeshPath p = new NavMeshPath();
                if (m_HasPath)
                    NavMesh.CalculatePath(transform.position, m_Destination, NavMesh.AllAreas, p);
                return p;
            }
        }

        // Straight toward the destination at speed, braking to rest at the stopping distance.
        public Vector3 desiredVelocity
        {
            get
            {
                if (!m_HasPath || m_Stopped || !Live)
                    return Vector3.zero;
                Vector3 to = m_Destination - transform.position;
                float dist = to.magnitude, left = dist - stoppingDistance;
                if (left <= 0f || dist < 1e-4f)
                    return Vector3.zero;
                float s = Math.Min(speed, Mathf.Sqrt(2f * Math.Max(acceleration, 0.01f) * left));
                return to / dist * s;
            }
        }

        public void Stop() { m_Stopped = true; }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_Velocity = Vector3.zero;
            m_HasPath = false;
            return true;
        }

        void Tick(float dt)
        {
            Vector3 pos = transform.position;
            m_Velocity = Vector3.MoveTowards(m_Velocity, desiredVelocity, Math.Max(acceleration, 0.01f) * dt);
            if (m_HasPath)
            {
                Vector3 to = m_Destination - pos;
                Vector3 step = m_Velocity * dt;
                if (step.sqrMagnitude >= to.sqrMagnitude && step.sqrMagnitude > 0f)
                {
                    pos = m_Destination;
                    m_Velocity = Vector3.zero;
                    m_HasPath = false;
                }
                else
                    pos += step;
            }
            else
                pos += m_Velocity * dt;
            transform.position = pos;
            Vector3 flat = new Vector3(m_Velocity.x, 0f, m_Velocity.z);
            if (flat.sqrMagnitude > 1e-6f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }

        // Once a frame after Update: every live agent moves; one that went inactive loses its path (as in Unity).
        static void UpdateAgents()
        {
            float dt = Time.deltaTime;
            foreach (NavMeshAgent a in Object.FindObjectsOfType<NavMeshAgent>())
            {
                if (!a.Live)
                {
                    a.m_HasPath = false;
                    a.m_Velocity = Vector3.zero;
                    continue;
                }
                a.Tick(dt);
            }
        }
    }
}
