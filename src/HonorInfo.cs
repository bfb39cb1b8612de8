using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// An honor of the "HonorsConfig": a value that grows with play (or is set, for valuable) and
/// levels whose targets the value reaches in turn. Reaching the next level's target makes its
/// reward collectable; collecting raises LevelAchieved. The own player's values are kept in the
/// profile document as "honorValue_" and "honorLevel_" followed by the honor id.
/// </summary>
public class HonorInfo
{
	private string m_honorId;
	private string m_honorNameId;
	private string m_honorDescId;
	private List<HonorLevelInfo> m_levelList = new List<HonorLevelInfo>();

	private int m_levelAchieved;
	private long m_currentHonorValue;

	/// <summary>
	/// data is the profile's entry for this honor, null when it has none.
	/// </summary>
	public HonorInfo(GSData config, HonorData data)
	{
		m_honorId = config.GetString("honor_id");
		m_honorNameId = config.GetString("honor_name_id");
		m_honorDescId = config.GetString("honor_desc_id");
		foreach(GSData levelData in config.GetGSDataList("levels"))
		{
			m_levelList.Add(new HonorLevelInfo(levelData));
		}

		if(data != null)
		{
			m_levelAchieved = data.AchievedLevel;
			m_currentHonorValue = data.CurrentHonorValue;
		}
	}

	public string HonorId
	{
		get { return m_honorId; }
	}

	public string HonorNameId
	{
		get { return m_honorNameId; }
	}

	public string HonorDescId
	{
		get { return m_honorDescId; }
	}

	/// <summary>
	/// Levels collected, 0 up to the number of levels (5).
	/// </summary>
	public int LevelAchieved
	{
		get { return m_levelAchieved; }
	}

	public long CurrentHonorValue
	{
		get { return m_currentHonorValue; }
	}

	/// <summary>
	/// The next level to collect; once all are collected, the last one.
	/// </summary>
	public HonorLevelInfo HonorLevelToAchieved
	{
		get { return m_levelList[System.Math.Min(m_levelAchieved, m_levelList.Count - 1)]; }
	}

	public void IncreaseLevelAchieved()
	{
		m_levelAchieved++;
		ServerUpdates.UpdateProfileData("honorLevel_" + m_honorId, m_levelAchieved);
	}

	/// <summary>
	/// Adds to the value; true when this reaches the target of the level to collect. Callers pass
	/// isSave for the values no stat keeps; every value is stored anyway, so that the fighter honor
	/// (raised without it) survives a restart as well.
	/// </summary>
	public bool IncreaseHonorValue(long value, bool isSave = false)
	{
		return SetHonorValue(m_currentHonorValue + value);
	}

	/// <summary>
	/// Sets the value; true when this reaches the target of the level to collect.
	/// </summary>
	public bool SetHonorValue(long value)
	{
		bool wasReached = m_currentHonorValue >= HonorLevelToAchieved.HonorTarget;
		m_currentHonorValue = value;
		ServerUpdates.UpdateProfileData("honorValue_" + m_honorId, m_currentHonorValue);
		return m_levelAchieved < m_levelList.Count && !wasReached && m_currentHonorValue >= HonorLevelToAchieved.HonorTarget;
	}

	/// <summary>
	/// Takes the own player's values kept in the profile document.
	/// </summary>
	internal void LoadOwnData(GSData profileData)
	{
		if(profileData.ContainsKey("honorLevel_" + m_honorId))
			m_levelAchieved = (int)profileData.GetInt("honorLevel_" + m_honorId);
		if(profileData.ContainsKey("honorValue_" + m_honorId))
			m_currentHonorValue = (long)profileData.GetLong("honorValue_" + m_honorId);
	}
}
