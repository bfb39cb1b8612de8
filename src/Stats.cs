/*
 * Holds a player's counters and economy figures read from the profile document. Missing keys leave
 * a field at 0, except maxSupply and maxAmmo, which fall back to the max_supply_count and
 * max_ammo_count game config values. Some setters (tasks, assignments, properties owned, total
 * income, total upkeep) send the new value to the server with UpdateProfileData, but only when it
 * differs from the stored one; the other setters change local state only. CashFlow is derived
 * rather than stored.
 */
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;

public class Stats
{
    private int m_maxSupply;
    private int m_maxAmmo;
    private int m_attackBonus;
    private int m_defenseBonus;
    private int m_healthBonus;

    private int m_taskCompleted;
    private int m_assignmentCompleted;

    private long m_pvpBattleWon;
    private long m_pvpBattleLost;

    private long m_unitKilled;
    private long m_unitLost;
    private long m_unitHealed;

    private long m_propertiesOwned;
    private long m_totalIncome;
    private long m_totolUpkeep;
    private long m_actualUpkeep;
    private long m_reservedUpkeep;
    private long m_cashFlow;

    private int m_armyDrillBoost;
    private int m_navyDrillBoost;
    private int m_airforceDrillBoost;
    private int m_defenseDrillBoost;

    /// <summary>
    /// Creates empty stats with every field at 0; Profile uses this when LoadData receives no data.
    /// </summary>
    public Stats()
    {
    }

    /// <summary>
    /// Actual upkeep, reserved upkeep and the drill boosts are not read here, so they start at 0.
    /// </summary>
    public Stats(GSData data)
    {
        if (data.ContainsKey("maxSupply"))
        {
            m_maxSupply = (int)data.GetInt("maxSupply");
        }
        else
        {
            // The config default applies to players whose document lacks maxSupply.
            m_maxSupply = (int)GameConfigDataManager.Instance.ConfigDataList["max_supply_count"];
        }

        if (data.ContainsKey("maxAmmo"))
        {
            m_maxAmmo = (int)data.GetInt("maxAmmo");
        }
        else
        {
            m_maxAmmo = (int)GameConfigDataManager.Instance.ConfigDataList["max_ammo_count"];
        }

        if (data.ContainsKey("attackBonus"))            m_attackBonus = (int)data.GetInt("attackBonus");
        if (data.ContainsKey("defenseBonus"))           m_defenseBonus = (int)data.GetInt("defenseBonus");
        if (data.ContainsKey("healthBonus"))            m_healthBonus = (int)data.GetInt("healthBonus");
        if (data.ContainsKey("taskCompleted"))          m_taskCompleted = (int)data.GetInt("taskCompleted");
        if (data.ContainsKey("assignmentCompleted"))    m_assignmentCompleted = (int)data.GetInt("assignmentCompleted");
        if (data.ContainsKey("pvpWins"))                m_pvpBattleWon = (long)data.GetLong("pvpWins");
        if (data.ContainsKey("pvpLost"))                m_pvpBattleLost = (long)data.GetLong("pvpLost");
        if (data.ContainsKey("unitKilled"))             m_unitKilled = (long)data.GetLong("unitKilled");
        if (data.ContainsKey("unitLost"))               m_unitLost = (long)data.GetLong("unitLost");
        if (data.ContainsKey("unitHealed"))             m_unitHealed = (long)data.GetLong("unitHealed");
        if (data.ContainsKey("propertiesOwned"))        m_propertiesOwned = (long)data.GetLong("propertiesOwned");
        if (data.ContainsKey("totalIncome"))            m_totalIncome = (long)data.GetLong("totalIncome");
        // The key keeps the spelling totolUpkeep, matching the key TotolUpkeep sends to the
        // server.
        if (data.ContainsKey("totolUpkeep"))            m_totolUpkeep = (long)data.GetLong("totolUpkeep");
        
    }

    public int MaxSupply {
        get {
            return m_maxSupply;
        }
        set {
            m_maxSupply = value;
        }
    }

