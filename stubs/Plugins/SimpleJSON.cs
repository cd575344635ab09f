// Stand-in for the SimpleJSON library (its early API: JSONNode, JSONClass, JSONArray, JSONData,
// JSON.Parse): a JSON tree that parses and serialises for real. As in SimpleJSON, reading a
// missing key gives a node that compares equal to null, and nodes convert to and from strings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public enum JSONBinaryTag
	{
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
	}

	public class JSONNode
	{
		public virtual void Add(string aKey, JSONNode aItem) { }

		public virtual JSONNode this[int aIndex] { get { return null; } set { } }

		public virtual JSONNode this[string aKey] { get { return null; } set { } }

		public virtual string Value { get { return ""; } set { } }

		public virtual int Count { get { return 0; } }

		public virtual void Add(JSONNode aItem) { Add("", aItem); }

		public virtual JSONNode Remove(string aKey) { return null; }

		public virtual JSONNode Remove(int aIndex) { return null; }

		public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public IEnumerable<JSONNode> DeepChilds
		{
			get
			{
				foreach (var C in Childs)
					foreach (var D in C.DeepChilds)
						yield return D;
			}
		}

		public override string ToString() { return "JSONNode"; }

		public virtual string ToString(string aPrefix) { return "JSONNode"; }

		/// <summary>The node as JSON text.</summary>
		public virtual string ToJSON() { return ToString(); }

		/// <summary>
		/// Parsing here uses the invariant culture, while SimpleJSON's AsInt, AsFloat and AsDouble
		/// use the current culture. Text that is not an integer also falls back to a double cut
		/// toward zero, so "2.9" gives 2 here; SimpleJSON's AsInt tries only int.TryParse and gives
		/// 0.
		/// </summary>
		public virtual int AsInt
		{
			get
			{
				int v = 0;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return v;
				double d;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int)d;
				return 0;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual float AsFloat
		{
			get
			{
				float v = 0.0f;
				if (float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return v;
				return 0.0f;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual double AsDouble
		{
			get
			{
				double v = 0.0;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return v;
				return 0.0;
			}
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public virtual bool AsBool
		{
			get
			{
				bool v = false;
				if (bool.TryParse(Value, out v)) return v;
				return !string.IsNullOrEmpty(Value);
			}
			set { Value = value ? "true" : "false"; }
		}

		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		public static implicit operator JSONNode(string s) { return new JSONData(s); }

		public static implicit operator string(JSONNode d) { return (d == null) ? null : d.Value; }

		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazyCreator) return true;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }

		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }

		public override int GetHashCode() { return base.GetHashCode(); }

		internal static string Escape(string aText)
		{
			StringBuilder result = new StringBuilder(aText.Length + 2);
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
						if (c < ' ') result.Append("\\u").Append(((int)c).ToString("x4"));
						else result.Append(c);
						break;
				}
			}
			return result.ToString();
		}

		/// <summary>Parses JSON text; null when the text is empty.</summary>
		public static JSONNode Parse(string aJSON)
		{
			// A null text gives null here; SimpleJSON's parser reads the text's length first and
			// so throws on null.
			if (aJSON == null) return null;
			int i = 0;
			JSONNode node = ParseValue(aJSON, ref i);
			SkipSpace(aJSON, ref i);
			if (i < aJSON.Length) throw new Exception("JSON Parse: unexpected '" + aJSON[i] + "' at " + i);
			return node;
		}

		static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) ++i;
		}

		static JSONNode ParseValue(string s, ref int i)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length) return null;
			char c = s[i];
			if (c == '{')
			{
				++i;
				JSONClass obj = new JSONClass();
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == '}') { ++i; return obj; }
				while (true)
				{
					SkipSpace(s, ref i);
					if (i >= s.Length) throw new Exception("JSON Parse: unterminated object");
					string key;
					if (s[i] == '"' || s[i] == '\'') key = ParseString(s, ref i);
					else key = ParseBareToken(s, ref i);
					SkipSpace(s, ref i);
					if (i >= s.Length || s[i] != ':') throw new Exception("JSON Parse: ':' expected at " + i);
					++i;
					JSONNode val = ParseValue(s, ref i);
					obj.Add(key, val ?? new JSONData(""));
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',') { ++i; continue; }
					if (i < s.Length && s[i] == '}') { ++i; return obj; }
					throw new Exception("JSON Parse: ',' or '}' expected at " + i);
				}
			}
			if (c == '[')
			{
				++i;
				JSONArray arr = new JSONArray();
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ']') { ++i; return arr; }
				while (true)
				{
					JSONNode val = ParseValue(s, ref i);
					arr.Add(val ?? new JSONData(""));
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',') { ++i; continue; }
					if (i < s.Length && s[i] == ']') { ++i; return arr; }
					throw new Exception("JSON Parse: ',' or ']' expected at " + i);
				}
			}
			if (c == '"' || c == '\'')
			{
				return new JSONData(ParseString(s, ref i));
			}
			string token = ParseBareToken(s, ref i);
			if (token.Length == 0) throw new Exception("JSON Parse: unexpected '" + c + "' at " + i);
			JSONData data = new JSONData(token);
			// This flag, with m_Null, makes the node print bare in JSONData.ToString, which
			// SimpleJSON's JSONData never does.
			data.m_Raw = token != "null";
			if (token == "null") data.m_Null = true;
			return data;
		}

		static string ParseBareToken(string s, ref int i)
		{
			int start = i;
			while (i < s.Length && s[i] != ',' && s[i] != '}' && s[i] != ']' && s[i] != ':' && !char.IsWhiteSpace(s[i])) ++i;
			return s.Substring(start, i - start);
		}

		static string ParseString(string s, ref int i)
		{
			char quote = s[i++];
			StringBuilder sb = new StringBuilder();
			while (i < s.Length)
			{
				char c = s[i++];
				if (c == quote) return sb.ToString();
				if (c == '\\' && i < s.Length)
				{
					char e = s[i++];
					switch (e)
					{
						case 't': sb.Append('\t'); break;
						case 'r': sb.Append('\r'); break;
						case 'n': sb.Append('\n'); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'u':
							if (i + 4 <= s.Length)
							{
								sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier));
								i += 4;
							}
							break;
						default: sb.Append(e); break;
					}
				}
				else sb.Append(c);
			}
			throw new Exception("JSON Parse: unterminated string");
		}
	}

	public class JSONArray : JSONNode, IEnumerable
	{
		private List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_List.Count) return new JSONLazyCreator(this);
				return m_List[aIndex];
			}
			set
			{
				if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value);
				else m_List[aIndex] = value;
			}
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this); }
			set { m_List.Add(value); }
		}

		public override int Count { get { return m_List.Count; } }

		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_List.Count) return null;
			JSONNode tmp = m_List[aIndex];
			m_List.RemoveAt(aIndex);
			return tmp;
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			m_List.Remove(aNode);
			return aNode;
		}

		public override IEnumerable<JSONNode> Childs
		{
			get
			{
				foreach (JSONNode N in m_List) yield return N;
			}
		}

		public IEnumerator GetEnumerator()
		{
			foreach (JSONNode N in m_List) yield return N;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("[");
			for (int i = 0; i < m_List.Count; ++i)
			{
				if (i > 0) sb.Append(',');
				sb.Append(m_List[i].ToString());
			}
			return sb.Append(']').ToString();
		}

		public override string ToString(string aPrefix) { return ToString(); }
	}

	public class JSONClass : JSONNode, IEnumerable
	{
		private List<KeyValuePair<string, JSONNode>> m_Dict = new List<KeyValuePair<string, JSONNode>>();

		int IndexOf(string aKey)
		{
			for (int i = 0; i < m_Dict.Count; ++i) if (m_Dict[i].Key == aKey) return i;
			return -1;
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				int i = IndexOf(aKey);
				if (i >= 0) return m_Dict[i].Value;
				return new JSONLazyCreator(this, aKey);
			}
			set
			{
				int i = IndexOf(aKey);
				if (i >= 0) m_Dict[i] = new KeyValuePair<string, JSONNode>(aKey, value);
				else m_Dict.Add(new KeyValuePair<string, JSONNode>(aKey, value));
			}
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_Dict.Count) return null;
				return m_Dict[aIndex].Value;
			}
			set
			{
				if (aIndex < 0 || aIndex >= m_Dict.Count) return;
				m_Dict[aIndex] = new KeyValuePair<string, JSONNode>(m_Dict[aIndex].Key, value);
			}
		}

		public override int Count { get { return m_Dict.Count; } }

		public IEnumerable<string> Keys
		{
			get
			{
				foreach (var kv in m_Dict) yield return kv.Key;
			}
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (!string.IsNullOrEmpty(aKey))
			{
				int i = IndexOf(aKey);
				if (i >= 0) m_Dict[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
				else m_Dict.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
			}
			else m_Dict.Add(new KeyValuePair<string, JSONNode>(Guid.NewGuid().ToString(), aItem));
		}

		public override JSONNode Remove(string aKey)
		{
			int i = IndexOf(aKey);
			if (i < 0) return null;
			JSONNode tmp = m_Dict[i].Value;
			m_Dict.RemoveAt(i);
			return tmp;
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Dict.Count) return null;
			JSONNode tmp = m_Dict[aIndex].Value;
			m_Dict.RemoveAt(aIndex);
			return tmp;
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			for (int i = 0; i < m_Dict.Count; ++i)
			{
				if (ReferenceEquals(m_Dict[i].Value, aNode))
				{
					m_Dict.RemoveAt(i);
					return aNode;
				}
			}
			return null;
		}

		public override IEnumerable<JSONNode> Childs
		{
			get
			{
				foreach (var N in m_Dict) yield return N.Value;
			}
		}

		public IEnumerator GetEnumerator()
		{
			foreach (var N in m_Dict) yield return N;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			for (int i = 0; i < m_Dict.Count; ++i)
			{
				if (i > 0) sb.Append(',');
				sb.Append('"').Append(Escape(m_Dict[i].Key)).Append("\":").Append(m_Dict[i].Value.ToString());
			}
			return sb.Append('}').ToString();
		}

		public override string ToString(string aPrefix) { return ToString(); }
	}

	public class JSONData : JSONNode
	{
		private string m_Data;
		internal bool m_Raw;
		internal bool m_Null;

		public override string Value
		{
			get { return m_Data; }
			set
			{
				m_Data = value;
				m_Raw = false;
				m_Null = false;
			}
		}

		public JSONData(string aData) { m_Data = aData; }

		public JSONData(float aData) { m_Data = aData.ToString(CultureInfo.InvariantCulture); m_Raw = true; }

		public JSONData(double aData) { m_Data = aData.ToString(CultureInfo.InvariantCulture); m_Raw = true; }

		public JSONData(bool aData) { m_Data = aData ? "true" : "false"; m_Raw = true; }

		public JSONData(int aData) { m_Data = aData.ToString(CultureInfo.InvariantCulture); m_Raw = true; }

		public override int AsInt { get { return base.AsInt; } set { m_Data = value.ToString(CultureInfo.InvariantCulture); m_Raw = true; } }

		public override float AsFloat { get { return base.AsFloat; } set { m_Data = value.ToString(CultureInfo.InvariantCulture); m_Raw = true; } }

		public override double AsDouble { get { return base.AsDouble; } set { m_Data = value.ToString(CultureInfo.InvariantCulture); m_Raw = true; } }

		public override bool AsBool { get { return base.AsBool; } set { m_Data = value ? "true" : "false"; m_Raw = true; } }

		/// <summary>Numbers, true/false and null read or made as such print bare; everything else as a string.</summary>
		public override string ToString()
		{
			// SimpleJSON's JSONData always prints as a quoted string. Here a value parsed as a
			// bare token (such as 42 or true), or built from a number or bool, prints bare, and a
			// parsed null prints as null. A value set through Value prints quoted again.
			if (m_Null) return "null";
			if (m_Raw) return m_Data;
			return "\"" + Escape(m_Data ?? "") + "\"";
		}

		public override string ToString(string aPrefix) { return ToString(); }
	}

	/// <summary>What reading a missing key or index gives: equal to null; setting into it adds it to its parent.</summary>
	internal class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node = null;
		private string m_Key = null;

		public JSONLazyCreator(JSONNode aNode)
		{
			m_Node = aNode;
			m_Key = null;
		}

		public JSONLazyCreator(JSONNode aNode, string aKey)
		{
			m_Node = aNode;
			m_Key = aKey;
		}

		private void Set(JSONNode aVal)
		{
			if (m_Key == null) m_Node.Add(aVal);
			else m_Node.Add(m_Key, aVal);
			m_Node = null;
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this); }
			set
			{
				var tmp = new JSONArray();
				tmp.Add(value);
				Set(tmp);
			}
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set
			{
				var tmp = new JSONClass();
				tmp.Add(aKey, value);
				Set(tmp);
			}
		}

		public override void Add(JSONNode aItem)
		{
			var tmp = new JSONArray();
			tmp.Add(aItem);
			Set(tmp);
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			var tmp = new JSONClass();
			tmp.Add(aKey, aItem);
			Set(tmp);
		}

		public static bool operator ==(JSONLazyCreator a, object b)
		{
			if (b == null) return true;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONLazyCreator a, object b) { return !(a == b); }

		public override bool Equals(object obj)
		{
			if (obj == null) return true;
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode() { return 0; }

		public override string Value { get { return ""; } set { } }

		public override string ToString() { return ""; }

		public override string ToString(string aPrefix) { return ""; }
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
	}
}
