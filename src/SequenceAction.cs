using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SequenceAction : MonoBehaviour
{
	/// <summary>
	/// The caller's array is sorted in place, and Array.Sort does not keep the order of equal
	/// times.
	/// </summary>
	public void Play (params TimeAction[] actions)
	{
		//Sort actions by time
		
		System.Array.Sort (actions, delegate(TimeAction a, TimeAction b) {
			return a.Time.CompareTo(b.Time);
		});
		
		StartCoroutine (Execute (actions));
	}
	IEnumerator Execute (params TimeAction[] actions)
	{
		float countTime = 0;
		for (int i = 0; i < actions.Length; i++)
		{
			// Each wait is the gap since the previous action. For example, times 1, 1 and 3 give
			// waits of 1, 0 and 2 seconds.
			yield return new WaitForSeconds (actions[i].Time - countTime);
			countTime = actions[i].Time;
			actions[i].Callback.Invoke ();
		}
	}
}
