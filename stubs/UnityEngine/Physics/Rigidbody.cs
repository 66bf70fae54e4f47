// Stand-in for UnityEngine.Rigidbody (Unity's physics module): a body moved by PhysicsWorld each fixed step.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private float m_Mass = 1f;
        private float m_Drag = 0f;
        private float m_AngularDrag = 0.05f;
        private bool m_UseGravity = true;
        private bool m_IsKinematic = false;
        private Vector3 m_Velocity;
        private Vector3 m_AngularVelocity;

        // Queued until the next physics step (world space).
        internal Vector3 m_Acceleration;       // Force / mass + Acceleration
        internal Vector3 m_VelocityChange;     // Impulse / mass + VelocityChange
        internal Vector3 m_Torque;             // Force torques, divided by the inertia at the step
        internal Vector3 m_AngularAcceleration;
        internal Vector3 m_TorqueImpulse;      // Impulse torques, divided by the inertia at the step
        internal Vector3 m_AngularVelocityChange;

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = value > 1e-7f ? value : 1e-7f; }
        }

        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

        // World-space linear velocity, units per second.
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        // World-space angular velocity, radians per second.
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Acceleration += force / m_Mass; break;
                case ForceMode.Acceleration: m_Acceleration += force; break;
                case ForceMode.Impulse: m_VelocityChange += force / m_Mass; break;
                case ForceMode.VelocityChange: m_VelocityChange += force; break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        // World-space torque.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Torque += torque; break;
                case ForceMode.Acceleration: m_AngularAcceleration += torque; break;
                case ForceMode.Impulse: m_TorqueImpulse += torque; break;
                case ForceMode.VelocityChange: m_AngularVelocityChange += torque; break;
            }
        }

        // Torque in the body's own axes.
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        internal void ClearQueued()
        {
            Vector3 zero = new Vector3(0f, 0f, 0f);
            m_Acceleration = zero;
            m_VelocityChange = zero;
            m_Torque = zero;
            m_AngularAcceleration = zero;
            m_TorqueImpulse = zero;
            m_AngularVelocityChange = zero;
        }
    }
}
