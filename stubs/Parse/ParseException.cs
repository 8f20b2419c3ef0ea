// Stands in for the Parse SDK's ParseException and its error codes.
using System;

namespace Parse
{
	public class ParseException : Exception
	{
		public enum ErrorCode
		{
			OtherCause = -1,
			ConnectionFailed = 100,
			ObjectNotFound = 101,
			ScriptFailed = 141,
			UsernameMissing = 200,
			PasswordMissing = 201,
			UsernameTaken = 202,
			AccountAlreadyLinked = 208,
			InvalidSessionToken = 209,
			LinkedIdMissing = 250,
		}

		public ParseException(ErrorCode code, string message) : base(message) { Code = code; }

		public ErrorCode Code { get; private set; }
	}
}
