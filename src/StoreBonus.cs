/*
 * Holds a store bonus package, turning the currency string into a Currency value when it is set.
 */
using System;

public class StoreBonus
{
    public StoreBonus(string packageId, string currency, long credit, string message)
    {
        PackageId = packageId;
        CurrencyId = currency;
        Credits = credit;
        Message = message;
    }

    public string PackageId { get; set; }

    public string CurrencyId
    {
        set
        {
            try
            {
                // Parsing ignores case; any string that Enum.Parse rejects with an
                // ArgumentException falls back to Gem.
                BonusCurrency = (Currency)Enum.Parse(typeof(Currency), value, true);
            }
            catch (ArgumentException)
            {
                BonusCurrency = Currency.Gem;
            }
        }
    }

    public Currency BonusCurrency { get; protected set; }

    public string Message { get; set; }

    public long Credits { get; set; }
}
