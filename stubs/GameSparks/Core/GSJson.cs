// Stand-in for the GameSparks SDK: GSJson, JSON text to and from plain values (objects become
// Dictionary<string, object>, arrays List<object>, whole numbers long, other numbers double).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GameSparks.Core
{
	public static class GSJson
	{
		static readonly JsonDocumentOptions s_readOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
		static readonly JsonWriterOptions s_writeOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static object From(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json, s_readOptions))
				return Read(doc.RootElement);
		}

		public static string To(object value)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, s_writeOptions))
					Write(writer, value);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> map = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
						map[p.Name] = Read(p.Value);
					return map;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(Read(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			if (value is GSData)
				value = ((GSData)value).BaseData;
			if (value == null)
				w.WriteNullValue();
			else if (value is string)
				w.WriteStringValue((string)value);
			else if (value is bool)
				w.WriteBooleanValue((bool)value);
			else if (value is double || value is float)
				w.WriteNumberValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			else if (value is IDictionary<string, object>)
			{
				w.WriteStartObject();
				foreach (KeyValuePair<string, object> p in (IDictionary<string, object>)value)
				{
					w.WritePropertyName(p.Key);
					Write(w, p.Value);
				}
				w.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				w.WriteStartArray();
				foreach (object item in (IEnumerable)value)
					Write(w, item);
				w.WriteEndArray();
			}
			else
				w.WriteNumberValue(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
		}
	}
}
