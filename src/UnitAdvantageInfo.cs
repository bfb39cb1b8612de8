using System;
using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The unit types one unit is strong and weak against, from its "strong_vs" and "weak_vs" lists.
/// </summary>
public class UnitAdvantageInfo
{
	private List<eUnitType> m_strongVsList = new List<eUnitType>();
	private List<eUnitType> m_weekVsList = new List<eUnitType>();

	public UnitAdvantageInfo(GSData data)
	{
		foreach (string unitType in data.GetStringList("strong_vs"))
		{
			m_strongVsList.Add((eUnitType)Enum.Parse(typeof(eUnitType), unitType));
		}
		foreach (string unitType in data.GetStringList("weak_vs"))
		{
			m_weekVsList.Add((eUnitType)Enum.Parse(typeof(eUnitType), unitType));
		}
	}

	public List<eUnitType> StrongVsList
	{
		get { return m_strongVsList; }
	}

	public List<eUnitType> WeekVsList
	{
		get { return m_weekVsList; }
	}
}
