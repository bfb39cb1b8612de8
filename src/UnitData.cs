/*
 * Snapshot of one unit type the player owns, read from the profile's units list; Profile keys it
 * by UnitID and passes the map to UnitManager. Optional keys default to 0, except level, which
 * defaults to 1, and health, which defaults to -1.
 */
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Messages;

public class UnitData
{
    private string m_unitID;
    private int m_quantity;
    private int m_currentLevel;

    private float m_health;
    private int   m_injuredQty;
    private int   m_killedQty;
    private int   m_usedInBattle;
    private long  m_damageTimeTicks;
    private float m_prevHealth;
    private long  m_upgradeTime;

    public UnitData(GSData data)
    {
        m_unitID = data.GetString("unitId");
        // ownedQty is read unconditionally, unlike the optional keys below.
        m_quantity = (int)data.GetInt("ownedQty");
        
        // A missing level means the unit is at level 1.
        if (data.ContainsKey("level"))
        {
            m_currentLevel = (int)data.GetInt("level");
        }
        else
        {
            m_currentLevel = 1;
        }

        // -1 marks that no health was stored, keeping that case apart from a stored 0.
        if (data.ContainsKey("health"))
        {
            // Read through GetInt and widened to float.
            m_health = (int)data.GetInt("health");
        }
        else
        {
            m_health = -1;
        }

        if(data.ContainsKey("injuredQty")) m_injuredQty = (int)data.GetInt("injuredQty");
        if(data.ContainsKey("killedQty")) m_killedQty = (int)data.GetInt("killedQty");
        if(data.ContainsKey("usedInBattle")) m_usedInBattle = (int)data.GetInt("usedInBattle");
        if (data.ContainsKey("damageTimeTicks")) m_damageTimeTicks = (long)data.GetLong("damageTimeTicks");
        // Read the same way as health, but an absent key leaves 0 rather than -1.
        if (data.ContainsKey("prevHealth")) m_prevHealth = (int)data.GetInt("prevHealth");
        // UTC ticks at which the running upgrade started, as UpdateUnitUpgradeTime stores it.
        if (data.ContainsKey("upgradeTime")) m_upgradeTime = (long)data.GetLong("upgradeTime");

    }

    public string UnitID {
        get {
            return m_unitID;
        }
    }

    public int Quantity {
        get {
            return m_quantity;
        }
    }

    public int CurrentLevel {
        get {
            return m_currentLevel;
        }
    }

    public float Health {
        get {
            return m_health;
        }
    }

    public int InjuredQty {
        get {
            return m_injuredQty;
        }
    }

    public int KilledQty {
        get {
            return m_killedQty;
        }
    }

    public int UsedInBattle {
        get {
            return m_usedInBattle;
        }
    }

    public long DamageTimeTicks {
        get {
            return m_damageTimeTicks;
        }
    }

    public float PreviousHealth {
        get {
            return m_prevHealth;
        }
    }

    public long UpgradeTime {
        get {
            return m_upgradeTime;
        }
    }
}
