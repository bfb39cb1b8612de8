/*
 * Wraps the game's PvP server calls, each a LogEventRequest sent under a fixed event key with its
 * arguments as attributes. Reads (own profile, opponent profile, profile update, opponent search,
 * battle log) only send when the service is available and the player is authenticated, and report
 * through a callback. If that check fails, nothing is sent and the callback never runs. Writes
 * (power, ranks, units, captains, mercenaries, shields, battle phases, battle log) are sent
 * durable without that check and only log errors. Results land in the static playerData, in the
 * MyProfile and ShieldManager singletons, or in OpponentProfile objects built from the response
 * script data.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

public class PvPSystem
{
    /// <summary>
    /// Raw script data from the last successful GetMyProfile call. It stays at its previous value,
    /// or null, when that call fails.
    /// </summary>
    public static GSData playerData;

    /// <summary>
    /// The callback gets the error JSON on failure and an empty string on success, so callers test
    /// for empty to know playerData was refreshed.
    /// </summary>
    public static void GetMyProfile(string playerId, Action<string> callback)
    {
        if (GS.Available && GS.Authenticated)
        {
            new LogEventRequest().SetEventKey("GetPvPProfile").SetEventAttribute("playerID", playerId)
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.Log(response.Errors.JSON);
                    callback(response.Errors.JSON);
                }
                else
                {
                    playerData = response.ScriptData;
                    callback(string.Empty);
                }
            });
        }
    }

    /// <summary>
    /// Uses the same server event as GetMyProfile but parses the "profile" object into an
    /// OpponentProfile. On a server error the callback receives null.
    /// </summary>
    public static void GetProfile(string playerId, Action<OpponentProfile> callback)
    {
        OpponentProfile profile = null;
        if (GS.Available && GS.Authenticated)
        {
            new LogEventRequest().SetEventKey("GetPvPProfile").SetEventAttribute("playerID", playerId)
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.Log(response.Errors.JSON);
                    callback(profile);
                }
                else
                {
                    profile = new OpponentProfile();
                    GSData profileData = response.ScriptData.GetGSData("profile");
                    profile.LoadData(profileData);
                    // Bots are capped at a single attack phase, and this is set before
                    // LoadAdvanceData runs. FindOpponents applies the same rule.
                    if (profile.IsBot)
                    {
                        profile.MaxAttackPhase = 1;
                    }
                    profile.LoadAdvanceData(ConfigManager.propertiesData);
                    callback(profile);
                }
            });
        }
    }

    /// <summary>
    /// Applies a partial update: each stat is written only if its key is present, so absent keys
    /// leave the current local values untouched.
    /// </summary>
    public static void GetMyProfileUpdate(Action<bool> callback)
    {
        if (GS.Available && GS.Authenticated)
        {
            new LogEventRequest().SetEventKey("GetProfileUpdate")
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.Log(response.Errors.JSON);
                    callback(false);
                }
                else
                {
                    GSData profileData = response.ScriptData.GetGSData("profileUpdate");

                    //Update cash
                    if (profileData.ContainsKey("balanceCash"))
                    {
                        // GetLong returns a nullable, and .Value is read only after ContainsKey,
                        // so a present key is expected to hold a number.
                        MyProfile.Instance.CurrencyBalance.UpdateCash(profileData.GetLong("balanceCash").Value);
                    }
                    //Update stats
                    if (profileData.ContainsKey("pvpWins"))
                    {
                        MyProfile.Instance.StatsObj.PvPBattleWon = profileData.GetLong("pvpWins").Value;
                    }
                    if (profileData.ContainsKey("pvpLost"))
                    {
                        MyProfile.Instance.StatsObj.PvPBattleLost = profileData.GetLong("pvpLost").Value;
                    }
                    if (profileData.ContainsKey("unitKilled"))
                    {
                        MyProfile.Instance.StatsObj.UnitKilled = profileData.GetLong("unitKilled").Value;
                    }
                    if (profileData.ContainsKey("unitLost"))
                    {
                        MyProfile.Instance.StatsObj.UnitLost = profileData.GetLong("unitLost").Value;
                    }
                    //Update shield
                    string shieldType = "None";
                    long activeShieldTime = 0;
                    long activateTimeTicks = 0;
                    if (profileData.ContainsKey("shieldType"))
                    {
                        shieldType = profileData.GetString("shieldType");
                    }
                    if (profileData.ContainsKey("activeShieldTime"))
                    {
                        activeShieldTime = profileData.GetLong("activeShieldTime").Value;
                    }
                    if (profileData.ContainsKey("shieldActivateTicks"))
                    {
                        activateTimeTicks = profileData.GetLong("shieldActivateTicks").Value;
                    }
                    ShieldManager.Instance.LoadData(shieldType, activeShieldTime, activateTimeTicks);
                    //Update units
                    if (profileData.ContainsKey("units"))
                    {
                        // Rebuilds the unit set keyed by UnitID. Dictionary.Add throws if the
                        // server list holds two entries with the same UnitID.
                        Dictionary<string, UnitData> data = new Dictionary<string, UnitData>();
                        List<GSData> unitDataList = profileData.GetGSDataList("units");
                        foreach (GSData unitDataObj in unitDataList)
                        {
                            UnitData unitData = new UnitData(unitDataObj);
                            data.Add(unitData.UnitID, unitData);
                        }
                        MyProfile.Instance.UnitMgrObj.UpdateData(data);
                    }
                    // This runs only on the success path, so true means the local profile was
                    // updated and false means the server reported errors.
                    callback(true);
                }
            });
        }
    }

    /// <summary>
    /// Sends the player's power with the current StateId. Durable requests are kept by the SDK for
    /// resending, and failures are only logged, with nothing reported back to the caller.
    /// </summary>
    public static void UpdatePowerAndRank(string playerId, long power)
    {
        new LogEventRequest().SetEventKey("UpdatePower").SetEventAttribute("playerID", playerId)
        .SetEventAttribute("power", power).SetEventAttribute("stateId", MyProfile.Instance.StateId).SetDurable(true)
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log(response.Errors.JSON);
            }
        });
    }

    public static void UpdatePvPWinsRank(long pvpWins, int playerLevel)
    {
        new LogEventRequest().SetEventKey("UpdatePvPWinsRank").SetEventAttribute("pvpWins", pvpWins)
        .SetEventAttribute("stateId", MyProfile.Instance.StateId).SetEventAttribute("playerLevel", playerLevel).SetDurable(true)
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log(response.Errors.JSON);
            }
        });
    }

    /// <summary>
    /// Sends the full unit state as absolute values (owned, injured, health, damage time) rather
    /// than deltas.
    /// </summary>
    public static void UpdateUnit(string playerId, string unitId, int qty, int injuredQty, int health, long damageTimeTicks)
    {
        new LogEventRequest().SetEventKey("UpdateUnit").SetEventAttribute("playerID", playerId)
        .SetEventAttribute("unitId", unitId).SetEventAttribute("ownedQty", qty).SetEventAttribute("injuredQty", injuredQty)
        .SetEventAttribute("health", health).SetEventAttribute("damageTimeTicks", damageTimeTicks).SetDurable(true)
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log(response.Errors.JSON);
            }
        });
    }

    public static void UpdateUnitUpgradeTime(string unitId, long upgradeTime, int level)
    {
        new LogEventRequest().SetEventKey("UpdateUnitUpgradeTime")
        .SetEventAttribute("unitId", unitId).SetEventAttribute("upgradeTime", upgradeTime).SetEventAttribute("level", level).SetDurable(true)
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log(response.Errors.JSON);
            }
        });
    }

    public static void UpdateCaptain(string captainId, int rank)
    {
        // isOwn is always sent as 1, so this event only records a captain the player owns.
        new LogEventRequest().SetEventKey("UpdateCaptain")
        .SetEventAttribute("captainId", captainId).SetEventAttribute("isOwn", 1).SetEventAttribute("rank", rank).SetDurable(true)
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log(response.Errors.JSON);
            }
        });
    }

    public static void UpdateMercenary(string mercenaryId, long expireTime)
    {
        new LogEventRequest().SetEventKey("UpdateMercenary")
        .SetEventAttribute("mercenaryId", mercenaryId).SetEventAttribute("expireTime", expireTime).SetDurable(true)
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log(response.Errors.JSON);
            }
        });
    }

    public static void UpdateShield(string playerId, string shieldType, long activeShieldTime)
    {
        new LogEventRequest().SetEventKey("UpdateShield").SetEventAttribute("playerID", playerId)
        .SetEventAttribute("shieldType", shieldType).SetEventAttribute("activeShieldTime", activeShieldTime).SetDurable(true)
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log(response.Errors.JSON);
            }
        });
    }

    public static void DeactivateShield()
    {
        new LogEventRequest().SetEventKey("DeactivateShield").SetDurable(true)
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log(response.Errors.JSON);
            }
        });
    }

    /// <summary>
    /// Requests the opponent list. The reply carries the profiles, a separate per-opponent status
    /// list and the next allowed refresh time in ticks.
    /// </summary>
    public static void FindOpponents(int playerLevel, bool isRefresh, Action<Dictionary<string, OpponentProfile>, long> callback)
    {
        // The server attribute is numeric, so the bool is sent as 0 or 1.
        int refreshCall = 0;
        if (isRefresh)
        {
            refreshCall = 1;
        }
        // The refresh interval in seconds comes from game config and is turned into an absolute
        // UTC tick value below. For example, 300 seconds adds 300 × 10,000,000 = 3,000,000,000
        // ticks to DateTime.UtcNow.
        long timeIntervallSec = GameConfigDataManager.Instance.ConfigDataList["pvp_refresh_time"];
        string eventKey = "FindOpponent";
        // Until the tutorial is done, the first search uses the tutorial opponent event. The flag
        // written after a successful reply switches later calls back to the normal event, while a
        // failed call leaves the flag unset so the next search tries the tutorial event again.
        if (!FTUEConfigManager.Instance.IsFTUECompleted && !ServerPlayerPref.HasKey("FindFTUEOpponentCalled"))
        {
            eventKey = "FindFTUEOpponent";
        }
        Dictionary<string, OpponentProfile> profiles = new Dictionary<string, OpponentProfile>();
        if (GS.Available && GS.Authenticated)
        {
            new LogEventRequest().SetEventKey(eventKey).SetEventAttribute("playerLevel", playerLevel)
            .SetEventAttribute("timeTicks", System.DateTime.UtcNow.AddSeconds(timeIntervallSec).Ticks).SetEventAttribute("refreshCall", refreshCall)
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.Log(response.Errors.JSON);
                    // On error the callback gets an empty dictionary and a refresh time of 0,
                    // never null.
                    callback(profiles, 0);
                }
                else
                {
                    if (!FTUEConfigManager.Instance.IsFTUECompleted && !ServerPlayerPref.HasKey("FindFTUEOpponentCalled"))
                    {
                        ServerPlayerPref.SetInt("FindFTUEOpponentCalled", 1);
                    }
                    long refreshTime = response.ScriptData.GetLong("refreshTimeTicks").Value;
                    List<GSData> profileDataList = response.ScriptData.GetGSDataList("opponents");
                    List<GSData> statusDataList = response.ScriptData.GetGSDataList("opponentsStatus");
                    foreach (GSData data in profileDataList)
                    {
                        OpponentProfile profile = new OpponentProfile();
                        profile.LoadData(data);
                        if (profile.IsBot)
                        {
                            profile.MaxAttackPhase = 1;
                        }
                        // A linear scan matches each opponent to its status by opponentId and
                        // stops at the first match. Opponents with no status entry keep
                        // OpponentProfile's default phase and last attack time.
                        for (int i = 0; i < statusDataList.Count; i++)
                        {
                            if (statusDataList[i].GetString("opponentId") == profile.PlayerId)
                            {
                                profile.CurrentPhase = statusDataList[i].GetInt("currentPhase").Value;
                                if (statusDataList[i].ContainsKey("lastAttackTimeTick"))
                                {
                                    profile.LastAttackTimeTick = statusDataList[i].GetLong("lastAttackTimeTick").Value;
                                }
                                break;
                            }
                        }
                        profile.LoadAdvanceData(ConfigManager.propertiesData);
                        // Add throws if the server returns the same PlayerId twice.
                        profiles.Add(profile.PlayerId, profile);
                    }
                    callback(profiles, refreshTime);
                }
            });
        }
    }

    /// <summary>
    /// The three JSON strings are parsed into GSRequestData so they are sent as nested objects, not
    /// as strings.
    /// </summary>
    public static void UpdatePvPBattlePhase(string opponentId, int currentPhase, int maxPhase, string winnerId, string attackerUnitsJSON, string defenderUnitsJSON, string extraDataJSON)
    {
        GSRequestData attackerUnits = new GSRequestData(attackerUnitsJSON);
        GSRequestData defenderUnits = new GSRequestData(defenderUnitsJSON);
        GSRequestData extraData = new GSRequestData(extraDataJSON);
        new LogEventRequest().SetEventKey("UpdatePvPBattlePhase")
        .SetEventAttribute("opponentId", opponentId).SetEventAttribute("currentPhase", currentPhase)
        .SetEventAttribute("maxPhase", maxPhase).SetEventAttribute("winnerId", winnerId)
        .SetEventAttribute("attackerUnits", attackerUnits).SetEventAttribute("defenderUnits", defenderUnits)
        .SetEventAttribute("extraData", extraData).SetDurable(true)
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log(response.Errors.JSON);
            }
        });
    }

    public static void ResetAttackTimeTick(string opponentId)
    {
        new LogEventRequest().SetEventKey("ResetAttackTimeTick")
        .SetEventAttribute("opponentId", opponentId).SetDurable(true)
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log(response.Errors.JSON);
            }
        });
    }

    /// <summary>
    /// Fetches battle log entries based on the lastRetrieveDT value. The callback gets the whole
    /// script data on success and null on error.
    /// </summary>
    public static void GetBattleLog(long lastRetrieveDT, Action<GSData> callabck)
    {
        new LogEventRequest().SetEventKey("GetBattleLog").SetEventAttribute("lastRetrieveDT", lastRetrieveDT)
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log(response.Errors.JSON);
                callabck(null);
            }
            else
            {
                callabck(response.ScriptData);
            }
        });
    }

    public static void UpdateBattleLog(string battleLogID)
    {
        new LogEventRequest().SetEventKey("UpdateBattleLog")
        .SetEventAttribute("battleLogID", battleLogID).SetDurable(true)
        .Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log(response.Errors.JSON);
            }
        });
    }
}
