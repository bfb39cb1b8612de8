/// <summary>
/// Holds the Battle Unit Information.
/// Used for processing the battle logics.
/// </summary>
public class BattleUnitInfo
{
    private eProfileObjectType m_objectType;
    private UnitInfo m_unitInfo;
    private string m_id;
    private eUnitType m_unitType;
    private float m_speed;
    private float m_totalHealth;
    private float m_totalDamage;
    private float m_currentSpeed;
    private float m_currentHealth;

    /// <summary>
    /// Resets the wrapped UnitInfo's current health to its total, so building one changes the
    /// shared UnitInfo. The unit's speed type must be a key in the speed table.
    /// </summary>
    public BattleUnitInfo(eProfileObjectType objType, UnitInfo unitInfo, System.Collections.Generic.Dictionary<eUnitSpeed, int> unitSpeedValueList)
    {
        m_objectType = objType;
        m_unitInfo = unitInfo;
        m_id = m_unitInfo.ID;
        m_unitType = m_unitInfo.UnitType;
        m_speed = unitSpeedValueList[m_unitInfo.UnitSpeed];

        m_unitInfo.CurrentTotalHealth = m_unitInfo.TotalHealth;

        m_totalHealth = m_unitInfo.TotalHealth;

        if(m_objectType == eProfileObjectType.PlayerProfile)
        {
            // Player artillery deals one unit's attack stat plus its bonus, not the full total
            // attack.
            if(m_unitInfo.UnitType == eUnitType.Artillary)
            {
                m_totalDamage = m_unitInfo.CurrentLevelObj.AttackStat + m_unitInfo.AttackBonus;
            }
            else
            {
                m_totalDamage = m_unitInfo.TotalAttack;
            }
        }

        if(m_objectType == eProfileObjectType.OpponentProfile)
        {
            // Opponent units deal their total defense as damage.
            m_totalDamage = m_unitInfo.TotalDefense;
        }

        m_currentSpeed = m_speed;
        m_currentHealth = m_totalHealth;
    }

    /// <summary>
    /// Increases the Speed of the Unit. Used after every attack.
    /// </summary>
    public void IncreaseCurrentSpeed()
    {
        // Current speed grows by the base speed on each call. With a base of 30 it goes 30, 60,
        // 90, 120 from construction.
        m_currentSpeed += m_speed;
    }

    /// <summary>
    /// Resets the current speed of the unit once it attacks.
    /// </summary>
    public void ResetCurrentSpeed()
    {
        m_currentSpeed = 0;
    }

    //getter and setter values
    public eProfileObjectType ObjectType { get { return m_objectType; } }
    public UnitInfo UnitInfoObj { get { return m_unitInfo; } }
    public string ID { get { return m_id; } }
    public eUnitType UnitType { get { return m_unitType; } }
    public float TotalHealth { get { return m_totalHealth; } }
    public float TotalDamage { get { return m_totalDamage; } }
    public float CurrentSpeed { get { return m_currentSpeed; } }
    public float CurrentHealth { get { return m_currentHealth; } }

    /// <summary>
    /// Reduce the total health of the unit. Used during attack on a unit..
    /// </summary>
    /// <param name="totalDamage">Damage dealt to the unit</param>
    public void ReduceHealth(float totalDamage)
    {
        UnityEngine.Debug.Log("Total Damage " + totalDamage);
        m_currentHealth = 0;
        m_totalDamage = 0;
        // Damage is recomputed after the health change, so it follows what UnitInfo reports once
        // health is reduced.
        m_unitInfo.ReduceTotalHealth(totalDamage);
        m_currentHealth = m_unitInfo.CurrentTotalHealth;
        if(m_objectType == eProfileObjectType.PlayerProfile)
        {
            if(m_unitInfo.UnitType == eUnitType.Artillary)
            {
                m_totalDamage = m_unitInfo.CurrentLevelObj.AttackStat + m_unitInfo.AttackBonus;
            }
            else
            {
                m_totalDamage = m_unitInfo.TotalAttack;
            }
        }

        if(m_objectType == eProfileObjectType.OpponentProfile)
        {
            m_totalDamage = m_unitInfo.TotalDefense;
        }
    }

    /// <summary>
    /// Destroys the health of the unit. Used during Artillary attack.
    /// </summary>
    public void DestroyHealth()
    {
        m_currentHealth = 0;
        // Removes one unit's worth of health and counts that unit as used. With no health left,
        // health stays at zero and nothing is counted.
        if(m_unitInfo.CurrentTotalHealth > 0)
        {
            float unitHealth = m_unitInfo.CurrentLevelObj.HealthStat + m_unitInfo.HealthBonus;
            m_unitInfo.ReduceTotalHealth(unitHealth);
            m_unitInfo.UsedInBattle += 1;
            m_currentHealth = m_unitInfo.CurrentTotalHealth;
        }
    }
}
