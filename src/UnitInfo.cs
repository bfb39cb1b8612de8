using System;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// One unit type of a profile: its definition from the "Units" config, the player's quantities and
/// level, the stat bonuses and, during a battle, its health and losses. Owning, battle results and
/// upgrades are sent to the backend for the profile's player.
/// Health is per unit on the HealthStat scale; -1 means full. Only defenses keep a lowered health
/// after a battle; it grows back to full over Utility.HealthToTime of the health lost.
/// </summary>
public class UnitInfo
{
	private eProfileObjectType m_objectType;
	private string m_playerId;
	private List<UnitDamageMatrix> m_damageMatrix;

	private string m_id;
	private string m_name;
	private string m_imageName;
	private eUnitType m_unitType;
	private eUnitCommandType m_unitCommandType;
	private eUnitSpeed m_unitSpeed;
	private int m_unitSize;
	private int m_unlockLevel;
	private int m_deployMaxLimit;
	private List<UnitLevelInfo> m_levels = new List<UnitLevelInfo>();

	private int m_currentLevel = 1;
	private long m_upgradeStartedTimeTicks;
	private int m_ownedQty;
	private int m_injuredQty;
	private int m_healingQty;

	private float m_health = -1;
	private long m_damageTimeTicks;
	private float m_prevHealth;

	private float m_attackPerc;
	private float m_defensePerc;
	private float m_healthPerc;
	private long m_currentPower;

	private int m_selectedQty;
	private int m_currentInjuredQty;
	private int m_killQty;
	private int m_usedInBattle;
	private float m_battleTotalHealth;
	private float m_currentTotalHealth;

	public UnitInfo(eProfileObjectType objType, string playerId, GSData data, eUnitCommandType commandType, List<UnitDamageMatrix> damageMatrix)
	{
		m_objectType = objType;
		m_playerId = playerId;
		m_unitCommandType = commandType;
		m_damageMatrix = damageMatrix;

		m_id = data.GetString("unit_id");
		m_name = data.GetString("unit_name");
		m_imageName = data.GetString("unit_image");
		m_unitType = (eUnitType)Enum.Parse(typeof(eUnitType), data.GetString("unit_type"));
		m_unitSpeed = (eUnitSpeed)Enum.Parse(typeof(eUnitSpeed), data.GetString("unit_speed"));
		m_unitSize = (int)data.GetInt("unit_size");
		m_unlockLevel = (int)data.GetInt("unlock_player_level");
		m_deployMaxLimit = (int)data.GetInt("deploy_max_limit");
		// Index i holds level i+1.
		foreach (GSData levelData in data.GetGSDataList("levels"))
		{
			m_levels.Add(new UnitLevelInfo(levelData));
		}
		m_prevHealth = CurrentHealth;
		CalcPower();
	}

	/// <summary>
	/// Takes the player's entry of the profile's "units" list (or of a battle payload). Units of other
	/// players go into battle whole, so their selected quantity is what they own.
	/// </summary>
	public void LoadOwnData(UnitData data)
	{
		m_currentLevel = data.CurrentLevel;
		m_ownedQty = data.Quantity;
		m_injuredQty = data.InjuredQty;
		m_health = data.Health;
		m_damageTimeTicks = data.DamageTimeTicks;
		m_upgradeStartedTimeTicks = data.UpgradeTime;
		m_prevHealth = data.PreviousHealth > 0 ? data.PreviousHealth : CurrentHealth;
		if (m_objectType != eProfileObjectType.SELF)
		{
			m_selectedQty = m_ownedQty;
		}
		CalcPower();
	}

	//========== Definition ===========

	public string ID { get { return m_id; } }
	public string Name { get { return m_name; } }
	public string ImageName { get { return m_imageName; } }
	public eUnitType UnitType { get { return m_unitType; } }
	public eUnitCommandType UnitCommandType { get { return m_unitCommandType; } }
	public eUnitSpeed UnitSpeed { get { return m_unitSpeed; } }
	public int UnitSize { get { return m_unitSize; } }
	public int UnlockLevel { get { return m_unlockLevel; } }
	public int DeployMaxLimit { get { return m_deployMaxLimit; } }

	//========== Levels ===========

	public int CurrentLevel { get { return m_currentLevel; } }

	public bool IsMaxLevel { get { return m_currentLevel >= m_levels.Count; } }

	public UnitLevelInfo CurrentLevelObj { get { return m_levels[m_currentLevel - 1]; } }

	/// <summary>
	/// At max level this is the last level, so that it can be read before the IsMaxLevel check.
	/// </summary>
	public UnitLevelInfo NextLevelObj
	{
		get
		{
			if (IsMaxLevel)
				return m_levels[m_currentLevel - 1];
			return m_levels[m_currentLevel];
		}
	}

