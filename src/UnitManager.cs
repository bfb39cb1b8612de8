/*
 * Builds one profile's unit catalog from GameSparks config data, lays each unit's owned data over
 * it, and answers the aggregate questions the game asks about that army. LoadData reads the
 * damage-matrix rows first and then the five unit groups, and puts every UnitInfo into both the
 * ordered list and the ID dictionary. UpdateData, UpdateUnits and UpdateUpkeep all work on those
 * same objects afterwards. SetupInfluencingPercetage rebuilds stat bonuses, and ProcessUnitDie,
 * GetTotalLootCapacity and GetJSON read or change the per-battle counters (SelectedQty,
 * CurrentInjuredQty, KillQty). For SELF, every load, data update and quantity commit ends with
 * UpdateUpkeep, which also writes the totals into MyProfile's stats.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSparks.RT;
using System.Net.Sockets;
using System.Linq;

/// <summary>
/// Holds the unit definitions and counts for one profile. Upkeep is tracked only when the profile
/// is SELF.
/// </summary>
public class UnitManager
{
    /// <summary>
    /// Decides whether upkeep is recomputed after loads and updates, and is handed to every
    /// UnitInfo created in LoadData.
    /// </summary>
    eProfileObjectType m_objectType;
    string m_playerId;
    /// <summary>
    /// Keeps units in load order, which sets the scan order for every "first match" query and for
    /// ProcessUnitDie's tie order.
    /// </summary>
    List<UnitInfo> m_unitList = new List<UnitInfo>();
    /// <summary>
    /// Indexes the same UnitInfo objects as m_unitList by ID; Dictionary.Add throws on a repeated
    /// ID, even one repeated across groups, which stops LoadData with the earlier units already
    /// added.
    /// </summary>
    Dictionary<string, UnitInfo> m_allUnitList = new Dictionary<string, UnitInfo>();
    /// <summary>
    /// Filled before any unit is built, and the same list instance is passed to each UnitInfo
    /// constructor; rows are appended and never cleared.
    /// </summary>
    List<UnitDamageMatrix> m_damageMatrix = new List<UnitDamageMatrix>();

    /// <summary>
    /// These three hold the figures from the last UpdateUpkeep call; they stay 0 for a profile
    /// where it never runs.
    /// </summary>
    long m_totalUpkeep;
    long m_reservedUpkeep;
    long m_actualUpkeep;

    /// <summary>
    /// Only stores identity; the manager holds no units until LoadData is called.
    /// </summary>
    public UnitManager(eProfileObjectType objType, string playerId)
    {
        m_objectType = objType;
        m_playerId = playerId;
    }

    /// <summary>
    /// Because units are appended and never cleared, a second LoadData on the same manager reaches
    /// Dictionary.Add with IDs already present and throws.
    /// </summary>
    public void LoadData(GameSparks.Core.GSData data, Dictionary<string, UnitData> unitDataList)
    {
        List<GameSparks.Core.GSData> damageMatrixList = data.GetGSDataList("damage_matrix");
        foreach (GameSparks.Core.GSData rowData in damageMatrixList)
        {
            UnitDamageMatrix newDamageMatrix = new UnitDamageMatrix();
            newDamageMatrix.FromPerc = (int)rowData.GetInt("from_perc");
            newDamageMatrix.ToPerc = (int)rowData.GetInt("to_perc");
            newDamageMatrix.InjuredPerc = (int)rowData.GetInt("injured_perc");
            newDamageMatrix.DiePerc = (int)rowData.GetInt("die_perc");
            m_damageMatrix.Add(newDamageMatrix);
        }

        // Each group entry may hold any subset of the five unit lists, so m_unitList ends up
        // ordered by group and then army, navy, airforce, missiles and defense within each group.
        List<GameSparks.Core.GSData> unitsList = data.GetGSDataList("units");

        foreach (GameSparks.Core.GSData groupData in unitsList)
        {
            // A missing key just skips that category for this group; no empty list is needed.
            if (groupData.ContainsKey("army_units"))
            {
                foreach (GameSparks.Core.GSData unitConfig in groupData.GetGSDataList("army_units"))
                {
                    UnitInfo newUnitInfo = new UnitInfo(m_objectType, m_playerId, unitConfig, eUnitCommandType.Army, m_damageMatrix);
                    // Units with no matching UnitData are still listed, only without owned data
                    // loaded on top of their config.
                    if (unitDataList.ContainsKey(newUnitInfo.ID))
                    {
                        newUnitInfo.LoadOwnData(unitDataList[newUnitInfo.ID]);
                    }
                    m_unitList.Add(newUnitInfo);
                    // The ID comes from the config row, so it must be unique across the whole
                    // "units" list, not just within one category.
                    m_allUnitList.Add(newUnitInfo.ID, newUnitInfo);
                }
            }


            if (groupData.ContainsKey("navy_units"))
            {
                foreach (GameSparks.Core.GSData unitConfig in groupData.GetGSDataList("navy_units"))
                {
                    UnitInfo newUnitInfo = new UnitInfo(m_objectType, m_playerId, unitConfig, eUnitCommandType.Navy, m_damageMatrix);
                    if (unitDataList.ContainsKey(newUnitInfo.ID))
                    {
                        newUnitInfo.LoadOwnData(unitDataList[newUnitInfo.ID]);
                    }
                    m_unitList.Add(newUnitInfo);
                    m_allUnitList.Add(newUnitInfo.ID, newUnitInfo);
                }
            }

            if (groupData.ContainsKey("airforce_units"))
            {
                foreach (GameSparks.Core.GSData unitConfig in groupData.GetGSDataList("airforce_units"))
                {
                    UnitInfo newUnitInfo = new UnitInfo(m_objectType, m_playerId, unitConfig, eUnitCommandType.Airforce, m_damageMatrix);
                    if (unitDataList.ContainsKey(newUnitInfo.ID))
                    {
                        newUnitInfo.LoadOwnData(unitDataList[newUnitInfo.ID]);
                    }
                    m_unitList.Add(newUnitInfo);
                    m_allUnitList.Add(newUnitInfo.ID, newUnitInfo);
                }
            }

            if (groupData.ContainsKey("missiles_units"))
            {
                foreach (GameSparks.Core.GSData unitConfig in groupData.GetGSDataList("missiles_units"))
                {
                    UnitInfo newUnitInfo = new UnitInfo(m_objectType, m_playerId, unitConfig, eUnitCommandType.Missiles, m_damageMatrix);
                    if (unitDataList.ContainsKey(newUnitInfo.ID))
                    {
                        newUnitInfo.LoadOwnData(unitDataList[newUnitInfo.ID]);
                    }
                    m_unitList.Add(newUnitInfo);
                    m_allUnitList.Add(newUnitInfo.ID, newUnitInfo);
                }
            }

            if (groupData.ContainsKey("defense_units"))
            {
                foreach (GameSparks.Core.GSData unitConfig in groupData.GetGSDataList("defense_units"))
                {
                    UnitInfo newUnitInfo = new UnitInfo(m_objectType, m_playerId, unitConfig, eUnitCommandType.Defense, m_damageMatrix);
                    if (unitDataList.ContainsKey(newUnitInfo.ID))
                    {
                        newUnitInfo.LoadOwnData(unitDataList[newUnitInfo.ID]);
                    }
                    m_unitList.Add(newUnitInfo);
                    m_allUnitList.Add(newUnitInfo.ID, newUnitInfo);
                }
            }
        }
        // UpdateUpkeep writes into the MyProfile singleton, so running it for another profile
        // would overwrite the player's own stats.
        if (m_objectType == eProfileObjectType.SELF)
        {
            UpdateUpkeep();
        }
    }
    /// <summary>
    /// Walks only the units already loaded: IDs in unitDataList that were never in the config are
    /// ignored, and no new UnitInfo is created.
    /// </summary>
    public void UpdateData(Dictionary<string, UnitData> unitDataList)
    {
        for (int i = 0; i < m_unitList.Count; i++)
        {
            if (unitDataList.ContainsKey(m_unitList[i].ID))
            {
                m_unitList[i].LoadOwnData(unitDataList[m_unitList[i].ID]);
            }
        }
        if (m_objectType == eProfileObjectType.SELF)
        {
            UpdateUpkeep();
        }
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers that change it change this manager's state.
    /// </summary>
    public List<UnitInfo> UnitList
    {
        get { return m_unitList; }
    }

    public Dictionary<string, UnitInfo> AllUnitList
    {
        get { return m_allUnitList; }
    }

    public long TotalUpkeep
    {
        get { return m_totalUpkeep; }
    }
    public long ReservedUpkeep
    {
        get { return m_reservedUpkeep; }
    }
    public long ActualUpkeep
    {
        get { return m_actualUpkeep; }
    }

    /// <summary>
    /// Returns the first non-defense unit in list order whose remaining upgrade time is positive,
    /// or null if there is none; it tests the timer, not IsUpgradeInProgress.
    /// </summary>
    public UnitInfo AnyUnitUpgrading
    {
        get
        {
            UnitInfo upgradingUnit = null;
            // FindAll builds a new filtered list on every get, so reading this property in a
            // per-frame loop allocates each time.
            List<UnitInfo> unitList = m_unitList.FindAll(delegate (UnitInfo x) { return x.UnitCommandType != eUnitCommandType.Defense; });
            for (int i = 0; i < unitList.Count; i++)
            {
                if (unitList[i].TimeRemainingToCompleteUpgrade > 0)
                {
                    upgradingUnit = unitList[i];
                    break;
                }
            }
            return upgradingUnit;
        }
    }

    /// <summary>
    /// Same scan as AnyUnitUpgrading, limited to Defense units, so unit and defense upgrades can be
    /// checked on their own.
    /// </summary>
    public UnitInfo AnyDefenseUpgrading
    {
        get
        {
            UnitInfo upgradingUnit = null;
            List<UnitInfo> unitList = m_unitList.FindAll(delegate (UnitInfo x) { return x.UnitCommandType == eUnitCommandType.Defense; });
            for (int i = 0; i < unitList.Count; i++)
            {
                if (unitList[i].TimeRemainingToCompleteUpgrade > 0)
                {
                    upgradingUnit = unitList[i];
                    break;
                }
            }
            return upgradingUnit;
        }
    }

    /// <summary>
    /// Finishes at most one upgrade per call, the first in list order whose flag is set and whose
    /// time has run out, and returns it; callers must call again until it returns null to catch
    /// several at once. It does not call UpdateUpkeep, even though the level, and so the upkeep,
    /// changes.
    /// </summary>
    public UnitInfo CheckUpgradeCompleted()
    {
        UnitInfo upgradedUnit = null;
        for (int i = 0; i < m_unitList.Count; i++)
        {
            // Requires both conditions, so a unit with zero time left but no upgrade flag is not
            // upgraded again.
            if (m_unitList[i].IsUpgradeInProgress && m_unitList[i].TimeRemainingToCompleteUpgrade <= 0)
            {
                m_unitList[i].Upgrade();
                upgradedUnit = m_unitList[i];
                break;
            }
        }
        return upgradedUnit;
    }

    /// <summary>
    /// Recomputes the three upkeep totals from scratch and pushes them into MyProfile's stats, so
    /// it is only called for the SELF profile. Total always equals reserved plus actual. For
    /// example, owned 10, injured 2, upkeep 5, upgrading to upkeep 8: total = 12*5 + 12*3 = 96,
    /// reserved = 2*5 + 36 = 46, actual = 10*5 = 50.
    /// </summary>
    public void UpdateUpkeep()
    {
        // Zeroed because the totals are rebuilt from every unit on each call, not adjusted by
        // deltas.
        m_totalUpkeep = 0;
        m_reservedUpkeep = 0;
        m_actualUpkeep = 0;
        for (int i = 0; i < m_unitList.Count; i++)
        {
            m_totalUpkeep += ((m_unitList[i].OwnedQty + m_unitList[i].InjuredQty) * m_unitList[i].CurrentLevelObj.Upkeep);
            m_reservedUpkeep += (m_unitList[i].InjuredQty * m_unitList[i].CurrentLevelObj.Upkeep);
            // An upgrading unit relies on NextLevelObj being set; the extra upkeep goes to total
            // and reserved only, never to actual.
            if (m_unitList[i].IsUpgradeInProgress)
            {
                long diff = (m_unitList[i].NextLevelObj.Upkeep - m_unitList[i].CurrentLevelObj.Upkeep);
                diff = ((m_unitList[i].OwnedQty + m_unitList[i].InjuredQty) * diff);
                m_totalUpkeep += diff;
                m_reservedUpkeep += diff;
            }
            // Actual upkeep counts owned units only, at their current level.
            m_actualUpkeep += (m_unitList[i].OwnedQty * m_unitList[i].CurrentLevelObj.Upkeep);

        }
        // MyProfile's stats end up holding the same three figures as this manager's properties.
        MyProfile.Instance.StatsObj.TotolUpkeep = m_totalUpkeep;
        MyProfile.Instance.StatsObj.ReservedUpkeep = m_reservedUpkeep;
        MyProfile.Instance.StatsObj.ActualUpkeep = m_actualUpkeep;

    }

    /// <summary>
    /// Only units selected for battle update their quantities, after which upkeep is recomputed for
    /// SELF.
    /// </summary>
    public void UpdateUnits()
    {
        // Units left out of battle (SelectedQty 0) keep their quantities untouched.
        for (int i = 0; i < m_unitList.Count; i++)
        {
            if(m_unitList[i].SelectedQty > 0)
            {
                m_unitList[i].UpdateQty();
            }
        }
        if (m_objectType == eProfileObjectType.SELF)
        {
            UpdateUpkeep();
        }
    }

    /// <summary>
    /// Passes the reset to every unit, defense and missiles included; what gets reset is up to
    /// UnitInfo.ResetAttributes.
    /// </summary>
    public void ResetUnitsAttributes()
    {
        for (int i = 0; i < m_unitList.Count; i++)
        {
            m_unitList[i].ResetAttributes();
        }
    }

    /// <summary>
    /// Hands the percentage to AddBonusPercetage on every unit. SetupInfluencingPercetage sends the
    /// same stat to the same unit several times, so the final value depends on how
    /// AddBonusPercetage combines them.
    /// </summary>
    void SetInfluencingPercentage(eStats stat, float percentage)
    {
        for (int i = 0; i < m_unitList.Count; i++)
        {
            m_unitList[i].AddBonusPercetage(stat, percentage);
        }
    }

    /// <summary>
    /// Narrows the bonus to units whose command type matches; units of other command types are
    /// skipped.
    /// </summary>
    void SetInfluencingPercentage(eUnitCommandType commandType, eStats stat, float percentage)
    {
        for (int i = 0; i < m_unitList.Count; i++)
        {
            if (m_unitList[i].UnitCommandType == commandType)
                m_unitList[i].AddBonusPercetage(stat, percentage);
        }
    }

    /// <summary>
    /// Narrows the bonus by eUnitType, which is separate from the command type, so one unit can get
    /// bonuses from both the captain and the mercenary layers.
    /// </summary>
    void SetInfluencingPercentage(eUnitType unitType, eStats stat, float percentage)
    {
        for (int i = 0; i < m_unitList.Count; i++)
        {
            if (m_unitList[i].UnitType == unitType)
                m_unitList[i].AddBonusPercetage(stat, percentage);
        }
    }

    /// <summary>
    /// Rebuilds every unit's bonuses in four layers: captains by command type, mercenaries by unit
    /// type, player-wide bonuses, and military drills by command type.
    /// </summary>
    public void SetupInfluencingPercetage(CaptainsManager captainMgr, MercenariesManager mercMgr, float playerAttackBonus, float playerDefenseBonus, float playerHealthBonus, MilitaryDrillsManager drillsMgr)
    {
        // Reset comes first so that each call starts from zero and bonuses from an earlier setup
        // are not carried into this one.
        for (int i = 0; i < m_unitList.Count; i++)
        {
            m_unitList[i].ResetBonusPercentages();
        }

        SetInfluencingPercentage(eUnitCommandType.Army, eStats.Attack, captainMgr.GetInfluencingPercetage(eUnitCommandType.Army, eStats.Attack));
        SetInfluencingPercentage(eUnitCommandType.Army, eStats.Defense, captainMgr.GetInfluencingPercetage(eUnitCommandType.Army, eStats.Defense));
        SetInfluencingPercentage(eUnitCommandType.Army, eStats.Health, captainMgr.GetInfluencingPercetage(eUnitCommandType.Army, eStats.Health));

        SetInfluencingPercentage(eUnitCommandType.Navy, eStats.Attack, captainMgr.GetInfluencingPercetage(eUnitCommandType.Navy, eStats.Attack));
        SetInfluencingPercentage(eUnitCommandType.Navy, eStats.Defense, captainMgr.GetInfluencingPercetage(eUnitCommandType.Navy, eStats.Defense));
        SetInfluencingPercentage(eUnitCommandType.Navy, eStats.Health, captainMgr.GetInfluencingPercetage(eUnitCommandType.Navy, eStats.Health));

        SetInfluencingPercentage(eUnitCommandType.Airforce, eStats.Attack, captainMgr.GetInfluencingPercetage(eUnitCommandType.Airforce, eStats.Attack));
        SetInfluencingPercentage(eUnitCommandType.Airforce, eStats.Defense, captainMgr.GetInfluencingPercetage(eUnitCommandType.Airforce, eStats.Defense));
        SetInfluencingPercentage(eUnitCommandType.Airforce, eStats.Health, captainMgr.GetInfluencingPercetage(eUnitCommandType.Airforce, eStats.Health));

        // Missiles get captain Attack and Health bonuses but no Defense bonus, and later get no
        // drill bonus either.
        SetInfluencingPercentage(eUnitCommandType.Missiles, eStats.Attack, captainMgr.GetInfluencingPercetage(eUnitCommandType.Missiles, eStats.Attack));
        SetInfluencingPercentage(eUnitCommandType.Missiles, eStats.Health, captainMgr.GetInfluencingPercetage(eUnitCommandType.Missiles, eStats.Health));

        // Mercenary bonuses go to the five unit types listed here; units of any other eUnitType
        // get none from this layer.
        SetInfluencingPercentage(eUnitType.ArmoredVehicle, eStats.Attack, mercMgr.GetInfluencingPercetage(eUnitType.ArmoredVehicle, eStats.Attack));
        SetInfluencingPercentage(eUnitType.ArmoredVehicle, eStats.Defense, mercMgr.GetInfluencingPercetage(eUnitType.ArmoredVehicle, eStats.Defense));
        SetInfluencingPercentage(eUnitType.ArmoredVehicle, eStats.Health, mercMgr.GetInfluencingPercetage(eUnitType.ArmoredVehicle, eStats.Health));

        SetInfluencingPercentage(eUnitType.Artillary, eStats.Attack, mercMgr.GetInfluencingPercetage(eUnitType.Artillary, eStats.Attack));
        SetInfluencingPercentage(eUnitType.Artillary, eStats.Defense, mercMgr.GetInfluencingPercetage(eUnitType.Artillary, eStats.Defense));
        SetInfluencingPercentage(eUnitType.Artillary, eStats.Health, mercMgr.GetInfluencingPercetage(eUnitType.Artillary, eStats.Health));

        SetInfluencingPercentage(eUnitType.Infantry, eStats.Attack, mercMgr.GetInfluencingPercetage(eUnitType.Infantry, eStats.Attack));
        SetInfluencingPercentage(eUnitType.Infantry, eStats.Defense, mercMgr.GetInfluencingPercetage(eUnitType.Infantry, eStats.Defense));
        SetInfluencingPercentage(eUnitType.Infantry, eStats.Health, mercMgr.GetInfluencingPercetage(eUnitType.Infantry, eStats.Health));

        SetInfluencingPercentage(eUnitType.Tactical, eStats.Attack, mercMgr.GetInfluencingPercetage(eUnitType.Tactical, eStats.Attack));
        SetInfluencingPercentage(eUnitType.Tactical, eStats.Defense, mercMgr.GetInfluencingPercetage(eUnitType.Tactical, eStats.Defense));
        SetInfluencingPercentage(eUnitType.Tactical, eStats.Health, mercMgr.GetInfluencingPercetage(eUnitType.Tactical, eStats.Health));

        SetInfluencingPercentage(eUnitType.Defense, eStats.Attack, mercMgr.GetInfluencingPercetage(eUnitType.Defense, eStats.Attack));
        SetInfluencingPercentage(eUnitType.Defense, eStats.Defense, mercMgr.GetInfluencingPercetage(eUnitType.Defense, eStats.Defense));
        SetInfluencingPercentage(eUnitType.Defense, eStats.Health, mercMgr.GetInfluencingPercetage(eUnitType.Defense, eStats.Health));

        // Player-wide bonuses go to every unit, whatever its command or unit type.
        SetInfluencingPercentage(eStats.Attack, playerAttackBonus);
        SetInfluencingPercentage(eStats.Defense, playerDefenseBonus);
        SetInfluencingPercentage(eStats.Health, playerHealthBonus);

        // Each drill gives one percentage, which is applied to Attack, Defense and Health alike;
        // there is no missiles drill.
        SetInfluencingPercentage(eUnitCommandType.Army, eStats.Attack, drillsMgr.MilitaryDrillList[eMilitaryDrillType.army].CurrentInfluencePercentage);
        SetInfluencingPercentage(eUnitCommandType.Army, eStats.Defense, drillsMgr.MilitaryDrillList[eMilitaryDrillType.army].CurrentInfluencePercentage);
        SetInfluencingPercentage(eUnitCommandType.Army, eStats.Health, drillsMgr.MilitaryDrillList[eMilitaryDrillType.army].CurrentInfluencePercentage);

        SetInfluencingPercentage(eUnitCommandType.Navy, eStats.Attack, drillsMgr.MilitaryDrillList[eMilitaryDrillType.navy].CurrentInfluencePercentage);
        SetInfluencingPercentage(eUnitCommandType.Navy, eStats.Defense, drillsMgr.MilitaryDrillList[eMilitaryDrillType.navy].CurrentInfluencePercentage);
        SetInfluencingPercentage(eUnitCommandType.Navy, eStats.Health, drillsMgr.MilitaryDrillList[eMilitaryDrillType.navy].CurrentInfluencePercentage);

        SetInfluencingPercentage(eUnitCommandType.Airforce, eStats.Attack, drillsMgr.MilitaryDrillList[eMilitaryDrillType.airforce].CurrentInfluencePercentage);
        SetInfluencingPercentage(eUnitCommandType.Airforce, eStats.Defense, drillsMgr.MilitaryDrillList[eMilitaryDrillType.airforce].CurrentInfluencePercentage);
        SetInfluencingPercentage(eUnitCommandType.Airforce, eStats.Health, drillsMgr.MilitaryDrillList[eMilitaryDrillType.airforce].CurrentInfluencePercentage);

        SetInfluencingPercentage(eUnitCommandType.Defense, eStats.Attack, drillsMgr.MilitaryDrillList[eMilitaryDrillType.defense].CurrentInfluencePercentage);
        SetInfluencingPercentage(eUnitCommandType.Defense, eStats.Defense, drillsMgr.MilitaryDrillList[eMilitaryDrillType.defense].CurrentInfluencePercentage);
        SetInfluencingPercentage(eUnitCommandType.Defense, eStats.Health, drillsMgr.MilitaryDrillList[eMilitaryDrillType.defense].CurrentInfluencePercentage);

    }

    /// <summary>
    /// Sums CurrentPower times OwnedQty; injured units add nothing. For example, a power of 20 with
    /// 5 owned adds 100.
    /// </summary>
    public long GetTotalPower()
    {
        long sum = 0;
        for (int i = 0; i < m_unitList.Count; i++)
        {
            // Only Defense units recompute power here, so other units count whatever CurrentPower
            // was last computed elsewhere.
            if (m_unitList[i].UnitCommandType == eUnitCommandType.Defense)
            {
                m_unitList[i].CalcPower();
            }
            sum += (m_unitList[i].CurrentPower * m_unitList[i].OwnedQty);
        }
        return sum;
    }

    /// <summary>
    /// Counts owned Army, Navy and Airforce units only; defenses and missiles are left out, and so
    /// are injured units.
    /// </summary>
    public long GetTotalUnits()
    {
        long sum = 0;
        List<UnitInfo> unitList = m_unitList.FindAll(delegate (UnitInfo x) { return x.UnitCommandType != eUnitCommandType.Defense && x.UnitCommandType != eUnitCommandType.Missiles; });
        for (int i = 0; i < unitList.Count; i++)
        {
            sum += unitList[i].OwnedQty;
        }

        return sum;
    }

    /// <summary>
    /// Per-command-type owned count with no exclusions, so passing Defense or Missiles works here
    /// even though the overload without arguments leaves them out.
    /// </summary>
    public long GetTotalUnits(eUnitCommandType commandType)
    {
        long sum = 0;
        List<UnitInfo> unitList = m_unitList.FindAll(delegate (UnitInfo x) { return x.UnitCommandType == commandType; });
        for (int i = 0; i < unitList.Count; i++)
        {
            sum += unitList[i].OwnedQty;
        }

        return sum;
    }

    /// <summary>
    /// Weights owned plus injured units by UnitSize and includes missiles. For example, 10 owned
    /// plus 2 injured at size 3 gives 36.
    /// </summary>
    public long GetTotalUnitsSize()
    {
        long sum = 0;
        List<UnitInfo> unitList = m_unitList.FindAll(delegate (UnitInfo x) { return x.UnitCommandType != eUnitCommandType.Defense; });
        for (int i = 0; i < unitList.Count; i++)
        {
            sum += ((unitList[i].OwnedQty + unitList[i].InjuredQty) * unitList[i].UnitSize);
        }
        return sum;
    }

    /// <summary>
    /// Unlike the overload without arguments, counts owned units only, so the same unit from the
    /// example above gives 30, not 36.
    /// </summary>
    public long GetTotalUnitsSize(eUnitCommandType commandType)
    {
        long sum = 0;
        List<UnitInfo> unitList = m_unitList.FindAll(delegate (UnitInfo x) { return x.UnitCommandType == commandType; });
        for (int i = 0; i < unitList.Count; i++)
        {
            sum += (unitList[i].OwnedQty * unitList[i].UnitSize);
        }
        return sum;
    }

    /// <summary>
    /// Same filter as GetTotalUnits(), but it sums the quantities picked for battle rather than the
    /// owned ones.
    /// </summary>
    public long GetTotalSelectedUnits()
    {
        long sum = 0;
        List<UnitInfo> unitList = m_unitList.FindAll(delegate (UnitInfo x) { return x.UnitCommandType != eUnitCommandType.Defense && x.UnitCommandType != eUnitCommandType.Missiles; });
        for (int i = 0; i < unitList.Count; i++)
        {
            sum += unitList[i].SelectedQty;
        }
        return sum;
    }

    /// <summary>
    /// Uses InjuredQty, the stored figure, while the two methods below use CurrentInjuredQty, the
    /// battle-time counter that ProcessUnitDie lowers.
    /// </summary>
    public long GetTotalInjuredUnitsSize()
    {
        long sum = 0;
        for (int i = 0; i < m_unitList.Count; i++)
        {
            sum += (m_unitList[i].InjuredQty * m_unitList[i].UnitSize);
        }
        return sum;
    }

    /// <summary>
    /// Sums CurrentInjuredQty over all units with no command-type filter.
    /// </summary>
    public long GetTotalCurrentInjuredUnits()
    {
        long sum = 0;
        for (int i = 0; i < m_unitList.Count; i++)
        {
            sum += m_unitList[i].CurrentInjuredQty;
        }
        return sum;
    }

    public long GetTotalCurrentInjuredUnitsSize()
    {
        long sum = 0;
        for (int i = 0; i < m_unitList.Count; i++)
        {
            sum += (m_unitList[i].CurrentInjuredQty * m_unitList[i].UnitSize);
        }
        return sum;
    }

    /// <summary>
    /// Leaves out only missiles, so killed defenses are counted; it reads KillQty, which
    /// ProcessUnitDie sets.
    /// </summary>
    public long GetTotalKilledUnits()
    {
        long sum = 0;
        List<UnitInfo> unitList = m_unitList.FindAll(delegate (UnitInfo x) { return x.UnitCommandType != eUnitCommandType.Missiles; });
        for (int i = 0; i < unitList.Count; i++)
        {
            sum += unitList[i].KillQty;
        }
        return sum;
    }

    /// <summary>
    /// Only survivors carry loot: (SelectedQty minus KillQty) times the level's LootCapacity. For
    /// example, 10 selected, 3 killed and capacity 50 give 350.
    /// </summary>
    public long GetTotalLootCapacity()
    {
        long lootCapacity = 0;
        for (int i = 0; i < m_unitList.Count; i++)
        {
            if (m_unitList[i].SelectedQty > 0)
            {
                // The result is only meaningful once KillQty has been set for this battle,
                // otherwise kills from earlier data are subtracted.
                lootCapacity += (m_unitList[i].CurrentLevelObj.LootCapacity * (m_unitList[i].SelectedQty - m_unitList[i].KillQty));
            }
        }
        return lootCapacity;
    }

    /// <summary>
    /// Builds the battle result by hand: only units with SelectedQty above 0 are written, and none
    /// selected gives {"units":[]}.
    /// </summary>
    public string GetJSON()
    {
        System.Text.StringBuilder jsonStr = new System.Text.StringBuilder("{\"units\":[");
        // Tracks whether a comma is needed, because skipped units make the loop index useless for
        // spotting the first entry written.
        bool first = true;
        for (int i = 0; i < m_unitList.Count; i++)
        {
            if (m_unitList[i].SelectedQty > 0)
            {
                if (!first)
                {
                    jsonStr.Append(",");
                }
                first = false;
                jsonStr.Append("{");
                jsonStr.Append("\"unitId\":\"");
                jsonStr.Append(m_unitList[i].ID);
                // The "ownedQty" field carries SelectedQty, the number sent into battle, not the
                // stored owned count.
                jsonStr.Append("\",\"ownedQty\":");
                jsonStr.Append(m_unitList[i].SelectedQty);
                jsonStr.Append(",\"level\":");
                jsonStr.Append(m_unitList[i].CurrentLevel);
                jsonStr.Append(",\"injuredQty\":");
                jsonStr.Append(m_unitList[i].CurrentInjuredQty);
                jsonStr.Append(",\"killedQty\":");
                jsonStr.Append(m_unitList[i].KillQty);
                jsonStr.Append(",\"usedInBattle\":");
                jsonStr.Append(m_unitList[i].UsedInBattle);
                jsonStr.Append(",\"health\":");
                jsonStr.Append(m_unitList[i].CurrentHealth);
                jsonStr.Append(",\"prevHealth\":");
                jsonStr.Append(m_unitList[i].PreviousHealth);
                jsonStr.Append("}");
            }
        }
        // The ID is written between quotes as it is, so IDs must not contain characters that need
        // JSON escaping.
        jsonStr.Append("]}");

        return jsonStr.ToString();
    }

    /// <summary>
    /// Matches the unlock level exactly, so units that unlocked at lower levels are not returned;
    /// with no match the list is empty, not null.
    /// </summary>
    public List<UnitInfo> GetUnlockUnitsOnThisLevel(int playerLevel)
    {
        List<UnitInfo> newUnlocks = new List<UnitInfo>();
        for (int i = 0; i < m_unitList.Count; i++)
        {
            if (m_unitList[i].UnlockLevel == playerLevel)
            {
                newUnlocks.Add(m_unitList[i]);
            }
        }
        return newUnlocks;
    }

    /// <summary>
    /// Turns an amount measured in unit size into kills among units with injured soldiers, weakest
    /// (lowest CurrentPower) first. KillQty is assigned, not added, so any earlier KillQty on a
    /// touched unit is overwritten.
    /// </summary>
    public void ProcessUnitDie(long injuredUnitToProcess)
    {
        Debug.Log("ProcessUnitDie diff " + injuredUnitToProcess);
        // OrderBy is stable, so units with equal power are handled in list order.
        List<UnitInfo> unitInjList = m_unitList.FindAll(delegate (UnitInfo x) { return x.CurrentInjuredQty > 0; }).OrderBy(y => y.CurrentPower).ToList();

        for (int i = 0; i < unitInjList.Count; i++)
        {
            // Compares against the unit's injured size, not its count. For example, 25 to process
            // against A (4 injured, size 5, so 20) and then B (3 injured, size 2, so 6): A loses
            // all 4 and 5 is left; B loses 5/2 = 2 and keeps 1.
            if (injuredUnitToProcess <= (unitInjList[i].CurrentInjuredQty * unitInjList[i].UnitSize))
            {
                Debug.Log(unitInjList[i].Name + " CurrentInjuredQty " + unitInjList[i].CurrentInjuredQty);
                // Integer division drops any leftover smaller than one unit; in the example above,
                // 1 of the 25 goes unkilled.
                int killQty = (int)(injuredUnitToProcess / unitInjList[i].UnitSize);
                unitInjList[i].KillQty = killQty;
                unitInjList[i].CurrentInjuredQty = unitInjList[i].CurrentInjuredQty - killQty;
                Debug.Log(unitInjList[i].Name + " KillQty " + unitInjList[i].KillQty + "  CurrentInjuredQty " + unitInjList[i].CurrentInjuredQty);
                break;
            }
            else
            {
                Debug.Log(unitInjList[i].Name + " CurrentInjuredQty " + unitInjList[i].CurrentInjuredQty);
                // If the amount is larger than all injured units together, the loop ends with the
                // rest unused and every injured unit killed.
                injuredUnitToProcess = injuredUnitToProcess - (unitInjList[i].CurrentInjuredQty * unitInjList[i].UnitSize);
                // The whole injured count dies here; an input of 0 still reaches the first unit in
                // the branch above and sets its KillQty to 0.
                unitInjList[i].KillQty = unitInjList[i].CurrentInjuredQty;
                unitInjList[i].CurrentInjuredQty = 0;
                Debug.Log(unitInjList[i].Name + " KillQty " + unitInjList[i].KillQty + "  CurrentInjuredQty " + unitInjList[i].CurrentInjuredQty);
            }

        }
    }
}
