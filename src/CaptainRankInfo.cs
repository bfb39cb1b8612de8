using GameSparks.Core;

/// <summary>
/// One rank of a captain: what reaching it costs and needs, and what it gives.
/// </summary>
public class CaptainRankInfo
{
	private int m_unlockPlayerLevel;
	private long m_cost;
	private int m_influencingPercentage;
	private int m_commandCapacity;
	private long m_power;

	public CaptainRankInfo(GSData data)
	{
		m_unlockPlayerLevel = (int)data.GetInt("unlock_player_level");
		m_cost = (long)data.GetLong("cost");
		m_influencingPercentage = (int)data.GetInt("influencing_percentage");
		m_commandCapacity = (int)data.GetInt("command_capacity");
		m_power = (long)data.GetLong("power");
	}

	public int UnlockPlayerLevel
	{
		get { return m_unlockPlayerLevel; }
	}

	/// <summary>
	/// Cash for a freemium captain, gold for a premium one.
	/// </summary>
	public long Cost
	{
		get { return m_cost; }
	}

	public int InfluencingPercentage
	{
		get { return m_influencingPercentage; }
	}

	public int CommmandCapacity
	{
		get { return m_commandCapacity; }
	}

	public long Power
	{
		get { return m_power; }
	}
}
