// Stand-in for the Firebase Analytics SDK (Firebase.Analytics.FirebaseAnalytics): records the events, the user id,
// the user properties and the current screen it is given, for tests to read, and logs each to standard error.
using System;
using System.Collections.Generic;

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public class LoggedEvent
		{
			public string Name;
			public List<Parameter> Parameters;
		}

		public static List<LoggedEvent> Events = new List<LoggedEvent>();
		public static string UserId;
		public static Dictionary<string, string> UserProperties = new Dictionary<string, string>();
		public static string CurrentScreen;

		public static void LogEvent(string name)
		{
			LogEvent(name, new Parameter[0]);
		}

		public static void LogEvent(string name, string parameterName, string parameterValue)
		{
			LogEvent(name, new Parameter[] { new Parameter(parameterName, parameterValue) });
		}

		public static void LogEvent(string name, Parameter[] parameters)
		{
			Events.Add(new LoggedEvent { Name = name, Parameters = new List<Parameter>(parameters) });
			Console.Error.WriteLine("[Firebase] event " + name + " " + string.Join(", ", (object[])parameters));
		}

		public static void SetUserId(string userId)
		{
			UserId = userId;
			Console.Error.WriteLine("[Firebase] user id " + userId);
		}

		public static void SetUserProperty(string name, string property)
		{
			UserProperties[name] = property;
			Console.Error.WriteLine("[Firebase] user property " + name + "=" + property);
		}

		public static void SetCurrentScreen(string screenName, string screenClass)
		{
			CurrentScreen = screenName;
			Console.Error.WriteLine("[Firebase] screen " + screenName + " (" + screenClass + ")");
		}
	}
}
