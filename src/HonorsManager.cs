using System;
using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The honors of the "HonorsConfig" with the profile's "honors" entries. Only the own player's
/// honors are shown and raised, so the first read of HonorsList also takes the own values kept
/// in the profile document.
/// </summary>
public class HonorsManager
{
	private Dictionary<eHonorIDs, HonorInfo> m_honorsList = new Dictionary<eHonorIDs, HonorInfo>();
	private bool m_isOwnDataLoaded;

	public HonorsManager(GSData data, Dictionary<string, HonorData> honorDataList)
	{
		foreach(GSData honorConfig in data.GetGSDataList("honors"))
		{
			HonorData honorData = null;
			honorDataList.TryGetValue(honorConfig.GetString("honor_id"), out honorData);
			HonorInfo honorInfo = new HonorInfo(honorConfig, honorData);
			m_honorsList.Add((eHonorIDs)Enum.Parse(typeof(eHonorIDs), honorInfo.HonorId), honorInfo);
		}
	}

	public Dictionary<eHonorIDs, HonorInfo> HonorsList
	{
		get
		{
			if(!m_isOwnDataLoaded)
			{
				GSData profileData = PvPSystem.playerData.GetGSData("profile");
				foreach(HonorInfo honorInfo in m_honorsList.Values)
				{
					honorInfo.LoadOwnData(profileData);
				}
				m_isOwnDataLoaded = true;
			}
			return m_honorsList;
		}
	}
}
