/*
 * Plays the listed animations in order on track 0, each one non-looping. After each animation it
 * waits for that animation's length from the skeleton data, plus durationBetweenAnimation. Each
 * pass starts with delayStart and ends with endTimeOffset, and the whole pass repeats while isLoop
 * is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;

[RequireComponent (typeof(SkeletonAnimation))]
public class SpinePlayer : MonoBehaviour
{
	[SerializeField]
	private bool isLoop;
	[SerializeField]
	private float delayStart;
	[SerializeField]
	private float durationBetweenAnimation;
	[SerializeField]
	private float endTimeOffset;
	
	[SerializeField]
	private List<string> animationArray = new List<string> ();
	
	
	[SerializeField]
	private bool playOnStart = true;
	
	SkeletonAnimation sAnimation;
	
	/// <summary>
	/// The component is fetched on first use and then cached.
	/// </summary>
	private SkeletonAnimation SAnimation
	{
		get
		{
			if (sAnimation == null)
			{
				sAnimation = GetComponent<SkeletonAnimation> ();
			}
			return sAnimation;
		}
		set
		{
			sAnimation = value;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		if (playOnStart)
		{
			StartCoroutine (Play ());
		}
	}
	
	IEnumerator Play ()
	{
		do
		{
			
			yield return new WaitForSeconds (delayStart);
			// Count is read again on every step, so names added during a pass still play if the
			// loop has not yet passed their position.
			for (int i = 0; i < animationArray.Count; i++)
			{
				string animationName = animationArray [i];
				SAnimation.state.SetAnimation (0, animationName, false);
				yield return new WaitForSeconds (SAnimation.skeletonDataAsset.GetSkeletonData (true).FindAnimation (animationName).Duration);  	
				yield return new WaitForSeconds (durationBetweenAnimation);
			}
			yield return new WaitForSeconds (endTimeOffset);	
			
		}
		while (isLoop);
		
	}
	
	
	public void AddAnimation (string animationName)
	{
		animationArray.Add (animationName);
	}
	/// <summary>
	/// Returns every animation name in the skeleton data, in its stored order.
	/// </summary>
	public string[] GetAnimation ()
	{
		Spine.Animation[] animations = SAnimation.skeletonDataAsset.GetSkeletonData (true).Animations.ToArray ();
		string[] names = new string[animations.Length];
		for (int i = 0; i < names.Length; i++)
		{
			names [i] = animations [i].Name;
		}
		return names;
	}
}
