using UnityEngine;

/// <summary>
/// A glow on a button that calls for a touch (the leave-battle button); shown while on.
/// </summary>
public class ButtonEffect : MonoBehaviour
{
    [SerializeField]
    protected GameObject effect;

    public void SetStatus(bool isOn)
    {
        effect.SetActive(isOn);
    }
}
