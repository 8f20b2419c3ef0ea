/// <summary>
/// The inner part of a Google Play receipt: the purchase json and its signature.
/// </summary>
public class GooglePurchaseReceiptPayload
{
	public string json;
	public string signature;

	/// <summary>
	/// The payload as [json, signature].
	/// </summary>
	public string[] toArrayString()
	{
		return new string[] { json, signature };
	}
}
