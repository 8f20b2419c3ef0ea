/*
 * Static helpers for game math: clamping, weighted random picks, screen-ratio interpolation, 2D
 * angles and rotations, and angle wrapping. The weighted pickers share one pattern: sum the
 * weights, draw a value between 0 and that total, then walk a running sum and return the first
 * entry whose cumulative weight reaches the draw. Angle and the Vector3 rotation build on the
 * degree/radian extension methods and the Vector2 rotation. None of the methods keep state, though
 * several draw from Unity's global random generator.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Calculation
{
    /// <summary>
    /// Return value after clamping
    /// </summary>
    /// <param name="value"></param>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <returns></returns>
    public static float Clamp(float value, float min, float max)
    {
        // With min greater than max, a value below min returns min, because this check runs first.
        if (value < min)
        {
            return min;
        }

        if (value > max)
        {
            return max;
        }

        return value;
    }

    public static int UnityRandomWithSeed(int seed, int min, int max)
    {
        // Reseeds Unity's shared generator for one draw and then writes back the seed read before,
        // so the same seed gives the same value; the int overload of Random.Range excludes max.
        int previousSeed = Random.seed;
        Random.seed = seed;
        int value = Random.Range(min, max);
        Random.seed = previousSeed;
        return value;
    }

    public static int GetRandomIdInSet(List<ProbabilitySet> source)
    {
        // Weights need not sum to 1; for example weights 2, 3 and 5 give a total of 10.
        float totalProbability = 0;
        for (int i = 0; i < source.Count; ++i)
        {
            totalProbability += source[i].Probability;
        }

        // The float overload of Random.Range can return either end. With weights 2, 3 and 5, a
        // draw of 4.0 passes the running sum 2, is reached at 5 and returns the second entry's Id.
        float seed = Random.Range(0, totalProbability);

        float currentProbability = 0;
        for (int y = 0; y < source.Count; ++y)
        {
            currentProbability += source[y].Probability;
            if (seed <= currentProbability)
            {
                return source[y].Id;
            }
        }

        // Reached for an empty list, where the total and the draw are both 0; 0 is then returned
        // as the Id.
        return 0;
    }
    public static int GetRandomIdInSet(List<ProbabilitySet> source, int seed)
    {
        float totalProbability = 0;
        for (int i = 0; i < source.Count; ++i)
        {
            totalProbability += source[i].Probability;
        }

        // A local System.Random makes the pick repeat for the same seed without touching Unity's
        // generator; NextDouble is below 1, so the draw stays below the total.
        System.Random rnd = new System.Random(seed);
        double randomValue = rnd.NextDouble() * totalProbability;

        float currentProbability = 0;
        for (int y = 0; y < source.Count; ++y)
        {
            currentProbability += source[y].Probability;
            if (randomValue <= currentProbability)
            {
                return source[y].Id;
            }
        }

        return 0;
    }

    /// <summary>
    /// The two lists MUST have the same length
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="probabilities"></param>
    /// <returns></returns>
    public static T GetRandomObjectInSet<T>(List<T> source, List<float> probabilities)
    {
        // probabilities is indexed up to source.Count, so it needs at least as many entries as
        // source.
        float totalProbability = 0;
        for (int i = 0; i < source.Count; ++i)
        {
            totalProbability += probabilities[i];
        }

        float seed = Random.Range(0, totalProbability);

        // A draw of exactly 0, which is certain when all weights are 0, returns default(T) instead
        // of the first item.
        if (seed == 0)
        {
            return default(T);
        }

        float currentProbability = 0;
        for (int y = 0; y < source.Count; ++y)
        {
            currentProbability += probabilities[y];
            if (seed <= currentProbability)
            {
                return source[y];
            }
        }

        return default(T);
    }

    /// <summary>
    /// heigth is greater than width
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <returns></returns>
    public static float LerpByScreenRatio(float from, float to)
    {
        // A height/width ratio of 1.3333 maps to t = 0 and 1.7778 to t = 1; for 1920 by 1080,
        // (1.7778 - 1.3333) / 0.4444 = 1. Mathf.Lerp clamps t, so ratios outside that range return
        // from or to.
        float ratio = Screen.height / (float)Screen.width;
        float temp = (ratio - 1.33333342f) / 0.44444445f;
        return Mathf.Lerp(from, to, temp);
    }



    public static float Angle(Vector3 from, Vector3 to)
    {
        return AngleInRadians(from, to).RadiansToAngle();
    }

    public static float AngleInRadians(Vector3 from, Vector3 to)
    {
        Vector3 variation = to - from;
        // x is divided by y, so the angle is measured from the y axis and stays within ±π/2.
        float angle = Mathf.Atan(variation.x / variation.y);
        return angle;
    }

    public static Vector3 Rotation2D(Vector3 point, float angle)
    {
        // Rotates in the XY plane about the origin and keeps z unchanged.
        Vector2 p = new Vector2(point.x, point.y);
        p = Rotation2D(p, angle);
        return new Vector3(p.x, p.y, point.z);
    }

    public static Vector2 Rotation2D(Vector2 point, float angle)
    {
        // Counterclockwise rotation by angle in degrees; for example (1, 0) rotated by 90 gives
        // about (0, 1).
        float rad = angle.AngleToRadians();
        return new Vector2()
        {
            x = point.x * (Mathf.Cos(rad)) - point.y * (Mathf.Sin(rad)),
            y = point.x * (Mathf.Sin(rad)) + point.y * (Mathf.Cos(rad))
        };
    }

    public static Vector3 GetPointFromCircle(Vector3 center, float radius)
    {
        float r = Random.Range(0, radius);
        float theta = Random.Range(0, 360.0f);
        return new Vector3(r * Mathf.Cos(theta), r * Mathf.Sin(theta)) + center;
    }

    public static float AngleToRadians(this float angle)
    {
        return (angle * Mathf.PI) / 180f;
    }

    public static float RadiansToAngle(this float radian)
    {
        return (radian * 180f) / Mathf.PI;
    }

    public static float ConvertToPositiveAngle(float angle)
    {
        // C# % keeps the dividend's sign, so -30 % 360 is -30 and is shifted to 330, while 720
        // becomes 0.
        float returnAngle = angle % 360;
        return returnAngle >= 0 ? returnAngle : returnAngle + 360;
    }

    public static float ConvertToPositiveAngle(float angle, float totalAngle)
    {
        // Same wrapping for any period; for example -1 with totalAngle 4 gives 3.
        float returnAngle = angle % totalAngle;
        return returnAngle >= 0 ? returnAngle : returnAngle + totalAngle;
    }


    /// <summary>
    ///  self rotate this object faster in this direction.
    ///  if target and self are in opposite direction -> return 1 , -1 other.
    /// </summary>
    /// <param name="self"></param>
    /// <param name="target"></param>
    public static int DirectionChase(float self, float target)
    {
        // Both angles are wrapped into [0, 360) so the half-circle test below compares like
        // ranges.
        self = ConvertToPositiveAngle(self);
        target = ConvertToPositiveAngle(target);
        float oppositeAngle = self + 180;
        // When the half-circle ahead of self passes 360, the test flips to the half behind it: for
        // self 270, temp is 90, so target 180 returns -1 and target 0 returns 1.
        if (oppositeAngle > 360)
        {
            float temp = oppositeAngle - 360;
            if (target > temp && target < self)
            {
                return -1;
            }

            return 1;
        }
        else
        {
            // For self 90, target 180 lies in (90, 270) and returns 1; a target equal to self or
            // to the opposite angle returns -1 here.
            if (target > self && target < oppositeAngle)
            {
                return 1;
            }

            return -1;
        }
    }

    public static float Slope(Vector2 a, Vector2 b)
    {
        float delta = b.x - a.x;
        // Equal x values divide by 0.001 instead, so (0,0) to (0,1) gives a slope of 1000 rather
        // than infinity.
        return (b.y - a.y) / (delta == 0 ? 0.001f : delta);
    }

}
