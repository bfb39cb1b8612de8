// Stand-in for the GameSparks SDK: the base of every reply, a view over the reply's JSON.
using System.Collections.Generic;

namespace GameSparks.Core
{
	public class GSTypedResponse
	{
		protected readonly GSData m_response;

		public GSTypedResponse(GSData response) { m_response = response; }

		public bool HasErrors { get { return m_response.ContainsKey("error"); } }

		public GSData Errors { get { return m_response.GetGSData("error"); } }

		public GSData ScriptData { get { return m_response.GetGSData("scriptData"); } }

		public IDictionary<string, object> JSONData { get { return m_response.BaseData; } }

		public string JSONString { get { return m_response.JSON; } }
	}
}
