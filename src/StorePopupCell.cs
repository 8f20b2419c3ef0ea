/*
 * Shows one store row. Set records the shop id, icon, price and bonus tag, and OnClick buys that
 * id through ActionController. Until IAP is initialized, the price reads "..." behind a locked
 * button sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;

public class StorePopupCell : MonoBehaviour
{
    [SerializeField]
    private Text name;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Text price;
    [SerializeField]
    private Image buttonImage;
    [SerializeField]
    private GameObject extraTag;
    [SerializeField]
    private TMPro.TextMeshProUGUI extraMessage;
    private int id = -1;

    public string Name
    {
        get
        {
            return name.text;
        }
    }

    public void Set(int id, Sprite icon, string name, string price, string productId)
    {
        this.id = id;
        this.icon.sprite = icon;
        this.icon.SetNativeSize();
        if (IAPController.Instance.IsInitialized)
        {
            this.price.text = price;
            buttonImage.sprite = ShopTableView.Sprites.GetSpriteByName("btn_store");
        }
        else
        {
            this.price.text = "...";
            buttonImage.sprite = ShopTableView.Sprites.GetSpriteByName("btn_lock");
        }

        StoreBonus storeBonus;
        // A promotion bonus for this product id shows the extra tag with its message.
        if (PluginWrapper.Instance.IAPPromotion.TryGetValue(productId, out storeBonus))
        {
            extraTag.SetActive(true);
            extraMessage.text = storeBonus.Message;
        }
        else
        {
            extraTag.SetActive(false);
        }

        // SetTitle runs last and can override the promotion tag. Its '+' split decides both the
        // tag text and its visibility.
        SetTitle(name);
    }

    public void OnClick()
    {
        // An id of -1 means Set has not been called, so the click does nothing.
        if (id != -1)
        {
            SceneInstance<ActionController>.Instance.PurchasePackage(id);
        }
    }

    private void SetTitle(string title)
    {
        // For example, "100 Gems+20% more" shows "100 Gems" as the name and "+20% more" on the
        // tag. Only the first two parts are used, so "a+b+c" shows "+b".
        string[] attrs = title.Split('+');
        this.name.text = attrs[0];
        bool hasBonus = attrs.Length > 1;
        if (hasBonus)
        {
            extraMessage.text = "+" + attrs[1];
        }
        extraTag.SetActive(hasBonus);
    }
}
