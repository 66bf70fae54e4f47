// Stand-in for UnityEngine.ForceMode (Unity's physics module): how AddForce/AddTorque amounts are applied.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }
}
