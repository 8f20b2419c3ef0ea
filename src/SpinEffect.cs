using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The charge of the artifact spin: the glow fills with the charge ratio and empties on Reset.
/// </summary>
public class SpinEffect : MonoBehaviour
{
    [SerializeField]
    protected Image glow;

    public void ApplyEffect(float ratio)
    {
        glow.fillAmount = Mathf.Clamp01(ratio);
    }

    public void Reset()
    {
        glow.fillAmount = 0f;
    }
}
