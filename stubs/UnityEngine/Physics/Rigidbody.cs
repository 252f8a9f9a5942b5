// Stand-in for the Unity engine (UnityEngine.Rigidbody): moved by Physics every fixed step, written for this project's callers.
namespace UnityEngine
{
    /// <summary>
    /// Nothing collides with this body and it has no mass, and centerOfMass and
    /// inertiaTensorRotation are only stored, unlike Unity, where contacts push the body and both
    /// settings change how it turns.
    /// </summary>
    public class Rigidbody : Component
    {
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public float maxAngularVelocity = 7f;

        Vector3 m_Velocity, m_AngularVelocity;
        bool hasMoveRot;
        Quaternion moveRot;
        Vector3 m_CenterOfMass;
        Quaternion m_InertiaRot = Quaternion.identity;

        public Rigidbody() { Physics.Hook(); }

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public Vector3 centerOfMass { get { return m_CenterOfMass; } set { m_CenterOfMass = value; } }
        public Quaternion inertiaTensorRotation { get { return m_InertiaRot; } set { m_InertiaRot = value; } }

        public void MoveRotation(Quaternion rot) { moveRot = rot; hasMoveRot = true; }

        // One fixed step: gravity, drag, then position and rotation.
        internal void Integrate(float dt)
        {
            Transform t = transform;
            if (hasMoveRot)
                t.rotation = moveRot;
            hasMoveRot = false;
            if (isKinematic)
                return;
            Vector3 v = m_Velocity;
            if (useGravity)
                v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            Vector3 w = m_AngularVelocity * Mathf.Clamp01(1f - angularDrag * dt);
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
    }
}
