// Stand-in for the GameSparks SDK: GSData, a JSON object (BaseData) with typed getters that convert any boxed
// number or numeric string.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace GameSparks.Core
{
	public class GSData
	{
		readonly IDictionary<string, object> m_data;

		public GSData() : this(new Dictionary<string, object>()) { }

		public GSData(IDictionary<string, object> data) { m_data = data; }

		public IDictionary<string, object> BaseData { get { return m_data; } }

		public string JSON { get { return GSJson.To(m_data); } }

		public bool ContainsKey(string name) { return m_data.ContainsKey(name); }

		object Get(string name)
		{
			object value;
			m_data.TryGetValue(name, out value);
			return value;
		}

		// A boxed number as it is, a numeric string parsed, anything else null.
		object Number(string name)
		{
			object value = Get(name);
			string text = value as string;
			if (text == null)
				return value is IConvertible ? value : null;
			long l;
			double d;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
				return l;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return d;
			return null;
		}

		public string GetString(string name)
		{
			object value = Get(name);
			if (value is string || !(value is IConvertible))
				return value as string;
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public int? GetInt(string name)
		{
			object n = Number(name);
			return n == null ? (int?)null : Convert.ToInt32(n, CultureInfo.InvariantCulture);
		}

		public long? GetLong(string name)
		{
			object n = Number(name);
			return n == null ? (long?)null : Convert.ToInt64(n, CultureInfo.InvariantCulture);
		}

		public double? GetDouble(string name)
		{
			object n = Number(name);
			return n == null ? (double?)null : Convert.ToDouble(n, CultureInfo.InvariantCulture);
		}

		public float? GetFloat(string name)
		{
			object n = Number(name);
			return n == null ? (float?)null : Convert.ToSingle(n, CultureInfo.InvariantCulture);
		}

		public bool? GetBoolean(string name)
		{
			object value = Get(name);
			if (value is string)
				return bool.Parse((string)value);
			return value is IConvertible ? Convert.ToBoolean(value, CultureInfo.InvariantCulture) : (bool?)null;
		}

		public GSData GetGSData(string name)
		{
			object value = Get(name);
			IDictionary<string, object> map = value as IDictionary<string, object>;
			return value as GSData ?? (map != null ? new GSData(map) : null);
		}

		public List<GSData> GetGSDataList(string name)
		{
			IList list = Get(name) as IList;
			if (list == null)
				return null;
			List<GSData> ret = new List<GSData>();
			foreach (object item in list)
				ret.Add(item as GSData ?? new GSData((IDictionary<string, object>)item));
			return ret;
		}

		public List<string> GetStringList(string name)
		{
			IList list = Get(name) as IList;
			if (list == null)
				return null;
			List<string> ret = new List<string>();
			foreach (object item in list)
				ret.Add(item == null ? null : Convert.ToString(item, CultureInfo.InvariantCulture));
			return ret;
		}
	}
}
