using System.Collections.Generic;

/// <summary>
/// One side's units of one type in a battle, fighting as one: made of a BattleUnitInfo per unit.
/// Damage taken is shared among the standing units by their health.
/// </summary>
public class UnitGroup
{
	private eProfileObjectType m_objectType;
	private eUnitType m_unitGroupType;
	private List<BattleUnitInfo> m_unitList = new List<BattleUnitInfo>();
	private float m_totalHealth;

	public UnitGroup(eProfileObjectType objType, eUnitType unitType, List<UnitInfo> unitList, Dictionary<eUnitSpeed, int> unitSpeedValueList)
	{
		m_objectType = objType;
		m_unitGroupType = unitType;
		foreach (UnitInfo unitInfo in unitList)
		{
			BattleUnitInfo battleUnit = new BattleUnitInfo(objType, unitInfo, unitSpeedValueList);
			m_unitList.Add(battleUnit);
			m_totalHealth += battleUnit.TotalHealth;
		}
	}

	public eProfileObjectType ObjectType { get { return m_objectType; } }
	public eUnitType UnitGroupType { get { return m_unitGroupType; } }
	public float TotalHealth { get { return m_totalHealth; } }

	public float CurrentHealth
	{
		get
		{
			float sum = 0;
			foreach (BattleUnitInfo unit in m_unitList)
			{
				sum += unit.CurrentHealth;
			}
			return sum;
		}
	}

	/// <summary>
	/// The average of the units' speeds.
	/// </summary>
	public float CurrentSpeed
	{
		get
		{
			float sum = 0;
			foreach (BattleUnitInfo unit in m_unitList)
			{
				sum += unit.CurrentSpeed;
			}
			return sum / m_unitList.Count;
		}
	}

	/// <summary>
	/// The damage of the units still standing.
	/// </summary>
	public float TotalDamage
	{
		get
		{
			float sum = 0;
			foreach (BattleUnitInfo unit in m_unitList)
			{
				if (unit.CurrentHealth > 0)
					sum += unit.TotalDamage;
			}
			return sum;
		}
	}

	public void IncreaseCurrentSpeed()
	{
		foreach (BattleUnitInfo unit in m_unitList)
		{
			unit.IncreaseCurrentSpeed();
		}
	}

	public void ResetCurrentSpeed()
	{
		foreach (BattleUnitInfo unit in m_unitList)
		{
			unit.ResetCurrentSpeed();
		}
	}

	public void ReduceHealth(float totalDamage)
	{
		float currentHealth = CurrentHealth;
		foreach (BattleUnitInfo unit in m_unitList)
		{
			if (unit.CurrentHealth > 0)
				unit.ReduceHealth(totalDamage * unit.CurrentHealth / currentHealth);
		}
	}

	/// <summary>
	/// Each standing unit type uses up one unit (an artillery attack).
	/// </summary>
	public void DestroyHealth()
	{
		foreach (BattleUnitInfo unit in m_unitList)
		{
			unit.DestroyHealth();
		}
	}
}
