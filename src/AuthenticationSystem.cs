/*
 * Static wrappers around GameSparks requests for guest, email, Facebook and password-recovery
 * sign-in, plus account loading and push registration. Each method builds a request and sends it,
 * and reports back through an Action<string>: an empty string means success, and any other text is
 * the error to show. Successful sign-ins and account loads store the returned user id in the
 * shared m_userID, which UserID exposes. UserDetails also fills ServerPlayerPref.ScriptData and
 * hands the response to MyProfile, so it is meant to run after a sign-in has succeeded.
 */
using System;
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.RT;
using GameSparks.Core;

public class AuthenticationSystem
{
	#region Public Properties
	/// <summary>
	/// Starts empty. It is set by every successful sign-in and by UserDetails, and nothing here
	/// clears it.
	/// </summary>
	static string m_userID = string.Empty;
	public static string UserID
	{
		get { return m_userID; }
	}
	#endregion
	
	public static void DeviceAuthetication(Action<string> callback)
	{
		// Random.Range with ints excludes the upper bound, so each part is 10..98. For example,
		// 12, 34 and 56 give "Guest123456".
		var name = string.Format("Guest{0}{1}{2}", UnityEngine.Random.Range(10, 99), UnityEngine.Random.Range(10, 99), UnityEngine.Random.Range(10, 99));
		new DeviceAuthenticationRequest()
		.SetDisplayName(name)
		.Send((response) => {
			if (response.HasErrors)
			{
				// On error the raw error JSON goes to the callback, and m_userID keeps its earlier
				// value.
				callback.Invoke(response.Errors.JSON);
			}
			else
			{
				m_userID = response.UserId;
				callback.Invoke(string.Empty);
			}
		});
	}
	
	
	public static void SaveEmailPassword(string name, string email, string password, Action<string> callback)
	{
		// A null or empty name gets the same random Guest name format as DeviceAuthetication.
		if(string.IsNullOrEmpty(name))
			name = string.Format("Guest{0}{1}{2}", UnityEngine.Random.Range(10, 99), UnityEngine.Random.Range(10, 99), UnityEngine.Random.Range(10, 99));
		// Sent as a custom log event keyed "SaveEmailPassword" carrying the three values as
		// attributes, so it acts on the session that is already signed in.
		new LogEventRequest().SetEventKey("SaveEmailPassword")
        .SetEventAttribute("email", email)
        .SetEventAttribute("password", password)
        .SetEventAttribute("name", name)
        .Send((response) => {
            // An error reply without an ERROR key is passed on as its JSON.
            if (response.HasErrors)
            {
                callback.Invoke(response.Errors.ContainsKey("ERROR") ? response.Errors.GetString("ERROR") : response.Errors.JSON);
            }
            else
            {
                callback.Invoke(string.Empty);
            }
        });
	}

	public static void UserRegistration(string name, string email, string password, Action<string> callback)
	{
		// The email is used as the account user name, and name is only the display name.
		new RegistrationRequest()
        .SetUserName(email)
        .SetDisplayName(name)
        .SetPassword(password)
        .Send((response) => {
            if (response.HasErrors)
            {
                callback.Invoke(response.Errors.JSON);
            }
            else
            {
                m_userID = response.UserId;
                callback.Invoke(string.Empty);
            }
        });
	}

    public static void UserLogin(string email, string password, Action<string> callback)
    {
        new AuthenticationRequest()
        .SetUserName(email)
        .SetPassword(password)
        .Send((response) => {
            if (response.HasErrors)
            {
                // ERROR takes priority over DETAILS as the message passed back.
                if (response.Errors.ContainsKey("ERROR"))
                {
                    callback.Invoke(response.Errors.GetString("ERROR"));
                }
                else
                {
                    callback.Invoke(response.Errors.GetString("DETAILS"));
                }
            }
            else
            {
                m_userID = response.UserId;
                callback.Invoke(string.Empty);
            }
        });
    }
	
