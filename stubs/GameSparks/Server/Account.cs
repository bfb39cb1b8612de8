// Stand-in for the game's GameSparks server: one player's account, sign-in identities and documents, in memory.
using System.Collections.Generic;

namespace GameSparks.Server
{
	class Account
	{
		public string Id;
		public string DisplayName;
		public string UserName;
		public string Password;
		public string DeviceId;
		public string FacebookId;
		public string Email;
		public string DeviceOS;
		public string PushId;

		// The documents: profile, healing data and the player JSON data (AccountDetails ScriptData).
		public Dictionary<string, object> Profile;
		public Dictionary<string, object> HealingData = new Dictionary<string, object>();
		public Dictionary<string, object> PlayerData = new Dictionary<string, object>();

		// Leaderboard entries (a null state = no entry).
		public long Power;
		public string PowerStateId;
		public long PvPWins;
		public string PvPWinsStateId;

		// The current opponent list, its refresh time, the opponents removed for good, and the battle status
		// (currentPhase, maxPhase, lastAttackTimeTick) of each listed opponent.
		public List<string> Opponents = new List<string>();
		public long RefreshTimeTicks;
		public HashSet<string> Removed = new HashSet<string>();
		public Dictionary<string, Dictionary<string, object>> Status = new Dictionary<string, Dictionary<string, object>>();
	}
}