	//========== Quantities ===========

	public int OwnedQty { get { return m_ownedQty; } }

	public int InjuredQty
	{
		get { return m_injuredQty; }
		set { m_injuredQty = value; }
	}

	/// <summary>
	/// Injured units chosen for the hospital.
	/// </summary>
	public int HealingQty
	{
		get { return m_healingQty; }
		set { m_healingQty = value; }
	}

	public void AddOwned(int qty)
	{
		m_ownedQty += qty;
		SendUnit();
	}

	public void SubtrackOwned(int qty)
	{
		m_ownedQty -= qty;
		SendUnit();
	}

	/// <summary>
	/// Applies a battle's result: units injured in it leave the owned count for the injured one,
	/// killed ones (used missiles included) are gone; a defense keeps its lowered health.
	/// </summary>
	public void UpdateQty()
	{
		m_ownedQty -= (m_currentInjuredQty + m_killQty);
		m_injuredQty += m_currentInjuredQty;
		SendUnit();
	}

	void SendUnit()
	{
		PvPSystem.UpdateUnit(m_playerId, m_id, m_ownedQty, m_injuredQty, (int)m_health, m_damageTimeTicks);
	}

	//========== Bonuses and power ===========

	public float AttackBonus { get { return CurrentLevelObj.AttackStat * m_attackPerc / 100f; } }
	public float DefenseBonus { get { return CurrentLevelObj.DefenseStat * m_defensePerc / 100f; } }
	public float HealthBonus { get { return CurrentLevelObj.HealthStat * m_healthPerc / 100f; } }

	public void AddBonusPercetage(eStats stat, float percentage)
	{
		switch (stat)
		{
			case eStats.Attack:
				m_attackPerc += percentage;
				break;
			case eStats.Defense:
				m_defensePerc += percentage;
				break;
			case eStats.Health:
				m_healthPerc += percentage;
				break;
		}
		CalcPower();
	}

	public void ResetBonusPercentages()
	{
		m_attackPerc = 0;
		m_defensePerc = 0;
		m_healthPerc = 0;
		CalcPower();
	}

	public long CurrentPower { get { return m_currentPower; } }

	/// <summary>
	/// One unit's power: its three stats with their bonuses, scaled by its health.
	/// </summary>
	public void CalcPower()
	{
		UnitLevelInfo level = CurrentLevelObj;
		float stats = level.AttackStat + AttackBonus + level.DefenseStat + DefenseBonus + level.HealthStat + HealthBonus;
		m_currentPower = (long)Math.Round(stats * CurrentHealth / level.HealthStat);
	}

	//========== Health ===========

	/// <summary>
	/// One unit's health on the HealthStat scale.
	/// </summary>
	public float CurrentHealth
	{
		get
		{
			float full = CurrentLevelObj.HealthStat;
			if (m_health < 0 || m_health >= full)
				return full;
			if (m_damageTimeTicks > 0)
			{
				long repairTime = Utility.HealthToTime((long)(full - m_health));
				double elapsed = DateTime.UtcNow.Subtract(new DateTime(m_damageTimeTicks)).TotalSeconds;
				if (elapsed >= repairTime)
					return full;
				return m_health + (float)((full - m_health) * elapsed / repairTime);
			}
			return m_health;
		}
	}

	/// <summary>
	/// The health before the last battle.
	/// </summary>
	public float PreviousHealth { get { return m_prevHealth; } }

	/// <summary>
	/// The health of the selected units.
	/// </summary>
	public float TotalHealth
	{
		get { return (CurrentLevelObj.HealthStat + HealthBonus) * m_selectedQty * CurrentHealth / CurrentLevelObj.HealthStat; }
	}

	/// <summary>
	/// Set once when a battle starts: it also keeps the health before the battle.
	/// </summary>
	public float CurrentTotalHealth
	{
		get { return m_currentTotalHealth; }
		set
		{
			m_prevHealth = CurrentHealth;
			m_battleTotalHealth = value;
			m_currentTotalHealth = value;
		}
	}

