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
		request.SetDurable(true).Send((obj) =>
		{
			if (obj.HasErrors)
			{
				Debug.Log(obj.Errors.JSON);
			}
		});
	}

	public static void UpdateFacilityProperty(string propertyId, int level)
	{
		new LogEventRequest().SetEventKey("UpdateFacilityProperty").SetEventAttribute("propertyId", propertyId)
		.SetEventAttribute("currentLevel", level).SetDurable(true)
		.Send((obj) =>
		{
			if (obj.HasErrors)
			{
				Debug.Log(obj.Errors.JSON);
			}
		});
	}

	public static void UpdateIncomeProperty(string propertyId, int ownedQty)
	{
		new LogEventRequest().SetEventKey("UpdateIncomeProperty").SetEventAttribute("propertyId", propertyId)
		.SetEventAttribute("ownedQty", ownedQty).SetDurable(true)
		.Send((obj) =>
		{
			if (obj.HasErrors)
			{
				Debug.Log(obj.Errors.JSON);
			}
		});
	}

	/// <summary>
	/// Replaces the player's "healing_data" document.
	/// </summary>
	public static void UpdateHealingData(GSData healingData)
	{
		new LogEventRequest().SetEventKey("UpdateHealingData").SetEventAttribute("healingData", healingData).SetDurable(true)
		.Send((obj) =>
		{
			if (obj.HasErrors)
			{
				Debug.Log(obj.Errors.JSON);
			}
		});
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
		new LogEventRequest().SetEventKey("GetNotifications").SetEventAttribute("lastRetrieveDT", lastRetrieveDT)
		.Send((obj) =>
		{
			if (obj.HasErrors)
			{
				Debug.Log(obj.Errors.JSON);
				callback(null);
			}
			else
			{
				callback(obj.ScriptData);
			}
		});
	}

	public static void RemoveOpponentFromOpponentList(string opponentId)
	{
		new LogEventRequest().SetEventKey("RemoveOpponentFromOpponentList").SetEventAttribute("opponentId", opponentId).SetDurable(true)
		.Send((obj) =>
		{
			if (obj.HasErrors)
			{
				Debug.Log(obj.Errors.JSON);
			}
		});
	}

	public static void GetLeaderboard(string leaderboard, Action<GSData> callback)
	{
		new LogEventRequest().SetEventKey("GetLeaderboard").SetEventAttribute("leaderboard", leaderboard)
		.Send((obj) =>
		{
			if (obj.HasErrors)
			{
				Debug.Log(obj.Errors.JSON);
				callback(null);
			}
			else
			{
				callback(obj.ScriptData);
			}
		});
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
		new LogEventRequest().SetEventKey("SaveFBEmail").SetEventAttribute("email", email).SetDurable(true)
		.Send((obj) =>
		{
			if (obj.HasErrors)
			{
				Debug.Log(obj.Errors.JSON);
			}
		});
	}
}
