using System;
using CalviNor;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The floating offer button of a bundle: its icon and the time left; a touch opens the bundle
/// popup. Hidden images show again when the button is next enabled (when the fairy brings it).
/// </summary>
public class BundleFloatingButton : MonoBehaviour
{
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected Text countdown;

    /// <summary>How long a timed offer runs once its button shows.</summary>
    public const double OfferHours = 24;

    public int BundleId { get; private set; }

    void OnEnable()
    {
        icon.gameObject.SetActive(true);
        countdown.gameObject.SetActive(true);
    }

    public void Initiate(int bundleId)
    {
        BundleId = bundleId;
        // The offer's time starts when its button is first placed.
        if (!GameSave.GetBundleStart(bundleId))
        {
            GameSave.SetBundleTime(bundleId, InGameTimer.RealTime.AddHours(OfferHours).ToString());
        }
        icon.sprite = ShopTableView.Sprites.GetSpriteByName(DataCenter.ShopItemDic[bundleId].FloatingIconName);
        UpdateCountdown();
    }

    public void HideImages()
    {
        icon.gameObject.SetActive(false);
        countdown.gameObject.SetActive(false);
    }

    void Update()
    {
        UpdateCountdown();
    }

    /// <summary>
    /// The time left until the bundle's saved end time; nothing before it is set.
    /// </summary>
    protected void UpdateCountdown()
    {
        DateTime end;
        if (BundleId > 0 && DateTime.TryParse(GameSave.GetBundleTime(BundleId), out end) && end > InGameTimer.RealTime)
        {
            TimeSpan left = end - InGameTimer.RealTime;
            countdown.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
        }
        else
        {
            countdown.text = string.Empty;
        }
    }

    public void OnClick()
    {
        SceneInstance<MainUIController>.Instance.BundleId = BundleId;
        SceneInstance<MainUIController>.Instance.ShowBundlePopup();
    }
}
