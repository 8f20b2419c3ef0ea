/*
 * Small math helpers, several written as extension methods: rounding up to long, long min and max,
 * Vector2/Vector3 conversions, and the 2D angle of a vector from the +x axis.
 */
using System;
using UnityEngine;

public static class PGMath {

	public static long CeilToLong(this double value) {
        // Rounds toward positive infinity: 2.1 gives 3, and -2.1 gives -2.
        return (long)Math.Ceiling(value);
    }

	public static long CeilToLong(this float value) {
        return CeilToLong((double)value);
    }

	public static long Max(long value1, long value2) {
        if(value1 >= value2) {
            return value1;
        }
        return value2;
    }

	public static long Min(long value1, long value2) {
        if(value1 >= value2) {
            return value2;
        }
        return value1;
    }

    public static float Angle2D(Vector3 a, Vector3 b)
    {
        return VectorAngle2D(b - a);
    }

    public static float VectorAngle2D(this Vector3 v)
    {
        // Returns radians in [0, 2π). (-1, -1) gives atan(1) + π = 5π/4, (1, -1) gives -π/4 + 2π =
        // 7π/4, and the zero vector falls in the first branch and returns π/2.
        if (v.x == 0) // special cases
            return (v.y >= 0) ? (float)Math.PI / 2 : (float)Math.PI * 3 / 2;
        else if (v.y == 0) // special cases
            return (v.x >= 0) ? 0 : (float)Math.PI;
        float ret = Mathf.Atan(v.y / v.x);
        if (v.x < 0)
            return ret + (float)Math.PI;
        if (v.y < 0)
            return ret + (float)Math.PI * 2;
        return ret;
    }

    public static Vector2 ToVector2(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static Vector3 ToVector3(this Vector2 v)
    {
        return new Vector3(v.x, v.y);
    }

    public static Vector3 ClearZ(this Vector3 v)
    {
        // Vector3 is a struct, so this changes a copy; the caller's vector stays as it was unless
        // the result is assigned back.
        v.z = 0;
        return v;
    }
}