    public int MaxAmmo {
        get {
            return m_maxAmmo;
        }
        set {
            m_maxAmmo = value;
        }
    }

    public int AttackBonus {
        get {
            return m_attackBonus;
        }
        set {
            m_attackBonus = value;
        }
    }

    public int DefenseBonus {
        get {
            return m_defenseBonus;
        }
        set {
            m_defenseBonus = value;
        }
    }

    public int HealthBonus {
        get {
            return m_healthBonus;
        }
        set {
            m_healthBonus = value;
        }
    }

    public int TaskCompleted {
        get {
            return m_taskCompleted;
        }
        set {
            // Sends taskCompleted only on a real change, so setting the same value twice makes
            // only one server call.
            if(m_taskCompleted != value)
            {
                m_taskCompleted = value;
                ServerUpdates.UpdateProfileData("taskCompleted", m_taskCompleted);
            }
        }
    }

    public int AssignmentCompleted {
        get {
            return m_assignmentCompleted;
        }
        set {
            if(m_assignmentCompleted != value)
            {
                m_assignmentCompleted = value;
                ServerUpdates.UpdateProfileData("assignmentCompleted", m_assignmentCompleted);
            }
        }
    }
    //================ PvP Stats ===========

    public long PvPBattleWon {
        // The PvP and military loss counters change only locally, with no server call.
        get {
            return m_pvpBattleWon;
        }
        set {
            m_pvpBattleWon = value;
        }
    }

    public long PvPBattleLost {
        get {
            return m_pvpBattleLost;
        }
        set {
            m_pvpBattleLost = value;
        }
    }
    //==============================3

    //================ Military Loss ===========

    public long UnitKilled {
        get {
            return m_unitKilled;
        }
        set {
            m_unitKilled = value;
        }
    }

    public long UnitLost {
        get {
            return m_unitLost;
        }
        set {
            m_unitLost = value;
        }
    }

    public long UnitHealed {
        get {
            return m_unitHealed;
        }
        set {
            m_unitHealed = value;
        }
    }
    //==============================3

    //=============================== Economy ==============================

    public long PropertiesOwned {
        get {
            return m_propertiesOwned;
        }
        set {
            if (m_propertiesOwned != value)
            {
                m_propertiesOwned = value;
                ServerUpdates.UpdateProfileData("propertiesOwned", m_propertiesOwned);
            }
        }
    }

    /// <summary>
    /// Stored and sent under the totalIncome key; Profile's power calculation reads this value.
    /// </summary>
    public long TotalIncomePerHour {
        get {
            return m_totalIncome;
        }
        set {
            if (m_totalIncome != value)
            {
                m_totalIncome = value;
                ServerUpdates.UpdateProfileData("totalIncome", m_totalIncome);
            }
        }
    }

    public long TotolUpkeep {
        get {
            return m_totolUpkeep;
        }
        set {
            if (m_totolUpkeep != value)
            {
                m_totolUpkeep = value;
                ServerUpdates.UpdateProfileData("totolUpkeep", m_totolUpkeep);
            }
        }
    }

    /// <summary>
    /// Local only; CashFlow subtracts this value from income.
    /// </summary>
    public long ActualUpkeep {
        get {
            return m_actualUpkeep;
        }
        set {
            m_actualUpkeep = value;
        }
    }

    public long ReservedUpkeep {
        get {
            return m_reservedUpkeep;
        }
        set {
            m_reservedUpkeep = value;
        }
    }

    /// <summary>
    /// Income minus actual upkeep, floored at 0. Example: 1000 income and 300 upkeep give 700,
    /// while 500 and 700 give 0. Reserved upkeep plays no part.
    /// </summary>
    public long CashFlow {
        get {
            long cashFlow = m_totalIncome - m_actualUpkeep;
            if (cashFlow < 0)
                cashFlow = 0;
            return cashFlow;
        }
    }
    //==============================3
}
