/// <summary>
/// A unit's speed class: the names that the units config and the battle config's speed table use.
/// </summary>
public enum eUnitSpeed
{
	Slow,
	Normal,
	Fast
}
