using System;
using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// A captain of the "Captains" config with the player's rank (0 until recruited) from the
/// profile's "captains" list. Recruit and Upgrade store the rank with PvPSystem.UpdateCaptain.
/// A freemium captain also fights assignments; the own player's progress is kept in the profile
/// document: "assignmentNumber_", "assignmentAmmoUsed_", "assignmentEndTick_" and
/// "assignmentWaitEndTick_" followed by the captain id (ticks are UTC).
/// </summary>
public class CaptainInfo
{
	private string m_captainID;
	private string m_captainName;
	private string m_captainImageName;
	private string m_assignmentImageName;
	private eAcquireBy m_acquireBy;
	private eUnitCommandType m_captainCommandType;
	private InfluencingFactor m_influencingFactor;
	private List<CaptainRankInfo> m_rankList = new List<CaptainRankInfo>();
	private List<CaptainAssignmentInfo> m_assignmentList = new List<CaptainAssignmentInfo>();

	private bool m_isOwn;
	private int m_currentRank;

	private int m_assignmentNumber = 1;
	private int m_assignmentAmmoUsed;
	private long m_assignmentEndTick;
	private long m_assignmentWaitEndTick;

	/// <summary>
	/// captainData is null for a captain the profile doesn't list; profileData is the own profile
	/// document, null for other players.
	/// </summary>
	public CaptainInfo(GSData data, CaptainData captainData, GSData profileData)
	{
		m_captainID = data.GetString("captain_id");
		m_captainName = data.GetString("captain_name");
		m_captainImageName = data.GetString("captain_image");
		m_assignmentImageName = data.GetString("assignment_image");
		m_acquireBy = (eAcquireBy)Enum.Parse(typeof(eAcquireBy), data.GetString("acquire_by"));
		m_captainCommandType = (eUnitCommandType)Enum.Parse(typeof(eUnitCommandType), data.GetString("command_type"));
		m_influencingFactor = new InfluencingFactor((eStats)Enum.Parse(typeof(eStats), data.GetString("influencing_stat")),
			(eUnitCommandType)Enum.Parse(typeof(eUnitCommandType), data.GetString("influencing_command_type")));
		foreach(GSData rankData in data.GetGSDataList("ranks"))
		{
			m_rankList.Add(new CaptainRankInfo(rankData));
		}
		if(data.ContainsKey("assignments"))
		{
			foreach(GSData assignmentData in data.GetGSDataList("assignments"))
			{
				m_assignmentList.Add(new CaptainAssignmentInfo(assignmentData));
			}
		}

		if(captainData != null)
		{
			m_isOwn = captainData.IsOwn;
			m_currentRank = captainData.CurrentRank;
		}

		if(profileData != null)
		{
			if(profileData.ContainsKey("assignmentNumber_" + m_captainID))
				m_assignmentNumber = (int)profileData.GetInt("assignmentNumber_" + m_captainID);
			if(profileData.ContainsKey("assignmentAmmoUsed_" + m_captainID))
				m_assignmentAmmoUsed = (int)profileData.GetInt("assignmentAmmoUsed_" + m_captainID);
			if(profileData.ContainsKey("assignmentEndTick_" + m_captainID))
				m_assignmentEndTick = (long)profileData.GetLong("assignmentEndTick_" + m_captainID);
			if(profileData.ContainsKey("assignmentWaitEndTick_" + m_captainID))
				m_assignmentWaitEndTick = (long)profileData.GetLong("assignmentWaitEndTick_" + m_captainID);
		}
	}

	public string CaptainID
	{
		get { return m_captainID; }
	}

	public string CaptainName
	{
		get { return m_captainName; }
	}

	public string CaptainImageName
	{
		get { return m_captainImageName; }
	}

	public string AssignmentImageName
	{
		get { return m_assignmentImageName; }
	}

	public eAcquireBy AcquireBy
	{
		get { return m_acquireBy; }
	}

	/// <summary>
	/// The command whose capacity this captain gives.
	/// </summary>
	public eUnitCommandType CaptainCommandType
	{
		get { return m_captainCommandType; }
	}

	public InfluencingFactor InfluencingFactor
	{
		get { return m_influencingFactor; }
	}

	public bool IsOwn
	{
		get { return m_isOwn; }
	}

	public int CurrentRank
	{
		get { return m_currentRank; }
	}

	/// <summary>
	/// The player level that the first rank needs.
	/// </summary>
	public int UnlockPlayerLevel
	{
		get { return m_rankList[0].UnlockPlayerLevel; }
	}

	public bool IsMaxRank
	{
		get { return m_currentRank >= m_rankList.Count; }
	}

	/// <summary>
	/// The rank held; before recruiting, the first rank (what recruiting gives).
	/// </summary>
	public CaptainRankInfo CurrentRankInfo
	{
		get { return m_rankList[Math.Max(m_currentRank, 1) - 1]; }
	}

	/// <summary>
	/// The rank above the current one; only valid while not IsMaxRank.
	/// </summary>
	public CaptainRankInfo NextRankInfo
	{
		get { return m_rankList[m_currentRank]; }
	}

