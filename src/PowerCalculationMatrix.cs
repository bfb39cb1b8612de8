/*
 * Keeps one lazily created shared table that gives each stat its equalizer and weightage. The
 * table is keyed by the enum value parsed from each top-level key of the loaded data.
 */
using System;
using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The "PowerCalculationMatrix" entry: one object per ePowerCalculationStat name.
/// </summary>
public class PowerCalculationMatrix
{
	private static PowerCalculationMatrix m_instance;

	private Dictionary<ePowerCalculationStat, PowerCalculationInfo> m_powerCalculatioInfoList = new Dictionary<ePowerCalculationStat, PowerCalculationInfo>();

	public static PowerCalculationMatrix Instance {
		get {
			if (m_instance == null)
				m_instance = new PowerCalculationMatrix();
			return m_instance;
		}
	}

	public void LoadData(GSData data)
	{
		// Clearing first lets a reload replace the table. Enum.Parse throws on a key that names no
		// enum member, which leaves the table partly filled.
		m_powerCalculatioInfoList.Clear();
		foreach (string key in data.BaseData.Keys)
		{
			ePowerCalculationStat stat = (ePowerCalculationStat)Enum.Parse(typeof(ePowerCalculationStat), key);
			m_powerCalculatioInfoList.Add(stat, new PowerCalculationInfo(data.GetGSData(key)));
		}
	}

	public Dictionary<ePowerCalculationStat, PowerCalculationInfo> PowerCalculatioInfoList {
		get {
			return m_powerCalculatioInfoList;
		}
	}
}
