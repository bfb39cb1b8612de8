using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The "GeneralGameConfig" entry: whole-number settings by key (times in seconds, percentages in
/// whole percents).
/// </summary>
public class GameConfigDataManager
{
	private static GameConfigDataManager m_instance;

	private Dictionary<string, long> m_configDataList = new Dictionary<string, long>();

	public static GameConfigDataManager Instance {
		get {
			if (m_instance == null)
				m_instance = new GameConfigDataManager();
			return m_instance;
		}
	}

	public void LoadData(GSData data)
	{
		m_configDataList.Clear();
		foreach (string key in data.BaseData.Keys)
		{
			m_configDataList.Add(key, (long)data.GetLong(key));
		}
	}

	public Dictionary<string, long> ConfigDataList {
		get {
			return m_configDataList;
		}
	}
}
