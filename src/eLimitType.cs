/// <summary>
/// Four limit kinds; CityLevel is 0, so an unset limit is CityLevel.
/// </summary>
public enum eLimitType
{
	CityLevel,
	Defense,
	Property,
	Unit
}
