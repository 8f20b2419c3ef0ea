using System.Collections.Generic;
using System.Linq;
using CalviNor;
using TMPro;
using UnityEngine;

/// <summary>
/// The costume menu of the customization popup, built from the customization tables: a tab per
/// category (CustomizationMenuDic) and, for the chosen one, a part per costume of the main hero
/// (CustomizationContentDic) in its order, locked until owned. One part of a category is chosen at
/// a time; the saved choice is marked as selected.
/// </summary>
public class CustomizationMenuController : SceneInstance<CustomizationMenuController>
{
    [SerializeField]
    protected Transform partContainer;
    [SerializeField]
    protected CustomizationPart partPrefab;
    [SerializeField]
    protected TextMeshProUGUI categoryText;

    private static SpriteReference sprites;

    protected List<CustomizationPart> parts = new List<CustomizationPart>();

    public static SpriteReference Sprites
    {
        get
        {
            if (sprites == null)
            {
                sprites = Resources.Load<SpriteReference>("ImageDic/CustomizationImages");
            }
            return sprites;
        }
    }

    public string CurrentCategory { get; private set; }

    public List<CustomizationPart> Parts
    {
        get { return parts; }
    }

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        CustomizationMenuData first = DataCenter.CustomizationMenuDic.Values.OrderBy(m => m.Id).FirstOrDefault(m => m.Default)
            ?? DataCenter.CustomizationMenuDic.Values.OrderBy(m => m.Id).FirstOrDefault();
        if (first != null)
        {
            ShowCategory(first.Catergory);
        }
    }

    /// <summary>
    /// A category tab: lists that category's parts.
    /// </summary>
    public void ShowCategory(string category)
    {
        CurrentCategory = category;
        CustomizationMenuData menu = DataCenter.CustomizationMenuDic.Values.FirstOrDefault(m => m.Catergory == category);
        categoryText.text = menu != null ? Evmevan.Language.Get(menu.EffectDescription, "Game") : category;
        partPrefab.gameObject.SetActive(false);
        foreach (CustomizationPart old in parts)
        {
            Destroy(old.gameObject);
        }
        parts.Clear();

        string selected = GameSave.GetSelectedCustomization(category);
        foreach (CustomizationContentData data in DataCenter.CustomizationContentDic.Values
            .Where(d => d.HeroId == 0 && d.Catergory == category).OrderBy(d => d.Order))
        {
            CustomizationPart part = Instantiate(partPrefab, partContainer, false);
            part.gameObject.name = data.Mark;
            part.gameObject.SetActive(true);
            part.SetCustomizationPart(data);
            part.IsLock = !IsOwned(data);
            part.SelectionToggle.isOn = data.Mark == selected;
            part.SelectionToggle.onValueChanged.AddListener(isOn => OnPartToggled(part, isOn));
            part.IsInited = true;
            parts.Add(part);
        }
        RefreshVisualSelected();
    }

    public static bool IsOwned(CustomizationContentData data)
    {
        return data.Default || DataCenter.Instance.VellafenCustomization[data.SaveCode];
    }

    void OnPartToggled(CustomizationPart part, bool isOn)
    {
        part.Selected(isOn);
        if (!isOn)
        {
            return;
        }
        foreach (CustomizationPart other in parts)
        {
            if (other != part)
            {
                other.SelectionToggle.isOn = false;
            }
        }
    }

    /// <summary>
    /// Marks the saved choice of each part's category as selected.
    /// </summary>
    public void RefreshVisualSelected()
    {
        foreach (CustomizationPart part in parts)
        {
            part.SetVisualSelected(GameSave.GetSelectedCustomization(part.Data.Catergory) == part.Data.Mark);
        }
    }
}
