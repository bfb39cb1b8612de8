// Stand-in for the GameSparks SDK: the replies the game reads (GameSparks.Api.Responses).
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class AuthenticationResponse : GSTypedResponse
	{
		public AuthenticationResponse(GSData data) : base(data) { }
		public string UserId { get { return m_response.GetString("userId"); } }
	}

	public class RegistrationResponse : GSTypedResponse
	{
		public RegistrationResponse(GSData data) : base(data) { }
		public string UserId { get { return m_response.GetString("userId"); } }
	}

	public class AccountDetailsResponse : GSTypedResponse
	{
		public AccountDetailsResponse(GSData data) : base(data) { }
		public string UserId { get { return m_response.GetString("userId"); } }
		public string DisplayName { get { return m_response.GetString("displayName"); } }
	}

	public class PushRegistrationResponse : GSTypedResponse
	{
		public PushRegistrationResponse(GSData data) : base(data) { }
	}

	public class GetPropertySetResponse : GSTypedResponse
	{
		public GetPropertySetResponse(GSData data) : base(data) { }
		public GSData PropertySet { get { return m_response.GetGSData("propertySet"); } }
	}

	public class LogEventResponse : GSTypedResponse
	{
		public LogEventResponse(GSData data) : base(data) { }
	}
}