	public static void FBLogin(string accessToken, Action<string> callback)
	{
		// The access token comes from the Facebook SDK login in
		// ChooseAccountScreenManager.AuthCallback. The display name is not synced from Facebook.
		new FacebookConnectRequest()
        .SetAccessToken(accessToken)
        .SetSwitchIfPossible(true)
        .SetErrorOnSwitch(true)
        .SetSyncDisplayName(false)
        .Send((response) => {
            if (response.HasErrors)
            {
                if (response.Errors.ContainsKey("ERROR"))
                {
                    callback.Invoke(response.Errors.GetString("ERROR"));
                }
                else
                {
                    callback.Invoke(response.Errors.ContainsKey("DETAILS") ? response.Errors.GetString("DETAILS") : response.Errors.JSON);
                }
                // The full response JSON is logged in addition to the message given to the
                // callback.
                Debug.Log(response.JSONData);
            }
            else
            {
                m_userID = response.UserId;
                callback.Invoke(string.Empty);
            }
        });
	}

    /// <summary>
    /// The recovery request is sent as an AuthenticationRequest with empty credentials, and the
    /// script data "action" selects the operation.
    /// </summary>
    public static void ForgottonPassword(string email, Action<string> callback)
    {
        GSRequestData eventAttribute = new GSRequestData();
        eventAttribute.Add("action", "passwordRecoveryRequest");
        eventAttribute.Add("email", email);
        new AuthenticationRequest()
       .SetUserName(string.Empty)
       .SetPassword(string.Empty)
       .SetScriptData(eventAttribute)
       .Send((response) => {
            // Only an error that carries an ERROR key is reported. Any other reply, including
            // errors without that key, reaches the callback as an empty string, which means
            // success.
            if (response.HasErrors && response.Errors.ContainsKey("ERROR"))
            {
                callback.Invoke(response.Errors.GetString("ERROR"));
            }
            else
            {
                callback.Invoke(string.Empty);
            }
        });
    }

    /// <summary>
    /// The token is the recovery code the user typed. Error handling is the same as in
    /// ForgottonPassword: only ERROR-keyed errors are reported.
    /// </summary>
    public static void ResetPassword(string token, string password, Action<string> callback)
    {
        GSRequestData eventAttribute = new GSRequestData();
        eventAttribute.Add("action", "resetPassword");
        eventAttribute.Add("token", token);
        eventAttribute.Add("password", password);
        new AuthenticationRequest()
       .SetUserName(string.Empty)
       .SetPassword(string.Empty)
       .SetScriptData(eventAttribute)
       .Send((response) => {
            if (response.HasErrors && response.Errors.ContainsKey("ERROR"))
            {
                callback.Invoke(response.Errors.GetString("ERROR"));
            }
            else
            {
                callback.Invoke(string.Empty);
            }
        });
    }
	
	#region User/Player Infromation
	public static void UserDetails(Action<string> callback)
	{
		new AccountDetailsRequest().Send((response) => {
            if (response.HasErrors)
            {
				Debug.Log(response.Errors.JSON);
                callback.Invoke(response.Errors.JSON);
            }
            else
            {
                m_userID = response.UserId;
				// Null script data is replaced with an empty GSData, so later reads of
				// ServerPlayerPref.ScriptData never see null.
				ServerPlayerPref.ScriptData = response.ScriptData;
				if(ServerPlayerPref.ScriptData == null)
					ServerPlayerPref.ScriptData = new GSData();
				// Profile loading happens before the callback, so the callback can rely on
				// MyProfile holding this account's data.
				MyProfile.Instance.LoadPlayerData(response);
                callback.Invoke(string.Empty);
            }
        });
	}
	#endregion
	
	#region PushNotification
	public static void PushRegister(string token)
	{	
		// The device OS is sent as "FCM". There is no callback: failures with an ERROR key are
		// only logged, and other failures are ignored.
		new PushRegistrationRequest()
        .SetDeviceOS("FCM")
        .SetPushId(token)
        .Send((response) => {
            if (response.HasErrors)
            {
                if (response.Errors.ContainsKey("ERROR"))
                {
                    Debug.Log(response.Errors.GetString("ERROR"));
                }
            }
        });
	}
	#endregion
	
}
