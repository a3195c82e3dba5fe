// Stands in for the SimpleJSON plugin (the game's modified copy with JSONClass, Children and ContainsKey):
// a working JSON tree. Parsing is handed to System.Text.Json; values keep their text. A missing key or index
// gives a "missing" node that equals null, reads as 0/""/false, and creates itself in its parent when assigned into.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		public virtual JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { }
		}

		public virtual JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this, null); }
			set { }
		}

		public virtual string Value
		{
			get { return ""; }
			set { }
		}

		public virtual int Count
		{
			get { return 0; }
		}

		public virtual IEnumerable<JSONNode> Children
		{
			get { yield break; }
		}

		public virtual bool ContainsKey(string aKey)
		{
			return false;
		}

		public virtual void Add(string aKey, JSONNode aItem)
		{
		}

		public void Add(JSONNode aItem)
		{
			Add(null, aItem);
		}

		public virtual JSONNode Remove(string aKey)
		{
			return null;
		}

		public virtual JSONNode Remove(JSONNode aNode)
		{
			return null;
		}

		public virtual IEnumerator GetEnumerator()
		{
			yield break;
		}

		internal virtual bool IsNullish
		{
			get { return false; }
		}

		internal virtual void Write(StringBuilder aSB)
		{
			aSB.Append("null");
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		public virtual int AsInt
		{
			get
			{
				string text = Value;
				int v;
				// Text with a fraction, such as "3.7", gives 3 in this stub through the double
				// parse, unlike SimpleJSON, whose AsInt returns 0 whenever int.TryParse fails.
				if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
				{
					return v;
				}
				double d;
				if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d >= int.MinValue && d <= int.MaxValue)
				{
					return (int)d;
				}
				return 0;
			}
			set { SetValue(new JSONData(value.ToString(CultureInfo.InvariantCulture), JSONData.Kind.Literal)); }
		}

		public virtual float AsFloat
		{
			get
			{
				float v;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f;
			}
			set { SetValue(new JSONData(value.ToString("R", CultureInfo.InvariantCulture), JSONData.Kind.Literal)); }
		}

		public virtual bool AsBool
		{
			get
			{
				string text = Value;
				// Only "true" in any case or a non-zero number gives true in this stub, so "0" and
				// "yes" give false, unlike SimpleJSON, which returns true for any non-empty text
				// that bool.TryParse rejects.
				if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
				double d;
				return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d != 0;
			}
			set { SetValue(new JSONData(value ? "true" : "false", JSONData.Kind.Literal)); }
		}

		public virtual JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public virtual JSONClass AsObject
		{
			get { return this as JSONClass; }
		}

		// Writing through AsInt/AsFloat/AsBool: a value node takes the new text, a missing node creates itself.
		internal virtual void SetValue(JSONData aData)
		{
		}

		public static implicit operator JSONNode(string s)
		{
			return (s == null) ? new JSONData(null, JSONData.Kind.Null) : new JSONData(s, JSONData.Kind.String);
		}

		public static implicit operator string(JSONNode d)
		{
			return (d == null) ? null : d.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if ((object)a == null || a.IsNullish)
			{
				return b == null || (b is JSONNode && ((JSONNode)b).IsNullish);
			}
			// A string is compared with the node's text in this stub, so node == "abc" can be
			// true, unlike SimpleJSON, which compares by reference and matches only null against a
			// missing node.
			if (b is string)
			{
				return a.Value == (string)b;
			}
			if (b is JSONNode && ((JSONNode)b).IsNullish)
			{
				return false;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		internal static void WriteString(StringBuilder aSB, string aText)
		{
			aSB.Append('"');
			foreach (char c in aText)
			{
				switch (c)
				{
					case '"': aSB.Append("\\\""); break;
					case '\\': aSB.Append("\\\\"); break;
					case '\n': aSB.Append("\\n"); break;
					case '\r': aSB.Append("\\r"); break;
					case '\t': aSB.Append("\\t"); break;
					case '\b': aSB.Append("\\b"); break;
					case '\f': aSB.Append("\\f"); break;
					default:
						if (c < ' ')
						{
							aSB.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							aSB.Append(c);
						}
						break;
				}
			}
			aSB.Append('"');
		}
	}

	public class JSONArray : JSONNode
	{
		private List<JSONNode> _list = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= _list.Count)
				{
					return new JSONLazyCreator(this, null);
				}
				return _list[aIndex];
			}
			set
			{
				if (aIndex < 0 || aIndex >= _list.Count)
				{
					Add(value);
				}
				else
				{
					_list[aIndex] = value ?? JSONData.MakeNull();
				}
			}
		}

		public override int Count
		{
			get { return _list.Count; }
		}

		public override IEnumerable<JSONNode> Children
		{
			get { return _list.ToArray(); }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			_list.Add(aItem ?? JSONData.MakeNull());
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			int index = _list.FindIndex(n => ReferenceEquals(n, aNode));
			if (index < 0)
			{
				return null;
			}
			_list.RemoveAt(index);
			return aNode;
		}

		public override IEnumerator GetEnumerator()
		{
			foreach (JSONNode node in _list.ToArray())
			{
				yield return node;
			}
		}

		internal override void Write(StringBuilder aSB)
		{
			aSB.Append('[');
			for (int i = 0; i < _list.Count; i++)
			{
				if (i > 0)
				{
					aSB.Append(',');
				}
				_list[i].Write(aSB);
			}
			aSB.Append(']');
		}
	}

	public class JSONClass : JSONNode
	{
		private List<string> _keys = new List<string>();
		private Dictionary<string, JSONNode> _dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				if (aKey != null && _dict.TryGetValue(aKey, out node))
				{
					return node;
				}
				return new JSONLazyCreator(this, aKey);
			}
			set { Add(aKey, value); }
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= _keys.Count)
				{
					return new JSONLazyCreator(this, null);
				}
				return _dict[_keys[aIndex]];
			}
			set
			{
				if (aIndex < 0 || aIndex >= _keys.Count)
				{
					Add(value);
				}
				else
				{
					_dict[_keys[aIndex]] = value ?? JSONData.MakeNull();
				}
			}
		}

		public override int Count
		{
			get { return _keys.Count; }
		}

		public override IEnumerable<JSONNode> Children
		{
			get
			{
				foreach (string key in _keys.ToArray())
				{
					yield return _dict[key];
				}
			}
		}

		public override bool ContainsKey(string aKey)
		{
			return aKey != null && _dict.ContainsKey(aKey);
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null)
			{
				aKey = Guid.NewGuid().ToString();
			}
			if (!_dict.ContainsKey(aKey))
			{
				_keys.Add(aKey);
			}
			_dict[aKey] = aItem ?? JSONData.MakeNull();
		}

		public override JSONNode Remove(string aKey)
		{
			JSONNode node;
			if (aKey == null || !_dict.TryGetValue(aKey, out node))
			{
				return null;
			}
			_dict.Remove(aKey);
			_keys.Remove(aKey);
			return node;
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			foreach (string key in _keys)
			{
				if (ReferenceEquals(_dict[key], aNode))
				{
					return Remove(key);
				}
			}
			return null;
		}

		public override IEnumerator GetEnumerator()
		{
			foreach (string key in _keys.ToArray())
			{
				yield return new KeyValuePair<string, JSONNode>(key, _dict[key]);
			}
		}

		internal override void Write(StringBuilder aSB)
		{
			aSB.Append('{');
			for (int i = 0; i < _keys.Count; i++)
			{
				if (i > 0)
				{
					aSB.Append(',');
				}
				WriteString(aSB, _keys[i]);
				aSB.Append(':');
				_dict[_keys[i]].Write(aSB);
			}
			aSB.Append('}');
		}
	}

	public class JSONData : JSONNode
	{
		internal enum Kind { String, Literal, Null }

		private string _data;
		private Kind _kind;

		internal JSONData(string aData, Kind aKind)
		{
			_data = aData ?? "";
			_kind = aKind;
		}

		internal static JSONData MakeNull()
		{
			return new JSONData(null, Kind.Null);
		}

		public override string Value
		{
			get { return _data; }
			set
			{
				_data = value ?? "";
				_kind = (value == null) ? Kind.Null : Kind.String;
			}
		}

		internal override bool IsNullish
		{
			get { return _kind == Kind.Null; }
		}

		internal override void SetValue(JSONData aData)
		{
			_data = aData._data;
			_kind = aData._kind;
		}

		internal override void Write(StringBuilder aSB)
		{
			if (_kind == Kind.String)
			{
				WriteString(aSB, _data);
			}
			else
			{
				// Numbers and true/false are written without quotes in this stub, unlike
				// SimpleJSON, whose JSONData writes every value as a quoted string.
				aSB.Append(_kind == Kind.Null ? "null" : _data);
			}
		}
	}

	// The node handed out for a key or index that is not there.
	internal class JSONLazyCreator : JSONNode
	{
		private JSONNode _parent;
		private string _key;
		private JSONNode _made;

		public JSONLazyCreator(JSONNode aParent, string aKey)
		{
			_parent = aParent;
			_key = aKey;
		}

		private T Make<T>() where T : JSONNode, new()
		{
			T made = _made as T;
			if (made == null)
			{
				made = new T();
				Set(made);
			}
			return made;
		}

		private void Set(JSONNode aNode)
		{
			_made = aNode;
			if (_key == null)
			{
				_parent.Add(aNode);
			}
			else
			{
				_parent.Add(_key, aNode);
			}
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { Make<JSONClass>().Add(aKey, value); }
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this, null); }
			set { Make<JSONArray>().Add(value); }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null && !(_made is JSONClass))
			{
				Make<JSONArray>().Add(aItem);
			}
			else
			{
				Make<JSONClass>().Add(aKey, aItem);
			}
		}

		public override string Value
		{
			get { return ""; }
			set { SetValue((JSONData)(JSONNode)value); }
		}

		internal override void SetValue(JSONData aData)
		{
			Set(aData);
		}

		public override JSONArray AsArray
		{
			get { return Make<JSONArray>(); }
		}

		public override JSONClass AsObject
		{
			get { return Make<JSONClass>(); }
		}

		internal override bool IsNullish
		{
			get { return true; }
		}

		public override string ToString()
		{
			return "";
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON))
			{
				return null;
			}
			JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument doc = JsonDocument.Parse(aJSON, options))
			{
				return FromElement(doc.RootElement);
			}
		}

		private static JSONNode FromElement(JsonElement aElement)
		{
			switch (aElement.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass obj = new JSONClass();
					foreach (JsonProperty property in aElement.EnumerateObject())
					{
						obj.Add(property.Name, FromElement(property.Value));
					}
					return obj;
				case JsonValueKind.Array:
					JSONArray array = new JSONArray();
					foreach (JsonElement item in aElement.EnumerateArray())
					{
						array.Add(FromElement(item));
					}
					return array;
				case JsonValueKind.String:
					return new JSONData(aElement.GetString(), JSONData.Kind.String);
				case JsonValueKind.Null:
					return JSONData.MakeNull();
				default:
					return new JSONData(aElement.GetRawText(), JSONData.Kind.Literal);
			}
		}
	}
}
