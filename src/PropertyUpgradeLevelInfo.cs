/*
 * Holds one row of a facility's level table: cost, build time, influence values and optional
 * unlock requirements. FacilityPropertyInfo keeps these rows in a list in which level n sits at
 * index n-1, and reads Time from them for its upgrade timer.
 */
using GameSparks.Core;
using UnityEngine;

public class PropertyUpgradeLevelInfo
{
    private int m_level;
    private long m_cost;
    private long m_time;
    private long m_influecingValue;
    private long m_influecingValueEx;

    private int m_unlockPlayerLevel;

    private string m_unlockLevelOfPropertyID;
    private int m_unlockPropertyLevel;

    public PropertyUpgradeLevelInfo(GSData data)
    {
        m_level = (int)data.GetInt("level");
        m_cost = (long)data.GetLong("cost");
        // Time is derived from the cost through Utility.CashCostToTime rather than read from the
        // data, so the upgrade duration follows the cost.
        m_time = Utility.CashCostToTime(m_cost);
        m_influecingValue = (long)data.GetLong("influencing_value");
        m_influecingValueEx = (long)data.GetLong("influencing_value_ex");
        // An absent unlock_player_level leaves 0.
        if (data.ContainsKey("unlock_player_level"))
        {
            m_unlockPlayerLevel = (int)data.GetInt("unlock_player_level");
        }
        // Both property unlock fields are read only when the property id key is present; otherwise
        // they stay null and 0.
        if (data.ContainsKey("unlock_level_of_property_id"))
        {
            m_unlockLevelOfPropertyID = data.GetString("unlock_level_of_property_id");
            m_unlockPropertyLevel = (int)data.GetLong("unlock_property_level");
        }
    }

    public int Level {
        get {
            return m_level;
        }
        set {
            m_level = value;
        }
    }

    public long Cost {
        get {
            return m_cost;
        }
        set {
            m_cost = value;
        }
    }

    public long Time {
        get {
            return m_time;
        }
        set {
            m_time = value;
        }
    }

    public long InfluecingValue {
        get {
            return m_influecingValue;
        }
        set {
            m_influecingValue = value;
        }
    }

    public long InfluecingValueEx {
        get {
            return m_influecingValueEx;
        }
        set {
            m_influecingValueEx = value;
        }
    }

    public int UnlockPlayerLevel {
        get {
            return m_unlockPlayerLevel;
        }
        set {
            m_unlockPlayerLevel = value;
        }
    }

    public string UnlockLevelOfPropertyID {
        get {
            return m_unlockLevelOfPropertyID;
        }
        set {
            m_unlockLevelOfPropertyID = value;
        }
    }

    public int UnlockPropertyLevel {
        get {
            return m_unlockPropertyLevel;
        }
        set {
            m_unlockPropertyLevel = value;
        }
    }
}
