// Stands in for Animator.CrossFade (SimpleTutorialEntry's show and hide animations): the state is
// not animated here. An extension, as Animator is not partial; a real member would take its place.
namespace UnityEngine
{
	public static class AnimatorCrossFade
	{
		public static void CrossFade(this Animator animator, string stateName, float transitionDuration) { }
	}
}
