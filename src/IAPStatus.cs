using System;
using System.Collections.Generic;

/// <summary>
/// The verification server's status answer: its state and the client versions it accepts.
/// </summary>
[Serializable]
public class IAPStatus
{
	public IAPCode status;
	public List<int> versions = new List<int>();
}
