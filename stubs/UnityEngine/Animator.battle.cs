// Stand-in for UnityEngine.Animator.CrossFade (the core Animator stand-in has no CrossFade yet): like
// Play, it changes no visible state here; the host's clip stand-ins raise the clips' events.
namespace UnityEngine
{
	public static class AnimatorCrossFade
	{
		public static void CrossFade(this Animator animator, string stateName, float normalizedTransitionDuration) { }
	}
}
