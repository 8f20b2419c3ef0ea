/*
 * Plays a configured list of Spine animations on a SkeletonGraphic, one after another on track 0.
 * Each time the current animation reports completion, Play starts the next entry. Enabling the
 * object resets the list to the start.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

[RequireComponent (typeof(SkeletonGraphic))]
public class SpineAnimationPlayer : MonoBehaviour
{
	[SerializeField]
	protected List<SpineAnimationSet> animationFlow = new List<SpineAnimationSet> ();
	
	protected SkeletonGraphic animationController;

	public SkeletonGraphic AnimationController
	{
		get
		{
			return animationController;
		}
	}
	void Awake ()
	{
		animationController = GetComponent<SkeletonGraphic>();
		animationController.AnimationState.Complete += AnimationStateCompleted;
	}
	protected int step;
	[SerializeField]
	protected bool playOnStart = true;
	void OnEnable ()
	{
		step = 0;
		if (playOnStart)
		{
			Play ();
		}
	}
	/// <summary>
	/// Spine raises Complete at the end of every loop as well. A looping entry therefore moves on
	/// after its first cycle.
	/// </summary>
	protected virtual void AnimationStateCompleted (Spine.TrackEntry trackEntry)
	{
		Play ();
	}
	public virtual void Play ()
	{
		// After the last entry, nothing new starts, and the final animation keeps running if it
		// loops.
		if (step < animationFlow.Count)
		{
			SpineAnimationSet set = animationFlow [step];
			animationController.AnimationState.SetAnimation (0, set.AnimationName, set.isLoop);
			step ++;
		}
	}
}
[System.Serializable]
public class SpineAnimationSet
{
	public string AnimationName;
	public bool isLoop;
	/// <summary>
	/// This constructor serves code callers, since Unity's serializer fills the public fields
	/// directly.
	/// </summary>
	public SpineAnimationSet (string name, bool isLoop)
	{
		AnimationName = name;
		this.isLoop = isLoop;
	}
}
