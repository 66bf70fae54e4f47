// Stand-in for UnityEngine.WheelHit (Unity's physics module): where a WheelCollider touches the ground.
namespace UnityEngine
{
    public struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float force { get; set; }
    }
}
