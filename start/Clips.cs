// The host's stand-in for an Animator's clips whose last frame carries an animation event: while its
// object is active, each time a clip's length has played the event runs (a transition's fade-in, then
// its fade-out, each ends with one).
using System;
using UnityEngine;

public class ClipEvents : MonoBehaviour
{
	public float length = 0.5f;
	public Action onClipEnd;
	float played;

	void OnEnable() { played = 0f; }

	void Update()
	{
		played += Time.deltaTime;
		if (played + 1e-4f < length) return;
		played = 0f;
		onClipEnd?.Invoke();
	}

	/// <summary>Puts clip events on an Animator's object, which starts hidden as in the scene.</summary>
	public static ClipEvents On(Component animator, float length, Action onClipEnd)
	{
		animator.gameObject.SetActive(false);
		ClipEvents clips = animator.gameObject.AddComponent<ClipEvents>();
		clips.length = length;
		clips.onClipEnd = onClipEnd;
		return clips;
	}
}
