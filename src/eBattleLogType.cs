/// <summary>
/// The player's side in a battle: the one who attacked or the one who defended.
/// </summary>
public enum eBattleLogType
{
	Attacker,
	Defender
}
