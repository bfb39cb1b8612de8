using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// A sector of a sub-mission, played in phases 1 to MAX_PHASE with the same tasks. CurrentPhase is
/// the phase in play; when its tasks are all done the next phase unlocks (UnlockPhase), the tasks
/// go back to 0 and CurrentPhase follows at the next task engagement. So, while the completion
/// popups show, CurrentPhase is the finished phase and UnlockPhase the new one (equal after the
/// last phase). Both phases are kept in the own profile document.
/// </summary>
public class SectorInfo
{
	private string m_id;
	private string m_name;
	private int m_maxPhase;
	private long m_cashReward;
	private int m_skillPointsReward;
	private SubMissionInfo m_parentSubMission;
	private List<TaskInfo> m_tasksList = new List<TaskInfo>();

	private int m_currentPhase = 1;
	private int m_unlockPhase = 1;

	public SectorInfo(GSData data, SubMissionInfo parentSubMission, GSData profileData)
	{
		m_id = data.GetString("sector_id");
		m_name = data.GetString("sector_name");
		m_maxPhase = (int)data.GetInt("max_phase");
		m_cashReward = (long)data.GetLong("cash_reward");
		m_skillPointsReward = (int)data.GetInt("skill_points_reward");
		m_parentSubMission = parentSubMission;

		if(profileData.ContainsKey("sectorPhase_" + m_id))
		{
			m_currentPhase = (int)profileData.GetInt("sectorPhase_" + m_id);
		}
		if(profileData.ContainsKey("sectorUnlockPhase_" + m_id))
		{
			m_unlockPhase = (int)profileData.GetInt("sectorUnlockPhase_" + m_id);
		}

		foreach(GSData taskData in data.GetGSDataList("tasks"))
		{
			m_tasksList.Add(new TaskInfo(taskData, this, profileData));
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

	public int MAX_PHASE
	{
		get { return m_maxPhase; }
	}

	/// <summary>
	/// Paid for each finished phase.
	/// </summary>
	public long CashReward
	{
		get { return m_cashReward; }
	}

	public int SkillPointsReward
	{
		get { return m_skillPointsReward; }
	}

	public SubMissionInfo ParentSubMission
	{
		get { return m_parentSubMission; }
	}

	public List<TaskInfo> TasksList
	{
		get { return m_tasksList; }
	}

	public int CurrentPhase
	{
		get { return m_currentPhase; }
		set
		{
			m_currentPhase = value;
			ServerUpdates.UpdateProfileData("sectorPhase_" + m_id, m_currentPhase);
		}
	}

	public int UnlockPhase
	{
		get { return m_unlockPhase; }
		set
		{
			m_unlockPhase = value;
			ServerUpdates.UpdateProfileData("sectorUnlockPhase_" + m_id, m_unlockPhase);
		}
	}
}
