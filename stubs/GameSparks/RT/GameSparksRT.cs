// Stand-in for the GameSparks SDK: the GameSparks.RT (real-time) namespace. The game's files import it but use
// none of its types, so it holds only the SDK's entry class.
namespace GameSparks.RT
{
	public static class GameSparksRT
	{
	}
}