	/// <summary>
	/// The cost of recruiting, or of the next rank once owned.
	/// </summary>
	public long RecruitAndUpgradeCost
	{
		get
		{
			if(m_isOwn && !IsMaxRank)
				return NextRankInfo.Cost;
			return CurrentRankInfo.Cost;
		}
	}

	public void Recruit()
	{
		m_isOwn = true;
		m_currentRank = 1;
		PvPSystem.UpdateCaptain(m_captainID, m_currentRank);
	}

	/// <summary>
	/// Raises the rank by one; false (nothing changes) at max rank or while the next rank needs a
	/// higher player level.
	/// </summary>
	public bool Upgrade()
	{
		if(!m_isOwn || IsMaxRank || NextRankInfo.UnlockPlayerLevel > PlayerLevelManager.Instance.CurrentPlayerLevel)
			return false;

		m_currentRank++;
		PvPSystem.UpdateCaptain(m_captainID, m_currentRank);
		return true;
	}

	//========== Assignments ===========

	/// <summary>
	/// 1 for the first assignment. After the last one, the last one is fought again.
	/// </summary>
	public int CurrentAssignmentNumber
	{
		get { return m_assignmentNumber; }
	}

	public CaptainAssignmentInfo CurrentAssignmentInfo
	{
		get { return m_assignmentList[Math.Min(m_assignmentNumber, m_assignmentList.Count) - 1]; }
	}

	/// <summary>
	/// The assignment completed last; null before the first completion.
	/// </summary>
	public CaptainAssignmentInfo LastAssignmentInfo
	{
		get
		{
			if(m_assignmentNumber <= 1)
				return null;
			return m_assignmentList[Math.Min(m_assignmentNumber - 1, m_assignmentList.Count) - 1];
		}
	}

	/// <summary>
	/// Setting true starts the current assignment afresh with its TimeToComplete; it reads false
	/// again once that time is up (the assignment failed) or when it is completed.
	/// </summary>
	public bool IsAttackActive
	{
		get { return m_assignmentEndTick > DateTime.UtcNow.Ticks; }
		set
		{
			m_assignmentAmmoUsed = 0;
			m_assignmentEndTick = value ? DateTime.UtcNow.Ticks + CurrentAssignmentInfo.TimeToComplete * TimeSpan.TicksPerSecond : 0;
			ServerUpdates.UpdateProfileData("assignmentAmmoUsed_" + m_captainID, m_assignmentAmmoUsed);
			ServerUpdates.UpdateProfileData("assignmentEndTick_" + m_captainID, m_assignmentEndTick);
		}
	}

	/// <summary>
	/// Seconds left to complete the active assignment.
	/// </summary>
	public long TimeRemaining
	{
		get { return SecondsUntil(m_assignmentEndTick); }
	}

	/// <summary>
	/// The share of the assignment's total ammo spent in the active attack, 0 to 100.
	/// </summary>
	public float CurrentEngagementPercentage
	{
		get
		{
			if(!IsAttackActive)
				return 0f;
			return Math.Min(100f, m_assignmentAmmoUsed * 100f / CurrentAssignmentInfo.TotalAmmoRequired);
		}
	}

	/// <summary>
	/// One attack with AmmoRequired ammo. True when it completes the assignment: the attack ends,
	/// the next assignment becomes current and its wait starts.
	/// </summary>
	public bool EngageToAssignment()
	{
		m_assignmentAmmoUsed += CurrentAssignmentInfo.AmmoRequired;
		if(m_assignmentAmmoUsed < CurrentAssignmentInfo.TotalAmmoRequired)
		{
			ServerUpdates.UpdateProfileData("assignmentAmmoUsed_" + m_captainID, m_assignmentAmmoUsed);
			return false;
		}

		m_assignmentWaitEndTick = DateTime.UtcNow.Ticks + CurrentAssignmentInfo.WaitTime * TimeSpan.TicksPerSecond;
		m_assignmentNumber++;
		IsAttackActive = false;
		ServerUpdates.UpdateProfileData("assignmentNumber_" + m_captainID, m_assignmentNumber);
		ServerUpdates.UpdateProfileData("assignmentWaitEndTick_" + m_captainID, m_assignmentWaitEndTick);
		return true;
	}

	public bool IsNextAssignmentWaitActive
	{
		get { return NextAssignmentWaitTime > 0; }
	}

	/// <summary>
	/// Seconds until the next assignment can be engaged.
	/// </summary>
	public long NextAssignmentWaitTime
	{
		get { return SecondsUntil(m_assignmentWaitEndTick); }
	}

	/// <summary>
	/// Whole seconds from now to a UTC tick, rounded up; 0 once it has passed.
	/// </summary>
	private static long SecondsUntil(long tick)
	{
		long ticks = tick - DateTime.UtcNow.Ticks;
		if(ticks <= 0)
			return 0;
		return (ticks + TimeSpan.TicksPerSecond - 1) / TimeSpan.TicksPerSecond;
	}
}
