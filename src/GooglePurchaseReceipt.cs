/// <summary>
/// The outer receipt of a Google Play purchase; Payload is itself a JSON string.
/// </summary>
public class GooglePurchaseReceipt
{
	public string Store;
	public string TransactionID;
	public string Payload;
}
