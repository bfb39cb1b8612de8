using GameSparks.Core;

/// <summary>
/// The intelligence centre: its level's influencing value is how many intelligence features are
/// open (OpponentProfile.eIntelligenceFeatures values up to it); none before it is built.
/// </summary>
public class IntelligenceCenterPropertyInfo : FacilityPropertyInfo
{
	public IntelligenceCenterPropertyInfo(eProfileObjectType objType, GSData data, int currentLevel) : base(objType, data, currentLevel)
	{
	}

	public long MaxUnlockFeatures
	{
		get
		{
			if (m_currentLevel > 0)
				return CurrentLevelInfo.InfluecingValue;
			return 0;
		}
	}
}
