using UnityEngine;

namespace Common
{
    /// <summary>
    /// Math helpers on the ground plane (x, z of the world are x, y of the 2D vectors).
    /// </summary>
    public static class MathLib
    {
        /// <summary>
        /// value / total clamped to [0, 1]; 0 when total is not positive.
        /// </summary>
        public static float CalculateRatio(float value, float total)
        {
            if (total <= 0f)
            {
                return 0f;
            }
            return Mathf.Clamp01(value / total);
        }

        public static Vector2 ToVector2_XOZ(Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }

        public static Vector3 ToVector3_XOZ(ref Vector2 v)
        {
            return new Vector3(v.x, 0f, v.y);
        }

        /// <summary>
        /// Unit direction from from to to; zero when they coincide.
        /// </summary>
        public static Vector2 GetDirection(Vector2 from, Vector2 to)
        {
            Vector2 d = to - from;
            float len = d.magnitude;
            return len > 1e-6f ? d / len : Vector2.zero;
        }

        public static float GetDistance(Vector2 a, Vector2 b)
        {
            return (b - a).magnitude;
        }

        public static float GetDistance(Vector3 a, Vector3 b)
        {
            return (b - a).magnitude;
        }

        /// <summary>
        /// A random unit vector on the ground plane.
        /// </summary>
        public static Vector3 RandomVector3()
        {
            float angle = Random.Range(0f, Mathf.PI * 2f);
            return new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
        }

        /// <summary>
        /// Square root (of a squared distance).
        /// </summary>
        public static float FastSqrt2(float value)
        {
            return value > 0f ? Mathf.Sqrt(value) : 0f;
        }
    }
}
