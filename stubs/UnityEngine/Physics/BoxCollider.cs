// Stand-in for UnityEngine.BoxCollider (Unity's physics module): a box oriented with its transform.
using System;

namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private Vector3 m_Center = new Vector3(0f, 0f, 0f);
        private Vector3 m_Size = new Vector3(1f, 1f, 1f);

        // Local-space centre of the box.
        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        // Local-space size of the box (scaled by the transform).
        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override PhysicsBox GetWorldBox()
        {
            Transform t = transform;
            Vector3 scale = PhysicsMath.LossyScale(t);
            Quaternion r = t.rotation;
            PhysicsBox box = new PhysicsBox();
            box.center = t.position + r * PhysicsMath.Scale(m_Center, scale);
            box.axisX = r * PhysicsMath.Right;
            box.axisY = r * PhysicsMath.Up;
            box.axisZ = r * PhysicsMath.Forward;
            Vector3 s = PhysicsMath.Scale(m_Size, scale);
            box.half = new Vector3(Math.Abs(s.x) * 0.5f, Math.Abs(s.y) * 0.5f, Math.Abs(s.z) * 0.5f);
            return box;
        }
    }
}
