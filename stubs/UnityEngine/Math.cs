// Stand-in for the Unity engine (not the engine): vectors, rotations and numbers, handed on to
// System.Numerics where it does the math.
using System;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => V.Length();
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
    internal N.Vector3 V => new N.Vector3(x, y, z);
    internal static Vector3 Of(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    // Turns current toward target by at most maxRadiansDelta, its length by at most maxMagnitudeDelta.
    public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
    {
        float from = current.magnitude, to = target.magnitude;
        if (from < 1e-5f || to < 1e-5f) return current;
        float length = from + Math.Clamp(to - from, -maxMagnitudeDelta, maxMagnitudeDelta);
        float angle = MathF.Acos(Math.Clamp(N.Vector3.Dot(current.normalized.V, target.normalized.V), -1, 1));
        if (angle <= maxRadiansDelta) return target.normalized * length;
        N.Vector3 axis = N.Vector3.Cross(current.V, target.V);
        if (axis.Length() < 1e-5f) axis = N.Vector3.Cross(current.V, Math.Abs(current.normalized.y) < 0.9f ? up.V : forward.V);
        return Of(N.Vector3.Transform(current.normalized.V, N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), maxRadiansDelta))) * length;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => Of(a.V + b.V);
    public static Vector3 operator -(Vector3 a, Vector3 b) => Of(a.V - b.V);
    public static Vector3 operator *(Vector3 a, float d) => Of(a.V * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => Of(a.V / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object other) => other is Vector3 v && this == v;
    public override int GetHashCode() => V.GetHashCode();
    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

public struct Vector2
{
    public static Vector2 zero => new Vector2();
}

public struct Quaternion
{
    internal N.Quaternion q;

    private Quaternion(N.Quaternion q) => this.q = q;

    public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

    // The rotation whose forward (z) is the given direction, with y as near to up as it can be.
    public static Quaternion LookRotation(Vector3 forward)
    {
        // A zero forward, or one straight up or down, gives NaN here; Unity returns the identity
        // for a zero forward and a usable rotation for a vertical one.
        N.Vector3 f = N.Vector3.Normalize(forward.V), r = N.Vector3.Normalize(N.Vector3.Cross(Vector3.up.V, f)), u = N.Vector3.Cross(f, r);
        return new Quaternion(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
    }

    internal static Quaternion Inverse(Quaternion rotation) => new Quaternion(N.Quaternion.Inverse(rotation.q));
    internal static Quaternion AngleAxis(float angle, Vector3 axis) => new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis.V), angle * Mathf.Deg2Rad));

    // a * b turns by b first, then by a.
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
    public static Vector3 operator *(Quaternion rotation, Vector3 point) => Vector3.Of(N.Vector3.Transform(point.V, rotation.q));
}

public static class Mathf
{
    public const float Deg2Rad = MathF.PI / 180, Infinity = float.PositiveInfinity;
}

public static class Random
{
    private static readonly System.Random random = new System.Random();

    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }
}

public struct Ray
{
    public Vector3 origin, direction;

    public Ray(Vector3 origin, Vector3 direction)
    {
        this.origin = origin;
        this.direction = direction.normalized;
    }
}
