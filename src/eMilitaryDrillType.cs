/// <summary>
/// The four drills, each raising the stats of its command. The names are part of text ids
/// ("custom_increase_army_stats_txt", "army_drill_name_txt", ...) and of the config's drill_type.
/// </summary>
public enum eMilitaryDrillType
{
	army,
	navy,
	airforce,
	defense
}
