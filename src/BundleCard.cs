using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of an offer: the store icon by name and what it gives; the mark flags the line.
/// </summary>
public class BundleCard : MonoBehaviour
{
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected Text description;
    [SerializeField]
    protected GameObject mark;

    public void SetCard(string iconName, string text, bool isMarked)
    {
        icon.sprite = ShopTableView.Sprites.GetSpriteByName(iconName);
        description.text = text;
        mark.SetActive(isMarked);
    }
}
