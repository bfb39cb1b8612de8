/// <summary>
/// The only member is income, value 0, which is also the default.
/// </summary>
public enum ePowerCalculationStat
{
	income
}
