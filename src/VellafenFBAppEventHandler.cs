/*
 * Forwards in-game events to FBAppEventHandler while enabled, subscribing in OnEnable and
 * unsubscribing in OnDisable. Purchases are logged only for real-money shop items that have both a
 * local price and a currency code. Premium currency is logged only when spent. Achievements are
 * logged by id. Stages are logged at every multiple of 100.
 */
using UnityEngine;

public class VellafenFBAppEventHandler : MonoBehaviour
{
    protected virtual void OnEnable()
    {
        ActionController.OnStorePurchased += HandleOnStorePurchased;
        ActionController.OnPremiumCurrencyIncreased += HandleOnPremiumCurrencyIncreased;
        AchievementHandler.OnAchievementCompleted += HandleOnAchievementCompleted;
        ActionController.OnStageCompleted += HandleOnStageCompleted;
    }

    protected virtual void OnDisable()
    {
        ActionController.OnStorePurchased -= HandleOnStorePurchased;
        ActionController.OnPremiumCurrencyIncreased -= HandleOnPremiumCurrencyIncreased;
        AchievementHandler.OnAchievementCompleted -= HandleOnAchievementCompleted;
        ActionController.OnStageCompleted -= HandleOnStageCompleted;
    }

    #region Handler

    public void HandleOnStorePurchased(int id)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown id.
        ShopItemData _shopItem = DataCenter.ShopItemDic[id];
        if (_shopItem.CurrencyType != ShopCurrency.Real)
        {
            return;
        }
        string productCode = _shopItem.ProductId;
        double price = 0;
        // A product missing either its price or its currency is skipped without logging.
        if (!DataCenter.ProductLocalPriceValueList.TryGetValue(productCode, out price))
        {
            return;
        }
        string currencyCode = string.Empty;
        if (!DataCenter.ProductLocalPriceCurrencyList.TryGetValue(productCode, out currencyCode))
        {
            return;
        }
        FBAppEventHandler.Instance.LogPurchaseEvent((float)price, productCode, currencyCode);
    }

    public void HandleOnPremiumCurrencyIncreased(long amount)
    {
        if (amount < 0)
        {
            // Only negative amounts reach here, and the amount is passed on still negative.
            FBAppEventHandler.Instance.LogSpentCreditsEvent("Gem", amount);
        }
    }

    public void HandleOnAchievementCompleted(int id)
    {
        FBAppEventHandler.Instance.LogUnlockedAchievementEvent("Achievement_" + id);
    }

    public void HandleOnStageCompleted(int stage)
    {
        int step = 100;
        // Example: stages 100 and 200 are logged with step 100; stage 250 is not.
        if (stage % step == 0)
        {
            FBAppEventHandler.Instance.LogAchievedLevelEvent(stage, step);
        }
    }

    /// <summary>
    /// Empty, and not subscribed in OnEnable.
    /// </summary>
    public void HandleOnTutorialCompleted()
    {
    }

    #endregion
}
