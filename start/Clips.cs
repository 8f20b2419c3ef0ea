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

/// <summary>The host's stand-in for a one-shot effect's particle system set to disable its object when it
/// has played: the object hides itself that long after it is shown, ready to be reused from the pool.</summary>
public class EffectLifetime : MonoBehaviour
{
	public float length = 1f;
	float shown;

	void OnEnable() { shown = 0f; }

	void Update()
	{
		shown += Time.deltaTime;
		if (shown + 1e-4f >= length) gameObject.SetActive(false);
	}
}
