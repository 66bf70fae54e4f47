// Stand-in for UnityEngine.JointSpring (Unity's physics module): the suspension spring of a WheelCollider.
namespace UnityEngine
{
    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }
}
