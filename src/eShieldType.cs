/// <summary>
/// None is the profile's "no shield" value; Custom is the shield a lost defence grants.
/// </summary>
public enum eShieldType
{
	None,
	EightHrs,
	OneDay,
	ThreeDays,
	SevenDays,
	Custom
}
