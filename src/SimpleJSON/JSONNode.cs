/*
 * JSONNode is the base of every JSON value. Its virtual members behave like a plain leaf: no
 * children, a missing-key JSONLazyCreator for string keys, null for positions, writes ignored.
 * JSONArray keeps an ordered list of children. JSONData is a leaf holding the value's text and
 * remembers whether it came from a string, a number, a boolean or null, so that ToString writes it
 * back the same way and Serialize picks the matching JSONBinaryTag. JSONLazyCreator stands for a
 * missing key: it compares equal to null, reads as empty, and writing a key through it creates the
 * missing object in its parent. Parse is a recursive descent parser that throws a
 * FormatException with the position for malformed text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return null; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public void Add(JSONNode aItem)
        {
            // An empty key means "no key": JSONClass gives the item a GUID key, JSONArray appends.
            Add("", aItem);
        }

        public virtual JSONNode Remove(string aKey)
        {
            return null;
        }

        public virtual JSONNode Remove(int aIndex)
        {
            return null;
        }

        public virtual JSONNode Remove(JSONNode aNode)
        {
            return null;
        }

        public virtual IEnumerable<JSONNode> Childs
        {
            get { yield break; }
        }

        /// <summary>
        /// The text of a leaf. Objects, arrays, JSON null and missing keys read as "".
        /// </summary>
        public virtual string Value
        {
            get { return ""; }
        }

        public float AsFloat
        {
            get
            {
                float result;
                if (float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                    return result;
                return 0f;
            }
        }

        public bool AsBool
        {
            get
            {
                bool result;
                if (bool.TryParse(Value, out result))
                    return result;
                return false;
            }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public abstract override string ToString();

        public virtual string ToString(string aPrefix)
        {
            return ToString();
        }

        public abstract void Serialize(System.IO.BinaryWriter aWriter);

        /// <summary>
        /// True for a JSON null and for a JSONLazyCreator, which both compare equal to null.
        /// </summary>
        protected virtual bool IsNull
        {
            get { return false; }
        }

        public static implicit operator string(JSONNode aNode)
        {
            // Only a real C# null gives null; everything else gives its Value.
            if (ReferenceEquals(aNode, null))
                return null;
            return aNode.Value;
        }

        public static implicit operator JSONNode(string aString)
        {
            return new JSONData(aString);
        }

        public static bool operator ==(JSONNode a, object b)
        {
            // The same node, or two null-like nodes (a JSON null, a missing key, a C# null), are
            // equal; any other two nodes are not.
            if (ReferenceEquals(a, b))
                return true;
            JSONNode bNode = b as JSONNode;
            bool aNull = ReferenceEquals(a, null) || a.IsNull;
            bool bNull = ReferenceEquals(b, null) || (!ReferenceEquals(bNode, null) && bNode.IsNull);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            // All null-like nodes are equal to each other, so they share one hash code.
            return IsNull ? 0 : base.GetHashCode();
        }

        internal static string Escape(string aText)
        {
            StringBuilder result = new StringBuilder(aText.Length);
            foreach (char c in aText)
            {
                switch (c)
                {
                    case '\\': result.Append("\\\\"); break;
                    case '\"': result.Append("\\\""); break;
                    case '\n': result.Append("\\n"); break;
                    case '\r': result.Append("\\r"); break;
                    case '\t': result.Append("\\t"); break;
                    case '\b': result.Append("\\b"); break;
                    case '\f': result.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            result.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            result.Append(c);
                        break;
                }
            }
            return result.ToString();
        }

        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null)
                throw new ArgumentNullException("aJSON");
            int pos = 0;
            // A byte order mark left at the start of decoded text is skipped.
            if (aJSON.Length > 0 && aJSON[0] == '\uFEFF')
                pos = 1;
            JSONNode result = ParseValue(aJSON, ref pos);
            SkipWhitespace(aJSON, ref pos);
            if (pos < aJSON.Length)
                throw Error(aJSON, pos, "unexpected '" + aJSON[pos] + "' after the end of the value");
            return result;
        }

        private static FormatException Error(string aJSON, int aPos, string aMessage)
        {
            if (aPos >= aJSON.Length)
                return new FormatException("JSON parse error at end of text: " + aMessage);
            return new FormatException("JSON parse error at position " + aPos + ": " + aMessage);
        }

        private static void SkipWhitespace(string aJSON, ref int aPos)
        {
            while (aPos < aJSON.Length && char.IsWhiteSpace(aJSON[aPos]))
                aPos++;
        }

        private static JSONNode ParseValue(string aJSON, ref int aPos)
        {
            SkipWhitespace(aJSON, ref aPos);
            if (aPos >= aJSON.Length)
                throw Error(aJSON, aPos, "a value was expected");
            switch (aJSON[aPos])
            {
                case '{':
                    return ParseObject(aJSON, ref aPos);
                case '[':
                    return ParseArray(aJSON, ref aPos);
                case '\"':
                    return new JSONData(ParseString(aJSON, ref aPos));
                default:
                    return ParseLiteral(aJSON, ref aPos);
            }
        }

        private static JSONClass ParseObject(string aJSON, ref int aPos)
        {
            JSONClass result = new JSONClass();
            aPos++;
            SkipWhitespace(aJSON, ref aPos);
            if (aPos < aJSON.Length && aJSON[aPos] == '}')
            {
                aPos++;
                return result;
            }
            while (true)
            {
                SkipWhitespace(aJSON, ref aPos);
                if (aPos >= aJSON.Length || aJSON[aPos] != '\"')
                    throw Error(aJSON, aPos, "a quoted key was expected");
                string key = ParseString(aJSON, ref aPos);
                SkipWhitespace(aJSON, ref aPos);
                if (aPos >= aJSON.Length || aJSON[aPos] != ':')
                    throw Error(aJSON, aPos, "':' was expected after the key");
                aPos++;
                // The indexer, not Add, so an empty key stays "" instead of becoming a GUID. A
                // repeated key keeps its last value.
                result[key] = ParseValue(aJSON, ref aPos);
                SkipWhitespace(aJSON, ref aPos);
                if (aPos >= aJSON.Length)
                    throw Error(aJSON, aPos, "'}' was expected to close the object");
                char c = aJSON[aPos++];
                if (c == '}')
                    return result;
                if (c != ',')
                    throw Error(aJSON, aPos - 1, "',' or '}' was expected, not '" + c + "'");
            }
        }

        private static JSONArray ParseArray(string aJSON, ref int aPos)
        {
            JSONArray result = new JSONArray();
            aPos++;
            SkipWhitespace(aJSON, ref aPos);
            if (aPos < aJSON.Length && aJSON[aPos] == ']')
            {
                aPos++;
                return result;
            }
            while (true)
            {
                result.Add(ParseValue(aJSON, ref aPos));
                SkipWhitespace(aJSON, ref aPos);
                if (aPos >= aJSON.Length)
                    throw Error(aJSON, aPos, "']' was expected to close the array");
                char c = aJSON[aPos++];
                if (c == ']')
                    return result;
                if (c != ',')
                    throw Error(aJSON, aPos - 1, "',' or ']' was expected, not '" + c + "'");
            }
        }

        private static string ParseString(string aJSON, ref int aPos)
        {
            int start = aPos;
            StringBuilder result = new StringBuilder();
            aPos++;
            while (aPos < aJSON.Length)
            {
                char c = aJSON[aPos++];
                if (c == '\"')
                    return result.ToString();
                if (c != '\\')
                {
                    result.Append(c);
                    continue;
                }
                if (aPos >= aJSON.Length)
                    break;
                char e = aJSON[aPos++];
                switch (e)
                {
                    case '\"': result.Append('\"'); break;
                    case '\\': result.Append('\\'); break;
                    case '/': result.Append('/'); break;
                    case 'b': result.Append('\b'); break;
                    case 'f': result.Append('\f'); break;
                    case 'n': result.Append('\n'); break;
                    case 'r': result.Append('\r'); break;
                    case 't': result.Append('\t'); break;
                    case 'u':
                        // Exactly four hex digits. A surrogate pair arrives as two escapes and
                        // ends up as the same two UTF-16 chars.
                        int code;
                        if (aPos + 4 > aJSON.Length ||
                            !int.TryParse(aJSON.Substring(aPos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            throw Error(aJSON, aPos - 2, "\\u must be followed by four hex digits");
                        result.Append((char)code);
                        aPos += 4;
                        break;
                    default:
                        throw Error(aJSON, aPos - 2, "unknown escape '\\" + e + "'");
                }
            }
            throw Error(aJSON, start, "the string is not closed");
        }

        private static JSONData ParseLiteral(string aJSON, ref int aPos)
        {
            // A literal runs up to the next whitespace or structural character.
            int start = aPos;
            while (aPos < aJSON.Length && !char.IsWhiteSpace(aJSON[aPos]) && "{}[],:\"".IndexOf(aJSON[aPos]) < 0)
                aPos++;
            string token = aJSON.Substring(start, aPos - start);
            if (token.Length == 0)
                throw Error(aJSON, start, "unexpected '" + aJSON[start] + "'");
            if (token == "true" || token == "false")
                return new JSONData(token, JSONBinaryTag.BoolValue);
            if (token == "null")
                return new JSONData(null);
            // A number starts with a digit, after an optional '-', which also rules out NaN and
            // Infinity.
            int digit = token[0] == '-' ? 1 : 0;
            double number;
            if (digit < token.Length && token[digit] >= '0' && token[digit] <= '9' &&
                double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                int intNumber;
                if (int.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out intNumber))
                    return new JSONData(token, JSONBinaryTag.IntValue);
                return new JSONData(token, JSONBinaryTag.DoubleValue);
            }
            throw Error(aJSON, start, "invalid literal '" + token + "'");
        }
    }

    public class JSONArray : JSONNode
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                // Out-of-range positions return null and the setter ignores them, as in JSONClass.
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return null;
                return m_List[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return;
                m_List[aIndex] = value;
            }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            // Arrays have no keys, so the key is ignored and the item appended.
            m_List.Add(aItem);
        }

        public override string ToString()
        {
            string result = "[";
            foreach (JSONNode N in m_List)
            {
                if (result.Length > 1)
                    result += ", ";
                result += N.ToString();
            }
            result += "]";
            return result;
        }

        public override string ToString(string aPrefix)
        {
            string result = "[ ";
            foreach (JSONNode N in m_List)
            {
                if (result.Length > 2)
                    result += ", ";
                result += "\n" + aPrefix + "   ";
                result += N.ToString(aPrefix + "   ");
            }
            result += "\n" + aPrefix + "]";
            return result;
        }

        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            // An array tag byte, the item count, then each item's own serialization.
            aWriter.Write((byte)JSONBinaryTag.Array);
            aWriter.Write(m_List.Count);
            foreach (JSONNode N in m_List)
                N.Serialize(aWriter);
        }
    }

    public class JSONData : JSONNode
    {
        /// <summary>
        /// The value's text as written in the source (numbers keep their spelling); null for JSON
        /// null.
        /// </summary>
        private string m_Data;

        /// <summary>
        /// Value for strings, IntValue or DoubleValue for numbers, BoolValue for true and false.
        /// </summary>
        private JSONBinaryTag m_Tag;

        public JSONData(string aData)
        {
            m_Data = aData;
            m_Tag = JSONBinaryTag.Value;
        }

        internal JSONData(string aData, JSONBinaryTag aTag)
        {
            m_Data = aData;
            m_Tag = aTag;
        }

        public override string Value
        {
            get { return m_Data ?? ""; }
        }

        protected override bool IsNull
        {
            get { return m_Data == null; }
        }

        public override string ToString()
        {
            if (m_Data == null)
                return "null";
            if (m_Tag == JSONBinaryTag.Value)
                return "\"" + Escape(m_Data) + "\"";
            return m_Data;
        }

        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            // The binary format has no null tag, so JSON null is written as an empty string value.
            aWriter.Write((byte)m_Tag);
            switch (m_Tag)
            {
                case JSONBinaryTag.IntValue:
                    aWriter.Write(int.Parse(m_Data, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture));
                    break;
                case JSONBinaryTag.DoubleValue:
                    aWriter.Write(double.Parse(m_Data, NumberStyles.Float, CultureInfo.InvariantCulture));
                    break;
                case JSONBinaryTag.BoolValue:
                    aWriter.Write(m_Data == "true");
                    break;
                default:
                    aWriter.Write(m_Data ?? "");
                    break;
            }
        }
    }

    public class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private string m_Key;

        /// <summary>
        /// The object or array made by the first write, which later writes reuse.
        /// </summary>
        private JSONNode m_Created;

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        private JSONNode Create(JSONNode aNew)
        {
            // Stores the new node as m_Node[m_Key], the same as a direct write to the parent would
            // (a JSONLazyCreator parent creates itself first; a leaf or array parent ignores it).
            if (m_Created == null)
            {
                m_Created = aNew;
                m_Node[m_Key] = aNew;
            }
            return m_Created;
        }

        public override JSONNode this[string aKey]
        {
            get
            {
                // After a write, reads go to the created node so that further chained writes land
                // in it instead of replacing it.
                if (m_Created != null)
                    return m_Created[aKey];
                return new JSONLazyCreator(this, aKey);
            }
            set
            {
                Create(new JSONClass())[aKey] = value;
            }
        }

        protected override bool IsNull
        {
            get { return true; }
        }

        public override string ToString()
        {
            return "null";
        }

        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            // Written like a JSON null.
            aWriter.Write((byte)JSONBinaryTag.Value);
            aWriter.Write("");
        }
    }
}
