using UnityEngine;

/// <summary>
/// The dot on a button telling that something waits there; shown while its status is on.
/// </summary>
public class NoticeIcon : MonoBehaviour
{
    public void SetStatus(bool isOn)
    {
        gameObject.SetActive(isOn);
    }
}
