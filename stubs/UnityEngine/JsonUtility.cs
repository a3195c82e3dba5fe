// Stands in for Unity's UnityEngine.JsonUtility and ColorUtility: JSON of a type's serialized fields (public or [SerializeField]) through System.Text.Json; HTML colour parsing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class JsonUtility
	{
		private static readonly JsonSerializerOptions _options = new JsonSerializerOptions
		{
			IncludeFields = true,
			NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { SerializedFieldsOnly } }
		};

		private static void SerializedFieldsOnly(JsonTypeInfo inInfo)
		{
			// Dictionaries return here and are written by System.Text.Json as JSON objects, unlike
			// Unity's JsonUtility, which skips dictionary fields.
			if (inInfo.Kind != JsonTypeInfoKind.Object || inInfo.Type.Namespace == "System")
			{
				return;
			}
			inInfo.Properties.Clear();
			HashSet<string> seen = new HashSet<string>();
			for (Type t = inInfo.Type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Fields of any nested class are written whether or not that class carries
					// [Serializable], which Unity requires before it serializes a nested class's
					// fields.
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || !seen.Add(f.Name))
					{
						continue;
					}
					FieldInfo field = f;
					JsonPropertyInfo p = inInfo.CreateJsonPropertyInfo(f.FieldType, f.Name);
					p.Get = o => field.GetValue(o);
					p.Set = (o, v) => field.SetValue(o, v);
					inInfo.Properties.Add(p);
				}
			}
		}

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return "";
			}
			JsonSerializerOptions options = prettyPrint ? new JsonSerializerOptions(_options) { WriteIndented = true } : _options;
			return JsonSerializer.Serialize(obj, obj.GetType(), options);
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return default(T);
			}
			try
			{
				return JsonSerializer.Deserialize<T>(json, _options);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}
	}

	public sealed class ColorUtility
	{
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color(0f, 0f, 0f, 1f);
			if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#')
			{
				return false;
			}
			string hex = htmlString.Substring(1);
			if (hex.Length == 3 || hex.Length == 4)
			{
				string expanded = "";
				foreach (char ch in hex)
				{
					expanded += new string(ch, 2);
				}
				hex = expanded;
			}
			uint value;
			if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
			{
				return false;
			}
			if (hex.Length == 6)
			{
				value = (value << 8) | 0xFF;
			}
			color = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
			return true;
		}
	}
}
