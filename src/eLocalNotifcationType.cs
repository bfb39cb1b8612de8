/// <summary>
/// Starts at 1: a local notification's id is the value times (multiplier + 1), so a value of 0
/// would give every notification of that type the id 0.
/// </summary>
public enum eLocalNotifcationType
{
	SupplyFull = 1,
	AmmoFull,
	UnitsHealed,
	AssignmentFailed,
	AssignmentAboutToExpire,
	FacilityConstructCompleted,
	FacilityUpgradeCompleted,
	MercAboutToExpire,
	MercExpired,
	ShieldExpired,
	UnitUpgradeCompleted,
	InactiveWithoutFTUECompleted,
	InacticeAfterFTUE
}
