using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The missions of the "Missions" config entry, in display order, with the player's progress read
/// from the own profile document. The same objects live until the next LoadData.
/// </summary>
public class MissionSystemManager
{
	private static MissionSystemManager m_instance;

	private List<MissionInfo> m_missionList = new List<MissionInfo>();

	public static MissionSystemManager Instance
	{
		get
		{
			if(m_instance == null)
			{
				m_instance = new MissionSystemManager();
			}
			return m_instance;
		}
	}

	public void LoadData(GSData data)
	{
		GSData profileData = PvPSystem.playerData.GetGSData("profile");
		m_missionList = new List<MissionInfo>();
		foreach(GSData missionData in data.GetGSDataList("missions"))
		{
			m_missionList.Add(new MissionInfo(missionData, profileData));
		}
	}

	public List<MissionInfo> MissionList
	{
		get { return m_missionList; }
	}

	public MissionInfo GetMission(string missionId)
	{
		return m_missionList.Find(x => x.ID == missionId);
	}

	public SubMissionInfo GetSubMission(string subMissionId)
	{
		foreach(MissionInfo missionInfo in m_missionList)
		{
			SubMissionInfo subMissionInfo = missionInfo.SubMissionList.Find(x => x.ID == subMissionId);
			if(subMissionInfo != null)
			{
				return subMissionInfo;
			}
		}
		return null;
	}

	/// <summary>
	/// The first mission that unlocks at exactly this level, or null.
	/// </summary>
	public MissionInfo GetUnlockMissionOnThisLevel(int playerLevel)
	{
		return m_missionList.Find(x => x.UnlockPlayerLvl == playerLevel);
	}

	/// <summary>
	/// The first sub-mission that unlocks at exactly this level, or null.
	/// </summary>
	public SubMissionInfo GetUnlockSubMissionOnThisLevel(int playerLevel)
	{
		foreach(MissionInfo missionInfo in m_missionList)
		{
			SubMissionInfo subMissionInfo = missionInfo.SubMissionList.Find(x => x.UnlockPlayerLvl == playerLevel);
			if(subMissionInfo != null)
			{
				return subMissionInfo;
			}
		}
		return null;
	}
}
