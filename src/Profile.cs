/*
 * Represents one player, either the own player or another, built in two stages. LoadData parses
 * the profile document into plain fields, a Stats object and raw caches keyed by id: facility
 * levels, income quantities, captains, units, honors, drills and mercenary names. LoadAdvanceData
 * then combines those caches with the game config to build the managers and compute Power, so it
 * must run after LoadData. The SELF type also drives ShieldManager and income property totals, and
 * other non-bot profiles show only a lootable share of their cash.
 */
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;

public class Profile
{
    protected eProfileObjectType m_profileObjectType;

    protected string m_playerId;
    protected string m_playerName;
    protected string m_avatarImgName;

    protected int m_playerLevel;
    protected long m_power;

    protected string m_stateId;
    protected string m_stateLogoImage;

    protected Currency m_currencyBalance;
    protected Stats m_stats;
    protected HonorsManager m_honorsManager;

    protected PropertiesSystemManager m_propertiesManager;
    protected CaptainsManager m_captainsManager;
    protected MercenariesManager m_mercnariesManager;
    protected UnitManager m_unitManager;

    protected MilitaryDrillsManager m_militaryDrillsManager;

    private bool m_isShieldActive;

    /// <summary>
    /// Maps each property id to its current level, read from base.facilityPropeties.
    /// </summary>
    private Dictionary<string, int> m_facilityPropertiesDataList = new Dictionary<string, int>();
    /// <summary>
    /// Maps each property id to its owned quantity, read from base.incomePropeties.
    /// </summary>
    private Dictionary<string, int> m_incomePropertiesDataList = new Dictionary<string, int>();
    private Dictionary<string, CaptainData> m_captainDataList = new Dictionary<string, CaptainData>();
    private List<string> m_merceranriesDataList = new List<string>();
    private Dictionary<string, UnitData> m_unitDataList = new Dictionary<string, UnitData>();
    private Dictionary<string, HonorData> m_honorDataList = new Dictionary<string, HonorData>();

    private Dictionary<string, MilitaryDrillData> m_militaryDrillDataList = new Dictionary<string, MilitaryDrillData>();

    /// <summary>
    /// Reset by each LoadData so that the next LoadAdvanceData rebuilds the managers from the new
    /// caches; set once the managers are built.
    /// </summary>
    private bool m_isAdvanceDataLoaded;
    protected bool m_isBot;

    private string m_authType;

    #region Constructor

    public Profile(eProfileObjectType objectType)
    {
        m_profileObjectType = objectType;
        m_currencyBalance = new Currency();
    }
    #endregion

