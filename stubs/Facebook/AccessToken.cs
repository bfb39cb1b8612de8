// Stand-in for the Facebook SDK for Unity's access token (Facebook.Unity.AccessToken): the token of the signed-in
// local identity.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken;

		public string TokenString;
		public string UserId;

		public AccessToken(string tokenString, string userId)
		{
			TokenString = tokenString;
			UserId = userId;
		}
	}
}
