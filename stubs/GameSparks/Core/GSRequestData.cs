// Stand-in for the GameSparks SDK: GSRequestData, the GSData that requests are built from.
using System.Collections.Generic;

namespace GameSparks.Core
{
	public class GSRequestData : GSData
	{
		public GSRequestData() { }

		public GSRequestData(string json) : base((IDictionary<string, object>)GSJson.From(json)) { }

		public GSRequestData Add(string name, object value)
		{
			BaseData[name] = value;
			return this;
		}

		public GSRequestData AddString(string name, string value) { return Add(name, value); }

		public GSRequestData AddNumber(string name, long value) { return Add(name, value); }

		public GSRequestData AddNumber(string name, double value) { return Add(name, value); }

		public GSRequestData AddObject(string name, GSData value) { return Add(name, value); }
	}
}
