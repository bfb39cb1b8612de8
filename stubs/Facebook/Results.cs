// Stand-in for the Facebook SDK for Unity's results (Facebook.Unity.IResult, ILoginResult, IGraphResult) and
// HttpMethod: what a sign-in or a graph call hands its callback.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public enum HttpMethod
	{
		GET
	}

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public class FacebookResult : ILoginResult, IGraphResult
	{
		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }

		public FacebookResult(IDictionary<string, object> resultDictionary)
		{
			ResultDictionary = resultDictionary;
		}

		public FacebookResult(string error)
		{
			Error = error;
			ResultDictionary = new Dictionary<string, object>();
		}
	}
}
