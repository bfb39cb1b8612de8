using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The four drills of one profile, from the "MilitaryDrillConfig" and the profile's
/// "militaryDrills" entries. Only the own player's drills are conducted and checked for depletion
/// (MenuManager's timer), so the first check also takes the own progress kept in the profile
/// document; another player's drills stay as their entries hold them.
/// </summary>
public class MilitaryDrillsManager
{
	private Dictionary<eMilitaryDrillType, MilitaryDrillInfo> m_militaryDrillList = new Dictionary<eMilitaryDrillType, MilitaryDrillInfo>();
	private bool m_isOwnDataLoaded;

	public MilitaryDrillsManager(GSData data, Dictionary<string, MilitaryDrillData> drillDataList)
	{
		foreach(GSData drillConfig in data.GetGSDataList("military_drills"))
		{
			MilitaryDrillData drillData = null;
			drillDataList.TryGetValue(drillConfig.GetString("drill_type"), out drillData);
			MilitaryDrillInfo drillInfo = new MilitaryDrillInfo(drillConfig, drillData);
			m_militaryDrillList.Add(drillInfo.DrillType, drillInfo);
		}
	}

	public Dictionary<eMilitaryDrillType, MilitaryDrillInfo> MilitaryDrillList
	{
		get { return m_militaryDrillList; }
	}

	/// <summary>
	/// True when a drill's influence changed, so the units' influence must be set up again.
	/// </summary>
	public bool CheckDepletePercentage()
	{
		bool isChanged = false;
		if(!m_isOwnDataLoaded)
		{
			GSData profileData = PvPSystem.playerData.GetGSData("profile");
			foreach(MilitaryDrillInfo drillInfo in m_militaryDrillList.Values)
			{
				drillInfo.LoadOwnData(profileData);
			}
			m_isOwnDataLoaded = true;
			isChanged = true;
		}

		foreach(MilitaryDrillInfo drillInfo in m_militaryDrillList.Values)
		{
			if(drillInfo.Deplete())
			{
				isChanged = true;
			}
		}
		return isChanged;
	}
}
