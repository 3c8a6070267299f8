using UnityEngine;

namespace Utils
{
    public static class MathUtils
    {
        /// <summary>
        /// The vector of that length at that angle in degrees, counted from +x towards +y.
        /// </summary>
        public static Vector2 Vector2(float angle, float length)
        {
            float radians = angle * Mathf.Deg2Rad;
            return new Vector2(Mathf.Cos(radians) * length, Mathf.Sin(radians) * length);
        }
    }
}
