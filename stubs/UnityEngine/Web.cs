// Stand-in for UnityEngine.WWW and WWWForm: there is no outside network on this machine, so a request
// to an outside host ends at once with a network error, as it does here.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, System.IDisposable
	{
		public WWW(string url) : this(url, (byte[])null) { }
		public WWW(string url, WWWForm form) : this(url, form?.data) { }
		/// <summary>
		/// Post data is dropped here; Unity sends it with the request.
		/// </summary>
		public WWW(string url, byte[] postData) { this.url = url; }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData) { }
		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public string error { get { return "Cannot resolve destination host"; } }
		public string text { get { return ""; } }
		public byte[] bytes { get { return new byte[0]; } }
		public int bytesDownloaded { get { return 0; } }
		public float progress { get { return 1f; } }
		public Texture2D texture { get { return new Texture2D(); } }
		public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(); } }
		public override bool keepWaiting { get { return false; } }
		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<string> fields = new List<string>();
		public void AddField(string name, string value) { fields.Add(System.Uri.EscapeDataString(name) + "=" + System.Uri.EscapeDataString(value ?? "")); }
		/// <summary>
		/// Unity sends these bytes in a multipart body; this stub only adds the byte count as text.
		/// </summary>
		public void AddBinaryData(string name, byte[] contents, string fileName = null, string mimeType = null) { fields.Add(System.Uri.EscapeDataString(name) + "=<" + contents.Length + " bytes>"); }
		public byte[] data { get { return System.Text.Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
	}
}
