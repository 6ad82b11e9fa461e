/*
 * Holds an inclusive integer range whose endpoints may come in either order, with helpers for
 * membership, interpolation and random picks. The public fields let Unity serialize it.
 */
using UnityEngine;
using System;

[Serializable]
public class IntRange
{
	public IntRange (int start, int end)
	{
		this.start = start;
		this.end = end;
	}
	
	public bool IsInRange (int value)
	{
		// When start >= end the second check applies, so IntRange(5, 2) contains 2 through 5 and
		// IntRange(3, 3) contains only 3.
		if(start < end)
		{
			return value >= start && value <= end;
		}
		
		return value <= start && value >= end;
	}
	
	public int Lerp (float t)
	{
		// Example: IntRange(0, 10).Lerp(0.25f) gives 2.5, which RoundToInt takes to 2.
		return Mathf.RoundToInt (Mathf.Lerp (start, end, t));
	}
	
	public int Random ()
	{
		// Unity's integer Random.Range excludes its maximum, so adding 1 makes end selectable:
		// IntRange(1, 3) returns 1, 2 or 3.
		return UnityEngine.Random.Range (start, end + 1);
	}
	
	public float InverseLerp (int value)
	{
		return Mathf.InverseLerp (start, end, value);
	}
	
	public int Difference
	{
		get
		{
			// Negative when the range runs downward, e.g. -3 for IntRange(5, 2).
			return end - start;
		}
	}
	
	public static bool IsInRange (int start, int end, int value)
	{
		IntRange range = new IntRange(start, end);
		return range.IsInRange (value);
	}
	
	public int start;
	public int end;
}
