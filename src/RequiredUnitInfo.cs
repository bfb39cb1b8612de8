using GameSparks.Core;

/// <summary>
/// A unit that a task or an operation needs: at least RequiredQty owned at RequiredLevel or above.
/// </summary>
public class RequiredUnitInfo
{
	private string m_unitID;
	private int m_requiredLevel;
	private int m_requiredQty;

	public RequiredUnitInfo(GSData data)
	{
		m_unitID = data.GetString("unit_id");
		m_requiredLevel = (int)data.GetInt("required_level");
		m_requiredQty = (int)data.GetInt("required_qty");
	}

	public string UnitID
	{
		get { return m_unitID; }
	}

	public int RequiredLevel
	{
		get { return m_requiredLevel; }
	}

	public int RequiredQty
	{
		get { return m_requiredQty; }
	}
}
