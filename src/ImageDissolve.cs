/*
 * Fades an Image from one colour to another over a fixed number of timed steps, using a curve to
 * shape the blend. Play starts one fade at a time. Set and SwapColor change the endpoints. A
 * one-shot callback runs when a fade finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ImageDissolve : MonoBehaviour
{
	[SerializeField] private Color32 from;
	[SerializeField] private Color32 to;
	[SerializeField] private AnimationCurve speedCurve;
	[SerializeField] private float time = 0.2f;
	[SerializeField] private float updatePeriod = 0.02f;
    [SerializeField] private Image imageRenderer;
    public CalviNor.MethodVoid callback;

	private IEnumerator fadeRoutine;
	private bool isPlaying = false;
	private bool isSwapColor = false;

	void Start () 
	{
		// The image shows the start colour until the first Play.
		imageRenderer.color = from;
	}

	void OnDisable ()
	{
		// Disabling always leaves the image at the end colour.
		imageRenderer.color = to;
		// The fade's coroutine stops with the object, so a later Play may start again.
		isPlaying = false;
	}

	public void Play ()
	{
		Play ( 0 );
	}

	public void Play ( float delay )
	{
		// A second Play while a fade is running, or while the object is inactive, is ignored.
		if ( isPlaying || !gameObject.activeSelf ) return;
		// Example: time 0.2 and updatePeriod 0.02 give 10 steps. If time is below updatePeriod the
		// step count is 0, the loop is skipped and the image jumps straight to the end colour
		// after the delay.
		int step = ( int ) ( time / updatePeriod ); 
		fadeRoutine = Playing (step, delay);
		isPlaying = true;
		StartCoroutine (fadeRoutine);
	}

	public void Set ( Color32 from, Color32 to, float time = -1 )
	{
		this.from = from;
		this.to = to;
		// -1 is the default meaning "keep the current duration".
		if ( time != -1 ) this.time = time;
	}

	public void SwapColor ()
	{
		// While this flag is on, every finished fade swaps the colours again, so repeated Play
		// calls alternate direction.
		isSwapColor = !isSwapColor;
		Color32 lastFrom = from;
		from = to;
		to = lastFrom;
	}

	private IEnumerator Playing ( int step, float delay)
	{
		float increase = 1f / step;
		float progress = 0;
		yield return new WaitForSeconds (delay);
		for ( int i = 0; i < step; i++ ) 
		{
			yield return new WaitForSeconds ( updatePeriod );
			progress += increase;
			// The curve is sampled at the linear progress; with 10 steps it reaches 1.0 on the
			// last step.
			imageRenderer.color = Color32.Lerp (from, to, speedCurve.Evaluate (progress));
		}
		imageRenderer.color = to;
		isPlaying = false;

		if ( isSwapColor ) SwapColor ();
		if (callback != null) 
		{
			callback ();
			// The callback is cleared after it runs, so each assignment fires at most once.
			callback = null;
		}
	}

    public void SetAlpha ( float a )
    {
        // The colour is forced to white, so any earlier tint is replaced and only the alpha is
        // kept.
        imageRenderer.color = new Color(1, 1, 1, a);
    }
}
