/*
 * Builds a sub-mission from its config entry: it keeps the parent mission and creates one
 * SectorInfo for each entry of "sectors". Each sector gets this object as its parent and is also
 * passed the player's profile data.
 */
using System.Collections.Generic;
using GameSparks.Core;

public class SubMissionInfo
{
	private string m_id;
	private string m_name;
	private int m_unlockPlayerLvl;
	private MissionInfo m_parentMission;
	private List<SectorInfo> m_sectorsList = new List<SectorInfo>();

	public SubMissionInfo(GSData data, MissionInfo parentMission, GSData profileData)
	{
		m_id = data.GetString("sub_mission_id");
		m_name = data.GetString("sub_mission_name");
		m_unlockPlayerLvl = (int)data.GetInt("unlock_player_level");
		m_parentMission = parentMission;
		// Sectors keep the config's order in SectorsList.
		foreach(GSData sectorData in data.GetGSDataList("sectors"))
		{
			m_sectorsList.Add(new SectorInfo(sectorData, this, profileData));
		}
	}

	public string ID
	{
		get { return m_id; }
	}

	public string Name
	{
		get { return m_name; }
	}

	public int UnlockPlayerLvl
	{
		get { return m_unlockPlayerLvl; }
	}

	public MissionInfo ParentMission
	{
		get { return m_parentMission; }
	}

	public List<SectorInfo> SectorsList
	{
		get { return m_sectorsList; }
	}

	/// <summary>
	/// True once every sector has finished the tasks of its last phase.
	/// </summary>
	public bool IsCompleted
	{
		get
		{
			// With no sectors this is true, since TrueForAll returns true on an empty list.
			return m_sectorsList.TrueForAll(x => x.CurrentPhase == x.MAX_PHASE && x.TasksList.TrueForAll(y => y.AccompliedPercentage == 100f));
		}
	}
}
