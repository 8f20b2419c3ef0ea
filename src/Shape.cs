/*
 * A gesture template matched by GestureDetector. Type parses a shape name the same way PatternData
 * does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Shape
{
	public int Id
	{
		get;
		set;
	}

	public string Type
	{
		set
		{
			try
			{
				ShapePattern = (GestureShape)Enum.Parse (typeof(GestureShape), value, true);
			}
			catch (ArgumentException)
			{
				Debug.Log (value + "is not presetted shape pattern");
				ShapePattern = GestureShape.None;
			}
		}
	}

	public GestureShape ShapePattern
	{
		get;
		set;
	}

	public int PointCount
	{
		get;
		set;
	}

	public List<int> Pattern
	{
		get;
		set;
	}
	protected List<int> cyclePattern;
	/// <summary>
	/// Built once: Pattern followed by all of it but the last entry, so [0,2,4] becomes
	/// [0,2,4,0,2]. Every rotation is then a window of Pattern.Count entries. Later changes to
	/// Pattern are not seen, and an empty Pattern makes GetRange throw.
	/// </summary>
	public List<int> CyclePattern
	{
		get
		{
			if (cyclePattern == null)
			{
				cyclePattern = new List<int>(Pattern);
				cyclePattern.AddRange (Pattern.GetRange (0, Pattern.Count - 1));
			}
			return cyclePattern;
		}
	}

	public bool Closure
	{
		get;
		set;
	}
}
