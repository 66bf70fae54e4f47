// Stand-in for UnityEngine.WheelCollider (Unity's physics module): a ray-cast wheel with suspension,
// motor, brake and steering, driven by PhysicsWorld.
using System;

namespace UnityEngine
{
    public class WheelCollider : Collider
    {
        private float m_Radius = 0.5f;
        private float m_SuspensionDistance = 0.3f;
        private JointSpring m_SuspensionSpring = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
        private WheelFrictionCurve m_ForwardFriction = new WheelFrictionCurve
        {
            extremumSlip = 0.4f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1f
        };
        private WheelFrictionCurve m_SidewaysFriction = new WheelFrictionCurve
        {
            extremumSlip = 0.2f, extremumValue = 1f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f, stiffness = 1f
        };
        private float m_MotorTorque;
        private float m_BrakeTorque;
        private float m_SteerAngle;

        // Ground contact found by the last physics step.
        internal bool m_Grounded;
        internal WheelHit m_Hit;
        // Distance from the wheel's mount point to the ground along the body's down axis.
        internal float m_HitDistance;
        // Rolling angle of the wheel in degrees, for GetWorldPose.
        internal float m_SpinAngle;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float suspensionDistance { get { return m_SuspensionDistance; } set { m_SuspensionDistance = value; } }
        public JointSpring suspensionSpring { get { return m_SuspensionSpring; } set { m_SuspensionSpring = value; } }
        public WheelFrictionCurve forwardFriction { get { return m_ForwardFriction; } set { m_ForwardFriction = value; } }
        public WheelFrictionCurve sidewaysFriction { get { return m_SidewaysFriction; } set { m_SidewaysFriction = value; } }
        public float motorTorque { get { return m_MotorTorque; } set { m_MotorTorque = value; } }
        public float brakeTorque { get { return m_BrakeTorque; } set { m_BrakeTorque = value; } }
        // Degrees about the wheel's up axis, positive to the right.
        public float steerAngle { get { return m_SteerAngle; } set { m_SteerAngle = value; } }

        public bool isGrounded { get { return m_Grounded && IsActive; } }

        public bool GetGroundHit(out WheelHit hit)
        {
            if (isGrounded)
            {
                hit = m_Hit;
                return true;
            }
            hit = new WheelHit();
            return false;
        }

        // The wheel's centre (resting on the ground, or hanging at full suspension travel) and its
        // rotation with the steer angle and the rolling angle applied.
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            Transform t = transform;
            Rigidbody rb = attachedRigidbody;
            Vector3 down = -((rb != null ? rb.transform : t).up);
            float travel = m_SuspensionDistance;
            if (isGrounded)
            {
                travel = m_HitDistance - m_Radius;
                if (travel < 0f) travel = 0f;
                if (travel > m_SuspensionDistance) travel = m_SuspensionDistance;
            }
            pos = t.position + down * travel;
            quat = t.rotation * PhysicsMath.AngleAxis(m_SteerAngle, PhysicsMath.Up) * PhysicsMath.AngleAxis(m_SpinAngle, PhysicsMath.Right);
        }

        internal override PhysicsBox GetWorldBox()
        {
            PhysicsBox box = base.GetWorldBox();
            float r = Math.Abs(m_Radius);
            box.half = new Vector3(r * 0.25f, r, r);
            return box;
        }
    }
}
