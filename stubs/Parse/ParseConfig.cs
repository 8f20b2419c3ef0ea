// Stands in for the Parse SDK's ParseConfig: the server's config values, fetched from ParseServer.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseConfig
	{
		readonly Dictionary<string, object> values;

		ParseConfig(Dictionary<string, object> values) { this.values = values; }

		public static Task<ParseConfig> GetAsync()
		{
			try
			{
				// Fails only when Unity reports no network; no request is ever sent.
				ParseServer.CheckConnection();
				return Task.FromResult(new ParseConfig(new Dictionary<string, object>(ParseServer.Config)));
			}
			catch (Exception e) { return Task.FromException<ParseConfig>(e); }
		}

		public bool TryGetValue<T>(string key, out T result)
		{
			object v;
			result = default(T);
			return values.TryGetValue(key, out v) && ParseObject.Convert(v, out result);
		}
	}
}
