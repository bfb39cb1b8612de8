using GameSparks.Core;

/// <summary>
/// How one stat counts towards a profile's power: stat × StatEqualizer × StatWeightage.
/// </summary>
public class PowerCalculationInfo
{
	private float m_statEqualizer;
	private float m_statWeightage;

	public PowerCalculationInfo(GSData data)
	{
		m_statEqualizer = (float)data.GetFloat("stat_equalizer");
		m_statWeightage = (float)data.GetFloat("stat_weightage");
	}

	public float StatEqualizer {
		get {
			return m_statEqualizer;
		}
	}

	public float StatWeightage {
		get {
			return m_statWeightage;
		}
	}
}
