/*
 * A lazily created single instance holds the advantages. LoadData fills it from each group entry
 * of the config's "units" list, looking in every entry under the five group keys, and
 * AdvantageList exposes the result.
 */
using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// Every unit's advantages by unit id, read from the same "Units" entry as the units.
/// </summary>
public class UnitAdvantageList
{
	private static UnitAdvantageList m_instance;
	private static readonly string[] m_groupKeys = { "army_units", "navy_units", "airforce_units", "missiles_units", "defense_units" };

	private Dictionary<string, UnitAdvantageInfo> m_advantageList = new Dictionary<string, UnitAdvantageInfo>();

	public static UnitAdvantageList Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = new UnitAdvantageList();
			return m_instance;
		}
	}

	public void LoadData(GSData data)
	{
		// Clearing first makes a reload replace the earlier data rather than add to it.
		m_advantageList.Clear();
		foreach (GSData groupData in data.GetGSDataList("units"))
		{
			foreach (string key in m_groupKeys)
			{
				if (groupData.ContainsKey(key))
				{
					foreach (GSData unitData in groupData.GetGSDataList(key))
					{
						// Dictionary.Add throws when a unit_id repeats, within one group or across
						// groups.
						m_advantageList.Add(unitData.GetString("unit_id"), new UnitAdvantageInfo(unitData));
					}
				}
			}
		}
	}

	public Dictionary<string, UnitAdvantageInfo> AdvantageList
	{
		get { return m_advantageList; }
	}
}
