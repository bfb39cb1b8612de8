/// <summary>
/// Ten item kinds: Supplies is 0, the default, and four are shields.
/// </summary>
public enum eInventoryItemType
{
	Supplies,
	Ammo,
	BronzeShield,
	SilverShield,
	GoldShield,
	PlatinumShield,
	Cash,
	Gold,
	XP,
	SkillPoints
}
