// Stand-in for the GameSparks SDK: the requests the game sends (GameSparks.Api.Requests), with the setters it calls.
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Server;

namespace GameSparks.Api.Requests
{
	public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
	{
		// The SDK sends the device's id with every device sign-in.
		public DeviceAuthenticationRequest() : base(".DeviceAuthenticationRequest", d => new AuthenticationResponse(d)) { Set("deviceId", BackendServer.DeviceId); }
		public DeviceAuthenticationRequest SetDisplayName(string displayName) { return Set("displayName", displayName); }
	}

	public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
	{
		public RegistrationRequest() : base(".RegistrationRequest", d => new RegistrationResponse(d)) { }
		public RegistrationRequest SetUserName(string userName) { return Set("userName", userName); }
		public RegistrationRequest SetDisplayName(string displayName) { return Set("displayName", displayName); }
		public RegistrationRequest SetPassword(string password) { return Set("password", password); }
	}

	public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
	{
		public AuthenticationRequest() : base(".AuthenticationRequest", d => new AuthenticationResponse(d)) { }
		public AuthenticationRequest SetUserName(string userName) { return Set("userName", userName); }
		public AuthenticationRequest SetPassword(string password) { return Set("password", password); }
	}

	public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
	{
		public FacebookConnectRequest() : base(".FacebookConnectRequest", d => new AuthenticationResponse(d)) { }
		public FacebookConnectRequest SetAccessToken(string accessToken) { return Set("accessToken", accessToken); }
		public FacebookConnectRequest SetSwitchIfPossible(bool switchIfPossible) { return Set("switchIfPossible", switchIfPossible); }
		public FacebookConnectRequest SetErrorOnSwitch(bool errorOnSwitch) { return Set("errorOnSwitch", errorOnSwitch); }
		public FacebookConnectRequest SetSyncDisplayName(bool syncDisplayName) { return Set("syncDisplayName", syncDisplayName); }
	}

	public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
	{
		public AccountDetailsRequest() : base(".AccountDetailsRequest", d => new AccountDetailsResponse(d)) { }
	}

	public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
	{
		public PushRegistrationRequest() : base(".PushRegistrationRequest", d => new PushRegistrationResponse(d)) { }
		public PushRegistrationRequest SetDeviceOS(string deviceOS) { return Set("deviceOS", deviceOS); }
		public PushRegistrationRequest SetPushId(string pushId) { return Set("pushId", pushId); }
	}

	public class GetPropertySetRequest : GSTypedRequest<GetPropertySetRequest, GetPropertySetResponse>
	{
		public GetPropertySetRequest() : base(".GetPropertySetRequest", d => new GetPropertySetResponse(d)) { }
		public GetPropertySetRequest SetPropertySetShortCode(string shortCode) { return Set("propertySetShortCode", shortCode); }
	}

	public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
	{
		public LogEventRequest() : base(".LogEventRequest", d => new LogEventResponse(d)) { }
		public LogEventRequest SetEventKey(string eventKey) { return Set("eventKey", eventKey); }
		public LogEventRequest SetEventAttribute(string name, string value) { return Set(name, value); }
		public LogEventRequest SetEventAttribute(string name, long value) { return Set(name, value); }
		public LogEventRequest SetEventAttribute(string name, double value) { return Set(name, value); }
		public LogEventRequest SetEventAttribute(string name, GSData value) { return Set(name, value); }
	}
}
