using System;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// A special operation: each attack costs SupplyRequired and adds EngagePercentage; at 100 it is
/// completed for good. An attack started with IsAttackActive lasts the operation's attack time;
/// when the time runs out below 100 the progress is lost. Progress and the attack's start are kept
/// in the own profile document.
/// </summary>
public class SpOpsInfo
{
	private string m_id;
	private string m_spOpsName;
	private string m_spOpsImage;
	private int m_supplyRequired;
	private float m_engagePercentage;
	private long m_attackTime;
	private int m_xpReward;
	private int m_goldReward;
	private long m_cashReward;
	private int m_skillPointsReward;
	private string m_unlockSectorId;
	private List<RequiredUnitInfo> m_requiredUnitList = new List<RequiredUnitInfo>();

	private float m_accompliedPercentage;
	private long m_attackStartTicks;

	public SpOpsInfo(GSData data, GSData profileData)
	{
		m_id = data.GetString("sp_ops_id");
		m_spOpsName = data.GetString("sp_ops_name");
		m_spOpsImage = data.GetString("sp_ops_image");
		m_supplyRequired = (int)data.GetInt("supply_required");
		m_engagePercentage = (float)data.GetFloat("engage_percentage");
		m_attackTime = (long)data.GetLong("attack_time");
		m_xpReward = (int)data.GetInt("xp_reward");
		m_goldReward = (int)data.GetInt("gold_reward");
		m_cashReward = (long)data.GetLong("cash_reward");
		m_skillPointsReward = (int)data.GetInt("skill_points_reward");
		m_unlockSectorId = data.GetString("unlock_sector_id");
		foreach(GSData unitData in data.GetGSDataList("required_units"))
		{
			m_requiredUnitList.Add(new RequiredUnitInfo(unitData));
		}

		if(profileData.ContainsKey("spOpsProgress_" + m_id))
		{
			m_accompliedPercentage = (float)profileData.GetFloat("spOpsProgress_" + m_id);
		}
		if(profileData.ContainsKey("spOpsAttackTicks_" + m_id))
		{
			m_attackStartTicks = (long)profileData.GetLong("spOpsAttackTicks_" + m_id);
		}
	}

	public string ID
	{
		get { return m_id; }
	}

	public string SpOpsName
	{
		get { return m_spOpsName; }
	}

	public string SpOpsImage
	{
		get { return m_spOpsImage; }
	}

	/// <summary>
	/// The sector whose first completed phase unlocks the operation.
	/// </summary>
	public string UnlockSectorID
	{
		get { return m_unlockSectorId; }
	}

	public List<RequiredUnitInfo> RequiredUnitList
	{
		get { return m_requiredUnitList; }
	}

	/// <summary>
	/// Supply of one attack.
	/// </summary>
	public int SupplyRequired
	{
		get { return m_supplyRequired; }
	}

	/// <summary>
	/// Supply of all the attacks that take the operation from 0 to 100.
	/// </summary>
	public int TotalSupplyRequired
	{
		get { return m_supplyRequired * (int)Math.Ceiling(100f / m_engagePercentage); }
	}

	public float EngagePercentage
	{
		get { return m_engagePercentage; }
	}

	/// <summary>
	/// Clamped to 0..100; reaching 100 ends the attack.
	/// </summary>
	public float AccompliedPercentage
	{
		get
		{
			CheckAttackTimeUp();
			return m_accompliedPercentage;
		}
		set
		{
			m_accompliedPercentage = Mathf.Clamp(value, 0f, 100f);
			ServerUpdates.UpdateProfileData("spOpsProgress_" + m_id, m_accompliedPercentage);
			if(m_accompliedPercentage == 100f)
			{
				SaveAttackStart(0);
			}
		}
	}

	/// <summary>
	/// Setting true starts the attack's time now; it reads false once the time is up.
	/// </summary>
	public bool IsAttackActive
	{
		get
		{
			CheckAttackTimeUp();
			return m_attackStartTicks > 0;
		}
		set
		{
			SaveAttackStart(value ? DateTime.UtcNow.Ticks : 0);
		}
	}

	/// <summary>
	/// Seconds left of the running attack, or the whole attack time when none runs.
	/// </summary>
	public long TimeRemaining
	{
		get
		{
			if(m_attackStartTicks == 0)
			{
				return m_attackTime;
			}
			long timeRemaining = m_attackTime - (DateTime.UtcNow.Ticks - m_attackStartTicks) / TimeSpan.TicksPerSecond;
			if(timeRemaining < 0)
			{
				timeRemaining = 0;
			}
			return timeRemaining;
		}
	}

	public int XPReward
	{
		get { return m_xpReward; }
	}

	public int GoldReward
	{
		get { return m_goldReward; }
	}

	public long CashReward
	{
		get { return m_cashReward; }
	}

	public int SkillPointsReward
	{
		get { return m_skillPointsReward; }
	}

	/// <summary>
	/// An attack whose time is up ends, and the progress it made below 100 is lost.
	/// </summary>
	private void CheckAttackTimeUp()
	{
		if(m_attackStartTicks > 0 && TimeRemaining == 0)
		{
			SaveAttackStart(0);
			if(m_accompliedPercentage < 100f)
			{
				m_accompliedPercentage = 0f;
				ServerUpdates.UpdateProfileData("spOpsProgress_" + m_id, m_accompliedPercentage);
			}
		}
	}

	private void SaveAttackStart(long ticks)
	{
		m_attackStartTicks = ticks;
		ServerUpdates.UpdateProfileData("spOpsAttackTicks_" + m_id, m_attackStartTicks);
	}
}
