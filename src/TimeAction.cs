/*
 * A callback and its delay in seconds, for use by SequenceAction.
 */
using UnityEngine;

public class TimeAction
{
	public float Time;
	public TimeActionDelegate Callback;
	public TimeAction (TimeActionDelegate callback, float time)
	{
		Callback = callback;
		Time = time;
	}
}
