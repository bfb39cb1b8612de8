/// <summary>
/// One row of the battle damage table: a unit that lost between FromPerc and ToPerc percent of its
/// health has InjuredPerc percent of its lost units injured and DiePerc percent killed.
/// </summary>
public class UnitDamageMatrix
{
	private int m_fromPerc;
	private int m_toPerc;
	private int m_injuredPerc;
	private int m_diePerc;

	public int FromPerc
	{
		get { return m_fromPerc; }
		set { m_fromPerc = value; }
	}

	public int ToPerc
	{
		get { return m_toPerc; }
		set { m_toPerc = value; }
	}

	public int InjuredPerc
	{
		get { return m_injuredPerc; }
		set { m_injuredPerc = value; }
	}

	public int DiePerc
	{
		get { return m_diePerc; }
		set { m_diePerc = value; }
	}
}
