// Stand-in for the GameSparks SDK: the base of every request. Send hands the request's JSON to the in-process
// server now and delivers the reply to the callback in the next frame.
using System;
using System.Collections.Generic;
using GameSparks.Server;

namespace GameSparks.Core
{
	public abstract class GSTypedRequest<TRequest, TResponse> where TRequest : GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse
	{
		readonly GSRequestData m_data = new GSRequestData();
		readonly Func<GSData, TResponse> m_build;

		protected GSTypedRequest(string requestClass, Func<GSData, TResponse> build)
		{
			m_data.AddString("@class", requestClass);
			m_build = build;
		}

		protected TRequest Set(string name, object value)
		{
			m_data.Add(name, value);
			return (TRequest)this;
		}

		public TRequest SetScriptData(GSRequestData scriptData) { return Set("scriptData", scriptData); }

		public TRequest SetDurable(bool durable) { return Set("durable", durable); }

		public void Send(Action<TResponse> callback)
		{
			string reply = GS.Available ? BackendServer.Handle(m_data.JSON, GS.UserId) : "{\"error\":{\"error\":\"timeout\"}}";
			BackendServer.Deliver(() => {
				TResponse response = m_build(new GSData((IDictionary<string, object>)GSJson.From(reply)));
				GS.Received(response);
				if (callback != null)
					callback(response);
			}, m_data.GetBoolean("durable") == true);
		}
	}
}
