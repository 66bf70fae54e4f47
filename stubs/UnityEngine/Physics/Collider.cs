// Stand-in for UnityEngine.Collider (Unity's physics module): base of the box and wheel colliders.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // The Rigidbody on this object or the nearest one up the hierarchy, null when there is none.
        public Rigidbody attachedRigidbody
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                    t = t.parent;
                }
                return null;
            }
        }

        // World-space axis-aligned bounds.
        public Bounds bounds
        {
            get
            {
                PhysicsBox box = GetWorldBox();
                Vector3 extents = new Vector3(
                    box.Radius(PhysicsMath.Right),
                    box.Radius(PhysicsMath.Up),
                    box.Radius(PhysicsMath.Forward));
                return new Bounds(box.center, extents * 2f);
            }
        }

        internal bool IsActive
        {
            get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        // The collider's volume as an oriented box in world space.
        internal virtual PhysicsBox GetWorldBox()
        {
            Transform t = transform;
            PhysicsBox box = new PhysicsBox();
            Quaternion r = t.rotation;
            box.center = t.position;
            box.axisX = r * PhysicsMath.Right;
            box.axisY = r * PhysicsMath.Up;
            box.axisZ = r * PhysicsMath.Forward;
            box.half = new Vector3(0f, 0f, 0f);
            return box;
        }
    }
}
