// A plain stand-in for the Unity engine, not Unity itself: vectors, angles, colours and the
// number helpers that the game's scripts call.
using System;

namespace UnityEngine
{
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);

        /// <summary>
        /// An index other than 0 or 1 gives z here, where Unity throws for anything outside 0 to 2.
        /// </summary>
        public float this[int index] => index == 0 ? x : index == 1 ? y : z;
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 0f ? this / magnitude : zero;

        public override string ToString() => "(" + x + ", " + y + ", " + z + ")";

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 gap = target - current;
            float distance = gap.magnitude;
            return distance <= maxDistanceDelta ? target : current + gap / distance * maxDistanceDelta;
        }
    }

    /// <summary>Holds only the Euler angles, in degrees from 0 to 360.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        /// <summary>Faces along forward; a zero vector gives no turn.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            // Record equality is exact here, unlike Unity's ==, which treats nearly equal vectors
            // as equal.
            if (forward == Vector3.zero)
            {
                return new Quaternion();
            }
            double toDegrees = 180.0 / Math.PI;
            float pitch = (float)(-Math.Asin(forward.normalized.y) * toDegrees), yaw = (float)(Math.Atan2(forward.x, forward.z) * toDegrees);
            return new Quaternion { eulerAngles = new Vector3((pitch + 360f) % 360f, (yaw + 360f) % 360f, 0f) };
        }
    }

    public record struct Color(float r, float g, float b, float a = 1f)
    {
        public static Color black => new Color(0f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f);
    }

    public static class Mathf
    {
        /// <summary>
        /// Math.Clamp throws when min exceeds max, unlike Unity's Mathf.Clamp, which does not.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        /// <summary>A whole number from min up to, but not including, max.</summary>
        public static int Range(int min, int max) => generator.Next(min, max);
    }
}
