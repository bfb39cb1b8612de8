using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The captains of one profile: every captain of the "Captains" config, owned or not, in config
/// order. Only owned captains give influence, command capacity and power.
/// </summary>
public class CaptainsManager
{
	private eProfileObjectType m_profileObjectType;
	private List<CaptainInfo> m_captainsList = new List<CaptainInfo>();

	public CaptainsManager(eProfileObjectType objectType)
	{
		m_profileObjectType = objectType;
	}

	/// <summary>
	/// captainDataList is the profile's "captains" list by captain id. The own profile's
	/// assignment progress is read from its profile document.
	/// </summary>
	public void LoadData(GSData data, Dictionary<string, CaptainData> captainDataList)
	{
		GSData profileData = null;
		if(m_profileObjectType == eProfileObjectType.SELF)
		{
			profileData = PvPSystem.playerData.GetGSData("profile");
		}

		m_captainsList.Clear();
		foreach(GSData captainConfig in data.GetGSDataList("captains"))
		{
			CaptainData captainData = null;
			captainDataList.TryGetValue(captainConfig.GetString("captain_id"), out captainData);
			m_captainsList.Add(new CaptainInfo(captainConfig, captainData, profileData));
		}
	}

	public List<CaptainInfo> CaptainsList
	{
		get { return m_captainsList; }
	}

	/// <summary>
	/// The sum of the owned captains' current influence on this stat of this command.
	/// </summary>
	public float GetInfluencingPercetage(eUnitCommandType commandType, eStats stat)
	{
		float sum = 0f;
		foreach(CaptainInfo captain in m_captainsList)
		{
			if(captain.IsOwn && captain.InfluencingFactor.InfluencingCommandType == commandType && captain.InfluencingFactor.InflueningStat == stat)
			{
				sum += captain.CurrentRankInfo.InfluencingPercentage;
			}
		}
		return sum;
	}

	public long GetTotalPower()
	{
		long sum = 0;
		foreach(CaptainInfo captain in m_captainsList)
		{
			if(captain.IsOwn)
			{
				sum += captain.CurrentRankInfo.Power;
			}
		}
		return sum;
	}

	/// <summary>
	/// The population of this command that the owned captains can lead into battle.
	/// </summary>
	public int GetCommandCapacity(eUnitCommandType commandType)
	{
		int sum = 0;
		foreach(CaptainInfo captain in m_captainsList)
		{
			if(captain.IsOwn && captain.CaptainCommandType == commandType)
			{
				sum += captain.CurrentRankInfo.CommmandCapacity;
			}
		}
		return sum;
	}

	public int GetCommandCapacity()
	{
		int sum = 0;
		foreach(CaptainInfo captain in m_captainsList)
		{
			if(captain.IsOwn)
			{
				sum += captain.CurrentRankInfo.CommmandCapacity;
			}
		}
		return sum;
	}

	/// <summary>
	/// The captain that this player level unlocks, or null.
	/// </summary>
	public CaptainInfo GetCaptainUnlockOnThisLevel(int level)
	{
		return m_captainsList.Find(x => x.UnlockPlayerLevel == level);
	}
}
