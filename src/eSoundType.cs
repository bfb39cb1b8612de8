/// <summary>
/// Fourteen sound kinds, Click (0) to BankScrActive (13); Click is the default.
/// </summary>
public enum eSoundType
{
	Click,
	BackOrClose,
	AttackBtn,
	AttackSfx,
	LevelUp,
	FacilityConstructAndUpgrade,
	PvPVictory,
	PvPDefeat,
	UnitScrActive,
	CaptainScrActive,
	MercScrActive,
	MilitaryDrillScrActive,
	HospitalScrActive,
	BankScrActive
}
