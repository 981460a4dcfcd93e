// Stand-in for the Unity engine (not Unity): vectors, colours, maths, randomness and time.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => default;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => default;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity => default;
        public static Quaternion Euler(float x, float y, float z) => new() { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new(1, 1, 1);
        public static Color operator *(Color x, Color y) => new(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
    }

    public static class Mathf
    {
        public const float Epsilon = float.Epsilon;
        public static float Min(float a, float b) => System.Math.Min(a, b);
        public static float Min(params float[] values) => System.Linq.Enumerable.Min(values);
        public static float Max(float a, float b) => System.Math.Max(a, b);
        public static float Abs(float f) => System.Math.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Clamp(float value, float min, float max) => System.Math.Clamp(value, min, max);
        public static int RoundToInt(float f) => (int)System.Math.Round(f, System.MidpointRounding.ToEven);
    }

    public static class Random
    {
        private static readonly System.Random random = new();

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

        /// <summary>
        /// The upper bound is excluded.
        /// </summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime => 1f / 60;
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// Scaled time since the start, kept as a double so that a tiny time scale still moves it.
        /// </summary>
        public static double timeAsDouble { get; internal set; }
    }
}
