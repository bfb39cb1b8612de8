using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// A cycle of daily rewards, one a day, for players from level "min_level" on ("rewards").
/// </summary>
public class DailyRewardInfo
{
	private int m_minLevel;
	private List<RewardPack> m_rewardList = new List<RewardPack>();

	public DailyRewardInfo(GSData data)
	{
		m_minLevel = (int)data.GetInt("min_level");
		foreach (GSData rewardData in data.GetGSDataList("rewards"))
		{
			m_rewardList.Add(new RewardPack(rewardData));
		}
	}

	public int MinLevel {
		get {
			return m_minLevel;
		}
	}

	public List<RewardPack> RewardList {
		get {
			return m_rewardList;
		}
	}
}