    /// <summary>
    /// With null data, only a fresh empty Stats is made; every other field and cache keeps its
    /// earlier value.
    /// </summary>
    public void LoadData(GSData data)
    {
        m_isAdvanceDataLoaded = false;
        if (data != null)
        {
            m_playerId = data.GetString("_id");
            // The id arrives either as a plain string or as a nested object whose $oid field holds
            // it, as in MongoDB extended JSON.
            if(m_playerId == null)
            {
                m_playerId = data.GetGSData("_id").GetString("$oid");
            }
            // The presence of the key marks a bot, whatever its value.
            if (data.ContainsKey("isBot"))
            {
                m_isBot = true;
            }

            m_playerName = data.GetString("playerName");

            if (data.ContainsKey("avatarImageName"))
            {
                m_avatarImgName = data.GetString("avatarImageName");
            }
            else
            {
                m_avatarImgName = "profile_picture";
            }

            if (data.ContainsKey("playerLevel"))
            {
                m_playerLevel = (int)data.GetInt("playerLevel");
            }
            else
            {
                m_playerLevel = 1;
            }

            m_stateId = data.GetString("stateId");
            m_stateLogoImage = data.GetString("stateLogoImageName");

            // m_playerLevel must be set before this point because the loot share depends on it.
            // Example: a balance of 10000 and a 25 percent share give 2500, with Convert.ToInt64
            // rounding the float result. Without the key, the currency is not reloaded.
            if (data.ContainsKey("balanceCash"))
            {
                long cash = (long)data.GetLong("balanceCash");
                if (m_profileObjectType != eProfileObjectType.SELF && !m_isBot)
                {
                    cash = System.Convert.ToInt64(cash * PlayerLevelManager.Instance.GetPossibleLootPercentage(m_playerLevel) / 100.0f);
                }

                m_currencyBalance.LoadData(m_playerId, cash, 0);
            }

            m_stats = new Stats(data);

            //=== Read values to store it in local cache ===
            if (m_facilityPropertiesDataList.Count > 0)
                m_facilityPropertiesDataList.Clear();

            // The caches are emptied before refilling because Dictionary.Add throws on a key that
            // is already present; an id repeated within a single payload still throws.
            if (m_incomePropertiesDataList.Count > 0)
                m_incomePropertiesDataList.Clear();

            if (m_captainDataList.Count > 0)
                m_captainDataList.Clear();

            if (m_unitDataList.Count > 0)
                m_unitDataList.Clear();

            if (m_honorDataList.Count > 0)
                m_honorDataList.Clear();

            if (m_militaryDrillDataList.Count > 0)
                m_militaryDrillDataList.Clear();

            m_merceranriesDataList.Clear();

            // Facility and income entries are read only from inside the base object, and the key
            // spellings facilityPropeties and incomePropeties must match the data exactly.
            if (data.ContainsKey("base"))
            {
                GSData baseDataObj = data.GetGSData("base");

                if (baseDataObj.ContainsKey("facilityPropeties"))
                {
                    List<GSData> facilityPropertyDataList = baseDataObj.GetGSDataList("facilityPropeties");
                    foreach (var propertyData in facilityPropertyDataList)
                    {
                        string name = propertyData.GetString("propertyId");
                        int level = (int)propertyData.GetInt("currentLevel");
                        m_facilityPropertiesDataList.Add(name, level);
                    }
                }

                if (baseDataObj.ContainsKey("incomePropeties"))
                {
                    List<GSData> incomePropertyDataList = baseDataObj.GetGSDataList("incomePropeties");
                    foreach (var propertyData in incomePropertyDataList)
                    {
                        string name = propertyData.GetString("propertyId");
                        int ownedQty = (int)propertyData.GetInt("ownedQty");
                        m_incomePropertiesDataList.Add(name, ownedQty);
                    }
                }
            }

            if (data.ContainsKey("captains"))
            {
                List<GSData> captainDataList = data.GetGSDataList("captains");
                foreach (var captainDataObj in captainDataList)
                {
                    CaptainData captainData = new CaptainData(captainDataObj);
                    m_captainDataList.Add(captainData.CaptainID, captainData);
                }
            }

            if (data.ContainsKey("mercenaries"))
            {
                // Replaces the cleared list with the list returned by the library rather than
                // filling the existing one.
                m_merceranriesDataList = data.GetStringList("mercenaries");
            }

            if (data.ContainsKey("units"))
            {
                List<GSData> unitDataList = data.GetGSDataList("units");
                foreach (var unitDataObj in unitDataList)
                {
                    UnitData unitData = new UnitData(unitDataObj);
                    m_unitDataList.Add(unitData.UnitID, unitData);
                }
            }

            if (data.ContainsKey("honors"))
            {
                List<GSData> honorDataList = data.GetGSDataList("honors");
                foreach (var honorDataObj in honorDataList)
                {
                    HonorData honorData = new HonorData(honorDataObj);
                    m_honorDataList.Add(honorData.HonorId, honorData);
                }
            }

            if (data.ContainsKey("militaryDrills"))
            {
                List<GSData> militaryDrillList = data.GetGSDataList("militaryDrills");
                foreach (var militaryDrillObj in militaryDrillList)
                {
                    MilitaryDrillData militaryDrillData = new MilitaryDrillData(militaryDrillObj);
                    m_militaryDrillDataList.Add(militaryDrillData.MilitaryDrillType, militaryDrillData);
                }
            }

            // Only the presence of the key counts.
            m_isShieldActive = data.ContainsKey("shieldActive");

            // Only the own profile feeds ShieldManager; missing keys fall back to "None", 0 and 0.
            if(m_profileObjectType == eProfileObjectType.SELF)
            {
                string shieldType = "None";
                long activeShieldTime = 0;
                long shieldActivateTicks = 0;

                if (data.ContainsKey("shieldType"))
                    shieldType = data.GetString("shieldType");

                if (data.ContainsKey("activeShieldTime"))
                    activeShieldTime = (long)data.GetLong("activeShieldTime");

                if (data.ContainsKey("shieldActivateTicks"))
                    shieldActivateTicks = (long)data.GetLong("shieldActivateTicks");

                ShieldManager.Instance.LoadData(shieldType, activeShieldTime, shieldActivateTicks);
            }

            // A missing authType becomes an empty string, not null.
            if(data.ContainsKey("authType"))
            {
                m_authType = data.GetString("authType");
            }
            else
            {
                m_authType = string.Empty;
            }
        }
        else
        {
            m_stats = new Stats();
        }
    }

