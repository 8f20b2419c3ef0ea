// Stands in for SimpleJSON: JSON.Parse hands the text to Newtonsoft.Json.Linq and wraps the tokens
// as JSONNode (JSONClass for objects, JSONArray for arrays, JSONData for values). A key or index
// that is not there (or a JSON null) gives a node that equals null, reads as a null string, false
// and 0, and answers further indexing the same way.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None };
            return JSONNode.Wrap(JToken.ReadFrom(reader));
        }
    }

    public abstract class JSONNode
    {
        internal static readonly JSONNode Missing = new JSONMissing();

        internal static JSONNode Wrap(JToken t)
        {
            if (t is JObject) return new JSONClass((JObject)t);
            if (t is JArray) return new JSONArray((JArray)t);
            if (t is JValue && t.Type != JTokenType.Null) return new JSONData((JValue)t);
            return Missing;
        }

        /// <summary>
        /// These nodes are read-only: no index or key can be assigned, where SimpleJSON lets a node
        /// be set through them.
        /// </summary>
        public virtual JSONNode this[string aKey] { get { return Missing; } }
        public virtual JSONNode this[int aIndex] { get { return Missing; } }
        public virtual string Value { get { return ""; } }
        public virtual int Count { get { return 0; } }

        public double AsDouble
        {
            get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0; }
        }
        public int AsInt { get { return (int)AsDouble; } }
        public float AsFloat { get { return (float)AsDouble; } }
        /// <summary>true or false as written; a number is true when not 0.</summary>
        public bool AsBool { get { bool b; return bool.TryParse(Value, out b) ? b : AsDouble != 0; } }
        public JSONArray AsArray { get { return this as JSONArray; } }

        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = ReferenceEquals(a, null) || a is JSONMissing;
            return b == null ? aNull : (b is JSONMissing && aNull);
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        sealed class JSONMissing : JSONNode
        {
            public override JSONNode this[string aKey] { get { return this; } }
            public override JSONNode this[int aIndex] { get { return this; } }
            public override string Value { get { return null; } }
            public override string ToString() { return "null"; }
        }
    }

    public class JSONData : JSONNode
    {
        readonly JValue token;
        internal JSONData(JValue token) { this.token = token; }

        public override string Value
        {
            get
            {
                if (token.Type == JTokenType.Boolean) return (bool)token ? "true" : "false";
                return System.Convert.ToString(token.Value, CultureInfo.InvariantCulture);
            }
        }
        public override string ToString() { return token.ToString(Formatting.None); }
    }

    /// <summary>
    /// This class cannot be enumerated, where SimpleJSON's JSONClass yields its key and node pairs
    /// in a foreach.
    /// </summary>
    public class JSONClass : JSONNode
    {
        readonly JObject token;
        internal JSONClass(JObject token) { this.token = token; }

        public override JSONNode this[string aKey] { get { return Wrap(token[aKey]); } }
        public override int Count { get { return token.Count; } }
        public override string ToString() { return token.ToString(Formatting.None); }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        readonly JArray token;
        internal JSONArray(JArray token) { this.token = token; }

        public override JSONNode this[int aIndex] { get { return aIndex >= 0 && aIndex < token.Count ? Wrap(token[aIndex]) : Missing; } }
        public override int Count { get { return token.Count; } }
        public override string ToString() { return token.ToString(Formatting.None); }

        public IEnumerator<JSONNode> GetEnumerator() { foreach (JToken t in token) yield return Wrap(t); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
