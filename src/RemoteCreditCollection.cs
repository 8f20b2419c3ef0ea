using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The credits waiting to be collected, read from their saved JSON list (GameSave.CachedRemoteCredits).
/// An empty or unreadable text gives an empty list.
/// </summary>
public class RemoteCreditCollection
{
    public List<RemoteCredit> RemoteCreditList { get; private set; }

    public RemoteCreditCollection(string json)
    {
        try
        {
            RemoteCreditList = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<List<RemoteCredit>>(json);
        }
        catch (JsonException)
        {
            RemoteCreditList = null;
        }
        if (RemoteCreditList == null)
        {
            RemoteCreditList = new List<RemoteCredit>();
        }
    }
}
