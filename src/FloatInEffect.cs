/*
 * Animates a floating text label. Each Play method sets the text, font size and start and end
 * positions, resets count and caches the label colour. Update then moves the label linearly over
 * duration seconds while curve sets the alpha, and deactivates the object at the end. Play(string,
 * bool) uses the serialized path shifted sideways by a random amount. PlayFrom keeps that path's
 * displacement but starts at the given world point.
 */
using CalviNor;
using TMPro;
using UnityEngine;

public class FloatInEffect : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI textBox = null;

    [SerializeField]
    private Vector3 fromPosition;

    [SerializeField]
    private Vector3 toPosition;

    [SerializeField]
    private float duration;

    /// <summary>
    /// By default, alpha is 0 at progress 0 and rises to 1 at progress 1.
    /// </summary>
    [SerializeField]
    AnimationCurve curve =
        new AnimationCurve(
            new Keyframe(1, 1),
            new Keyframe(0, 0)
        );

    [SerializeField]
    private float leftRandom = .1f;
    [SerializeField]
    private float rightRandom = .1f;

    private Color cachedColor = Color.white;
    private float count = 0;
    private float progress = 0;

    /// <summary>
    /// The world position this effect is located.
    /// MT243 Floating Text offset from enemy location
    /// </summary>
    private Vector3 startPosition, endPosition;

    public void Play(string text, Vector3 from, Vector3 to, int fontSize)
    {
        textBox.text = text;
        textBox.fontSize = fontSize;
        count = 0;
        startPosition = from;
        endPosition = to;
        cachedColor = textBox.color;
    }

    public void Play(string text, bool isLarger)
    {
        textBox.text = text;
        textBox.fontSize = (isLarger ? 40 : 30) + Localization.instance.CurrentFontSizeOffset;
        count = 0;
        // The same random x shift goes on both ends, so the path keeps its direction; with the
        // defaults the shift lies between -0.1 and 0.1.
        var random = new Vector3(UnityEngine.Random.Range(-leftRandom, rightRandom), 0);
        startPosition = fromPosition + random;
        endPosition = toPosition + random;
        cachedColor = textBox.color;
    }

    public void PlayFrom(string text, bool isLarger, Vector3 worldPosition)
    {
        textBox.text = text;
        textBox.fontSize = (isLarger ? 40 : 30) + Localization.instance.CurrentFontSizeOffset;
        count = 0;
        startPosition = worldPosition;
        endPosition = startPosition + (toPosition - fromPosition);
        cachedColor = textBox.color;
    }

    private void End()
    {
        count = 0;
        this.gameObject.SetActive(false);
    }

    private void Update()
    {
        // With a duration of 0 this block never runs, so the label stays where it is.
        if (count < duration)
        {
            count += Time.deltaTime;
            progress = count / duration;

            transform.position = Vector3.Lerp(startPosition, endPosition, progress);
            cachedColor.a = curve.Evaluate(progress);
            textBox.color = cachedColor;

            // The last frame can push progress past 1; Vector3.Lerp clamps t, and End then hides
            // the label.
            if (count >= duration)
            {
                End();
            }
        }
    }
}
