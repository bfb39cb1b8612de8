using System;
using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// One row of the notifications screen: its type, what it points at (Data: mission_id,
/// submission_id, unit_id, level, spops_id, captain_id, mercenary_id, opponentName, result,
/// honor_id, as the type needs), when it came (UTC ticks) and whether it was read.
/// </summary>
public class NotificationItemInfo
{
	private string m_id;
	private eNotificationType m_notificationType;
	private Dictionary<string, string> m_data = new Dictionary<string, string>();
	private long m_timeTick;
	private bool m_isReaded;

	/// <summary>
	/// A notification the game raises now.
	/// </summary>
	public NotificationItemInfo(eNotificationType notificationType, Dictionary<string, string> data)
	{
		m_id = Guid.NewGuid().ToString();
		m_notificationType = notificationType;
		m_data = data;
		m_timeTick = DateTime.UtcNow.Ticks;
		m_isReaded = false;
	}

	/// <summary>
	/// A notification of the GetNotifications reply.
	/// </summary>
	public NotificationItemInfo(GSData data)
	{
		m_id = data.GetString("ID");
		m_notificationType = (eNotificationType)Enum.Parse(typeof(eNotificationType), data.GetString("NotificationType"));
		m_timeTick = (long)data.GetLong("TimeTick");
		m_isReaded = (bool)data.GetBoolean("IsReaded");

		GSData itemData = data.GetGSData("Data");
		foreach (string key in itemData.BaseData.Keys)
		{
			m_data.Add(key, itemData.BaseData[key].ToString());
		}
	}

	public string ID {
		get {
			return m_id;
		}
	}

	public eNotificationType NotificationType {
		get {
			return m_notificationType;
		}
	}

	public Dictionary<string, string> Data {
		get {
			return m_data;
		}
	}

	public long TimeTick {
		get {
			return m_timeTick;
		}
	}

	public bool IsReaded {
		get {
			return m_isReaded;
		}
		set {
			m_isReaded = value;
		}
	}
}
