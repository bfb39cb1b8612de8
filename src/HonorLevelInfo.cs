using GameSparks.Core;

/// <summary>
/// One level of an honor: the honor value to reach and the rewards for collecting it.
/// </summary>
public class HonorLevelInfo
{
	private long m_honorTarget;
	private long m_cashReward;
	private long m_goldReward;
	private int m_xpReward;
	private int m_skillPointReward;

	public HonorLevelInfo(GSData data)
	{
		m_honorTarget = (long)data.GetLong("honor_target");
		m_cashReward = (long)data.GetLong("cash_reward");
		m_goldReward = (long)data.GetLong("gold_reward");
		m_xpReward = (int)data.GetInt("xp_reward");
		m_skillPointReward = (int)data.GetInt("skill_point_reward");
	}

	public long HonorTarget
	{
		get { return m_honorTarget; }
	}

	public long CashReward
	{
		get { return m_cashReward; }
	}

	public long GoldReward
	{
		get { return m_goldReward; }
	}

	public int XPReward
	{
		get { return m_xpReward; }
	}

	public int SkillPointReward
	{
		get { return m_skillPointReward; }
	}
}
