using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The special operations of the "SpOps" config entry, with the player's progress read from the
/// own profile document.
/// </summary>
public class SpOpsManager
{
	private static SpOpsManager m_instance;

	private List<SpOpsInfo> m_spOpsList = new List<SpOpsInfo>();

	public static SpOpsManager Instance
	{
		get
		{
			if(m_instance == null)
			{
				m_instance = new SpOpsManager();
			}
			return m_instance;
		}
	}

	public void LoadData(GSData data)
	{
		GSData profileData = PvPSystem.playerData.GetGSData("profile");
		m_spOpsList = new List<SpOpsInfo>();
		foreach(GSData spOpsData in data.GetGSDataList("sp_ops"))
		{
			m_spOpsList.Add(new SpOpsInfo(spOpsData, profileData));
		}
	}

	public List<SpOpsInfo> SpOpsList
	{
		get { return m_spOpsList; }
	}
}
