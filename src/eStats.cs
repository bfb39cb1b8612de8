/// <summary>
/// Three stats: Attack 0, Defense 1, Health 2; Attack is the default.
/// </summary>
public enum eStats
{
	Attack,
	Defense,
	Health
}
