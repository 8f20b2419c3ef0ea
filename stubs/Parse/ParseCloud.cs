// Stands in for the Parse SDK's ParseCloud: calls the cloud functions that ParseServer answers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
	public static class ParseCloud
	{
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			try
			{
				T result;
				object v = ParseServer.Run(name, parameters);
				if (!ParseObject.Convert(v, out result)) throw new ParseException(ParseException.ErrorCode.ScriptFailed, "Unexpected result type.");
				return Task.FromResult(result);
			}
			catch (Exception e) { return Task.FromException<T>(e); }
		}
	}
}
