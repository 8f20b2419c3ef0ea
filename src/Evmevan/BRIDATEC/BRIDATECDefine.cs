/*
 * Holds a serializable location record and the slide-in direction enum, whose int values the
 * Android client sends to Java.
 */
using System;

namespace Evmevan.BRIDATEC
{
	[Serializable]
	public class InterstitialData
	{
		public string Location;
		public string LocationKey;
	}

	public class BRIDATECDefine
	{
		public enum AnimationType {
			FromBottom = 0,
			FromTop = 1,
			FromLeft = 2,
			FromRight = 3
		}
	}
}
