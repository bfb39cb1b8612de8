/// <summary>
/// Two currencies, Cash and Gold; Cash is 0, so an unset value is Cash.
/// </summary>
public enum eCurrencyType
{
	Cash,
	Gold
}
