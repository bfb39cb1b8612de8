/// <summary>
/// The command group a unit belongs to: one group of the "Units" config each.
/// </summary>
public enum eUnitCommandType
{
	Army,
	Navy,
	Airforce,
	Missiles,
	Defense
}
