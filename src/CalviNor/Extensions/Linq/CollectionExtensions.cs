using System.Collections.Generic;
using System.Globalization;

namespace CalviNor.Extensions.Linq
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// The JSON tables key their rows by id strings; this gives the same rows keyed by the ids
        /// as numbers. A key that is not a whole number throws FormatException.
        /// </summary>
        public static Dictionary<int, T> ConvertKey<T>(this Dictionary<string, T> source)
        {
            Dictionary<int, T> result = new Dictionary<int, T>(source.Count);
            foreach (KeyValuePair<string, T> pair in source)
            {
                result.Add(int.Parse(pair.Key, NumberStyles.Integer, CultureInfo.InvariantCulture), pair.Value);
            }
            return result;
        }
    }
}
