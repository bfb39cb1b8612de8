/*
 * Drives the sign-in scene through a GameHost by tapping delegates and setting input fields, then
 * checks the rendered screen text, the scene name and the profile or analytics state. Register
 * takes the email path from the account chooser through the registration form and leaves the host
 * on the registration message. Every test that calls Register taps that message's OK before it
 * reaches the login screen, where Login fills in and submits the form. The password-reset test
 * reads the recovery token from standard error, which it redirects into a StringWriter and
 * restores in finally.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Firebase.Analytics;
using Xunit;

// The sign-in scene's jobs, run the way a player runs them.
public class SignInTests
{
	const string Email = "player@example.com";

	/// <summary>
	/// The confirmation field gets the same password so the form passes its match check, and the
	/// host comes back showing the registration message.
	/// </summary>
	static GameHost Register(string email = Email, string password = "secret1")
	{
		var host = new GameHost();
		host.Do("tap ChooseAccountScreenManager.EmailSignInDelegate");
		host.Do("set UserRegisterScreenManager.emailIF " + email);
		host.Do("set UserRegisterScreenManager.passwordIF " + password);
		host.Do("set UserRegisterScreenManager.confirmPasswordIF " + password);
		host.Do("tap UserRegisterScreenManager.RegisterDelegate");
		return host;
	}

	/// <summary>
	/// Expects the host to be on the login screen already, and returns the screen as it stands
	/// after the login tap.
	/// </summary>
	static string Login(GameHost host, string email, string password)
	{
		host.Do("set LoginScreenManager.emailIF " + email);
		host.Do("set LoginScreenManager.passwordIF " + password);
		return host.Do("tap LoginScreenManager.LoginDelegate");
	}

	[Fact]
	public void StartShowsTheThreeWaysIn()
	{
		// A fresh host opens on the account chooser; the login screen only appears after an email
		// registration.
		string screen = new GameHost().Screen();
		Assert.Contains("ChooseAccountScreenManager [EmailSignInDelegate] [FBSignInDelegate] [GuestSignInDegelate]", screen);
		Assert.DoesNotContain("LoginScreenManager", screen);
	}

	[Fact]
	public void GuestSignInMakesADeviceAccountAndLoadsTheGame()
	{
		// The events are cleared so that Single below finds only this test's Authentication event,
		// since Single throws when more than one matches.
		FirebaseAnalytics.Events.Clear();
		var host = new GameHost();
		host.Do("tap ChooseAccountScreenManager.GuestSignInDegelate");
		Assert.Equal("Menu", host.SceneName);
		Assert.Matches(new Regex("^Guest[0-9]{6}$"), MyProfile.Instance.PlayerName);
		var authentication = FirebaseAnalytics.Events.Single(e => e.Name == "Authentication");
		Assert.Contains(authentication.Parameters, p => p.Name == "AuthType" && p.Value.ToString() == "Device");
	}

	[Fact]
	public void EmailRegistrationLeadsToTheLoginScreenAndLogsIn()
	{
		var host = Register();
		Assert.Contains("MessageScreenManager/titleTxt: Registration", host.Screen());
		Assert.Contains("LoginScreenManager [", host.Do("tap MessageScreenManager.OkDelegate"));
		// Registering alone leaves the scene at Splash; only a successful login moves it to Menu.
		Assert.Equal("Splash", host.SceneName);
		Login(host, Email, "secret1");
		Assert.Equal("Menu", host.SceneName);
	}

	/// <summary>
	/// Each row breaks one check and keeps the earlier fields valid, so the expected message shows
	/// the order of the checks; for example, the third row has a valid email and a mismatched
	/// confirmation.
	/// </summary>
	[Theory]
	[InlineData("", "secret1", "secret1", "Email can't be blank.")]
	[InlineData("player@example", "secret1", "secret1", "Email address's format is not correct.")]
	[InlineData(Email, "secret1", "secret2", "Confirm Password does not match.")]
	public void RegistrationChecksTheFieldsInOrder(string email, string password, string confirmation, string message)
	{
		var host = new GameHost();
		host.Do("tap ChooseAccountScreenManager.EmailSignInDelegate");
		host.Do("set UserRegisterScreenManager.emailIF " + email);
		host.Do("set UserRegisterScreenManager.passwordIF " + password);
		host.Do("set UserRegisterScreenManager.confirmPasswordIF " + confirmation);
		Assert.Contains("UserRegisterScreenManager/statusTxt: " + message, host.Do("tap UserRegisterScreenManager.RegisterDelegate"));
	}

	[Fact]
	public void RegisteringATakenEmailShowsTheBackendsError()
	{
		var host = Register();
		host.Do("tap MessageScreenManager.OkDelegate");
		// Back from the login screen returns to the registration form, whose fields are set next.
		host.Do("tap LoginScreenManager.BackBtnDegelate");
		// The second registration comes from another device id, so the rejection rests on the
		// email that is already registered.
		GameSparks.Server.BackendServer.DeviceId = "another-device";
		host.Do("set UserRegisterScreenManager.emailIF " + Email);
		host.Do("set UserRegisterScreenManager.passwordIF secret1");
		host.Do("set UserRegisterScreenManager.confirmPasswordIF secret1");
		Assert.Contains("UserRegisterScreenManager/statusTxt: This email is already registered.", host.Do("tap UserRegisterScreenManager.RegisterDelegate"));
	}

	[Theory]
	[InlineData("wrong12", "Incorrect email or password.")]
	[InlineData("short", "Password should be atleast 6 characters")]
	[InlineData("", "Password can't be blank.")]
	public void LoginShowsWhyItFailed(string password, string message)
	{
		var host = Register();
		host.Do("tap MessageScreenManager.OkDelegate");
		Assert.Contains("LoginScreenManager/statusTxt: " + message, Login(host, Email, password));
		Assert.Equal("Splash", host.SceneName);
	}

	[Fact]
	public void ForgottenPasswordTokenResetsThePassword()
	{
		var log = new StringWriter();
		var error = System.Console.Error;
		// The token appears only in the error output, so that output is captured here, and finally
		// puts the original writer back even when an assertion fails.
		System.Console.SetError(log);
		try
		{
			var host = Register();
			host.Do("tap MessageScreenManager.OkDelegate");
			host.Do("tap LoginScreenManager.ForgottenPasswordDelegate");
			host.Do("set ForgottenPasswordScreenManager.emailIF " + Email);
			Assert.Contains("MessageScreenManager/titleTxt: Password Recovery", host.Do("tap ForgottenPasswordScreenManager.SubmitDelegate"));
			host.Do("tap MessageScreenManager.OkDelegate");
			string token = Regex.Match(log.ToString(), "Password recovery token for " + Email + ": (\\S+)").Groups[1].Value;

			// A made-up code must be refused before the real token is tried.
			host.Do("set ResetPasswordScreenManager.recoveryCodeIF 000000x");
			host.Do("set ResetPasswordScreenManager.passwordIF newpass1");
			Assert.Contains("ResetPasswordScreenManager/statusTxt: Invalid or expired recovery token.", host.Do("tap ResetPasswordScreenManager.ResetDelegate"));

			host.Do("set ResetPasswordScreenManager.recoveryCodeIF " + token);
			host.Do("tap ResetPasswordScreenManager.ResetDelegate");
			host.Do("tap MessageScreenManager.OkDelegate");
			// After the reset, the old password fails and only the new one signs in.
			Assert.Contains("Incorrect email or password.", Login(host, Email, "secret1"));
			Login(host, Email, "newpass1");
			Assert.Equal("Menu", host.SceneName);
		}
		finally
		{
			System.Console.SetError(error);
		}
	}

	[Fact]
	public void FacebookSignInLoadsTheGameAndSavesTheEmail()
	{
		var host = new GameHost();
		host.Do("tap ChooseAccountScreenManager.FBSignInDelegate");
		Assert.Equal("Menu", host.SceneName);
		// The callback is ignored; the email is read from ServerPlayerPref after Settle, as the
		// Facebook identity followed by the suffix shown.
		AuthenticationSystem.UserDetails(result => {});
		host.Settle();
		Assert.Equal(Facebook.Unity.FB.Identity + "@facebook.example", ServerPlayerPref.GetString("email"));
	}

	[Fact]
	public void LinkingAnEmailWhileTheConnectionIsDownKeepsTheFormAndSaysWhy()
	{
		var host = Play.Guest();
		host.Do("tap SergeantReportingPopup.CloseDelegate");
		host.Do("tap TopPanelManager.PlayerProfileDelegate");
		host.Do("set UserRegisterPopup.emailIF " + Email);
		host.Do("set UserRegisterPopup.passwordIF secret1");
		host.Do("set UserRegisterPopup.confirmPasswordIF secret1");
		// The connection is dropped only after the form is filled, so only the register request
		// fails. Its raw error text lands in the status field, and the popup stays open with no
		// InfoPopup.
		GameSparks.Core.GS.Disconnect();
		string screen = host.Do("tap UserRegisterPopup.RegisterDelegate");
		Assert.Contains("UserRegisterPopup/statusTxt: {\"error\":\"timeout\"}", screen);
		Assert.Contains("UserRegisterPopup [RegisterDelegate]", screen);
		Assert.DoesNotContain("InfoPopup [", screen);
	}

	[Fact]
	public void BackKeyAsksToQuitAndNoReturns()
	{
		var host = new GameHost();
		Assert.Contains("AppQuitScreenManager [YesDelegate] [NoDelegate]", host.Do("back"));
		string screen = host.Do("tap AppQuitScreenManager.NoDelegate");
		Assert.DoesNotContain("AppQuitScreenManager", screen);
		Assert.Contains("ChooseAccountScreenManager [", screen);
		// A second back key with Yes marks the host as quit.
		host.Do("back");
		host.Do("tap AppQuitScreenManager.YesDelegate");
		Assert.True(host.Quit);
	}
}
