// Stand-in for UnityEngine.Physics (Unity's physics module): ray casts against the scene's box colliders.
namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// Unity also has Raycast overloads that take a QueryTriggerInteraction argument; this stub
        /// has none.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return PhysicsWorld.Raycast(origin, direction, out hit, maxDistance, layerMask, null);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Raycast(origin, direction, out hitInfo, maxDistance, layerMask, null);
        }
    }
}
