/// <summary>
/// The honors. The names are the honor ids of the config and of notifications (Enum.Parse);
/// none stands for no honor.
/// </summary>
public enum eHonorIDs
{
	none,
	accertion,
	fighter,
	integrity,
	looter,
	powerful,
	valuable
}
