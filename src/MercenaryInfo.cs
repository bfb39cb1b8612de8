using System;
using GameSparks.Core;

/// <summary>
/// A mercenary of the "Mercenaries" config. Hired for ContractTime seconds at a time; a contract
/// is extended by adding ContractTime to what remains. The profile's "mercenaries" list names the
/// mercenaries a player has hired; the own profile document also holds each contract's end (UTC
/// ticks) by id in "mercenaryExpireTimes", as PvPSystem.UpdateMercenary stores it. Another
/// player's listed mercenary counts as hired.
/// </summary>
public class MercenaryInfo
{
	private string m_mercenaryID;
	private string m_mercenaryName;
	private string m_imageName;
	private int m_unlockLevel;
	private eCurrencyType m_costType;
	private long m_hireCost;
	private float m_inflationPercentage;
	private long m_contractTime;
	private float m_influencingPercentage;
	private InfluencingFactor m_influencingFactor;
	private int m_indexOfList;

	private bool m_isHired;
	private long m_expireTick;

	/// <summary>
	/// expireTimes is the own profile's "mercenaryExpireTimes", null for other players or before
	/// the first contract.
	/// </summary>
	public MercenaryInfo(GSData data, int indexOfList, bool isListed, GSData expireTimes)
	{
		m_mercenaryID = data.GetString("mercenary_id");
		m_mercenaryName = data.GetString("mercenary_name");
		m_imageName = data.GetString("image_name");
		m_unlockLevel = (int)data.GetInt("unlock_level");
		m_costType = (eCurrencyType)Enum.Parse(typeof(eCurrencyType), data.GetString("cost_type"));
		m_hireCost = (long)data.GetLong("hire_cost");
		m_inflationPercentage = (float)data.GetFloat("inflation_percentage");
		m_contractTime = (long)data.GetLong("contract_time");
		m_influencingPercentage = (float)data.GetFloat("influencing_percentage");
		m_influencingFactor = new InfluencingFactor((eStats)Enum.Parse(typeof(eStats), data.GetString("influencing_stat")),
			(eUnitType)Enum.Parse(typeof(eUnitType), data.GetString("influencing_unit_type")));
		m_indexOfList = indexOfList;

		m_isHired = isListed;
		if(expireTimes != null && expireTimes.ContainsKey(m_mercenaryID))
		{
			m_expireTick = (long)expireTimes.GetLong(m_mercenaryID);
		}
	}

	public string MercenaryID
	{
		get { return m_mercenaryID; }
	}

	public string MercenaryName
	{
		get { return m_mercenaryName; }
	}

	public string ImageName
	{
		get { return m_imageName; }
	}

	public int UnlockLevel
	{
		get { return m_unlockLevel; }
	}

	public eCurrencyType CostType
	{
		get { return m_costType; }
	}

	/// <summary>
	/// The price of one contract, hire or extension, in CostType.
	/// </summary>
	public long HireCost
	{
		get { return m_hireCost; }
	}

	public float InflationPercentage
	{
		get { return m_inflationPercentage; }
	}

	/// <summary>
	/// Seconds one contract adds.
	/// </summary>
	public long ContractTime
	{
		get { return m_contractTime; }
	}

	public float InfluencingPercentage
	{
		get { return m_influencingPercentage; }
	}

	public InfluencingFactor InfluencingFactor
	{
		get { return m_influencingFactor; }
	}

	/// <summary>
	/// The place in MercenariesList.
	/// </summary>
	public int IndexOfList
	{
		get { return m_indexOfList; }
	}

	/// <summary>
	/// True while a contract runs (with no known end for another player's mercenary).
	/// </summary>
	public bool IsHired
	{
		get { return m_isHired && (m_expireTick == 0 || m_expireTick > DateTime.UtcNow.Ticks); }
	}

	/// <summary>
	/// Seconds left on the contract, rounded up; 0 when not hired.
	/// </summary>
	public long TimeRemaining
	{
		get
		{
			long ticks = m_expireTick - DateTime.UtcNow.Ticks;
			if(!IsHired || ticks <= 0)
				return 0;
			return (ticks + TimeSpan.TicksPerSecond - 1) / TimeSpan.TicksPerSecond;
		}
	}

	/// <summary>
	/// Hires for ContractTime, or extends a running contract by ContractTime, and stores the new
	/// end with the server.
	/// </summary>
	public void Contract()
	{
		if(!IsHired)
		{
			m_expireTick = DateTime.UtcNow.Ticks;
		}
		m_expireTick += m_contractTime * TimeSpan.TicksPerSecond;
		m_isHired = true;
		PvPSystem.UpdateMercenary(m_mercenaryID, m_expireTick);
	}

	/// <summary>
	/// Ends a contract whose time is up; true when one ended now.
	/// </summary>
	internal bool EndExpiredContract()
	{
		if(m_isHired && !IsHired)
		{
			m_isHired = false;
			return true;
		}
		return false;
	}
}
