using System;
using GameSparks.Core;

/// <summary>
/// One energy bar (supply or ammo): it grows back one unit every RegenerationTime seconds up to
/// the maximum. The count and the time of the last unit (UTC ticks) are kept in the profile
/// document: "currentSupply" and "supplyGenerationTick" for supply, "currentAmmo" and
/// "ammoGenerationTick" for ammo.
/// </summary>
public class EnergyInfo
{
	private string m_countKey;
	private string m_tickKey;
	private Func<int> m_maxEnergyOfProfile;

	private int m_currentEnergyCount;
	private int m_maxEnergyCount;
	private int m_regenerationTime;
	private long m_lastGenerationTick;

	/// <summary>
	/// name is the profile keys' stem ("Supply", "Ammo"); maxEnergyOfProfile reads the player's
	/// maximum, which UpgradeEnergy reads again after an upgrade. Without saved values the bar
	/// starts full.
	/// </summary>
	public EnergyInfo(GSData profileData, string name, Func<int> maxEnergyOfProfile, int regenerationTime)
	{
		m_countKey = "current" + name;
		m_tickKey = name.ToLower() + "GenerationTick";
		m_maxEnergyOfProfile = maxEnergyOfProfile;
		m_maxEnergyCount = maxEnergyOfProfile();
		m_regenerationTime = regenerationTime;

		m_currentEnergyCount = m_maxEnergyCount;
		if (profileData.ContainsKey(m_countKey))
			m_currentEnergyCount = (int)profileData.GetInt(m_countKey);

		m_lastGenerationTick = DateTime.UtcNow.Ticks;
		if (profileData.ContainsKey(m_tickKey))
			m_lastGenerationTick = (long)profileData.GetLong(m_tickKey);

		Regenerate();
	}

	public int CurrentEnergyCount {
		get {
			Regenerate();
			return m_currentEnergyCount;
		}
	}

	public int MaxEnergyCount {
		get {
			return m_maxEnergyCount;
		}
	}

	public bool IsFull {
		get {
			return CurrentEnergyCount >= m_maxEnergyCount;
		}
	}

	/// <summary>
	/// Seconds per unit.
	/// </summary>
	public int RegenerationTime {
		get {
			return m_regenerationTime;
		}
	}

	/// <summary>
	/// Seconds until the next unit, rounded up; 0 when full.
	/// </summary>
	public long NextEnergyGenerationTime {
		get {
			if (IsFull)
				return 0;
			long remainingTicks = m_lastGenerationTick + m_regenerationTime * TimeSpan.TicksPerSecond - DateTime.UtcNow.Ticks;
			return (remainingTicks + TimeSpan.TicksPerSecond - 1) / TimeSpan.TicksPerSecond;
		}
	}

	public void ConsumeEnergy(int val)
	{
		if (IsFull)
			m_lastGenerationTick = DateTime.UtcNow.Ticks;
		m_currentEnergyCount -= val;
		Save();
	}

	/// <summary>
	/// The regeneration timer ran out: adds the unit that came due (every unit due since the last
	/// one, up to the maximum).
	/// </summary>
	public void AddEnergy()
	{
		Regenerate();
	}

	public void AddEnergy(int val)
	{
		Regenerate();
		m_currentEnergyCount = Math.Min(m_currentEnergyCount + val, m_maxEnergyCount);
		if (m_currentEnergyCount >= m_maxEnergyCount)
			m_lastGenerationTick = DateTime.UtcNow.Ticks;
		Save();
	}

	public void FullRechargeEnergy()
	{
		m_currentEnergyCount = m_maxEnergyCount;
		m_lastGenerationTick = DateTime.UtcNow.Ticks;
		Save();
	}

	/// <summary>
	/// Takes the raised maximum of the profile; a bar that was full starts growing from now.
	/// </summary>
	public void UpgradeEnergy()
	{
		if (CurrentEnergyCount >= m_maxEnergyCount)
			m_lastGenerationTick = DateTime.UtcNow.Ticks;
		m_maxEnergyCount = m_maxEnergyOfProfile();
		Save();
	}

	/// <summary>
	/// Adds the units grown since the last one, up to the maximum; returns how many.
	/// </summary>
	private int Regenerate()
	{
		long now = DateTime.UtcNow.Ticks;
		if (m_currentEnergyCount >= m_maxEnergyCount)
		{
			m_lastGenerationTick = now;
			return 0;
		}

		long units = (now - m_lastGenerationTick) / (m_regenerationTime * TimeSpan.TicksPerSecond);
		if (units <= 0)
			return 0;

		int added = (int)Math.Min(units, m_maxEnergyCount - m_currentEnergyCount);
		m_currentEnergyCount += added;
		if (m_currentEnergyCount >= m_maxEnergyCount)
			m_lastGenerationTick = now;
		else
			m_lastGenerationTick += added * m_regenerationTime * TimeSpan.TicksPerSecond;
		Save();
		return added;
	}

	private void Save()
	{
		ServerUpdates.UpdateProfileData(m_countKey, m_currentEnergyCount);
		ServerUpdates.UpdateProfileData(m_tickKey, m_lastGenerationTick);
	}
}
