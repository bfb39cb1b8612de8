/// <summary>
/// What a profile or a battle side stands for. SELF is the signed-in player's own profile;
/// PlayerProfile and OpponentProfile are the two sides of a battle and the tag of other players'
/// profiles.
/// </summary>
public enum eProfileObjectType
{
	SELF,
	PlayerProfile,
	OpponentProfile
}
