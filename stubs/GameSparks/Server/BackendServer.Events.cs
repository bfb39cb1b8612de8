// Stand-in for the game's GameSparks server: the LogEventRequest events, by event key. Each reads or stores the named
// fields of the player's documents; the lists (opponents, battle logs, notifications, leaderboards) are built from
// the stored players, their battles and the bots. No game rule lives here.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Server
{
	public static partial class BackendServer
	{
		const int OPPONENT_COUNT = 5;
		static readonly string[] REQUEST_KEYS = { "@class", "eventKey", "durable" };
		static readonly string[] PROFILE_UPDATE_KEYS = { "balanceCash", "pvpWins", "pvpLost", "unitKilled", "unitLost", "shieldType", "activeShieldTime", "shieldActivateTicks", "units" };

		// Every UpdatePvPBattlePhase: its attributes plus id, attackerId, defenderId, battleTimeTick, isRevengeDone.
		static List<Dictionary<string, object>> s_battleLogs = new List<Dictionary<string, object>>();

		static readonly Dictionary<string, Func<GSData, Account, Dictionary<string, object>>> s_events = new Dictionary<string, Func<GSData, Account, Dictionary<string, object>>> {
			{ "SaveEmailPassword", SaveEmailPassword },
			{ "SaveFBEmail", SaveFBEmail },
			{ "GetPvPProfile", GetPvPProfile },
			{ "GetProfileUpdate", GetProfileUpdate },
			{ "UpdatePower", UpdatePower },
			{ "UpdatePvPWinsRank", UpdatePvPWinsRank },
			{ "UpdateUnit", UpdateUnit },
			{ "UpdateUnitUpgradeTime", UpdateUnitUpgradeTime },
			{ "UpdateCaptain", UpdateCaptain },
			{ "UpdateMercenary", UpdateMercenary },
			{ "UpdateShield", UpdateShield },
			{ "DeactivateShield", DeactivateShield },
			{ "FindOpponent", (request, me) => Opponents(request, me, false) },
			{ "FindFTUEOpponent", (request, me) => Opponents(request, me, true) },
			{ "RemoveOpponentFromOpponentList", RemoveOpponentFromOpponentList },
			{ "UpdatePvPBattlePhase", UpdatePvPBattlePhase },
			{ "ResetAttackTimeTick", ResetAttackTimeTick },
			{ "GetBattleLog", GetBattleLog },
			{ "UpdateBattleLog", UpdateBattleLog },
			{ "GetNotifications", GetNotifications },
			{ "GetLeaderboard", GetLeaderboard },
			{ "UpdatePlayerJSONData", UpdatePlayerJSONData },
			{ "RemovePlayerData", RemovePlayerData },
			{ "UpdateProfileData", UpdateProfileData },
			{ "UpdateFacilityProperty", UpdateFacilityProperty },
			{ "UpdateIncomeProperty", UpdateIncomeProperty },
			{ "UpdateHealingData", UpdateHealingData },
			{ "GoogleIAPValidation", GoogleIAPValidation },
		};

		// Gives the signed-in account e-mail login and the player name given.
		static Dictionary<string, object> SaveEmailPassword(GSData request, Account me)
		{
			string email = request.GetString("email");
			Account owner = FindUser(email);
			if (owner != null && owner != me)
				throw new ServerError("ERROR", "This email is already registered.");
			me.UserName = email;
			me.Password = request.GetString("password");
			me.DisplayName = request.GetString("name");
			me.Profile["playerName"] = me.DisplayName;
			me.Profile["authType"] = "EmailPassword";
			return null;
		}

		static Dictionary<string, object> SaveFBEmail(GSData request, Account me)
		{
			me.Email = request.GetString("email");
			me.PlayerData["email"] = me.Email;
			return null;
		}

		static Dictionary<string, object> GetPvPProfile(GSData request, Account me)
		{
			string id = request.GetString("playerID");
			if (id == me.Id)
				return Map("profile", Shielded(me.Profile), "healing_data", me.HealingData);
			return Map("profile", Shielded(ProfileOf(id)));
		}

		static Dictionary<string, object> GetProfileUpdate(GSData request, Account me)
		{
			Shielded(me.Profile);
			Dictionary<string, object> update = new Dictionary<string, object>();
			foreach (string key in PROFILE_UPDATE_KEYS)
				if (me.Profile.ContainsKey(key))
					update[key] = me.Profile[key];
			return Map("profileUpdate", update);
		}

		// Bots are not ranked. The state sent is always the sender's (PvPSystem.UpdatePowerAndRank), so it is kept
		// for the sender's own entry only.
		static Dictionary<string, object> UpdatePower(GSData request, Account me)
		{
			Account player = s_accounts.Find(x => x.Id == request.GetString("playerID"));
			if (player == null)
				return null;
			player.Power = request.GetLong("power").Value;
			if (player == me)
				player.PowerStateId = request.GetString("stateId");
			return null;
		}

		static Dictionary<string, object> UpdatePvPWinsRank(GSData request, Account me)
		{
			me.PvPWins = request.GetLong("pvpWins").Value;
			me.PvPWinsStateId = request.GetString("stateId");
			return null;
		}

		static Dictionary<string, object> UpdateUnit(GSData request, Account me)
		{
			Copy(request, Entry(ListOf(ProfileOf(request.GetString("playerID")), "units"), "unitId", request.GetString("unitId"), "ownedQty", 0L), "ownedQty", "injuredQty", "health", "damageTimeTicks");
			return null;
		}

		static Dictionary<string, object> UpdateUnitUpgradeTime(GSData request, Account me)
		{
			Copy(request, Entry(ListOf(me.Profile, "units"), "unitId", request.GetString("unitId"), "ownedQty", 0L), "upgradeTime", "level");
			return null;
		}

		// The event sends no "isOwn", which a captain entry needs: a captain added this way is owned.
		static Dictionary<string, object> UpdateCaptain(GSData request, Account me)
		{
			Copy(request, Entry(ListOf(me.Profile, "captains"), "captainId", request.GetString("captainId"), "isOwn", true), "isOwn", "rank");
			return null;
		}

		// The profile's "mercenaries" is a list of ids: a positive expire time puts the id in it (the time kept in
		// "mercenaryExpireTimes"), any other takes it out.
		static Dictionary<string, object> UpdateMercenary(GSData request, Account me)
		{
			string id = request.GetString("mercenaryId");
			List<object> hired = ListOf(me.Profile, "mercenaries");
			Dictionary<string, object> expireTimes = Part<Dictionary<string, object>>(me.Profile, "mercenaryExpireTimes");
			hired.Remove(id);
			expireTimes.Remove(id);
			if (request.GetLong("expireTime") > 0)
			{
				hired.Add(id);
				expireTimes[id] = request.GetLong("expireTime").Value;
			}
			return null;
		}

		static Dictionary<string, object> UpdateShield(GSData request, Account me)
		{
			SetShield(ProfileOf(request.GetString("playerID")), request.GetString("shieldType"), request.GetLong("activeShieldTime") ?? 0);
			return null;
		}

		static Dictionary<string, object> DeactivateShield(GSData request, Account me)
		{
			SetShield(me.Profile, "None", 0);
			return null;
		}

		// The opponent list is kept until its refresh time (timeTicks of the call that made it) or a refresh call,
		// then made again: the other players (not during the FTUE) and the bots, nearest in level first, minus those
		// removed. Opponents beaten in every phase drop out of the kept list.
		static Dictionary<string, object> Opponents(GSData request, Account me, bool ftue)
		{
			if (request.GetInt("refreshCall") == 1 || DateTime.UtcNow.Ticks >= me.RefreshTimeTicks)
			{
				int level = request.GetInt("playerLevel") ?? 1;
				IEnumerable<Dictionary<string, object>> pool = ftue ? s_bots : s_accounts.Where(x => x != me).Select(x => x.Profile).Concat(s_bots);
				me.Opponents = pool.Where(p => !me.Removed.Contains(IdOf(p)))
					.OrderBy(p => Math.Abs((new GSData(p).GetInt("playerLevel") ?? 1) - level))
					.Take(OPPONENT_COUNT).Select(IdOf).ToList();
				me.RefreshTimeTicks = request.GetLong("timeTicks").Value;
				me.Status.Clear();
			}
			List<object> opponents = new List<object>();
			List<object> status = new List<object>();
			foreach (string id in me.Opponents)
			{
				Dictionary<string, object> phase;
				bool attacked = me.Status.TryGetValue(id, out phase);
				if (attacked && new GSData(phase).GetInt("currentPhase") > new GSData(phase).GetInt("maxPhase"))
					continue;
				opponents.Add(Shielded(ProfileOf(id)));
				if (attacked)
					status.Add(phase);
			}
			return Map("refreshTimeTicks", me.RefreshTimeTicks, "opponents", opponents, "opponentsStatus", status);
		}

		static Dictionary<string, object> RemoveOpponentFromOpponentList(GSData request, Account me)
		{
			me.Removed.Add(request.GetString("opponentId"));
			me.Opponents.Remove(request.GetString("opponentId"));
			return null;
		}

		// Stores the battle as a log entry, the phase reached against a listed opponent (phase 0 is a revenge, not a
		// list attack) and, for a player defender, a new notification and the loss of the looted cash.
		static Dictionary<string, object> UpdatePvPBattlePhase(GSData request, Account me)
		{
			string opponentId = request.GetString("opponentId");
			Dictionary<string, object> log = new Dictionary<string, object>(request.BaseData);
			foreach (string key in REQUEST_KEYS)
				log.Remove(key);
			log["id"] = NewId();
			log["attackerId"] = me.Id;
			log["defenderId"] = opponentId;
			log["battleTimeTick"] = Tick();
			log["isRevengeDone"] = false;
			s_battleLogs.Add(log);
			if (request.GetInt("currentPhase") != 0)
				me.Status[opponentId] = Map("opponentId", opponentId, "currentPhase", log["currentPhase"], "maxPhase", log["maxPhase"], "lastAttackTimeTick", log["battleTimeTick"]);
			Account defender = s_accounts.Find(x => x.Id == opponentId);
			if (defender != null)
			{
				defender.Profile["newNotifications"] = 1L;
				// The cash the attacker looted (extraData "cashLooted") leaves the defender's balance.
				defender.Profile["balanceCash"] = (new GSData(defender.Profile).GetLong("balanceCash") ?? 0) - (request.GetGSData("extraData").GetLong("cashLooted") ?? 0);
			}
			return null;
		}

		static Dictionary<string, object> ResetAttackTimeTick(GSData request, Account me)
		{
			Dictionary<string, object> phase;
			if (me.Status.TryGetValue(request.GetString("opponentId"), out phase))
				phase["lastAttackTimeTick"] = 0L;
			return null;
		}

		static Dictionary<string, object> GetBattleLog(GSData request, Account me)
		{
			long since = request.GetLong("lastRetrieveDT") ?? 0;
			List<object> logs = new List<object>();
			foreach (Dictionary<string, object> log in s_battleLogs.Where(l => ((string)l["attackerId"] == me.Id || (string)l["defenderId"] == me.Id) && (long)l["battleTimeTick"] > since))
			{
				Dictionary<string, object> entry = new Dictionary<string, object>(log);
				entry["attackerProfile"] = ProfileOf((string)log["attackerId"]);
				entry["defenderProfile"] = ProfileOf((string)log["defenderId"]);
				logs.Add(entry);
			}
			return Map("battleLogs", logs, "lastRetrieveDT", Tick());
		}

		static Dictionary<string, object> UpdateBattleLog(GSData request, Account me)
		{
			Dictionary<string, object> log = s_battleLogs.Find(l => (string)l["id"] == request.GetString("battleLogID"));
			if (log != null)
				log["isRevengeDone"] = true;
			return null;
		}

		// One "Attack" notification for each battle the player defended since lastRetrieveDT.
		static Dictionary<string, object> GetNotifications(GSData request, Account me)
		{
			long since = request.GetLong("lastRetrieveDT") ?? 0;
			List<object> notifications = new List<object>();
			foreach (Dictionary<string, object> log in s_battleLogs.Where(l => (string)l["defenderId"] == me.Id && (long)l["battleTimeTick"] > since))
			{
				string attackerId = (string)log["attackerId"];
				notifications.Add(Map("ID", log["id"], "NotificationType", "Attack", "TimeTick", log["battleTimeTick"], "IsReaded", false,
					"Data", Map("opponentName", new GSData(ProfileOf(attackerId)).GetString("playerName"), "result", log.GetValueOrDefault("winnerId") as string == attackerId ? "LOST" : "WON")));
			}
			me.Profile["newNotifications"] = 0L;
			return Map("notifications", notifications, "lastRetrieveDT", Tick());
		}

		// "PowerRanking.stateId.X" or "PvPWinsRanking.stateId.X": the players with an entry for state X, highest first.
		static Dictionary<string, object> GetLeaderboard(GSData request, Account me)
		{
			string board = request.GetString("leaderboard");
			bool power = board.StartsWith("PowerRanking.");
			string state = board.Substring(board.IndexOf(".stateId.") + ".stateId.".Length);
			List<Dictionary<string, object>> rankings = s_accounts.Where(x => (power ? x.PowerStateId : x.PvPWinsStateId) == state)
				.OrderByDescending(x => power ? x.Power : x.PvPWins).Select(x => RankRow(x, power)).ToList();
			for (int i = 0; i < rankings.Count; i++)
				rankings[i]["rank"] = i + 1;
			Dictionary<string, object> self = rankings.Find(row => (string)row["userId"] == me.Id) ?? RankRow(me, power);
			return Map("selfRank", self, "rankings", rankings);
		}

		static Dictionary<string, object> RankRow(Account player, bool power)
		{
			GSData profile = new GSData(player.Profile);
			return Map("userId", player.Id, "userName", profile.GetString("playerName"), "playerLevel", profile.GetInt("playerLevel") ?? 1,
				power ? "power" : "pvpWins", power ? player.Power : player.PvPWins);
		}

		static Dictionary<string, object> UpdatePlayerJSONData(GSData request, Account me)
		{
			foreach (KeyValuePair<string, object> pair in request.GetGSData("jsonData").BaseData)
				me.PlayerData[pair.Key] = pair.Value;
			return null;
		}

		static Dictionary<string, object> RemovePlayerData(GSData request, Account me)
		{
			me.PlayerData.Remove(request.GetString("dataKey"));
			return null;
		}

		static Dictionary<string, object> UpdateProfileData(GSData request, Account me)
		{
			me.Profile[request.GetString("key")] = request.BaseData["value"];
			return null;
		}

		static Dictionary<string, object> UpdateFacilityProperty(GSData request, Account me)
		{
			Copy(request, Entry(ListOf(Part<Dictionary<string, object>>(me.Profile, "base"), "facilityPropeties"), "propertyId", request.GetString("propertyId")), "currentLevel");
			return null;
		}

		static Dictionary<string, object> UpdateIncomeProperty(GSData request, Account me)
		{
			Copy(request, Entry(ListOf(Part<Dictionary<string, object>>(me.Profile, "base"), "incomePropeties"), "propertyId", request.GetString("propertyId")), "ownedQty");
			return null;
		}

		static Dictionary<string, object> UpdateHealingData(GSData request, Account me)
		{
			me.HealingData = (Dictionary<string, object>)request.BaseData["healingData"];
			return null;
		}

		// "0" when the signature is given and the purchase json parses, else "1".
		static Dictionary<string, object> GoogleIAPValidation(GSData a, Account me)
		{
			string json = a.GetString("json");
			bool valid = !string.IsNullOrEmpty(a.GetString("signature")) && json != null;
			try
			{
				if (valid)
					GSJson.From(json);
			}
			catch (System.Text.Json.JsonException)
			{
				valid = false;
			}
			return Map("result", valid ? "0" : "1");
		}

		// A player's or a bot's profile document by id.
		static Dictionary<string, object> ProfileOf(string id)
		{
			Account player = s_accounts.Find(x => x.Id == id);
			Dictionary<string, object> profile = player != null ? player.Profile : s_bots.Find(bot => IdOf(bot) == id);
			if (profile == null)
				throw new ServerError("ERROR", "No player " + id);
			return profile;
		}

		// "_id" is a string or {"$oid": string}.
		static string IdOf(Dictionary<string, object> profile)
		{
			GSData data = new GSData(profile);
			return data.GetString("_id") ?? data.GetGSData("_id").GetString("$oid");
		}

		// Keeps "shieldActive" in step with the shield's time: a shield whose time has run out is gone.
		static Dictionary<string, object> Shielded(Dictionary<string, object> profile)
		{
			GSData data = new GSData(profile);
			if (data.ContainsKey("shieldActive") && data.GetLong("shieldActivateTicks") + data.GetLong("activeShieldTime") * TimeSpan.TicksPerSecond <= DateTime.UtcNow.Ticks)
				SetShield(profile, "None", 0);
			return profile;
		}

		static void SetShield(Dictionary<string, object> profile, string type, long seconds)
		{
			profile["shieldType"] = type;
			profile["activeShieldTime"] = seconds;
			profile["shieldActivateTicks"] = seconds > 0 ? Tick() : 0L;
			if (seconds > 0)
				profile["shieldActive"] = true;
			else
				profile.Remove("shieldActive");
		}

		// The item of a document list whose idKey is id, added with the given defaults when missing.
		static Dictionary<string, object> Entry(List<object> list, string idKey, string id, params object[] defaults)
		{
			Dictionary<string, object> item = (Dictionary<string, object>)list.Find(x => new GSData((Dictionary<string, object>)x).GetString(idKey) == id);
			if (item == null)
			{
				item = Map(defaults);
				item[idKey] = id;
				list.Add(item);
			}
			return item;
		}

		static List<object> ListOf(Dictionary<string, object> document, string key)
		{
			return Part<List<object>>(document, key);
		}

		// The document's part under key, added empty when missing.
		static T Part<T>(Dictionary<string, object> document, string key) where T : class, new()
		{
			object part;
			if (!document.TryGetValue(key, out part) || part == null)
				document[key] = part = new T();
			return (T)part;
		}

		static void Copy(GSData from, Dictionary<string, object> to, params string[] keys)
		{
			foreach (string key in keys)
				if (from.ContainsKey(key))
					to[key] = from.BaseData[key];
		}
	}
}
