/// <summary>
/// Three tags; None is 0, so an unset tag is None.
/// </summary>
public enum eValueTag
{
	None,
	BestSelling,
	BestValue
}
