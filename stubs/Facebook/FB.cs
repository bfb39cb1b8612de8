// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): a local sign-in. LogInWithReadPermissions signs in the
// local identity Identity and gives it the access token "fb-token-<identity>", which the backend stand-in accepts;
// API("/me?fields=email") answers that identity's address. Callbacks run at once.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public static class FB
	{
		public static string Identity = "fbplayer";

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			AccessToken.CurrentAccessToken = new AccessToken("fb-token-" + Identity, "fbid-" + Identity);
			Console.Error.WriteLine("[Facebook] signed in " + Identity + " (" + string.Join(", ", permissions) + ")");
			callback(new FacebookResult(new Dictionary<string, object>
			{
				{ "access_token", AccessToken.CurrentAccessToken.TokenString },
				{ "user_id", AccessToken.CurrentAccessToken.UserId }
			}));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Console.Error.WriteLine("[Facebook] " + method + " " + query);
			callback(new FacebookResult(new Dictionary<string, object>
			{
				{ "email", Identity + "@facebook.example" },
				{ "id", AccessToken.CurrentAccessToken.UserId }
			}));
		}
	}
}
