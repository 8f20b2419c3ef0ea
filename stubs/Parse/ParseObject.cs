// Stands in for the Parse SDK's ParseObject: an object's id and its fields.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Parse
{
	public class ParseObject
	{
		internal Dictionary<string, object> fields = new Dictionary<string, object>();

		public string ObjectId { get; internal set; }

		/// <summary>True once the fields are known (after a save, fetch or log-in).</summary>
		public bool IsDataAvailable { get; internal set; }

		public object this[string key]
		{
			get { return fields[key]; }
			set { fields[key] = value; }
		}

		public bool TryGetValue<T>(string key, out T result)
		{
			object v;
			result = default(T);
			if (!fields.TryGetValue(key, out v)) return false;
			return Convert<T>(v, out result);
		}

		internal static bool Convert<T>(object v, out T result)
		{
			result = default(T);
			try
			{
				if (v == null || v is T) { result = (T)v; return v != null || !typeof(T).IsValueType; }
				result = (T)System.Convert.ChangeType(v is Newtonsoft.Json.Linq.JValue jv ? jv.Value : v, typeof(T), CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception) { return false; }
		}
	}
}
