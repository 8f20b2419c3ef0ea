/*
 * Holds one purchasable bundle: its premium amount, two bonus values, store product id and display
 * price.
 */
using UnityEngine;

public class IAPBundle
{
    public int Id { get; set; }
    public int PremiumValue { get; set; }
    public int BonusValue1 { get; set; }
    public int BonusValue2 { get; set; }
    public string ProductId { get; set; }
    public string DisplayPrice { get; set; }
}
