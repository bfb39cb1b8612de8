using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The notifications of the session, newest first: those the game raises (unlocks, upgrades,
/// honors, daily reward) and those the server reports (attacks) since LastRetrieveDT. Raising one
/// turns on the profile's new-notifications flag.
/// </summary>
public class NotificationSystem
{
	private static NotificationSystem m_instance;

	private List<NotificationItemInfo> m_notificationItemList = new List<NotificationItemInfo>();
	private long m_lastRetrieveDT;

	public static NotificationSystem Instance {
		get {
			if (m_instance == null)
				m_instance = new NotificationSystem();
			return m_instance;
		}
	}

	/// <summary>
	/// Takes the GetNotifications reply: the items not held yet, and the time to ask from next.
	/// </summary>
	public void LoadData(GSData data)
	{
		foreach (GSData itemData in data.GetGSDataList("notifications"))
		{
			NotificationItemInfo itemInfo = new NotificationItemInfo(itemData);
			if (!m_notificationItemList.Exists(x => x.ID == itemInfo.ID))
			{
				m_notificationItemList.Insert(0, itemInfo);
			}
		}
		m_lastRetrieveDT = (long)data.GetLong("lastRetrieveDT");
	}

	public long LastRetrieveDT {
		get {
			return m_lastRetrieveDT;
		}
	}

	public List<NotificationItemInfo> NotificationItemList {
		get {
			return m_notificationItemList;
		}
	}

	public void AddNotification(eNotificationType notificationType)
	{
		Add(notificationType, new Dictionary<string, string>());
	}

	public void AddNotification(HonorInfo honorInfo)
	{
		Add(eNotificationType.HonorAchieved, "honor_id", honorInfo.HonorId);
	}

	public void AddNotification(MissionInfo missionInfo)
	{
		if (missionInfo != null)
			Add(eNotificationType.MissionUnlocked, "mission_id", missionInfo.ID);
	}

	public void AddNotification(SubMissionInfo subMissionInfo)
	{
		if (subMissionInfo != null)
			Add(eNotificationType.SubMissionUnlocked, "submission_id", subMissionInfo.ID);
	}

	public void AddNotification(SpOpsInfo spOpsInfo)
	{
		Add(eNotificationType.SpOpsUnlocked, "spops_id", spOpsInfo.ID);
	}

	public void AddNotification(CaptainInfo captainInfo)
	{
		if (captainInfo != null)
			Add(eNotificationType.CaptainUnlocked, "captain_id", captainInfo.CaptainID);
	}

	public void AddNotification(List<UnitInfo> unitInfoList)
	{
		if (unitInfoList == null)
			return;
		foreach (UnitInfo unitInfo in unitInfoList)
		{
			Add(eNotificationType.UnitUnlocked, "unit_id", unitInfo.ID);
		}
	}

	public void AddNotification(List<MercenaryInfo> mercenaryInfoList)
	{
		if (mercenaryInfoList == null)
			return;
		foreach (MercenaryInfo mercenaryInfo in mercenaryInfoList)
		{
			Add(eNotificationType.MercenaryUnlocked, "mercenary_id", mercenaryInfo.MercenaryID);
		}
	}

	/// <summary>
	/// A unit's upgrade finished: the unit and the level it reached.
	/// </summary>
	public void AddNotification(UnitInfo unitUpgraded)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("unit_id", unitUpgraded.ID);
		data.Add("level", unitUpgraded.CurrentLevel.ToString());
		Add(eNotificationType.UnitUpgradeCompleted, data);
	}

	private void Add(eNotificationType notificationType, string dataKey, string dataValue)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add(dataKey, dataValue);
		Add(notificationType, data);
	}

	private void Add(eNotificationType notificationType, Dictionary<string, string> data)
	{
		m_notificationItemList.Insert(0, new NotificationItemInfo(notificationType, data));
		MyProfile.Instance.NewNotifications = true;
	}
}