	/// <summary>
	/// Takes damage and works out the battle's losses from the share of health lost: a defense
	/// keeps a lowered health, missiles lost are destroyed, other lost units are injured or killed
	/// by the damage matrix.
	/// </summary>
	public void ReduceTotalHealth(float damage)
	{
		m_currentTotalHealth = Math.Max(0, m_currentTotalHealth - damage);
		float lostShare = 1 - m_currentTotalHealth / m_battleTotalHealth;
		if (m_unitCommandType == eUnitCommandType.Defense)
		{
			m_health = m_prevHealth * (1 - lostShare);
			m_damageTimeTicks = DateTime.UtcNow.Ticks;
			return;
		}
		int lostQty = Mathf.RoundToInt(m_selectedQty * lostShare);
		if (m_unitCommandType == eUnitCommandType.Missiles)
		{
			m_killQty = lostQty;
			return;
		}
		float lostPerc = lostShare * 100;
		UnitDamageMatrix row = m_damageMatrix.Find(x => lostPerc >= x.FromPerc && lostPerc <= x.ToPerc);
		if (row != null)
		{
			m_killQty = Mathf.RoundToInt(lostQty * row.DiePerc / 100f);
			m_currentInjuredQty = Math.Min(lostQty - m_killQty, Mathf.RoundToInt(lostQty * row.InjuredPerc / 100f));
		}
	}

	//========== Battle ===========

	public int SelectedQty
	{
		get { return m_selectedQty; }
		set { m_selectedQty = value; }
	}

	public int CurrentInjuredQty
	{
		get { return m_currentInjuredQty; }
		set { m_currentInjuredQty = value; }
	}

	public int KillQty
	{
		get { return m_killQty; }
		set { m_killQty = value; }
	}

	public int UsedInBattle
	{
		get { return m_usedInBattle; }
		set { m_usedInBattle = value; }
	}

	/// <summary>
	/// The attack of the units still standing.
	/// </summary>
	public float TotalAttack
	{
		get { return (CurrentLevelObj.AttackStat + AttackBonus) * m_currentTotalHealth / (CurrentLevelObj.HealthStat + HealthBonus); }
	}

	public float TotalDefense
	{
		get { return (CurrentLevelObj.DefenseStat + DefenseBonus) * m_currentTotalHealth / (CurrentLevelObj.HealthStat + HealthBonus); }
	}

	/// <summary>
	/// Clears the last battle's figures; other players' units stand ready with all they own.
	/// </summary>
	public void ResetAttributes()
	{
		m_selectedQty = m_objectType == eProfileObjectType.SELF ? 0 : m_ownedQty;
		m_currentInjuredQty = 0;
		m_killQty = 0;
		m_usedInBattle = 0;
		m_prevHealth = CurrentHealth;
		CalcPower();
	}

	//========== Upgrade ===========

	public bool IsUpgradeInProgress { get { return m_upgradeStartedTimeTicks > 0; } }

	/// <summary>
	/// Seconds left, 0 when no upgrade runs; at or below 0 while running means it is due.
	/// </summary>
	public long TimeRemainingToCompleteUpgrade
	{
		get
		{
			if (m_upgradeStartedTimeTicks > 0)
			{
				var diff = DateTime.UtcNow.Subtract(new DateTime(m_upgradeStartedTimeTicks));
				return NextLevelObj.UpgradeTime - (long)diff.TotalSeconds;
			}
			return 0;
		}
	}

	public void StartUpgrade()
	{
		m_upgradeStartedTimeTicks = DateTime.UtcNow.Ticks;
		PvPSystem.UpdateUnitUpgradeTime(m_id, m_upgradeStartedTimeTicks, m_currentLevel);
		LocalNotification.ScheduleNotification(eLocalNotifcationType.UnitUpgradeCompleted, TimeRemainingToCompleteUpgrade + 1, m_name, (int)m_unitCommandType);
	}

	/// <summary>
	/// Moves the start back by the given seconds; returns true when that completes the upgrade.
	/// </summary>
	public bool SkipTime(long time)
	{
		m_upgradeStartedTimeTicks = new DateTime(m_upgradeStartedTimeTicks).AddSeconds(-time).Ticks;
		if (TimeRemainingToCompleteUpgrade <= 0)
		{
			Upgrade();
			return true;
		}
		PvPSystem.UpdateUnitUpgradeTime(m_id, m_upgradeStartedTimeTicks, m_currentLevel);
		LocalNotification.ScheduleNotification(eLocalNotifcationType.UnitUpgradeCompleted, TimeRemainingToCompleteUpgrade + 1, m_name, (int)m_unitCommandType);
		return false;
	}

	/// <summary>
	/// Raises the level by one and ends the upgrade.
	/// </summary>
	public void Upgrade()
	{
		m_currentLevel++;
		m_upgradeStartedTimeTicks = 0;
		PvPSystem.UpdateUnitUpgradeTime(m_id, 0, m_currentLevel);
		LocalNotification.CancelNotification(eLocalNotifcationType.UnitUpgradeCompleted, (int)m_unitCommandType);
		CalcPower();
	}
}
