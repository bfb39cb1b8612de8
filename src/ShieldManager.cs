using System;

/// <summary>
/// The signed-in player's shield: its type, its length in seconds and when it was switched on
/// (the own profile's "shieldType", "activeShieldTime", "shieldActivateTicks", UTC ticks). The
/// server keeps them through the UpdateShield and DeactivateShield events.
/// </summary>
public class ShieldManager
{
	private static ShieldManager m_instance;

	private eShieldType m_shieldType = eShieldType.None;
	private long m_activeShieldTime;
	private long m_shieldActivateTicks;

	public static ShieldManager Instance {
		get {
			if (m_instance == null)
				m_instance = new ShieldManager();
			return m_instance;
		}
	}

	public void LoadData(string shieldType, long activeShieldTime, long shieldActivateTicks)
	{
		m_shieldType = (eShieldType)Enum.Parse(typeof(eShieldType), shieldType);
		m_activeShieldTime = activeShieldTime;
		m_shieldActivateTicks = shieldActivateTicks;
	}

	public void Activate(eShieldType shieldType)
	{
		m_shieldType = shieldType;
		m_activeShieldTime = GetShieldTime(shieldType);
		m_shieldActivateTicks = DateTime.UtcNow.Ticks;
		PvPSystem.UpdateShield(MyProfile.Instance.PlayerId, m_shieldType.ToString(), m_activeShieldTime);
	}

	public void Deactivate()
	{
		m_shieldType = eShieldType.None;
		m_activeShieldTime = 0;
		m_shieldActivateTicks = 0;
		PvPSystem.DeactivateShield();
	}

	public bool IsShieldActive {
		get {
			return m_shieldType != eShieldType.None && TimeRemaining > 0;
		}
	}

	/// <summary>
	/// Seconds left, 0 once the shield has run out.
	/// </summary>
	public long TimeRemaining {
		get {
			long endTicks = m_shieldActivateTicks + m_activeShieldTime * TimeSpan.TicksPerSecond;
			long remaining = (endTicks - DateTime.UtcNow.Ticks) / TimeSpan.TicksPerSecond;
			return remaining > 0 ? remaining : 0;
		}
	}

	public eShieldType CurrentActiveShieldType {
		get {
			return m_shieldType;
		}
	}

	/// <summary>
	/// The length of the shield packs in seconds.
	/// </summary>
	private long GetShieldTime(eShieldType shieldType)
	{
		switch (shieldType)
		{
			case eShieldType.EightHrs:
				return 8 * 3600;
			case eShieldType.OneDay:
				return 24 * 3600;
			case eShieldType.ThreeDays:
				return 3 * 24 * 3600;
			case eShieldType.SevenDays:
				return 7 * 24 * 3600;
		}
		return 0;
	}
}
