// Stand-in for the game's GameSparks server: an in-process server that keeps the accounts and the players'
// documents in memory for the run and answers the requests the client stand-in sends. It stores and returns
// what the game sends; the game computes. Sign-in, account, push and property-set requests are here, the
// LogEventRequest events in BackendServer.Events.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Server
{
	public static partial class BackendServer
	{
		// The Facebook stand-in's access tokens are this prefix followed by the identity.
		public const string FACEBOOK_TOKEN_PREFIX = "fb-token-";

		// An error reply: the reply's Errors holds the given key and value pairs.
		class ServerError : Exception
		{
			public readonly Dictionary<string, object> Errors;
			public ServerError(params object[] pairs) { Errors = Map(pairs); }
		}

		static readonly Dictionary<string, Action<GSData, Account, Dictionary<string, object>>> s_requests = new Dictionary<string, Action<GSData, Account, Dictionary<string, object>>> {
			{ ".DeviceAuthenticationRequest", DeviceAuthentication },
			{ ".RegistrationRequest", Registration },
			{ ".AuthenticationRequest", Authentication },
			{ ".FacebookConnectRequest", FacebookConnect },
			{ ".AccountDetailsRequest", AccountDetails },
			{ ".PushRegistrationRequest", PushRegistration },
			{ ".GetPropertySetRequest", GetPropertySet },
			{ ".LogEventRequest", LogEvent },
		};

		static Dictionary<string, object> s_newProfile;
		static List<Dictionary<string, object>> s_bots;
		static Dictionary<string, object> s_propertySets = new Dictionary<string, object>();
		static List<Account> s_accounts = new List<Account>();
		static Dictionary<string, Account> s_recoveryTokens = new Dictionary<string, Account>();
		static List<KeyValuePair<Action, bool>> s_held = new List<KeyValuePair<Action, bool>>();
		static bool s_holdResponses;
		static long s_lastId;
		static long s_lastTick;
		static readonly System.Random s_random = new System.Random();

		// The id of the device the client runs on, which the SDK sends with every DeviceAuthenticationRequest.
		// Start sets "device-1"; a test may set another to sign in from a second device.
		public static string DeviceId;

		// (Re)starts with no accounts: reads NewPlayerProfile.json, Bots.json and the property sets GLOBAL_C*.json
		// from dataDir, and makes the client available (signed out).
		public static void Start(string dataDir)
		{
			s_newProfile = (Dictionary<string, object>)ReadData(dataDir, "NewPlayerProfile.json", "{}");
			s_bots = ((List<object>)ReadData(dataDir, "Bots.json", "[]")).Cast<Dictionary<string, object>>().ToList();
			s_propertySets.Clear();
			foreach (string path in Directory.GetFiles(dataDir, "GLOBAL_C*.json"))
				s_propertySets[Path.GetFileNameWithoutExtension(path)] = GSJson.From(File.ReadAllText(path));
			s_accounts.Clear();
			s_recoveryTokens.Clear();
			s_battleLogs.Clear();
			s_held.Clear();
			s_holdResponses = false;
			DeviceId = "device-1";
			GS.Restart();
		}

		// While true, replies wait; set false, they are delivered in the next frame in the order they were sent.
		public static bool HoldResponses
		{
			get { return s_holdResponses; }
			set
			{
				s_holdResponses = value;
				if (value)
					return;
				foreach (KeyValuePair<Action, bool> held in s_held)
					EngineLoop.Post(held.Key);
				s_held.Clear();
			}
		}

		internal static int HeldDurableCount { get { return s_held.Count(held => held.Value); } }

		internal static void Deliver(Action delivery, bool durable)
		{
			if (s_holdResponses)
				s_held.Add(new KeyValuePair<Action, bool>(delivery, durable));
			else
				EngineLoop.Post(delivery);
		}

		// Answers one request (JSON) from the signed-in user userId (null if none) with the reply's JSON.
		internal static string Handle(string requestJson, string userId)
		{
			GSData request = new GSData((IDictionary<string, object>)GSJson.From(requestJson));
			Dictionary<string, object> reply = new Dictionary<string, object>();
			try
			{
				s_requests[request.GetString("@class")](request, s_accounts.Find(x => x.Id == userId), reply);
			}
			catch (ServerError e)
			{
				reply.Clear();
				reply["error"] = e.Errors;
			}
			return GSJson.To(reply);
		}

		static void DeviceAuthentication(GSData request, Account me, Dictionary<string, object> reply)
		{
			string deviceId = request.GetString("deviceId");
			Account player = s_accounts.Find(x => x.DeviceId == deviceId);
			if (player == null)
			{
				player = NewAccount(request.GetString("displayName"), "Device");
				player.DeviceId = deviceId;
			}
			SignIn(reply, player);
		}

		static void Registration(GSData request, Account me, Dictionary<string, object> reply)
		{
			string userName = request.GetString("userName");
			if (FindUser(userName) != null)
				throw new ServerError("USERNAME", "TAKEN");
			string name = request.GetString("displayName");
			Account player = NewAccount(string.IsNullOrEmpty(name) ? userName.Split('@')[0] : name, "EmailPassword");
			player.UserName = userName;
			player.Password = request.GetString("password");
			SignIn(reply, player);
		}

		// A sign-in by user name and password, or (empty credentials) the script-data actions passwordRecoveryRequest
		// {email}, which prints a recovery token standing in for the e-mail, and resetPassword {token, password}.
		static void Authentication(GSData request, Account me, Dictionary<string, object> reply)
		{
			GSData script = request.GetGSData("scriptData");
			string action = script == null ? null : script.GetString("action");
			if (action == "passwordRecoveryRequest")
			{
				string email = script.GetString("email");
				Account owner = FindUser(email);
				if (owner == null)
					throw new ServerError("ERROR", "No account is registered with this email.");
				string token = s_random.Next(100000, 1000000).ToString();
				s_recoveryTokens[token] = owner;
				Console.Error.WriteLine("Password recovery token for " + email + ": " + token);
				return;
			}
			if (action == "resetPassword")
			{
				Account owner;
				if (!s_recoveryTokens.TryGetValue(script.GetString("token") ?? string.Empty, out owner))
					throw new ServerError("ERROR", "Invalid or expired recovery token.");
				s_recoveryTokens.Remove(script.GetString("token"));
				owner.Password = script.GetString("password");
				return;
			}
			Account player = FindUser(request.GetString("userName"));
			if (player == null || player.Password != request.GetString("password"))
				throw new ServerError("DETAILS", "UNRECOGNISED", "ERROR", "Incorrect email or password.");
			SignIn(reply, player);
		}

		// The token stands for its identity: a known identity signs in to its account (switching from another
		// signed-in account only when allowed), a new one is linked to the signed-in account or gets a new one.
		static void FacebookConnect(GSData request, Account me, Dictionary<string, object> reply)
		{
			string token = request.GetString("accessToken") ?? string.Empty;
			if (!token.StartsWith(FACEBOOK_TOKEN_PREFIX))
				throw new ServerError("accessToken", "NOTAUTHENTICATED", "ERROR", "Facebook access token not recognised.");
			string identity = token.Substring(FACEBOOK_TOKEN_PREFIX.Length);
			Account player = s_accounts.Find(x => x.FacebookId == identity);
			if (player != null && me != null && player != me && (request.GetBoolean("errorOnSwitch") == true || request.GetBoolean("switchIfPossible") != true))
				throw new ServerError("DETAILS", "ACCOUNT_ALREADY_LINKED");
			if (player == null)
			{
				player = me ?? NewAccount(identity, "FB");
				player.FacebookId = identity;
				player.Profile["authType"] = "FB";
			}
			SignIn(reply, player);
		}

		static void AccountDetails(GSData request, Account me, Dictionary<string, object> reply)
		{
			Authorised(me);
			reply["userId"] = me.Id;
			reply["displayName"] = me.DisplayName;
			reply["scriptData"] = me.PlayerData;
		}

		static void PushRegistration(GSData request, Account me, Dictionary<string, object> reply)
		{
			Authorised(me);
			me.DeviceOS = request.GetString("deviceOS");
			me.PushId = request.GetString("pushId");
		}

		static void GetPropertySet(GSData request, Account me, Dictionary<string, object> reply)
		{
			Authorised(me);
			object propertySet;
			if (!s_propertySets.TryGetValue(request.GetString("propertySetShortCode") ?? string.Empty, out propertySet))
				throw new ServerError("propertySetShortCode", "INVALID");
			reply["propertySet"] = propertySet;
		}

		static void LogEvent(GSData request, Account me, Dictionary<string, object> reply)
		{
			Authorised(me);
			Func<GSData, Account, Dictionary<string, object>> handler;
			if (!s_events.TryGetValue(request.GetString("eventKey") ?? string.Empty, out handler))
				throw new ServerError("eventKey", "INVALID");
			Dictionary<string, object> scriptData = handler(request, me);
			if (scriptData != null)
				reply["scriptData"] = scriptData;
		}

		static void Authorised(Account me)
		{
			if (me == null)
				throw new ServerError("authentication", "NOTAUTHORIZED");
		}

		static void SignIn(Dictionary<string, object> reply, Account player)
		{
			reply["authToken"] = "token-" + player.Id;
			reply["userId"] = player.Id;
			reply["displayName"] = player.DisplayName;
		}

		// A new account whose profile is a copy of NewPlayerProfile.json with its id, name and sign-in type; the copy's
		// "healing_data" is the account's healing data document.
		static Account NewAccount(string displayName, string authType)
		{
			Account player = new Account { Id = NewId(), DisplayName = displayName };
			player.Profile = (Dictionary<string, object>)GSJson.From(GSJson.To(s_newProfile));
			player.HealingData = (Dictionary<string, object>)player.Profile["healing_data"];
			player.Profile.Remove("healing_data");
			player.Profile["_id"] = player.Id;
			player.Profile["playerName"] = displayName;
			player.Profile["authType"] = authType;
			s_accounts.Add(player);
			return player;
		}

		static Account FindUser(string userName)
		{
			return s_accounts.Find(x => x.UserName != null && string.Equals(x.UserName, userName, StringComparison.OrdinalIgnoreCase));
		}

		static string NewId()
		{
			return (++s_lastId).ToString("x24");
		}

		// UTC ticks, strictly increasing, so that "newer than the last retrieve time" never misses an entry.
		static long Tick()
		{
			s_lastTick = Math.Max(DateTime.UtcNow.Ticks, s_lastTick + 1);
			return s_lastTick;
		}

		static object ReadData(string dataDir, string file, string missing)
		{
			string path = Path.Combine(dataDir, file);
			return GSJson.From(File.Exists(path) ? File.ReadAllText(path) : missing);
		}

		static Dictionary<string, object> Map(params object[] pairs)
		{
			Dictionary<string, object> map = new Dictionary<string, object>();
			for (int i = 0; i < pairs.Length; i += 2)
				map[(string)pairs[i]] = pairs[i + 1];
			return map;
		}
	}
}
