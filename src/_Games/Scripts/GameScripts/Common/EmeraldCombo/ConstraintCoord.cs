// The game's own code (written for the port from its callers): a float range [min, max] set in the inspector or in
// code, used for patrol limits, camera bounds and spawn areas.
using System;
using UnityEngine;

[Serializable]
public struct ConstraintCoord
{
    public float min;
    public float max;

    public ConstraintCoord(float min, float max)
    {
        this.min = min;
        this.max = max;
    }

    public float Clamp(float value)
    {
        return Mathf.Clamp(value, min, max);
    }

    /// <summary>True when the value lies outside the range.</summary>
    public bool IsOutOfLimits(float value)
    {
        return value < min || value > max;
    }

    /// <summary>True when a value moving in that direction has passed the bound it moves to (max when moving positive,
    /// min otherwise). Past the other bound it is not: after turning round the mover is free to come back.</summary>
    public bool IsOutOfLimits(float value, bool movingPositive)
    {
        return movingPositive ? value > max : value < min;
    }

    public float GetRandom()
    {
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>Sets the range to center ± range.</summary>
    public void SetNearValue(float center, float range)
    {
        min = center - range;
        max = center + range;
    }

    /// <summary>True when the value has come within offset of the max bound (or past it): value &gt; max + offset;
    /// a negative offset reaches into the range.</summary>
    public bool IsCloserMaxBound(float value, float offset)
    {
        return value > max + offset;
    }
}
