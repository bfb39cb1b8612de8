using GameSparks.Core;

/// <summary>
/// One stored battle seen from the signed-in player's side. Both profiles are loaded from the
/// documents the server sends with the entry, and their units carry the battle figures of the
/// stored payloads. Neither profile is tagged as the own profile.
/// </summary>
public class BattleLogInfo
{
	private string m_id;
	private eBattleLogType m_battleLogType;
	private string m_result;
	private long m_battleTimeTick;
	private bool m_isRevengeDone;
	private int m_phase;

	private long m_cashLooted;
	private long m_cashBonus;
	private int m_xpGained;
	private int m_xpBonus;
	private long m_playerPowerLost;
	private long m_opponentPowerLost;

	private OpponentProfile m_myProfile;
	private OpponentProfile m_opponentProfile;

	public BattleLogInfo(GSData data)
	{
		m_id = data.GetString("id");
		bool isAttacker = data.GetString("attackerId") == MyProfile.Instance.PlayerId;
		m_battleLogType = isAttacker ? eBattleLogType.Attacker : eBattleLogType.Defender;
		m_result = data.GetString("winnerId") == MyProfile.Instance.PlayerId ? "WON" : "LOST";
		m_battleTimeTick = (long)data.GetLong("battleTimeTick");
		m_isRevengeDone = (bool)data.GetBoolean("isRevengeDone");

		// The phase is stored after the battle moved it on, so the attacked phase is one less;
		// 0 is a revenge.
		int currentPhase = (int)data.GetInt("currentPhase");
		if(currentPhase > 0)
		{
			m_phase = currentPhase - 1;
		}

		GSData extraData = data.GetGSData("extraData");
		m_cashLooted = (long)extraData.GetLong("cashLooted");
		m_cashBonus = (long)extraData.GetLong("cashBonus");
		m_xpGained = (int)extraData.GetInt("xpGained");
		m_xpBonus = (int)extraData.GetInt("xpBonus");
		long attackerPowerLost = (long)extraData.GetLong("attackerPowerLost");
		long defenderPowerLost = (long)extraData.GetLong("defenderPowerLost");

		if(isAttacker)
		{
			m_playerPowerLost = attackerPowerLost;
			m_opponentPowerLost = defenderPowerLost;
			m_myProfile = LoadProfile(data.GetGSData("attackerProfile"), data.GetGSData("attackerUnits"));
			m_opponentProfile = LoadProfile(data.GetGSData("defenderProfile"), data.GetGSData("defenderUnits"));
		}
		else
		{
			m_playerPowerLost = defenderPowerLost;
			m_opponentPowerLost = attackerPowerLost;
			m_myProfile = LoadProfile(data.GetGSData("defenderProfile"), data.GetGSData("defenderUnits"));
			m_opponentProfile = LoadProfile(data.GetGSData("attackerProfile"), data.GetGSData("attackerUnits"));
		}
	}

	/// <summary>
	/// Only the payload's units were in the battle; its ownedQty is the quantity taken into it.
	/// </summary>
	private OpponentProfile LoadProfile(GSData profileData, GSData unitsData)
	{
		OpponentProfile profile = new OpponentProfile();
		profile.LoadData(profileData);
		profile.LoadAdvanceData(ConfigManager.propertiesData);
		foreach(UnitInfo unitInfo in profile.UnitMgrObj.UnitList)
		{
			unitInfo.SelectedQty = 0;
		}
		foreach(GSData unitData in unitsData.GetGSDataList("units"))
		{
			UnitData battleData = new UnitData(unitData);
			UnitInfo unitInfo = profile.UnitMgrObj.AllUnitList[battleData.UnitID];
			unitInfo.LoadOwnData(battleData);
			unitInfo.SelectedQty = battleData.Quantity;
			unitInfo.KillQty = battleData.KilledQty;
			unitInfo.CurrentInjuredQty = battleData.InjuredQty;
			unitInfo.UsedInBattle = battleData.UsedInBattle;
		}
		return profile;
	}

	public string ID
	{
		get { return m_id; }
	}

	public eBattleLogType BattleLogType
	{
		get { return m_battleLogType; }
	}

	/// <summary>
	/// "WON" when the signed-in player won, else "LOST".
	/// </summary>
	public string Result
	{
		get { return m_result; }
	}

	/// <summary>
	/// UTC ticks of the battle.
	/// </summary>
	public long BattleTimeTick
	{
		get { return m_battleTimeTick; }
	}

	public bool IsRevengeDone
	{
		get { return m_isRevengeDone; }
		set { m_isRevengeDone = value; }
	}

	public int Phase
	{
		get { return m_phase; }
	}

	public long CashLooted
	{
		get { return m_cashLooted; }
	}

	public long CashBonus
	{
		get { return m_cashBonus; }
	}

	public int XPGained
	{
		get { return m_xpGained; }
	}

	public int XPBonus
	{
		get { return m_xpBonus; }
	}

	public long PlayerPowerLost
	{
		get { return m_playerPowerLost; }
	}

	public long OpponentPowerLost
	{
		get { return m_opponentPowerLost; }
	}

	public OpponentProfile MyProfileObj
	{
		get { return m_myProfile; }
	}

	public OpponentProfile OpponentProfileObj
	{
		get { return m_opponentProfile; }
	}
}
