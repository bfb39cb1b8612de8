using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

/// <summary>
/// The signed-in player's profile. Besides what Profile reads, the profile document keeps the
/// values this class owns: "balanceGold", "skillPoints", "newNotifications" and
/// "cashFlowCollectTick" (UTC ticks of the last cash-flow collection). Every change is stored
/// through ServerUpdates.UpdateProfileData.
/// </summary>
public class MyProfile : Profile
{
	private static MyProfile m_instance;

	private int m_skillPoints;
	private bool m_newNotifications;
	private long m_cashFlowCollectTick;

	private Dictionary<string, UnitInfo> m_selectedUnitList = new Dictionary<string, UnitInfo>();

	public MyProfile() : base(eProfileObjectType.SELF)
	{
	}

	public static MyProfile Instance {
		get {
			if (m_instance == null)
				m_instance = new MyProfile();
			return m_instance;
		}
	}

	/// <summary>
	/// The account as the server knows it, before the profile document loads.
	/// </summary>
	public void LoadPlayerData(AccountDetailsResponse response)
	{
		m_playerId = response.UserId;
		m_playerName = response.DisplayName;
		CustomAnalyticsEvent.SetUserId(m_playerId);
	}

	public new void LoadData(GSData data)
	{
		base.LoadData(data);

		long gold = 0;
		if (data.ContainsKey("balanceGold"))
			gold = (long)data.GetLong("balanceGold");
		m_currencyBalance.LoadData(m_playerId, m_currencyBalance.BalanceCash, gold);

		m_skillPoints = 0;
		if (data.ContainsKey("skillPoints"))
			m_skillPoints = (int)data.GetInt("skillPoints");

		// A new profile starts its first collection period now.
		if (data.ContainsKey("cashFlowCollectTick"))
		{
			m_cashFlowCollectTick = (long)data.GetLong("cashFlowCollectTick");
		}
		else
		{
			m_cashFlowCollectTick = DateTime.UtcNow.Ticks;
			ServerUpdates.UpdateProfileData("cashFlowCollectTick", m_cashFlowCollectTick);
		}
	}

	//========== Skill points ===========

	public int SkillPoints {
		get {
			return m_skillPoints;
		}
	}

	public void AddSkillPoints(int points)
	{
		m_skillPoints += points;
		ServerUpdates.UpdateProfileData("skillPoints", m_skillPoints);
	}

	public void SubtrackSkillPoints(int points)
	{
		m_skillPoints -= points;
		ServerUpdates.UpdateProfileData("skillPoints", m_skillPoints);
	}

	/// <summary>
	/// Each skill upgrade raises its stat by one (supply and ammo caps by one unit, bonuses by one
	/// percent).
	/// </summary>
	public void UpgradeSupply()
	{
		m_stats.MaxSupply += 1;
		ServerUpdates.UpdateProfileData("maxSupply", m_stats.MaxSupply);
	}

	public void UpgradeAmmo()
	{
		m_stats.MaxAmmo += 1;
		ServerUpdates.UpdateProfileData("maxAmmo", m_stats.MaxAmmo);
	}

	public void UpgradeAttackBonus()
	{
		m_stats.AttackBonus += 1;
		ServerUpdates.UpdateProfileData("attackBonus", m_stats.AttackBonus);
	}

	public void UpgradeDefenseBonus()
	{
		m_stats.DefenseBonus += 1;
		ServerUpdates.UpdateProfileData("defenseBonus", m_stats.DefenseBonus);
	}

	public void UpgradeHealthBonus()
	{
		m_stats.HealthBonus += 1;
		ServerUpdates.UpdateProfileData("healthBonus", m_stats.HealthBonus);
	}

	//========== Cash flow ===========

	/// <summary>
	/// Adds StatsObj.CashFlow for every whole collection period (config "cash_flow_collect_time",
	/// seconds) since the last collection; true when cash was added.
	/// </summary>
	public bool CheckAndAddCashFlowToBalance()
	{
		long period = GameConfigDataManager.Instance.ConfigDataList["cash_flow_collect_time"];
		long periods = (DateTime.UtcNow.Ticks - m_cashFlowCollectTick) / TimeSpan.TicksPerSecond / period;
		if (periods <= 0)
			return false;

		m_cashFlowCollectTick += periods * period * TimeSpan.TicksPerSecond;
		ServerUpdates.UpdateProfileData("cashFlowCollectTick", m_cashFlowCollectTick);

		long cash = m_stats.CashFlow * periods;
		if (cash <= 0)
			return false;

		m_currencyBalance.AddCash(cash);
		return true;
	}

	/// <summary>
	/// Seconds until the next cash-flow collection.
	/// </summary>
	public long TimeRemainingForCashFlowCollection {
		get {
			long period = GameConfigDataManager.Instance.ConfigDataList["cash_flow_collect_time"];
			long elapsed = (DateTime.UtcNow.Ticks - m_cashFlowCollectTick) / TimeSpan.TicksPerSecond;
			return Math.Max(0, period - elapsed);
		}
	}

	//===========================================

	public bool NewNotifications {
		get {
			return m_newNotifications;
		}
		set {
			if (m_newNotifications != value)
			{
				m_newNotifications = value;
				ServerUpdates.UpdateProfileData("newNotifications", m_newNotifications ? 1 : 0);
			}
		}
	}

	/// <summary>
	/// The units chosen for the next battle, by unit id.
	/// </summary>
	public Dictionary<string, UnitInfo> SelectedUnitList {
		get {
			return m_selectedUnitList;
		}
	}
}
