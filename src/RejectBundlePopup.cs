/*
 * Gives a last chance on a bundle the player is turning down. The text and banner depend on the
 * bundle id held by the main UI controller. Confirm and reject forward to the first BundlePopup
 * found among loaded objects, and reject then closes this popup. While enabled, the popup listens
 * for store purchases and closes on any of them.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;
using Evmevan;
using TMPro;

public class RejectBundlePopup : SimplePopup
{
    [SerializeField]
    protected TextMeshProUGUI description;
    [SerializeField]
    protected TextMeshProUGUI confirmButtonText;
    [SerializeField]
    protected TextMeshProUGUI rejectButtonText;
    [SerializeField]
    protected Image banner;

    protected override void InitPopup()
    {
        base.InitPopup();

        UpdateInformations();
    }

    private void OnEnable()
    {
        ActionController.OnStorePurchased += OnBundlePurchased;
    }

    private void OnDisable()
    {
        ActionController.OnStorePurchased -= OnBundlePurchased;
    }

    public void OnConfirmButtonClicked()
    {
        // Resources.FindObjectsOfTypeAll also returns inactive objects, so a hidden bundle popup
        // is still found. If none exists, the tap does nothing.
        BundlePopup[] popups = Resources.FindObjectsOfTypeAll<BundlePopup>();
        if (popups.Length > 0)
        {
            popups[0].OnButtonClicked();
        }
    }

    public void OnRejectButtonClicked()
    {
        BundlePopup[] popups = Resources.FindObjectsOfTypeAll<BundlePopup>();
        if (popups.Length > 0)
        {
            popups[0].OnRejectButtonClicked();
        }

        // Closes even when no bundle popup was found to forward the rejection to.
        Close();
    }

    private void OnBundlePurchased(int id)
    {
        // Any purchased id closes the popup, not only the bundle on offer.
        Close();
    }

    private void UpdateInformations()
    {
        // Only the Odin bundle gets its own text and banner. Every other id falls back to the
        // generic set.
        if (SceneInstance<MainUIController>.Instance.BundleId == (int)BundleName.Odin)
        {
            description.text = Language.Get("txt_reject_offer_odin_desc", "Game");
            confirmButtonText.text = Language.Get("txt_help_me_odin", "Game");
            rejectButtonText.text = Language.Get("txt_dont_need_you", "Game");
            banner.sprite = ShopTableView.Sprites.GetSpriteByName("StarterPack_Popup_2");
        }
        else
        {
            description.text = Language.Get("txt_reject_offer_desc", "Game");
            confirmButtonText.text = Language.Get("txt_buy_now", "Game");
            rejectButtonText.text = Language.Get("txt_reject_her", "Game");
            banner.sprite = ShopTableView.Sprites.GetSpriteByName("StarterPack_Popup_1");
        }
    }
}
