using System;

/// <summary>
/// The body sent to the verification server: who asks, from which store, and the receipts as
/// triples [store product id, receipt json, signature].
/// </summary>
[Serializable]
public class IAPVerifyContents
{
	public string userid;
	public string os;
	public bool restore;
	public string[] contents;
}
