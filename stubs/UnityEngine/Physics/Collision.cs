// Stand-in for UnityEngine.Collision (Unity's physics module): what OnCollisionEnter/OnCollisionStay receive.
namespace UnityEngine
{
    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];
        internal Vector3 m_RelativeVelocity;

        // The other object's collider.
        public Collider collider { get { return m_Collider; } }

        // The other object's rigidbody, null when it has none.
        public Rigidbody rigidbody { get { return m_Rigidbody; } }

        // The other object: its rigidbody's GameObject when it has one, else its collider's.
        public GameObject gameObject
        {
            get
            {
                if (m_Rigidbody != null) return m_Rigidbody.gameObject;
                return m_Collider != null ? m_Collider.gameObject : null;
            }
        }

        public Transform transform
        {
            get
            {
                GameObject go = gameObject;
                return go != null ? go.transform : null;
            }
        }

        public ContactPoint[] contacts { get { return m_Contacts; } }
        public int contactCount { get { return m_Contacts.Length; } }
        public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }

        public ContactPoint GetContact(int index)
        {
            return m_Contacts[index];
        }
    }
}
