using UnityEngine;
using System.Collections.Generic;
using Firebase.Analytics;


/// <summary>
/// Thin wrapper over Firebase Analytics. Only the parameter-list LogEvent adds the common player
/// stats.
/// </summary>
public class CustomAnalyticsEvent 
{
    
    /// <summary>
    /// Reads several singletons, so it must only run after the level, profile, bank and energy
    /// managers exist.
    /// </summary>
    static List<Parameter> PrepareCommonAttributesList()
	{
		List<Parameter> paraemtersList = new List<Parameter>();
		paraemtersList.Add(new Parameter("PlayerLevel", PlayerLevelManager.Instance.CurrentPlayerLevel));
		paraemtersList.Add(new Parameter("CashBalance", MyProfile.Instance.CurrencyBalance.BalanceCash));
		paraemtersList.Add(new Parameter("GoldBalance", MyProfile.Instance.CurrencyBalance.BalanceGold));
		paraemtersList.Add(new Parameter("BankBalance", BankSystem.Instance.Balance));
		paraemtersList.Add(new Parameter("IncomeHr", MyProfile.Instance.StatsObj.TotalIncomePerHour));
		paraemtersList.Add(new Parameter("CashFlowHr", MyProfile.Instance.StatsObj.CashFlow));

		paraemtersList.Add(new Parameter("CurrentSupply", EnergyManager.Instance.SupplyObj.CurrentEnergyCount));
		paraemtersList.Add(new Parameter("CurrentAmmo", EnergyManager.Instance.AmmoObj.CurrentEnergyCount));

		paraemtersList.Add(new Parameter("MaxSupply", MyProfile.Instance.StatsObj.MaxSupply));
		paraemtersList.Add(new Parameter("MaxAmmo", MyProfile.Instance.StatsObj.MaxAmmo));

		// While the barrack has no current level info, BarrackCapacity is left out rather than
		// sent as zero.
		if (MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo != null)
		{
			paraemtersList.Add(new Parameter("BarrackCapacity", MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue));
		}

		paraemtersList.Add(new Parameter("CaptainsCommandingCapacity", MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity()));
		// Shield state is sent as the string Active or Inactive, not as a number.
		if (MyProfile.Instance.IsShieldActive)
		{
			paraemtersList.Add(new Parameter("ShieldStatus", "Active"));
		}
		else
		{
			paraemtersList.Add(new Parameter("ShieldStatus", "Inactive"));
		}
		return paraemtersList;
	}

	/// <param name="playerId">Unique identifier for particular user can assign</param>
	public static void SetUserId(string playerId)
	{
		FirebaseAnalytics.SetUserId(playerId);
	}

	/// <param name="name">Name can only contain letters, digits and underscores</param>
	/// <param name="property">Max length 100 characters</param>
	public static void SetUserProperty(string name, string property)
	{
		FirebaseAnalytics.SetUserProperty(name, property);
	}

	/// <param name="screenName">Name type(string) of the current screen. Assigning the same screen name will have no effect.</param>
	/// <param name="scrClass">Class type(string) that will overwrite the screen class that is the current ViewDidAppear.Typically set to the primary “Activity”, “ViewController”, etc. </param>
    public static void SetCurrentScreen(string screenName, string scrClass)
	{
		FirebaseAnalytics.SetCurrentScreen(screenName, scrClass);
	}

	/// <param name="eventName">The predefined event to log.This event name should adhere to the following format:</param>
	public static void LogEvent(string eventName)
	{
		FirebaseAnalytics.LogEvent(eventName);
	}

	/// <summary>
	/// LogEvent Overload
	/// </summary>
	/// <param name="eventName">The predefined event to log.This event name should adhere to the following format:</param>
	/// <param name="paramName">Parameter name</param>
	/// <param name="paramVal">Parameter value</param>
	public static void LogEvent(string eventName, string paramName, string paramVal)
	{
		FirebaseAnalytics.LogEvent(eventName, paramName, paramVal);
	}

	/// <summary>
	/// LogEvent Overload
	/// </summary>
	/// <param name="eventName">The predefined event to log.This event name should adhere to the following format:</param>
	/// <param name="list">List of parameters (limited to 25)</param>
	public static void LogEvent(string eventName,List<Parameter> list)
	{
		// Common stats come first and the caller's parameters are appended. With a 25-parameter
		// limit, the 13 common ones leave 12 for the caller, or 13 when BarrackCapacity is absent.
		var combinedList = PrepareCommonAttributesList();

		combinedList.AddRange(list);
		FirebaseAnalytics.LogEvent(eventName, combinedList.ToArray());
	}
}
