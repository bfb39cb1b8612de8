/// <summary>
/// What a captain or a mercenary raises: one stat of one command (captains) or of one unit type
/// (mercenaries).
/// </summary>
public class InfluencingFactor
{
	private eStats m_influeningStat;
	private eUnitCommandType m_influencingCommandType;
	private eUnitType m_influencingUnitType;

	public InfluencingFactor(eStats stat, eUnitCommandType commandType)
	{
		m_influeningStat = stat;
		m_influencingCommandType = commandType;
	}

	public InfluencingFactor(eStats stat, eUnitType unitType)
	{
		m_influeningStat = stat;
		m_influencingUnitType = unitType;
	}

	public eStats InflueningStat
	{
		get { return m_influeningStat; }
	}

	public eUnitCommandType InfluencingCommandType
	{
		get { return m_influencingCommandType; }
	}

	public eUnitType InfluencingUnitType
	{
		get { return m_influencingUnitType; }
	}
}
