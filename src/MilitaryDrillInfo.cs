using System;
using GameSparks.Core;

/// <summary>
/// One drill of the "MilitaryDrillConfig". Each conduct raises the engagement by
/// EngagementPercentage up to 100; the influence on the drill's command is InfluencePercentage
/// times the engagement share. The engagement loses DepletePercentage every DepleteTime seconds
/// after the last conduct. The own player's engagement and the tick it depletes from are kept in
/// the profile document as "drillEngagement_" and "drillTick_" followed by the drill type.
/// </summary>
public class MilitaryDrillInfo
{
	private const float MAX_PERCENTAGE = 100f;

	private eMilitaryDrillType m_drillType;
	private int m_unlockPlayerLevel;
	private int m_supplyRequired;
	private int m_ammoRequired;
	private float m_engagementPercentage;
	private float m_influencePercentage;
	private float m_depletePercentage;
	private long m_depleteTime;

	private float m_currentEngagementPercentage;
	private float m_currentInfluencePercentage;
	private long m_depleteStartTick;

	/// <summary>
	/// data is the profile's entry for this drill, null when it has none.
	/// </summary>
	public MilitaryDrillInfo(GSData config, MilitaryDrillData data)
	{
		m_drillType = (eMilitaryDrillType)Enum.Parse(typeof(eMilitaryDrillType), config.GetString("drill_type"));
		m_unlockPlayerLevel = (int)config.GetInt("unlock_player_level");
		m_supplyRequired = (int)config.GetInt("supply_required");
		m_ammoRequired = (int)config.GetInt("ammo_required");
		m_engagementPercentage = (float)config.GetFloat("engagement_percentage");
		m_influencePercentage = (float)config.GetFloat("influence_percentage");
		m_depletePercentage = (float)config.GetFloat("deplete_percentage");
		m_depleteTime = (long)config.GetLong("deplete_time");

		if(data != null)
		{
			m_currentEngagementPercentage = data.CurrentEngagementPercentage;
			m_currentInfluencePercentage = data.CurrentInfluencePercentage;
		}
	}

	public eMilitaryDrillType DrillType
	{
		get { return m_drillType; }
	}

	public int UnlockPlayerLevel
	{
		get { return m_unlockPlayerLevel; }
	}

	public int SupplyRequired
	{
		get { return m_supplyRequired; }
	}

	public int AmmoRequired
	{
		get { return m_ammoRequired; }
	}

	/// <summary>
	/// The engagement one conduct adds.
	/// </summary>
	public float EngagementPercentage
	{
		get { return m_engagementPercentage; }
	}

	/// <summary>
	/// The influence at full engagement.
	/// </summary>
	public float InfluencePercentage
	{
		get { return m_influencePercentage; }
	}

	public float DepletePercentage
	{
		get { return m_depletePercentage; }
	}

	/// <summary>
	/// Seconds between two depletions.
	/// </summary>
	public long DepleteTime
	{
		get { return m_depleteTime; }
	}

	public float CurrentEngagementPercentage
	{
		get { return m_currentEngagementPercentage; }
	}

	public float CurrentInfluencePercentage
	{
		get { return m_currentInfluencePercentage; }
	}

	public void IncreaseEngagementPercentage()
	{
		m_depleteStartTick = DateTime.UtcNow.Ticks;
		SetEngagement(Math.Min(MAX_PERCENTAGE, m_currentEngagementPercentage + m_engagementPercentage));
	}

	/// <summary>
	/// Takes the own player's progress kept in the profile document.
	/// </summary>
	internal void LoadOwnData(GSData profileData)
	{
		if(profileData.ContainsKey("drillEngagement_" + m_drillType))
		{
			m_currentEngagementPercentage = (float)profileData.GetFloat("drillEngagement_" + m_drillType);
			m_currentInfluencePercentage = m_influencePercentage * m_currentEngagementPercentage / MAX_PERCENTAGE;
		}
		if(profileData.ContainsKey("drillTick_" + m_drillType))
		{
			m_depleteStartTick = (long)profileData.GetLong("drillTick_" + m_drillType);
		}
	}

	/// <summary>
	/// Takes DepletePercentage off for every whole DepleteTime passed; true when the engagement
	/// dropped.
	/// </summary>
	internal bool Deplete()
	{
		if(m_currentEngagementPercentage <= 0f)
			return false;

		long depleteTicks = m_depleteTime * TimeSpan.TicksPerSecond;
		long steps = (DateTime.UtcNow.Ticks - m_depleteStartTick) / depleteTicks;
		if(steps <= 0)
			return false;

		m_depleteStartTick += steps * depleteTicks;
		SetEngagement(Math.Max(0f, m_currentEngagementPercentage - steps * m_depletePercentage));
		return true;
	}

	private void SetEngagement(float engagement)
	{
		m_currentEngagementPercentage = engagement;
		m_currentInfluencePercentage = m_influencePercentage * m_currentEngagementPercentage / MAX_PERCENTAGE;
		ServerUpdates.UpdateProfileData("drillEngagement_" + m_drillType, m_currentEngagementPercentage);
		ServerUpdates.UpdateProfileData("drillTick_" + m_drillType, m_depleteStartTick);
	}
}
