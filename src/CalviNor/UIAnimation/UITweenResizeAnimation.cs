/*
 * Adds a uniform scale to the fade-cross tween, following a curve over the tween's progress, and
 * raises one static event whenever any instance stops.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalviNor.UIAnimation
{
    public class UITweenResizeAnimation: UITweenFadeCrossAnimation
    {
		/// <summary>
		/// Static, so a stop on any instance notifies every subscriber.
		/// </summary>
		public static event MethodVoid OnAnimationEnd;

		[SerializeField]
		protected AnimationCurve scalePath = new AnimationCurve(
			new Keyframe(0f, 0f, 0f, 1f),
			new Keyframe(1f, 1f, 1f, 0f)
		);

		public override void AnimationUpdate(float deltaTime)
		{
			base.AnimationUpdate(deltaTime);
			TargetRecTransform.localScale = Vector3.one*scalePath.Evaluate(progressInPercentage);
		}

		public override void Stop()
		{
			base.Stop ();

			if(OnAnimationEnd!=null) OnAnimationEnd();
		}
    }
}
