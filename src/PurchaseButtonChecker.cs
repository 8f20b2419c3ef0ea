using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a purchase button usable only while the player holds enough of its price's currency;
/// with no currency to check (NA) it follows SetButtonInteractable alone.
/// </summary>
public class PurchaseButtonChecker : MonoBehaviour
{
    [SerializeField]
    protected Button button;

    protected bool buttonInteractable = true;
    protected Currency currency = Currency.NA;
    protected long cost;

    public bool SetButtonInteractable
    {
        set
        {
            buttonInteractable = value;
            Check();
        }
    }

    public void SetTarget(Currency currency, long cost)
    {
        this.currency = currency;
        this.cost = cost;
        Check();
    }

    void Update()
    {
        Check();
    }

    protected void Check()
    {
        button.interactable = buttonInteractable && (currency == Currency.NA || DataCenter.Instance.CheckEnoughCurrency(currency, cost));
    }
}
