/// <summary>
/// Twelve kinds; UnitUpgradeCompleted is 3 here but 11 in eLocalNotifcationType.
/// </summary>
public enum eNotificationType
{
	MissionUnlocked,
	SubMissionUnlocked,
	UnitUnlocked,
	UnitUpgradeCompleted,
	SpOpsUnlocked,
	AssignmentUnlocked,
	CaptainUnlocked,
	MercenaryUnlocked,
	Attack,
	HonorAchieved,
	ShieldActivated,
	DailyRewardAvailable
}
