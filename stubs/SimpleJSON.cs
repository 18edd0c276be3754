// Stand-in for the SimpleJSON library's JSONNode and JSONObject, with the members the project's
// files call: hands on to Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
    {
        internal readonly JToken token;

        internal JSONNode(JToken token)
        {
            this.token = token;
        }

        // A text that is not JSON gives null.
        public static JSONNode Parse(string aJSON)
        {
            try
            {
                return wrap(JToken.Parse(aJSON));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static JSONNode wrap(JToken token)
        {
            return token is JObject ? new JSONObject((JObject)token) : new JSONNode(token);
        }

        // A missing key reads as null.
        public JSONNode this[string aKey]
        {
            get
            {
                JToken value = (token as JObject)?[aKey];
                return value == null ? null : wrap(value);
            }
        }

        public JSONObject AsObject => this as JSONObject;

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (KeyValuePair<string, JToken> member in token as JObject ?? new JObject())
            {
                yield return new KeyValuePair<string, JSONNode>(member.Key, wrap(member.Value));
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => token.ToString(Formatting.None);

        public static implicit operator string(JSONNode node)
        {
            // An object converts to its JSON text here, whereas SimpleJSON's string conversion
            // gives an empty string for an object.
            return node == null ? null : node.token.Type == JTokenType.String ? (string)node.token : node.ToString();
        }

        /// <summary>
        /// A null or non-numeric node throws here, whereas SimpleJSON gives 0 for both.
        /// </summary>
        public static implicit operator int(JSONNode node) => (int)node.token;

        public static implicit operator JSONNode(string s) => new JSONNode(new JValue(s));
    }

    public class JSONObject : JSONNode
    {
        public JSONObject() : base(new JObject()) { }

        internal JSONObject(JObject token) : base(token) { }

        // A key already there is replaced.
        public void Add(string aKey, JSONNode aItem)
        {
            ((JObject)token)[aKey] = aItem.token;
        }
    }
}
