using GameSparks.Core;

/// <summary>
/// One player level of the "PlayerLevelData" entry: the XP to reach the next level, the rewards
/// for reaching this one, and what the level sets for the bank and PvP.
/// </summary>
public class PlayerLevelData
{
	private int m_level;
	private int m_requiredXP;
	private long m_cashReward;
	private long m_goldReward;
	private int m_skillPoints;
	private long m_bankDepositLimit;
	private int m_pvpBattleAmmoRequired;
	private int m_pvpWinXPReward;
	private int m_pvpLoseXPReward;
	private float m_lootPercentage;

	public PlayerLevelData(GSData data)
	{
		m_level = (int)data.GetInt("level");
		m_requiredXP = (int)data.GetInt("required_xp");
		m_cashReward = (long)data.GetLong("cash_reward");
		m_goldReward = (long)data.GetLong("gold_reward");
		m_skillPoints = (int)data.GetInt("skill_points");
		m_bankDepositLimit = (long)data.GetLong("bank_deposit_limit");
		m_pvpBattleAmmoRequired = (int)data.GetInt("pvp_battle_ammo_required");
		m_pvpWinXPReward = (int)data.GetInt("pvp_win_xp_reward");
		m_pvpLoseXPReward = (int)data.GetInt("pvp_lose_xp_reward");
		m_lootPercentage = (float)data.GetFloat("loot_percentage");
	}

	public int Level {
		get {
			return m_level;
		}
	}

	/// <summary>
	/// XP needed to go from this level to the next.
	/// </summary>
	public int RequiredXP {
		get {
			return m_requiredXP;
		}
	}

	public long CashReward {
		get {
			return m_cashReward;
		}
	}

	public long GoldReward {
		get {
			return m_goldReward;
		}
	}

	public int SkillPoints {
		get {
			return m_skillPoints;
		}
	}

	public long BankDepositLimit {
		get {
			return m_bankDepositLimit;
		}
	}

	public int PvPBattleAmmoRequired {
		get {
			return m_pvpBattleAmmoRequired;
		}
	}

	public int PvPWinXPReward {
		get {
			return m_pvpWinXPReward;
		}
	}

	public int PvPLoseXPReward {
		get {
			return m_pvpLoseXPReward;
		}
	}

	/// <summary>
	/// Share of a player's cash at this level that an attacker can loot, in percent.
	/// </summary>
	public float LootPercentage {
		get {
			return m_lootPercentage;
		}
	}
}
