// Stand-in for the GameSparks SDK: the GameSparks.Api.Messages namespace. The game's files import it but use none
// of its messages (the in-process server sends none), so it holds only the SDK's base message type.
namespace GameSparks.Api.Messages
{
	public abstract class GSMessage
	{
	}
}
