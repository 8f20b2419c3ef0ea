/*
 * Maps Spine event names to UnityEvents by index, so eventNames[i] fires eventActions[i]. The
 * handler is subscribed in Start when a SkeletonAnimation is present.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using Spine;
using Spine.Unity;

[RequireComponent (typeof(SkeletonAnimation))]
public class SpineEventTools : MonoBehaviour
{
	[SerializeField]
	private List<string> eventNames;
	[SerializeField]
	private List<UnityEvent> eventActions;
	
	protected SkeletonAnimation spineAnimation;
	
	
	void Start ()
	{
		spineAnimation = gameObject.GetComponent<SkeletonAnimation> ();
		if (spineAnimation)
		{
			spineAnimation.state.Event += HandleEvent;
		}
	}
	
	public void HandleEvent (TrackEntry trackEntry, Spine.Event e)
	{
		// Nothing fires if the two lists differ in length. A name listed more than once fires
		// every matching action.
		if (eventNames.Count == eventActions.Count)
		{
			for (int i = 0; i < eventNames.Count; i++)
			{
				if (e.Data.Name == eventNames [i])
				{
					
					eventActions [i].Invoke ();
				}
			}
		}
	}
}
