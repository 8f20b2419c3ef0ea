/// <summary>
/// One row of the verification server's answer: the result for one product.
/// </summary>
public class IAPVerifyResult
{
	public IAPCode result;
	public string productId;
}
