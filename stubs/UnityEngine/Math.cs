// Stand-in of the Unity engine: vectors, rotations, colours and random numbers as Unity defines
// them (Euler angles in Z, X, Y order; eulerAngles in 0..360).
using System;

namespace UnityEngine {

public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 down => new Vector3(0, -1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 back => new Vector3(0, 0, -1);
    public static Vector3 left => new Vector3(-1, 0, 0);
    public static Vector3 right => new Vector3(1, 0, 0);

    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
        Vector3 d = target - current;
        float m = d.magnitude;
        return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
    }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
    public static Vector3 operator *(float f, Vector3 a) => a * f;
    public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    const float rad = MathF.PI / 180f;
    public static Quaternion AngleAxis(float angle, Vector3 axis) {
        Vector3 n = axis.normalized * MathF.Sin(angle * rad / 2);
        return new Quaternion(n.x, n.y, n.z, MathF.Cos(angle * rad / 2));
    }
    // Unity turns about z first, then x, then y.
    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

    public Vector3 eulerAngles {
        get {
            float sx = Math.Clamp(2 * (w * x - y * z), -1f, 1f);
            float ex = MathF.Asin(sx), ey, ez = 0;
            if (MathF.Abs(sx) < 0.9999f) {
                ey = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                ez = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
            } else {
                ey = MathF.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
            }
            return new Vector3(Wrap(ex / rad), Wrap(ey / rad), Wrap(ez / rad));
        }
    }
    static float Wrap(float a) => a < 0 ? a + 360 : a >= 360 ? a - 360 : a;

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    // Normalised blend along the shorter way round.
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
        float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
        t = Math.Clamp(t, 0f, 1f);
        Quaternion r = new Quaternion(a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t, a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t);
        float m = MathF.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
        return new Quaternion(r.x / m, r.y / m, r.z / m, r.w / m);
    }
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v) {
        Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
        return new Vector3(r.x, r.y, r.z);
    }
}

/// <summary>
/// Only a few of Unity's Mathf members are here, and Min takes ints only, where Unity also has
/// float and array overloads.
/// </summary>
public static class Mathf {
    public const float Rad2Deg = 180f / MathF.PI;
    public static float Abs(float f) => MathF.Abs(f);
    public static int Min(int a, int b) => Math.Min(a, b);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Sqrt(float f) => MathF.Sqrt(f);
}

public static class Random {
    static System.Random rng = new System.Random();
    public static void InitState(int seed) { rng = new System.Random(seed); }
    // The top is left out for whole numbers and taken in for floats, as in Unity.
    public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
    public static float Range(float min, float max) => min + (max - min) * (rng.Next(0, 16777217) / 16777216f);
}

public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public struct Color32 {
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
}
}
