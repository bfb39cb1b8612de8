/// <summary>
/// How a captain is acquired: Freemium captains are recruited for cash and fight assignments;
/// PREMIUM captains are recruited and ranked up for gold.
/// </summary>
public enum eAcquireBy
{
	Freemium,
	PREMIUM
}