    /// <summary>
    /// Builds the managers once per LoadData; later calls return at once until LoadData resets the
    /// flag. Honors and drills are built first because the drill manager is passed into the unit
    /// influence setup, and captains and mercenaries load before SetupInfluencingPercetage for the
    /// same reason. m_stats is read here, so LoadData must have run first.
    /// </summary>
    public void LoadAdvanceData(GSData propertiesData)
    {
        if (m_isAdvanceDataLoaded)
            return;

        m_honorsManager = new HonorsManager(propertiesData.GetGSData("HonorsConfig"), m_honorDataList);
        m_militaryDrillsManager = new MilitaryDrillsManager(propertiesData.GetGSData("MilitaryDrillConfig"), m_militaryDrillDataList);

        //=== Read properties list and load data and its level ===
        m_propertiesManager = new PropertiesSystemManager(m_profileObjectType);
        m_captainsManager = new CaptainsManager(m_profileObjectType);
        m_mercnariesManager = new MercenariesManager(m_profileObjectType);
        m_unitManager = new UnitManager(m_profileObjectType, m_playerId);

        m_propertiesManager.LoadData(propertiesData.GetGSData("Properties"), m_facilityPropertiesDataList, m_incomePropertiesDataList);
        m_captainsManager.LoadData(propertiesData.GetGSData("Captains"), m_captainDataList);
        m_mercnariesManager.LoadData(propertiesData.GetGSData("Mercenaries"), m_merceranriesDataList);
        m_unitManager.LoadData(propertiesData.GetGSData("Units"), m_unitDataList);
        m_unitManager.SetupInfluencingPercetage(m_captainsManager, m_mercnariesManager,
            m_stats.AttackBonus, m_stats.DefenseBonus, m_stats.HealthBonus,
            m_militaryDrillsManager);
        // Power is computed only after units and captains are loaded, because it sums their
        // totals.
        m_isAdvanceDataLoaded = true;

        CalculateTotalPower();

        // Only the own profile recalculates the income property count and income in the properties
        // manager.
        if (m_profileObjectType == eProfileObjectType.SELF)
        {
            m_propertiesManager.UpdateIncomePropertyCountAndIncome();
        }
    }

    //========== Getter Setter ===========

    public eProfileObjectType ProfileObjectType {
        get {
            return m_profileObjectType;
        }
    }

    public string PlayerId {
        get {
            return m_playerId;
        }
    }

    public string PlayerName {
        get {
            return m_playerName;
        }
        set {
            m_playerName = value;
        }
    }

    public string AvatarImageName {
        get {
            return m_avatarImgName;
        }
        set {
            m_avatarImgName = value;
        }
    }

    public int PlayerLevel {
        get {
            return m_playerLevel;
        }
        set {
            m_playerLevel = value;
        }
    }

    public long Power {
        get {
            return m_power;
        }
        set {
            m_power = value;
        }
    }


    public string StateId {
        get {
            return m_stateId;
        }
    }

    public string StateLogoImage {
        get {
            return m_stateLogoImage;
        }
    }

    public Currency CurrencyBalance {
        get {
            return m_currencyBalance;
        }
    }

    public Stats StatsObj {
        get {
            return m_stats;
        }
    }

    public HonorsManager HonorsMgrObj {
        get {
            return m_honorsManager;
        }
    }

    public PropertiesSystemManager PropertiesMgrObj {
        get {
            return m_propertiesManager;
        }
    }

    public CaptainsManager CaptainsMgrObj {
        get {
            return m_captainsManager;
        }
    }

    public MercenariesManager MercenariesMgrObj {
        get {
            return m_mercnariesManager;
        }
    }

    public UnitManager UnitMgrObj {
        get {
            return m_unitManager;
        }
    }

    public MilitaryDrillsManager MilitaryDrillsMgrObj {
        get {
            return m_militaryDrillsManager;
        }
    }

    public bool IsShieldActive {
        get {
            return m_isShieldActive;
        }
    }

    public bool IsBot {
        get {
            return m_isBot;
        }
    }

    public string AuthType {
        get {
            return m_authType;
        }

        set {
            m_authType = value;
        }
    }

    //===========================================

    void CalculateTotalPower()
    {
        // Power is the unit total plus the captain total plus hourly income scaled by the income
        // entry's equalizer and weightage, truncated to long. Example: income 1000, equalizer 0.5
        // and weightage 2 add 1000. The managers must already exist, so this runs only after
        // LoadAdvanceData.
        m_power = 0;

        m_power += m_unitManager.GetTotalPower();
        m_power += m_captainsManager.GetTotalPower();
        m_power += (long)((m_stats.TotalIncomePerHour) * PowerCalculationMatrix.Instance.PowerCalculatioInfoList[ePowerCalculationStat.income].StatEqualizer * PowerCalculationMatrix.Instance.PowerCalculatioInfoList[ePowerCalculationStat.income].StatWeightage);
    }

    /// <summary>
    /// Recomputes power and reports it for this player id to PvPSystem.
    /// </summary>
    public void UpdateTotalPower()
    {
        CalculateTotalPower();
        PvPSystem.UpdatePowerAndRank(m_playerId, m_power);
    }
}
