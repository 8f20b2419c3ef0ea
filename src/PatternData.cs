/*
 * Holds display data for one gesture pattern.
 */
using System;
using UnityEngine;

public class PatternData
{
	public int Id
	{
		get;
		set;
	}

	/// <summary>
	/// The name is parsed case-insensitively into ShapePattern. An unknown name is logged and gives
	/// GestureShape.None.
	/// </summary>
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

	public string EffectImage
	{
		get;
		set;
	}

	public string UIImage
	{
		get;
		set;
	}

	public float RotateAngle
	{
		get;
		set;
	}
	public string CNYAnimator
	{
		get;
		set;
	}
}
