/*
 * Holds one captain assignment read from a config entry. The constructor reads every figure and
 * the required_units entries once; the getters then only return what was read.
 */
using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// One assignment of a freemium captain: attacked with AmmoRequired ammo at a time until
/// TotalAmmoRequired is spent, within TimeToComplete seconds; the next one opens WaitTime seconds
/// after completion.
/// </summary>
public class CaptainAssignmentInfo
{
	private long m_timeToComplete;
	private long m_waitTime;
	private int m_xpReward;
	private long m_cashReward;
	private long m_goldReward;
	private int m_skillPointsReward;
	/// <summary>
	/// Ammo spent per attack. Together with m_totalAmmoRequired it sets the number of attacks: for
	/// example, 5 and 20 mean four attacks.
	/// </summary>
	private int m_ammoRequired;
	private int m_totalAmmoRequired;
	/// <summary>
	/// Starts empty. The constructor appends one RequiredUnitInfo per required_units entry, in the
	/// order the entry lists them.
	/// </summary>
	private List<RequiredUnitInfo> m_requiredUnitList = new List<RequiredUnitInfo>();

	public CaptainAssignmentInfo(GSData data)
	{
		m_timeToComplete = (long)data.GetLong("time_to_complete");
		m_waitTime = (long)data.GetLong("wait_time");
		m_xpReward = (int)data.GetInt("xp_reward");
		m_cashReward = (long)data.GetLong("cash_reward");
		m_goldReward = (long)data.GetLong("gold_reward");
		m_skillPointsReward = (int)data.GetInt("skill_points_reward");
		m_ammoRequired = (int)data.GetInt("ammo_required");
		m_totalAmmoRequired = (int)data.GetInt("total_ammo_required");
		// The list is filled only here, so it matches the entry given at construction.
		foreach(GSData unitData in data.GetGSDataList("required_units"))
		{
			m_requiredUnitList.Add(new RequiredUnitInfo(unitData));
		}
	}

	public long TimeToComplete
	{
		get { return m_timeToComplete; }
	}

	public long WaitTime
	{
		get { return m_waitTime; }
	}

	public int XPReward
	{
		get { return m_xpReward; }
	}

	public long CashReward
	{
		get { return m_cashReward; }
	}

	public long GoldReward
	{
		get { return m_goldReward; }
	}

	public int SkillPointsReward
	{
		get { return m_skillPointsReward; }
	}

	public int AmmoRequired
	{
		get { return m_ammoRequired; }
	}

	public int TotalAmmoRequired
	{
		get { return m_totalAmmoRequired; }
	}

	/// <summary>
	/// Returns the held list itself, not a copy, so a caller's changes show in this assignment.
	/// </summary>
	public List<RequiredUnitInfo> RequiredUnitList
	{
		get { return m_requiredUnitList; }
	}
}
