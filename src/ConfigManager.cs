/*
 * Fetches one numbered game-config property set from the GameSparks server and hands its named
 * sections to the game's singleton managers. LoadGameConfig maps a number from 1 to 7 to a short
 * code, sends a single GetPropertySetRequest, and the response handler either reports the error
 * JSON or loads the data and then reports an empty string. Steps share the static propertiesData:
 * step 4 assigns it, steps 5 and 6 add sections to it, and step 6 reads it back, so step 4 must
 * succeed before 5 and 6 run.
 */
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using UnityEngine;
using GameSparks.Core;
using System;
///---------------------Script for loading config data-------------
///<summary> 1.Script for loading  config data
///</summary>
///-----------------------------------------------------------------
public class ConfigManager
{
    /// <summary>
    /// Null until step 4 succeeds. After steps 4, 5 and 6 it holds the step 4 set plus "Captains"
    /// and "Units", and step 6 passes this combined data to the profile.
    /// </summary>
    public static GSData propertiesData;
    public ConfigManager()
    {


    }
    /// <summary>
    /// Returns before any data arrives, because the request is asynchronous. The caller learns the
    /// outcome only through callback: an empty string means success, and any other text is the
    /// server's error JSON.
    /// </summary>
    public static void LoadGameConfig(int configNumber, Action<string> callback)
    {
        // There is no default case. A number outside 1 to 7 sends nothing and never invokes
        // callback, so a caller waiting on it would wait forever.
        switch (configNumber)
        {
            case 1:
                new GetPropertySetRequest().SetPropertySetShortCode("GLOBAL_C1").Send((response) =>
                {
                    // On error nothing is loaded, and managers keep whatever they held before.
                    if (response.HasErrors)
                    {
                        Debug.Log(response.Errors.JSON);
                        callback(response.Errors.JSON);
                    }
                    else
                    {

                        Debug.Log("LoadGameConfig data size C1 " + response.JSONString.Length);
                        LangaugesTextManager.Instance.LoadData(response.PropertySet.GetGSData("Languages"));
                        GameConfigDataManager.Instance.LoadData(response.PropertySet.GetGSData("GeneralGameConfig"));
                        PowerCalculationMatrix.Instance.LoadData(response.PropertySet.GetGSData("PowerCalculationMatrix"));
                        // These Init calls run only after the language, general config and power
                        // matrix sections above have been loaded. PlayerLevelManager is
                        // initialised before its level data is loaded.
                        FTUEConfigManager.Instance.Init();
                        BankSystem.Instance.Init();
                        PlayerLevelManager.Instance.Init();
                        PlayerLevelManager.Instance.LoadLevelData(response.PropertySet.GetGSData("PlayerLevelData"));

                        callback(string.Empty);
                    }
                });
                break;
            case 2:
                new GetPropertySetRequest().SetPropertySetShortCode("GLOBAL_C2").Send((response) =>
                {
                    if (response.HasErrors)
                    {
                        Debug.Log(response.Errors.JSON);
                        callback(response.Errors.JSON);
                    }
                    else
                    {
                        Debug.Log("LoadGameConfig data size C2 " + response.JSONString.Length);
                        MissionSystemManager.Instance.LoadData(response.PropertySet.GetGSData("Missions"));

                        callback(string.Empty);
                    }
                });
                break;
            case 3:
                new GetPropertySetRequest().SetPropertySetShortCode("GLOBAL_C3").Send((response) =>
                {
                    if (response.HasErrors)
                    {
                        Debug.Log(response.Errors.JSON);
                        callback(response.Errors.JSON);
                    }
                    else
                    {
                        Debug.Log("LoadGameConfig data size C3 " + response.JSONString.Length);
                        SpOpsManager.Instance.LoadData(response.PropertySet.GetGSData("SpOps"));

                        callback(string.Empty);
                    }
                });
                break;

            case 4:
                new GetPropertySetRequest().SetPropertySetShortCode("GLOBAL_C4").Send((response) =>
                {
                    if (response.HasErrors)
                    {
                        Debug.Log(response.Errors.JSON);
                        callback(response.Errors.JSON);
                    }
                    else
                    {
                        Debug.Log("LoadGameConfig data size C4 " + response.JSONString.Length);
                        // Replaces the whole shared set. Rerunning step 4 therefore drops any
                        // "Captains" or "Units" added earlier by steps 5 and 6.
                        propertiesData = response.PropertySet;

                        callback(string.Empty);
                    }
                });
                break;

            case 5:
                new GetPropertySetRequest().SetPropertySetShortCode("GLOBAL_C5").Send((response) =>
                {
                    if (response.HasErrors)
                    {
                        Debug.Log(response.Errors.JSON);
                        callback(response.Errors.JSON);
                    }
                    else
                    {
                        Debug.Log("LoadGameConfig data size C5 " + response.JSONString.Length);
                        // Throws if step 4 has not yet set propertiesData. Running step 5 twice
                        // without a fresh step 4 would add the "Captains" key a second time.
                        propertiesData.BaseData.Add("Captains", response.PropertySet.GetGSData("Captains"));

                        callback(string.Empty);
                    }
                });
                break;

            case 6:
                new GetPropertySetRequest().SetPropertySetShortCode("GLOBAL_C6").Send((response) =>
                {
                    if (response.HasErrors)
                    {
                        Debug.Log(response.Errors.JSON);
                        callback(response.Errors.JSON);
                    }
                    else
                    {
                        Debug.Log("LoadGameConfig data size C6 " + response.JSONString.Length);
                        // Like step 5, this needs propertiesData from step 4.
                        propertiesData.BaseData.Add("Units", response.PropertySet.GetGSData("Units"));
                        // Reads PvPSystem.playerData, so player data must be loaded before this
                        // step. Its "profile" section is not part of this property set.
                        var profileData = PvPSystem.playerData.GetGSData("profile");
                        MyProfile.Instance.LoadData(profileData);

                        if (profileData.ContainsKey("newNotifications"))
                        {
                            // The server stores the flag as an integer. For example, 0 becomes
                            // false and 1 or 2 becomes true.
                            MyProfile.Instance.NewNotifications = Convert.ToBoolean(profileData.GetInt("newNotifications"));
                        }
                        // Gets the combined set built by steps 4 to 6, so both the "Captains" and
                        // "Units" sections are present by this point.
                        MyProfile.Instance.LoadAdvanceData(propertiesData);
                        EnergyManager.Instance.Init();

                        // Reads back the "Units" section that was just added above, rather than
                        // taking it from the response directly.
                        UnitAdvantageList.Instance.LoadData(propertiesData.GetGSData("Units"));
                        callback(string.Empty);
                    }
                });
                break;

            case 7:
                new GetPropertySetRequest().SetPropertySetShortCode("GLOBAL_C7").Send((response) =>
                {
                    if (response.HasErrors)
                    {
                        Debug.Log(response.Errors.JSON);
                        callback(response.Errors.JSON);
                    }
                    else
                    {
                        Debug.Log("LoadGameConfig data size C7 " + response.JSONString.Length);
                        // Healing data comes from the player data, not from this property set.
                        MyProfile.Instance.PropertiesMgrObj.HospitalObj.LoadData(PvPSystem.playerData.GetGSData("healing_data"));
                        ShopManager.Instance.LoadData(response.PropertySet.GetGSData("ShopConfig"));
                        BattleLogic.LoadBattleLogicData(response.PropertySet.GetGSData("BattleLogicConfig"));
                        FTUEConfigManager.Instance.LoadData(response.PropertySet.GetGSData("FTUEConfig"));

                        // Clears cached opponent profiles only if the list exists. The null check
                        // avoids an exception when no opponents have been loaded yet.
                        if (PvPOpponentsManager.Instance.OpponentProfileList != null)
                        {
                            PvPOpponentsManager.Instance.OpponentProfileList.Clear();
                        }

                        BattleLogManager.Instance.Init();
                        // The same "InventoryDailyRewardData" section feeds both the inventory and
                        // the daily reward system. DailyRewardSystem is initialised before its
                        // data is loaded.
                        InventorySystem.Instance.LoadData(response.PropertySet.GetGSData("InventoryDailyRewardData"));
                        DailyRewardSystem.Instance.Init();
                        DailyRewardSystem.Instance.LoadData(response.PropertySet.GetGSData("InventoryDailyRewardData"));
                        callback(string.Empty);
                    }
                });
                break;
        }

    }

}
