using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// A mission of sub-missions. Its tasks are counted once per sector phase, so a sector of 2 tasks
/// and 3 phases counts 6.
/// </summary>
public class MissionInfo
{
	private string m_id;
	private string m_name;
	private string m_imageName;
	private int m_unlockPlayerLvl;
	private List<SubMissionInfo> m_subMissionList = new List<SubMissionInfo>();

	public MissionInfo(GSData data, GSData profileData)
	{
		m_id = data.GetString("mission_id");
		m_name = data.GetString("mission_name");
		m_imageName = data.GetString("mission_image");
		m_unlockPlayerLvl = (int)data.GetInt("unlock_player_level");
		foreach(GSData subMissionData in data.GetGSDataList("sub_missions"))
		{
			m_subMissionList.Add(new SubMissionInfo(subMissionData, this, profileData));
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

	public string ImageName
	{
		get { return m_imageName; }
	}

	public int UnlockPlayerLvl
	{
		get { return m_unlockPlayerLvl; }
	}

	public List<SubMissionInfo> SubMissionList
	{
		get { return m_subMissionList; }
	}

	public int NoOfTasks
	{
		get
		{
			int count = 0;
			foreach(SubMissionInfo subMissionInfo in m_subMissionList)
			{
				foreach(SectorInfo sectorInfo in subMissionInfo.SectorsList)
				{
					count += sectorInfo.TasksList.Count * sectorInfo.MAX_PHASE;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// The tasks of every finished phase plus the finished tasks of the phase in play. A phase
	/// unlocked but not started yet (UnlockPhase above CurrentPhase) has its tasks back at 0.
	/// </summary>
	public int NoOfCompletedTasks
	{
		get
		{
			int count = 0;
			foreach(SubMissionInfo subMissionInfo in m_subMissionList)
			{
				foreach(SectorInfo sectorInfo in subMissionInfo.SectorsList)
				{
					int completedPhases = sectorInfo.CurrentPhase - 1;
					if(sectorInfo.UnlockPhase > sectorInfo.CurrentPhase)
					{
						completedPhases = sectorInfo.CurrentPhase;
					}
					count += completedPhases * sectorInfo.TasksList.Count;
					count += sectorInfo.TasksList.FindAll(x => x.AccompliedPercentage == 100f).Count;
				}
			}
			return count;
		}
	}
}
