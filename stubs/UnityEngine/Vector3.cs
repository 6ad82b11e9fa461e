// Stand-in for Unity's Vector3 and Quaternion value types: the plain values the game reads and
// writes.
namespace UnityEngine
{
    /// <summary>
    /// Both types hold plain float fields. Quaternion's products, Inverse and point rotation use
    /// the unit-quaternion formulas, so their results are right only for rotations of length one,
    /// such as those Euler and LookRotation build.
    /// </summary>
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }

        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public void Normalize() { this = normalized; }
        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }

        // The angle in degrees between the two directions.
        public static float Angle(Vector3 from, Vector3 to)
        {
            float d = Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f);
            return (float)System.Math.Acos(d) * Mathf.Rad2Deg;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public float magnitude { get { return Distance(this, zero); } }
        /// <summary>
        /// Here every component must match exactly, so a vector that differs from another only by
        /// rounding error compares unequal. Unity's == instead treats two vectors as equal when the
        /// squared length of their difference is below about 1e-10.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object other) { return other is Vector3 v && v == this; }
        public override int GetHashCode() { return (x, y, z).GetHashCode(); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        // Rotation by the given angles in degrees: z first, then x, then y, as in Unity.
        public static Quaternion Euler(Vector3 euler)
        {
            float d = Mathf.Deg2Rad / 2f;
            float cx = Mathf.Cos(euler.x * d), sx = Mathf.Sin(euler.x * d), cy = Mathf.Cos(euler.y * d), sy = Mathf.Sin(euler.y * d);
            float cz = Mathf.Cos(euler.z * d), sz = Mathf.Sin(euler.z * d);
            return new Quaternion(sx * cy * cz + cx * sy * sz, cx * sy * cz - sx * cy * sz, cx * cy * sz - sx * sy * cz, cx * cy * cz + sx * sy * sz);
        }

        // The rotation that looks along the direction with Y up (yaw, then pitch; no roll).
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            return Euler(new Vector3(-(float)System.Math.Asin(Mathf.Clamp(f.y, -1f, 1f)) * Mathf.Rad2Deg, Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0f));
        }

        // The angles Euler would take to make this rotation (each in 0..360).
        public Vector3 eulerAngles
        {
            get
            {
                float ex = (float)System.Math.Asin(Mathf.Clamp(2f * (w * x - y * z), -1f, 1f));
                float ey = Mathf.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
                float ez = Mathf.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
                return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
            }
        }

        private static float Wrap(float angle) { return angle < 0 ? angle + 360f : angle; }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        // The inverse of a unit rotation is its conjugate.
        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        // Rotates the point: q * p * conjugate(q).
        public static Vector3 operator *(Quaternion q, Vector3 p)
        {
            float tx = 2f * (q.y * p.z - q.z * p.y), ty = 2f * (q.z * p.x - q.x * p.z), tz = 2f * (q.x * p.y - q.y * p.x);
            return new Vector3(p.x + q.w * tx + (q.y * tz - q.z * ty), p.y + q.w * ty + (q.z * tx - q.x * tz), p.z + q.w * tz + (q.x * ty - q.y * tx));
        }
    }
}
