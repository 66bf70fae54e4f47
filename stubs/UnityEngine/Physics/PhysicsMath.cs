// Part of the stand-in for Unity's physics module: internal maths helpers (oriented boxes, rotations).
using System;

namespace UnityEngine
{
    // An oriented box in world space.
    internal struct PhysicsBox
    {
        public Vector3 center;
        public Vector3 axisX, axisY, axisZ;
        public Vector3 half;

        public Vector3 Axis(int i)
        {
            return i == 0 ? axisX : (i == 1 ? axisY : axisZ);
        }

        public float Half(int i)
        {
            return i == 0 ? half.x : (i == 1 ? half.y : half.z);
        }

        // Half length of the box's projection on a unit axis.
        public float Radius(Vector3 axis)
        {
            return half.x * Math.Abs(Vector3.Dot(axisX, axis)) + half.y * Math.Abs(Vector3.Dot(axisY, axis)) + half.z * Math.Abs(Vector3.Dot(axisZ, axis));
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 d = p - center;
            Vector3 result = center;
            for (int i = 0; i < 3; i++)
            {
                Vector3 a = Axis(i);
                float h = Half(i);
                float t = Vector3.Dot(d, a);
                if (t > h) t = h;
                if (t < -h) t = -h;
                result = result + a * t;
            }
            return result;
        }

        public Vector3 Corner(int i)
        {
            float sx = (i & 1) != 0 ? 1f : -1f;
            float sy = (i & 2) != 0 ? 1f : -1f;
            float sz = (i & 4) != 0 ? 1f : -1f;
            return center + axisX * (sx * half.x) + axisY * (sy * half.y) + axisZ * (sz * half.z);
        }
    }

    internal static class PhysicsMath
    {
        public static readonly Quaternion Identity = new Quaternion(0f, 0f, 0f, 1f);
        public static readonly Vector3 Right = new Vector3(1f, 0f, 0f);
        public static readonly Vector3 Up = new Vector3(0f, 1f, 0f);
        public static readonly Vector3 Forward = new Vector3(0f, 0f, 1f);

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static Vector3 SafeNormalize(Vector3 v)
        {
            float m = v.magnitude;
            return m > 1e-6f ? v / m : new Vector3(0f, 0f, 0f);
        }

        // Product of the local scales up the hierarchy (rotated non-uniform scales are not skewed).
        public static Vector3 LossyScale(Transform t)
        {
            Vector3 s = new Vector3(1f, 1f, 1f);
            while (t != null)
            {
                s = Scale(s, t.localScale);
                t = t.parent;
            }
            return s;
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (m < 1e-9f) return Identity;
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        public static Quaternion AngleAxisRad(float radians, Vector3 axis)
        {
            Vector3 n = SafeNormalize(axis);
            if (n.sqrMagnitude < 0.5f) return Identity;
            float s = (float)Math.Sin(radians * 0.5f);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(radians * 0.5f));
        }

        public static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            return AngleAxisRad(degrees * (float)(Math.PI / 180.0), axis);
        }

        // Rotation turning direction a onto direction b.
        public static Quaternion FromTo(Vector3 a, Vector3 b)
        {
            a = SafeNormalize(a);
            b = SafeNormalize(b);
            float d = Vector3.Dot(a, b);
            if (d > 0.999999f) return Identity;
            if (d < -0.999999f)
            {
                Vector3 ortho = Vector3.Cross(a, Right);
                if (ortho.sqrMagnitude < 1e-6f) ortho = Vector3.Cross(a, Up);
                return AngleAxisRad((float)Math.PI, ortho);
            }
            return AngleAxisRad((float)Math.Acos(Math.Max(-1f, Math.Min(1f, d))), Vector3.Cross(a, b));
        }

        // The part t (0..1) of a rotation.
        public static Quaternion Partial(Quaternion q, float t)
        {
            q = Normalize(q);
            if (q.w < 0f) q = new Quaternion(-q.x, -q.y, -q.z, -q.w);
            float angle = 2f * (float)Math.Acos(Math.Min(1f, q.w));
            if (angle < 1e-6f) return Identity;
            return AngleAxisRad(angle * t, new Vector3(q.x, q.y, q.z));
        }

        // Ray against an oriented box. Like Unity, a ray starting inside the box does not hit it.
        public static bool RayBox(Vector3 origin, Vector3 dir, PhysicsBox box, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = new Vector3(0f, 0f, 0f);
            Vector3 d = origin - box.center;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int enterAxis = -1;
            float enterSign = 1f;
            for (int i = 0; i < 3; i++)
            {
                Vector3 a = box.Axis(i);
                float h = box.Half(i);
                float o = Vector3.Dot(d, a);
                float v = Vector3.Dot(dir, a);
                if (Math.Abs(v) < 1e-9f)
                {
                    if (o < -h || o > h) return false;
                    continue;
                }
                float t1 = (-h - o) / v;
                float t2 = (h - o) / v;
                // t1 enters through the -a face when moving along +a
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1; t1 = t2; t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterAxis = i;
                    enterSign = sign;
                }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            if (enterAxis < 0 || tEnter < 0f || tEnter > maxDistance) return false;
            distance = tEnter;
            normal = box.Axis(enterAxis) * enterSign;
            return true;
        }

        // Separating-axis test of two boxes, touching when closer than margin. Gives the normal
        // pointing from b toward a and the depth a has to move along it to separate (negative
        // while only within the margin).
        public static bool BoxBox(PhysicsBox a, PhysicsBox b, float margin, out Vector3 normal, out float depth)
        {
            normal = new Vector3(0f, 0f, 0f);
            depth = float.PositiveInfinity;
            Vector3 between = a.center - b.center;
            float best = float.PositiveInfinity;
            for (int k = 0; k < 15; k++)
            {
                Vector3 axis;
                bool edge = false;
                if (k < 3) axis = a.Axis(k);
                else if (k < 6) axis = b.Axis(k - 3);
                else
                {
                    int i = (k - 6) / 3, j = (k - 6) % 3;
                    axis = Vector3.Cross(a.Axis(i), b.Axis(j));
                    float m = axis.magnitude;
                    if (m < 1e-4f) continue;
                    axis = axis / m;
                    edge = true;
                }
                float dist = Vector3.Dot(between, axis);
                float overlap = a.Radius(axis) + b.Radius(axis) - Math.Abs(dist);
                if (overlap <= -margin) return false;
                // Face axes are preferred over nearly equal edge axes.
                float score = edge ? overlap + Math.Abs(overlap) * 0.05f + 1e-4f : overlap;
                if (score < best)
                {
                    best = score;
                    depth = overlap;
                    normal = dist >= 0f ? axis : -axis;
                }
            }
            return true;
        }
    }
}
