using System.Collections;
using CalviNor;
using Evmevan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The artifacts menu's first row: how many artifacts are owned and the relics the next one costs.
/// Its button opens the spin popup, where the artifact is drawn.
/// </summary>
public class ArtifactHandlerCell : GameTableViewCell
{
    [SerializeField]
    protected Button purchaseButton;
    [SerializeField]
    protected TextMeshProUGUI price;
    [SerializeField]
    protected TextMeshProUGUI count;

    public Button PurchaseButton { get { return purchaseButton; } }

    public override void UpdateInformations()
    {
        count.text = DataCenter.Instance.ArtifactsList.Count + "/" + DataCenter.ArtifactDataDic.Count;
    }

    public override void UpdateProgressiveInformations()
    {
        long cost;
        bool canBuy = DataCenter.Instance.CheckArtifactPrice(out cost) && DataCenter.Instance.AvailableArtifactCount > 0;
        price.text = DataCenter.Instance.AvailableArtifactCount > 0 ? cost.ToDecimalDisplay() : Language.Get("txt_max", "Game");
        purchaseButton.interactable = canBuy;
    }

    public void OnPurchaseClicked()
    {
        long cost;
        if (DataCenter.Instance.CheckArtifactPrice(out cost) && DataCenter.Instance.AvailableArtifactCount > 0)
        {
            Hashtable hashtable = new Hashtable();
            hashtable[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.SpinPopup);
            SceneInstance<PopupManager>.Instance.ShowPopup(hashtable);
        }
    }
}
