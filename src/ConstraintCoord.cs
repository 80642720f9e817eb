/*
 * A serializable min/max range on one axis, with clamping, bounds tests and random picks inside
 * it.
 */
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

	public bool IsOutOfLimits(float value)
	{
		return value < min || value > max;
	}

	public bool IsOutOfLimits(float value, bool movingPositive)
	{
		// Only the bound in the direction of travel counts: with range 0–10, −1 is not out when
		// moving positive, but 11 is.
		return movingPositive ? value > max : value < min;
	}

	public float GetRandom()
	{
		return UnityEngine.Random.Range(min, max);
	}

	public void SetNearValue(float center, float range)
	{
		min = center - range;
		max = center + range;
	}

	public bool IsCloserMaxBound(float value, float offset)
	{
		// True only when value exceeds max by more than offset: with max 10 and offset 2, 12.5 is
		// true and 12 is false.
		return value > max + offset;
	}
}
