using Evmevan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One unlocked skin in the skin picker: its place in the grid, icon and name.
/// </summary>
public class SkinCell : MonoBehaviour
{
    public int id;

    [SerializeField]
    protected Button cellButton;
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected TextMeshProUGUI skinName;

    public Button CellButton { get { return cellButton; } }
    public Image Icon { get { return icon; } }

    public void Init(int id, SkinData data)
    {
        this.id = id;
        skinName.text = Language.Get(data.SkinName, "Game");
    }
}
