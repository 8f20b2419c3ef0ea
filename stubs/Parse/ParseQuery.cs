// Stands in for the Parse SDK's ParseQuery<T>: equality conditions over the stored users
// (a dotted key such as "authData.facebook.id" reaches into a linked account).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		readonly List<KeyValuePair<string, object>> conditions = new List<KeyValuePair<string, object>>();

		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			var q = new ParseQuery<T>();
			q.conditions.AddRange(conditions);
			q.conditions.Add(new KeyValuePair<string, object>(key, value));
			return q;
		}

		public Task<IEnumerable<T>> FindAsync()
		{
			try
			{
				ParseServer.CheckConnection();
				// Any class but users finds nothing here, where the real SDK queries that class.
				if (typeof(T) != typeof(ParseUser)) return Task.FromResult(Enumerable.Empty<T>());
				var found = ParseServer.Users.Where(u => conditions.All(c => Matches(u, c.Key, c.Value))).Select(u => (T)(object)ParseUser.Of(u)).ToList();
				return Task.FromResult<IEnumerable<T>>(found);
			}
			catch (Exception e) { return Task.FromException<IEnumerable<T>>(e); }
		}

		static bool Matches(ParseServer.UserRecord u, string key, object value)
		{
			object v = null;
			string[] path = key.Split('.');
			if (path[0] == "authData" && path.Length == 3)
			{
				Dictionary<string, object> link;
				if (u.authData.TryGetValue(path[1], out link)) link.TryGetValue(path[2], out v);
			}
			else if (key == "username") v = u.username;
			else if (key == "objectId") v = u.objectId;
			else u.fields.TryGetValue(key, out v);
			// Values match by their string forms, so 1 equals "1" here.
			return v != null && value != null && Convert.ToString(v) == Convert.ToString(value);
		}
	}
}
