using System;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// The game's own server events beside PvPSystem's. Writes are durable and only log a failure;
/// reads hand the reply's script data to the caller (null on failure).
/// </summary>
public class ServerUpdates
{
	/// <summary>
	/// Sets a top-level key of the signed-in player's profile document. The value is a number or a
	/// string.
	/// </summary>
	public static void UpdateProfileData(string key, object value)
	{
		LogEventRequest request = new LogEventRequest().SetEventKey("UpdateProfileData").SetEventAttribute("key", key);
		if (value is string)
		{
			request.SetEventAttribute("value", (string)value);
		}
		else if (value is float || value is double)
		{
			request.SetEventAttribute("value", Convert.ToDouble(value));
		}
		else
		{
			request.SetEventAttribute("value", Convert.ToInt64(value));
		}
		SendDurable(request);
	}

	public static void UpdateFacilityProperty(string propertyId, int level)
	{
		SendDurable(new LogEventRequest().SetEventKey("UpdateFacilityProperty").SetEventAttribute("propertyId", propertyId)
		.SetEventAttribute("currentLevel", level));
	}

	public static void UpdateIncomeProperty(string propertyId, int ownedQty)
	{
		SendDurable(new LogEventRequest().SetEventKey("UpdateIncomeProperty").SetEventAttribute("propertyId", propertyId)
		.SetEventAttribute("ownedQty", ownedQty));
	}

	/// <summary>
	/// Replaces the player's "healing_data" document.
	/// </summary>
	public static void UpdateHealingData(GSData healingData)
	{
		SendDurable(new LogEventRequest().SetEventKey("UpdateHealingData").SetEventAttribute("healingData", healingData));
	}

	/// <summary>
	/// Sends the queued player-pref changes now, however few.
	/// </summary>
	public static void SyncProfileJSONData()
	{
		ServerPlayerPref.SyncPlayerJSONData();
	}

	public static void GetNotifications(long lastRetrieveDT, Action<GSData> callback)
	{
		Read(new LogEventRequest().SetEventKey("GetNotifications").SetEventAttribute("lastRetrieveDT", lastRetrieveDT), callback);
	}

	public static void RemoveOpponentFromOpponentList(string opponentId)
	{
		SendDurable(new LogEventRequest().SetEventKey("RemoveOpponentFromOpponentList").SetEventAttribute("opponentId", opponentId));
	}

	public static void GetLeaderboard(string leaderboard, Action<GSData> callback)
	{
		Read(new LogEventRequest().SetEventKey("GetLeaderboard").SetEventAttribute("leaderboard", leaderboard), callback);
	}

	/// <summary>
	/// The callback gets the server's result, "0" for a valid purchase; a failed request counts as
	/// invalid ("1").
	/// </summary>
	public static void GoogleIAPValidation(string signature, string json, Action<string> callback)
	{
		new LogEventRequest().SetEventKey("GoogleIAPValidation").SetEventAttribute("signature", signature)
		.SetEventAttribute("json", json)
		.Send((obj) =>
		{
			if (obj.HasErrors)
			{
				Debug.Log(obj.Errors.JSON);
				callback("1");
			}
			else
			{
				callback(obj.ScriptData.GetString("result"));
			}
		});
	}

	public static void SaveFBEmail(string email)
	{
		SendDurable(new LogEventRequest().SetEventKey("SaveFBEmail").SetEventAttribute("email", email));
	}

	// A write: durable, and a failure is only logged.
	static void SendDurable(LogEventRequest request)
	{
		request.SetDurable(true).Send((response) =>
		{
			if (response.HasErrors)
			{
				Debug.Log(response.Errors.JSON);
			}
		});
	}

	// A read: the reply's script data, or null on failure.
	static void Read(LogEventRequest request, Action<GSData> callback)
	{
		request.Send((response) =>
		{
			if (response.HasErrors)
			{
				Debug.Log(response.Errors.JSON);
				callback(null);
			}
			else
			{
				callback(response.ScriptData);
			}
		});
	}
}
