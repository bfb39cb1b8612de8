/*
 * Parses one level entry of a unit's config into read-only values: the three combat stats, loot
 * capacity, upkeep, the buy, sell, heal and upgrade costs with their two currency types, and an
 * optional facility requirement. UnitInfo keeps these in level order and reads them through
 * CurrentLevelObj and NextLevelObj.
 */
using GameSparks.Core;

/// <summary>
/// Config for one level of a unit. The upgrade cost and time are those of reaching this level; the
/// unlock pair names the facility level needed to upgrade past it. Time derives from the cost.
/// </summary>
public class UnitLevelInfo
{
	private int m_attackStat;
	private int m_defenseStat;
	private int m_healthStat;
	private long m_lootCapacity;
	private long m_upkeep;
	private long m_buyCost;
	private long m_sellCost;
	private long m_healCost;
	private long m_upgradeCost;
	private long m_upgradeTime;
	private eCurrencyType m_costType;
	private eCurrencyType m_upgradeCostType;
	private string m_unlockLevelOfPropertyID;
	private int m_unlockPropertyLevel;

	public UnitLevelInfo(GSData data)
	{
		m_attackStat = (int)data.GetInt("attack");
		m_defenseStat = (int)data.GetInt("defense");
		m_healthStat = (int)data.GetInt("health");
		m_lootCapacity = (long)data.GetLong("loot_capacity");
		m_upkeep = (long)data.GetLong("upkeep");
		m_buyCost = (long)data.GetLong("buy_cost");
		m_sellCost = (long)data.GetLong("sell_cost");
		m_healCost = (long)data.GetLong("heal_cost");
		m_upgradeCost = (long)data.GetLong("upgrade_cost");
		m_upgradeTime = Utility.CashCostToTime(m_upgradeCost);
		// Enum.Parse throws when the text names no eCurrencyType member, so both currency fields
		// must match the enum's names exactly.
		m_costType = (eCurrencyType)System.Enum.Parse(typeof(eCurrencyType), data.GetString("cost_type"));
		m_upgradeCostType = (eCurrencyType)System.Enum.Parse(typeof(eCurrencyType), data.GetString("upgrade_cost_type"));
		// Without this key both unlock fields keep their defaults: a null ID and level 0.
		if (data.ContainsKey("unlock_level_of_property_id"))
		{
			m_unlockLevelOfPropertyID = data.GetString("unlock_level_of_property_id");
			m_unlockPropertyLevel = (int)data.GetInt("unlock_property_level");
		}
	}

	public int AttackStat
	{
		get { return m_attackStat; }
	}

	public int DefenseStat
	{
		get { return m_defenseStat; }
	}

	/// <summary>
	/// UnitInfo treats this as one unit at full health. CurrentHealth returns it when no damage is
	/// recorded, and CalcPower divides by it, so it needs to be above zero.
	/// </summary>
	public int HealthStat
	{
		get { return m_healthStat; }
	}

	public long LootCapacity
	{
		get { return m_lootCapacity; }
	}

	public long Upkeep
	{
		get { return m_upkeep; }
	}

	public long BuyCost
	{
		get { return m_buyCost; }
	}

	public long SellCost
	{
		get { return m_sellCost; }
	}

	public long HealCost
	{
		get { return m_healCost; }
	}

	public long UpgradeCost
	{
		get { return m_upgradeCost; }
	}

	/// <summary>
	/// Seconds.
	/// </summary>
	public long UpgradeTime
	{
		get { return m_upgradeTime; }
	}

	public eCurrencyType CostType
	{
		get { return m_costType; }
	}

	public eCurrencyType UpgradeCostType
	{
		get { return m_upgradeCostType; }
	}

	public string UnlockLevelOfPropertyID
	{
		get { return m_unlockLevelOfPropertyID; }
	}

	public int UnlockPropertyLevel
	{
		get { return m_unlockPropertyLevel; }
	}
}
