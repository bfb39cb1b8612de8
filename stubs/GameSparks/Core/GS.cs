// Stand-in for the GameSparks SDK: GS, the static client. It is available once the in-process server
// (GameSparks.Server.BackendServer) has started, and authenticated after a successful sign-in reply.
using System;
using UnityEngine;

namespace GameSparks.Core
{
	public static class GS
	{
		static string s_userId;

		public static Action<bool> GameSparksAvailable;
		public static Action<string> GameSparksAuthenticated;

		public static bool Available { get; private set; }

		public static bool Authenticated { get { return s_userId != null; } }

		// Durable requests sent but not answered yet: only those whose answers a test holds back.
		public static int DurableQueueCount { get { return GameSparks.Server.BackendServer.HeldDurableCount; } }

		internal static string UserId { get { return s_userId; } }

		// Signs out and reconnects, as the SDK's Reset does.
		public static void Reset()
		{
			Disconnect();
			Connect();
		}

		public static void Disconnect()
		{
			s_userId = null;
			if (!Available)
				return;
			Available = false;
			EngineLoop.Post(() => { if (GameSparksAvailable != null) GameSparksAvailable(false); });
		}

		// The server's (re)start: a new process, which nothing has subscribed to yet and nothing signed in to.
		internal static void Restart()
		{
			GameSparksAvailable = null;
			GameSparksAuthenticated = null;
			s_userId = null;
			Available = false;
			Connect();
		}

		internal static void Connect()
		{
			Available = true;
			EngineLoop.Post(() => { if (Available && GameSparksAvailable != null) GameSparksAvailable(true); });
		}

		// Called with every reply as it is delivered: a sign-in reply authenticates its user.
		internal static void Received(GSTypedResponse response)
		{
			if (response.HasErrors || !response.JSONData.ContainsKey("authToken"))
				return;
			s_userId = (string)response.JSONData["userId"];
			if (GameSparksAuthenticated != null)
				GameSparksAuthenticated(s_userId);
		}
	}
}
