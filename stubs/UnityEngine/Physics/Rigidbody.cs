// Stand-in for the Unity engine (UnityEngine.Rigidbody, ForceMode, RigidbodyConstraints, CollisionDetectionMode): moved by Physics every fixed step, written for this project's callers.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        public CollisionDetectionMode collisionDetectionMode;
        public float maxAngularVelocity = 7f;

        Vector3 m_Velocity, m_AngularVelocity;
        // Pending changes for the next step: per-second (forces) and immediate (impulses).
        Vector3 accel, dv, angAccel, dw;
        bool hasMovePos, hasMoveRot;
        Vector3 movePos;
        Quaternion moveRot;
        Vector3 m_CenterOfMass;
        Quaternion m_InertiaRot = Quaternion.identity;

        public Rigidbody() { Physics.Hook(); }

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 centerOfMass { get { return m_CenterOfMass; } set { m_CenterOfMass = value; } }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(m_CenterOfMass); } }
        public Quaternion inertiaTensorRotation { get { return m_InertiaRot; } set { m_InertiaRot = value; } }

        public void MovePosition(Vector3 position) { movePos = position; hasMovePos = true; }
        public void MoveRotation(Quaternion rot) { moveRot = rot; hasMoveRot = true; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            Add(ref accel, ref dv, force, mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        // Inertia is taken as the mass about every axis.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Add(ref angAccel, ref dw, torque, mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        void Add(ref Vector3 perSecond, ref Vector3 now, Vector3 v, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: perSecond += v / m; break;
                case ForceMode.Acceleration: perSecond += v; break;
                case ForceMode.Impulse: now += v / m; break;
                default: now += v; break;
            }
        }

        // One fixed step: gravity, forces, drag, constraints, then position and rotation.
        internal void Integrate(float dt)
        {
            Transform t = transform;
            if (hasMovePos)
                t.position = movePos;
            if (hasMoveRot)
                t.rotation = moveRot;
            hasMovePos = hasMoveRot = false;
            if (isKinematic)
            {
                accel = dv = angAccel = dw = Vector3.zero;
                return;
            }
            Vector3 v = m_Velocity + dv + accel * dt;
            if (useGravity)
                v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            Vector3 w = (m_AngularVelocity + dw + angAccel * dt) * Mathf.Clamp01(1f - angularDrag * dt);
            accel = dv = angAccel = dw = Vector3.zero;
            v = Freeze(v, 2);
            w = Freeze(w, 16);
            if (w.magnitude > maxAngularVelocity)
                w = w.normalized * maxAngularVelocity;
            m_Velocity = v;
            m_AngularVelocity = w;
            if (v.sqrMagnitude > 0f)
                t.position += v * dt;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
                t.rotation = Quaternion.AngleAxis(angle, w.normalized) * t.rotation;
        }

        Vector3 Freeze(Vector3 v, int xFlag)
        {
            int c = (int)constraints;
            if ((c & xFlag) != 0) v.x = 0f;
            if ((c & (xFlag << 1)) != 0) v.y = 0f;
            if ((c & (xFlag << 2)) != 0) v.z = 0f;
            return v;
        }
    }
}
