using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The mercenaries of one profile: every mercenary of the "Mercenaries" config, in config order.
/// Only hired ones give influence.
/// </summary>
public class MercenariesManager
{
	private eProfileObjectType m_profileObjectType;
	private List<MercenaryInfo> m_mercenariesList = new List<MercenaryInfo>();

	public MercenariesManager(eProfileObjectType objectType)
	{
		m_profileObjectType = objectType;
	}

	/// <summary>
	/// hiredList is the profile's "mercenaries" id list. The own profile's contract ends are read
	/// from its profile document's "mercenaryExpireTimes".
	/// </summary>
	public void LoadData(GSData data, List<string> hiredList)
	{
		GSData expireTimes = null;
		if(m_profileObjectType == eProfileObjectType.SELF)
		{
			expireTimes = PvPSystem.playerData.GetGSData("profile").GetGSData("mercenaryExpireTimes");
		}

		m_mercenariesList.Clear();
		foreach(GSData mercenaryConfig in data.GetGSDataList("mercenaries"))
		{
			bool isListed = hiredList.Contains(mercenaryConfig.GetString("mercenary_id"));
			m_mercenariesList.Add(new MercenaryInfo(mercenaryConfig, m_mercenariesList.Count, isListed, expireTimes));
		}
	}

	public List<MercenaryInfo> MercenariesList
	{
		get { return m_mercenariesList; }
	}

	/// <summary>
	/// The sum of the hired mercenaries' influence on this stat of this unit type.
	/// </summary>
	public float GetInfluencingPercetage(eUnitType unitType, eStats stat)
	{
		float sum = 0f;
		foreach(MercenaryInfo mercenary in m_mercenariesList)
		{
			if(mercenary.IsHired && mercenary.InfluencingFactor.InfluencingUnitType == unitType && mercenary.InfluencingFactor.InflueningStat == stat)
			{
				sum += mercenary.InfluencingPercentage;
			}
		}
		return sum;
	}

	/// <summary>
	/// Ends the contracts whose time is up; true when any ended, so the influence must be set up
	/// again.
	/// </summary>
	public bool CheckContractExpire()
	{
		bool isExpired = false;
		foreach(MercenaryInfo mercenary in m_mercenariesList)
		{
			if(mercenary.EndExpiredContract())
			{
				isExpired = true;
			}
		}
		return isExpired;
	}

	public List<MercenaryInfo> GetUnlockMercenariesOnThisLevel(int level)
	{
		return m_mercenariesList.FindAll(x => x.UnlockLevel == level);
	}
}
