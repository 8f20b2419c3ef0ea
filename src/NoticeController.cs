using CalviNor;
using UnityEngine;

/// <summary>
/// The notice dots of the menu buttons, one per NoticeType (by its value).
/// </summary>
public class NoticeController : SceneInstance<NoticeController>
{
    [SerializeField]
    protected NoticeIcon[] icons = new NoticeIcon[0];

    void Awake()
    {
        instance = this;
    }

    public void SetStatus(NoticeType type, bool isOn)
    {
        int index = (int)type;
        if (index < icons.Length)
        {
            icons[index].SetStatus(isOn);
        }
    }
}
