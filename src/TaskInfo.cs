using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// A task of a sector, engaged with supply and units for XP and cash. Its progress (0 to 100) is
/// kept in the own profile document; setting it also moves the sector's phases (see SectorInfo).
/// </summary>
public class TaskInfo
{
	private string m_id;
	private string m_name;
	private int m_unlockPlayerLvl;
	private int m_supplyRequired;
	private int m_xpReward;
	private long m_currencyMinReward;
	private long m_currencyMaxReward;
	private float m_engagePercentage;
	private List<RequiredUnitInfo> m_requiredUnitList = new List<RequiredUnitInfo>();
	private SectorInfo m_parentSectorInfo;

	private float m_accompliedPercentage;

	public TaskInfo(GSData data, SectorInfo parentSectorInfo, GSData profileData)
	{
		m_id = data.GetString("task_id");
		m_name = data.GetString("task_name");
		m_unlockPlayerLvl = (int)data.GetInt("unlock_player_level");
		m_supplyRequired = (int)data.GetInt("supply_required");
		m_xpReward = (int)data.GetInt("xp_reward");
		m_currencyMinReward = (long)data.GetLong("currency_min_reward");
		m_currencyMaxReward = (long)data.GetLong("currency_max_reward");
		m_engagePercentage = (float)data.GetFloat("engage_percentage");
		foreach(GSData unitData in data.GetGSDataList("required_units"))
		{
			m_requiredUnitList.Add(new RequiredUnitInfo(unitData));
		}
		m_parentSectorInfo = parentSectorInfo;

		if(profileData.ContainsKey("taskProgress_" + m_id))
		{
			m_accompliedPercentage = (float)profileData.GetFloat("taskProgress_" + m_id);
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

	public int SupplyRequired
	{
		get { return m_supplyRequired; }
	}

	public int XPReward
	{
		get { return m_xpReward; }
	}

	public long CurrencyMinReward
	{
		get { return m_currencyMinReward; }
	}

	public long CurrencyMaxReward
	{
		get { return m_currencyMaxReward; }
	}

	/// <summary>
	/// Progress one engagement adds; it divides 100.
	/// </summary>
	public float EngagePercentage
	{
		get { return m_engagePercentage; }
	}

	public List<RequiredUnitInfo> RequiredUnitList
	{
		get { return m_requiredUnitList; }
	}

	public SectorInfo ParentSectorInfo
	{
		get { return m_parentSectorInfo; }
	}

	/// <summary>
	/// Clamped to 0..100. A phase unlocked earlier starts with this change. When the change
	/// finishes the last open task of a phase below MAX_PHASE, the next phase unlocks and every
	/// task of the sector goes back to 0 for it, this one included; after the last phase the tasks
	/// stay at 100.
	/// </summary>
	public float AccompliedPercentage
	{
		get { return m_accompliedPercentage; }
		set
		{
			SectorInfo sector = m_parentSectorInfo;
			if(sector.UnlockPhase > sector.CurrentPhase)
			{
				sector.CurrentPhase = sector.UnlockPhase;
			}

			m_accompliedPercentage = Mathf.Clamp(value, 0f, 100f);
			SaveProgress();

			if(sector.CurrentPhase < sector.MAX_PHASE && sector.TasksList.TrueForAll(x => x.m_accompliedPercentage == 100f))
			{
				sector.UnlockPhase = sector.CurrentPhase + 1;
				foreach(TaskInfo task in sector.TasksList)
				{
					task.m_accompliedPercentage = 0f;
					task.SaveProgress();
				}
			}
		}
	}

	private void SaveProgress()
	{
		ServerUpdates.UpdateProfileData("taskProgress_" + m_id, m_accompliedPercentage);
	}
}
