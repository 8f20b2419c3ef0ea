/// <summary>
/// A purchase the store holds a receipt for. validationData is [receipt json, signature].
/// </summary>
public class IAPVerifiedProduct
{
	public string productId = string.Empty;
	public string transactionId = string.Empty;
	public string[] validationData = new string[0];

	/// <summary>
	/// A fresh product standing for "no purchase".
	/// </summary>
	public static IAPVerifiedProduct EmptyProduct
	{
		get { return new IAPVerifiedProduct(); }
	}
}
