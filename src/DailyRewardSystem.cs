using System;
using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// One reward a calendar day (UTC), in the order of the cycle for the player's level
/// ("InventoryDailyRewardData" entry, list "daily_rewards"); after the last day the cycle starts
/// again. The days collected in the cycle and the time of the last collection (UTC ticks) are kept
/// in the profile document ("dailyRewardDay", "dailyRewardTick").
/// </summary>
public class DailyRewardSystem
{
	private static DailyRewardSystem m_instance;

	private List<DailyRewardInfo> m_dailyRewardList = new List<DailyRewardInfo>();
	private int m_rewardIndex;
	private int m_rewardCollectedDay;
	private long m_lastCollectedTick;
	private bool m_isRewardAvaibleToCollect;

	public static DailyRewardSystem Instance {
		get {
			if (m_instance == null)
				m_instance = new DailyRewardSystem();
			return m_instance;
		}
	}

	public void Init()
	{
		GSData profileData = PvPSystem.playerData.GetGSData("profile");

		m_rewardCollectedDay = 0;
		if (profileData.ContainsKey("dailyRewardDay"))
			m_rewardCollectedDay = (int)profileData.GetInt("dailyRewardDay");

		m_lastCollectedTick = 0;
		if (profileData.ContainsKey("dailyRewardTick"))
			m_lastCollectedTick = (long)profileData.GetLong("dailyRewardTick");

		m_isRewardAvaibleToCollect = false;
	}

	public void LoadData(GSData data)
	{
		m_dailyRewardList.Clear();
		foreach (GSData rewardData in data.GetGSDataList("daily_rewards"))
		{
			m_dailyRewardList.Add(new DailyRewardInfo(rewardData));
		}
	}

	/// <summary>
	/// The cycle for the level (the last one whose min_level it reaches); also works out whether
	/// today's reward can be collected.
	/// </summary>
	public DailyRewardInfo GetCurrentDailyRewardInfo(int level)
	{
		m_rewardIndex = 0;
		for (int i = 0; i < m_dailyRewardList.Count; i++)
		{
			if (m_dailyRewardList[i].MinLevel <= level)
				m_rewardIndex = i;
		}
		DailyRewardInfo rewardInfo = m_dailyRewardList[m_rewardIndex];

		m_isRewardAvaibleToCollect = DateTime.UtcNow.Date > new DateTime(m_lastCollectedTick).Date;
		if (m_isRewardAvaibleToCollect && m_rewardCollectedDay >= rewardInfo.RewardList.Count)
			m_rewardCollectedDay = 0;

		return rewardInfo;
	}

	public void CollectDailyReward()
	{
		m_rewardCollectedDay++;
		m_lastCollectedTick = DateTime.UtcNow.Ticks;
		m_isRewardAvaibleToCollect = false;
		ServerUpdates.UpdateProfileData("dailyRewardDay", m_rewardCollectedDay);
		ServerUpdates.UpdateProfileData("dailyRewardTick", m_lastCollectedTick);
	}

	public bool IsRewardAvaibleToCollect {
		get {
			return m_isRewardAvaibleToCollect;
		}
	}

	/// <summary>
	/// Days collected in the current cycle: the index of the card to collect next.
	/// </summary>
	public int RewardCollectedDay {
		get {
			return m_rewardCollectedDay;
		}
	}

	/// <summary>
	/// The position of the level's cycle in the list.
	/// </summary>
	public int RewardIndex {
		get {
			return m_rewardIndex;
		}
	}
}
