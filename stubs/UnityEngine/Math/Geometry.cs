// Stand-in for Unity's UnityEngine.Rect, UnityEngine.Bounds, UnityEngine.Matrix4x4 and
// UnityEngine.Ray: plain geometry values with real arithmetic.
using System;

namespace UnityEngine
{
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        public Vector3 size { get { return extents * 2f; } }

        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = center - extents;
            Vector3 hi = center + extents;
            lo = new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z));
            hi = new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z));
            center = (lo + hi) * 0.5f;
            extents = (hi - lo) * 0.5f;
        }
    }

    public struct Matrix4x4
    {
        // The top three rows; the bottom row of an affine matrix is always (0, 0, 0, 1).
        private float m00, m01, m02, m03;
        private float m10, m11, m12, m13;
        private float m20, m21, m22, m23;

        // Translation * Rotation * Scale: a point is scaled, then rotated, then moved.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 right = q * new Vector3(s.x, 0f, 0f);
            Vector3 up = q * new Vector3(0f, s.y, 0f);
            Vector3 fwd = q * new Vector3(0f, 0f, s.z);
            Matrix4x4 m = new Matrix4x4();
            m.m00 = right.x; m.m01 = up.x; m.m02 = fwd.x; m.m03 = pos.x;
            m.m10 = right.y; m.m11 = up.y; m.m12 = fwd.y; m.m13 = pos.y;
            m.m20 = right.z; m.m21 = up.z; m.m22 = fwd.z; m.m23 = pos.z;
            return m;
        }

        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            return new Vector3(
                m00 * point.x + m01 * point.y + m02 * point.z + m03,
                m10 * point.x + m11 * point.y + m12 * point.z + m13,
                m20 * point.x + m21 * point.y + m22 * point.z + m23);
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        /// <summary>
        /// Unity's Ray lets origin and direction be set after construction, and its direction
        /// setter normalises the value; here both are read-only.
        /// </summary>
        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }
}
