using System;
using System.Collections.Generic;
using System.Text;
using GameSparks.Core;

/// <summary>
/// The hospital facility, which also heals the own player's injured units: one healing at a time,
/// of the units in SelectedUnitList (each unit's HealingQty), for HealingTime seconds. The running
/// healing is the player's "healing_data" document: {"healingTime", "startTimeTicks" (UTC ticks,
/// 0 = none), "units": [{"unitId", "healingQty"}]}, read at load and sent with "UpdateHealingData".
/// </summary>
public class HospitalPropertyInfo : FacilityPropertyInfo
{
	private Dictionary<string, UnitInfo> m_selectedUnitList = new Dictionary<string, UnitInfo>();
	private long m_healingTime;
	private long m_healingStartedTimeTicks;

	public HospitalPropertyInfo(eProfileObjectType objType, GSData data, int currentLevel) : base(objType, data, currentLevel)
	{
	}

	/// <summary>
	/// Restores a running healing. The units must be loaded first.
	/// </summary>
	public void LoadData(GSData data)
	{
		m_healingTime = (long)data.GetLong("healingTime");
		m_healingStartedTimeTicks = (long)data.GetLong("startTimeTicks");
		m_selectedUnitList.Clear();
		foreach (GSData unitData in data.GetGSDataList("units"))
		{
			UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[unitData.GetString("unitId")];
			unitInfo.HealingQty = (int)unitData.GetInt("healingQty");
			m_selectedUnitList.Add(unitInfo.ID, unitInfo);
		}
	}

	public Dictionary<string, UnitInfo> SelectedUnitList
	{
		get { return m_selectedUnitList; }
	}

	public bool IsHealingActive
	{
		get { return m_healingStartedTimeTicks > 0; }
	}

	/// <summary>
	/// Seconds.
	/// </summary>
	public long HealingTime
	{
		get { return m_healingTime; }
	}

	/// <summary>
	/// Seconds left, 0 when no healing runs; at or below 0 while running means it is due.
	/// </summary>
	public long TimeRemaining
	{
		get
		{
			if (m_healingStartedTimeTicks > 0)
			{
				var diff = DateTime.UtcNow.Subtract(new DateTime(m_healingStartedTimeTicks));
				return m_healingTime - (long)diff.TotalSeconds;
			}
			return 0;
		}
	}

	/// <summary>
	/// Heals the units now in SelectedUnitList for the given seconds.
	/// </summary>
	public void StartHealing(long healingTime)
	{
		m_healingTime = healingTime;
		m_healingStartedTimeTicks = DateTime.UtcNow.Ticks;
		SendHealingData();
	}

	/// <summary>
	/// Moves the healing's start back by the given seconds.
	/// </summary>
	public new void SkipTime(long time)
	{
		m_healingStartedTimeTicks = new DateTime(m_healingStartedTimeTicks).AddSeconds(-time).Ticks;
		SendHealingData();
	}

	/// <summary>
	/// Ends the running healing: its units go from injured back to owned. Returns how many were
	/// healed (0 when no healing runs).
	/// </summary>
	public int HealCompleted()
	{
		if (!IsHealingActive)
			return 0;
		int healedQty = 0;
		foreach (UnitInfo unitInfo in m_selectedUnitList.Values)
		{
			healedQty += unitInfo.HealingQty;
			unitInfo.InjuredQty -= unitInfo.HealingQty;
			unitInfo.AddOwned(unitInfo.HealingQty);
			unitInfo.HealingQty = 0;
		}
		m_selectedUnitList.Clear();
		m_healingTime = 0;
		m_healingStartedTimeTicks = 0;
		SendHealingData();
		return healedQty;
	}

	void SendHealingData()
	{
		StringBuilder json = new StringBuilder();
		json.AppendFormat("{{\"healingTime\":{0},\"startTimeTicks\":{1},\"units\":[", m_healingTime, m_healingStartedTimeTicks);
		bool first = true;
		foreach (UnitInfo unitInfo in m_selectedUnitList.Values)
		{
			if (!first)
				json.Append(",");
			first = false;
			json.AppendFormat("{{\"unitId\":\"{0}\",\"healingQty\":{1}}}", unitInfo.ID, unitInfo.HealingQty);
		}
		json.Append("]}");
		ServerUpdates.UpdateHealingData(new GSRequestData(json.ToString()));
	}
}
