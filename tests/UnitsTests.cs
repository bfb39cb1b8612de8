/*
 * Each test drives a game host with text commands such as "tap" and "wait", then checks both the
 * returned screen text and the shared profile state in MyProfile.Instance. The helpers start every
 * test from the same veteran profile and read the live unit list and currency balance, so
 * assertions see what the taps changed. A deploy popup's count, the gates it passes and the
 * upgrade timers are all exercised through these taps. Where persistence matters, a test signs in
 * again as a guest and checks that the backend kept the change.
 */
using System.Linq;
using Assets.SimpleAndroidNotifications;
using Xunit;
using static Play;

// The units area's jobs, run the way a player runs them: the units screen, training,
// disbanding and upgrading units, missiles, and the defenses of the properties screen. The numbers
// are data/'s: a veteran has 30000 cash and 99 gold, 400 income an hour against 145 upkeep, the
// barrack at level 2 (population 100, 25 used) and the headquarters at level 1 (5 defenses); it owns
// 10 infantry (4 more injured), 2 tanks, 5 rockets and 2 bunkers.
public class UnitsTests
{
	// A veteran whose cash flow is not collected while the test runs, so its cash moves only by what the test does.
	static GameHost Player()
	{
		var host = Veteran();
		// The value goes into the shared config dictionary after the veteran is built, so it
		// applies for the rest of the test.
		GameConfigDataManager.Instance.ConfigDataList["cash_flow_collect_time"] = 3600;
		return host;
	}

	static GameHost UnitsScreen()
	{
		var host = Player();
		// The screen text returned by the tap is dropped; tests that need it tap again or read the
		// next command's result.
		host.Do("tap MenuManager.ShowScreen UnitsScreenManager");
		return host;
	}

	static UnitInfo Unit(string id)
	{
		return MyProfile.Instance.UnitMgrObj.AllUnitList[id];
	}

	static Currency Cash
	{
		get { return MyProfile.Instance.CurrencyBalance; }
	}

	static string Panel(UnitInfo unit)
	{
		string[] panels = { "armyPanel", "navyPanel", "airForcePanel", "missilesPanel" };
		// The enum's ordinal picks the tab, so the first four command types must stay in the order
		// army, navy, air force, missiles. For example, infantry gives
		// "UnitsScreenManager/armyPanel/infantry". The callers here leave out defenses, which live
		// on the properties screen.
		return "UnitsScreenManager/" + panels[(int)unit.UnitCommandType] + "/" + unit.ID;
	}

	[Fact]
	public void TheUnitsScreenListsEveryTabsUnitsWithTheirFigures()
	{
		var host = Veteran();
		string screen = host.Do("tap MenuManager.ShowScreen UnitsScreenManager");
		var units = MyProfile.Instance.UnitMgrObj.UnitList.Where(u => u.UnitCommandType != eUnitCommandType.Defense).ToList();
		// Four distinct command types prove every tab has at least one unit, so the loop below
		// covers all four panels.
		Assert.Equal(4, units.Select(u => u.UnitCommandType).Distinct().Count());
		foreach (UnitInfo unit in units)
		{
			Assert.Contains(Panel(unit) + "/nameTxt: " + unit.Name, screen);
			Assert.Contains(Panel(unit) + "/unitSizeVal: #POPULATION " + unit.UnitSize, screen);
			Assert.Contains(Panel(unit) + "/costTxt: #CASH " + Utility.FormatNumber(unit.CurrentLevelObj.BuyCost, 0), screen);
			// A fresh veteran has every unit at level 1, so level 1 is expected across the board.
			Assert.Contains(Panel(unit) + "/unitLevelTxt: " + string.Format(Text("custom_level_number"), 1), screen);
			Assert.Contains(Panel(unit) + "/quantityTxt: " + string.Format(Text("cust_unit_owned_txt"), unit.OwnedQty), screen);
			Assert.Contains(Panel(unit) + "/powerVal: " + unit.CurrentPower, screen);
			string unlock = Panel(unit) + "/unlockTxt: " + string.Format(Text("custom_unlock_at_player_level"), unit.UnlockLevel);
			// The unlock line must appear exactly when the unit unlocks above level 1 and be
			// absent otherwise.
			Assert.Equal(unit.UnlockLevel > 1, screen.Contains(unlock));
		}
		// The 4 injured infantry are not counted, so the panel shows 10.
		Assert.Contains("UnitsScreenManager/armyPanel/infantry/quantityTxt: " + string.Format(Text("cust_unit_owned_txt"), 10), screen);
		Assert.Contains("UnitsScreenManager/navyPanel/destroyer/unlockTxt: " + string.Format(Text("custom_unlock_at_player_level"), 2), screen);
	}

	[Fact]
	public void TrainingPaysForTheUnitsAndTheBackendKeepsThem()
	{
		var host = UnitsScreen();
		long power = MyProfile.Instance.Power;
		host.Do("tap UnitsScreenManager/armyPanel/infantry.DeployUnitDelegate");
		// The count wraps between 1 and the unit's deploy limit (20).
		Assert.Contains("UnitDeployPopup/deployCountTxt: 20", host.Do("tap UnitDeployPopup.DeployMinusBtnDelegate"));
		// Plus at the limit wraps back to 1, mirroring minus at 1 going to 20.
		Assert.Contains("UnitDeployPopup/deployCountTxt: 1", host.Do("tap UnitDeployPopup.DeployPlusBtnDelegate"));
		host.Do("tap UnitDeployPopup.DeployPlusBtnDelegate");
		// Two more taps take the count from 1 to 3, so the total cost is 3 × 200 = 600.
		string screen = host.Do("tap UnitDeployPopup.DeployPlusBtnDelegate");
		Assert.Contains("UnitDeployPopup/totalCostVal: #CASH " + Utility.FormatNumber(600, 2), screen);

		screen = host.Do("tap UnitDeployPopup.DeployBtnDelegate");
		// Each infantry costs 200 cash, adds 5 upkeep and 68 power.
		Assert.Equal(30000 - 3 * 200, Cash.BalanceCash);
		Assert.Equal(13, Unit("infantry").OwnedQty);
		Assert.Equal(145 + 3 * 5, MyProfile.Instance.UnitMgrObj.TotalUpkeep);
		Assert.Equal(power + 3 * 68, MyProfile.Instance.Power);
		Assert.Contains("UnitDeployPopup/ownedCountVal/txtComp: " + string.Format(Text("cust_unit_owned_txt"), 13), screen);
		Assert.Contains("UnitsScreenManager/armyPanel/infantry/quantityTxt: " + string.Format(Text("cust_unit_owned_txt"), 13), screen);
		// Each infantry takes one population, so 25 + 3 = 28 of the barrack's 100.
		Assert.Contains("TopPanelManager/populationTxt: #POPULATION 28/100", screen);

		// Signing in again reloads the profile, so 13 here shows the deploy was saved, not just
		// held in memory.
		ModelPlay.SignInAgainAsGuest(host);
		Assert.Equal(13, Unit("infantry").OwnedQty);
	}

	// Population first, then upkeep, then cash: each gate shows its popup even when a later one fails too.
	[Fact]
	public void TheDeployGatesRunInOrderPopulationUpkeepCash()
	{
		var host = UnitsScreen();
		// 70 more infantry: population 95 of 100, upkeep 495 over an income of 400.
		Unit("infantry").AddOwned(70);
		// Upkeep is recomputed by hand after changing the owned count directly.
		MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
		// This leaves 150 cash.
		Cash.SubtrackCash(30000 - 150);

		host.Do("tap UnitsScreenManager/armyPanel/tank.DeployUnitDelegate");
		host.Do("tap UnitDeployPopup.DeployPlusBtnDelegate");
		// Two tanks would push population past 100, so the first gate stops the deploy.
		string screen = host.Do("tap UnitDeployPopup.DeployBtnDelegate");
		Assert.Contains("LimitReachedPopup/infoTxt2: " + string.Format(Text("custom_units_limit_txt"), "#POPULATION", 95, 100), screen);
		Assert.DoesNotContain("ConfirmPopup [", screen);
		// The deploy popup is gone after the gate fires, so the next deploy must reopen it.
		Assert.DoesNotContain("UnitDeployPopup [", screen);
		host.Do("tap LimitReachedPopup.CloseDelegate");

		host.Do("tap UnitsScreenManager/armyPanel/infantry.DeployUnitDelegate");
		// Two infantry fit the population (97 of 100), but upkeep 495 + 10 is already over the 400
		// income.
		screen = host.Do("tap UnitDeployPopup.DeployBtnDelegate");
		Assert.Contains("ConfirmPopup/titleTxt: " + Text("low_cash_flow_title"), screen);
		// The cash gate is never reached, although 150 cash could not pay for the units either.
		Assert.DoesNotContain("NotEnoughResourcePopup [", screen);
		// Its GOTO opens the properties screen on the income properties.
		screen = host.Do("tap ConfirmPopup.GotoBtnDelegate");
		Assert.Contains("TopPanelManager/screenTitle: Properties", screen);
		Assert.Contains("PropertiesScreenManager/incomePanel/apartment/nameTxt", screen);

		// Removing the 70 brings upkeep back to 145, so only the cash gate can fail now.
		Unit("infantry").SubtrackOwned(70);
		MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
		host.Do("tap MenuManager.BackScreenDelegate");
		host.Do("tap UnitsScreenManager/armyPanel/infantry.DeployUnitDelegate");
		screen = host.Do("tap UnitDeployPopup.DeployBtnDelegate");
		// The popup keeps the count of 2 chosen for the tanks: 400 for 150 cash.
		Assert.Contains("NotEnoughResourcePopup/titleTxt: " + Text("not_enough_cash_txt"), screen);
		// The popup shows the shortfall, not the price: 400 − 150 = 250.
		Assert.Contains("NotEnoughResourcePopup/requiredResourceTxt: " + string.Format(Text("cust_required_resource_txt"), "#CASH", Utility.FormatNumber(250, 2)), screen);
		Assert.Equal(10, Unit("infantry").OwnedQty);
		// No gate took anything: the count and the cash are unchanged.
		Assert.Equal(150, Cash.BalanceCash);
	}

	[Fact]
	public void DisbandingGivesBackTheSellPriceAndNeedsUnitsOwned()
	{
		var host = UnitsScreen();
		host.Do("tap UnitsScreenManager/armyPanel/infantry.DeployUnitDelegate");
		// The count wraps between 1 and the units owned.
		Assert.Contains("UnitDeployPopup/disbandCountTxt: 10", host.Do("tap UnitDeployPopup.DisbandMinusBtnDelegate"));
		// From 10, plus wraps to 1, and the next tap makes it 2; at 100 each, that sells for 200.
		host.Do("tap UnitDeployPopup.DisbandPlusBtnDelegate");
		string screen = host.Do("tap UnitDeployPopup.DisbandPlusBtnDelegate");
		Assert.Contains("UnitDeployPopup/totalSellCostVal: " + string.Format(Text("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(200, 2)), screen);
		host.Do("tap UnitDeployPopup.DisbandBtnDelegate");
		Assert.Equal(30000 + 2 * 100, Cash.BalanceCash);
		Assert.Equal(8, Unit("infantry").OwnedQty);
		// Disbanding also gives back each unit's upkeep of 5.
		Assert.Equal(145 - 2 * 5, MyProfile.Instance.UnitMgrObj.TotalUpkeep);
		host.Do("tap UnitDeployPopup.CloseDelegate");

		// No gunboat is owned: its disband button is off and does nothing.
		host.Do("tap UnitsScreenManager/navyPanel/gunboat.DeployUnitDelegate");
		Assert.False(SceneObject<UnitDeployPopup>("UnitDeployPopup").disbandBtn.interactable);
		// Calling the delegate directly still changes nothing, so the check is in the handler and
		// not only on the button.
		host.Do("tap UnitDeployPopup.DisbandBtnDelegate");
		Assert.Equal(30200, Cash.BalanceCash);
		Assert.Equal(0, Unit("gunboat").OwnedQty);
	}

	[Fact]
	public void AnUpgradeRunsItsTimeThenRaisesTheLevelAndTellsThePlayer()
	{
		var host = UnitsScreen();
		UnitInfo infantry = Unit("infantry");
		host.Do("tap UnitsScreenManager/armyPanel/infantry.UpgradeUnitDelegate");
		// The short wait lets the popup show its upgrade figures before they are read.
		string screen = host.Do("wait 0.1");
		Assert.Contains("UnitDeployPopup/upgradeCostVal: #CASH " + Utility.FormatNumber(30000, 2), screen);
		Assert.Contains("UnitDeployPopup/timeTxt: " + Utility.FormatTime(3), screen);

		int scheduled = NotificationManager.Scheduled.Count;
		// The level 2 upgrade costs exactly the 30000 cash the veteran has.
		host.Do("tap UnitDeployPopup.UpgradeBtnDelegate");
		Assert.Equal(0, Cash.BalanceCash);
		Assert.True(infantry.IsUpgradeInProgress);
		// The level only rises when the timer ends.
		Assert.Equal(1, infantry.CurrentLevel);
		// Counting the scheduled notifications before the tap isolates the one this upgrade added.
		Assert.Equal(string.Format(Text("custom_unit_upgrade_completed_noti_txt"), "Infantry"), NotificationManager.Scheduled.Skip(scheduled).Single().Message);
		host.Do("tap UnitDeployPopup.CloseDelegate");

		// One unit upgrades at a time: the tank's upgrade offers to finish the infantry's.
		host.Do("tap UnitsScreenManager/armyPanel/tank.UpgradeUnitDelegate");
		screen = host.Do("tap UnitDeployPopup.UpgradeBtnDelegate");
		Assert.Contains("InstantCompleteUpgradePopup/infoTxt: " + string.Format(Text("custom_upgrade_in_progress_info_txt"), "Infantry"), screen);
		host.Do("tap InstantCompleteUpgradePopup.CloseDelegate");
		// Closing the offer leaves the infantry upgrade running unchanged.
		Assert.Equal(1, infantry.CurrentLevel);

		long power = infantry.CurrentPower;
		// 3.5 s covers the 3 s upgrade.
		screen = host.Do("wait 3.5");
		Assert.Equal(2, infantry.CurrentLevel);
		Assert.False(infantry.IsUpgradeInProgress);
		Assert.True(infantry.CurrentPower > power);
		Assert.Contains("UnitsScreenManager/armyPanel/infantry/unitLevelTxt: " + string.Format(Text("custom_level_number"), 2), screen);
		// Besides the scheduled device notification, an in-game notification of the completed
		// upgrade is added.
		Assert.Contains(NotificationSystem.Instance.NotificationItemList, n => n.NotificationType == eNotificationType.UnitUpgradeCompleted);

		ModelPlay.SignInAgainAsGuest(host);
		Assert.Equal(2, Unit("infantry").CurrentLevel);
	}

	[Fact]
	public void GoldSpeedsUpOrFinishesAnUpgrade()
	{
		var host = UnitsScreen();
		UnitInfo infantry = Unit("infantry");
		// This raises cash to 100000, enough for both upgrades below.
		Cash.AddCash(70000);
		host.Do("tap UnitsScreenManager/armyPanel/infantry.UpgradeUnitDelegate");
		host.Do("tap UnitDeployPopup.UpgradeBtnDelegate");
		// Finish the 3 s upgrade at once: TimeToGold(3) is 1 gold.
		host.Do("tap UnitDeployPopup.InstantBtnDelegate");
		Assert.Equal(2, infantry.CurrentLevel);
		// The veteran's 99 gold less 1.
		Assert.Equal(98, Cash.BalanceGold);

		// Level 3 takes 7 s: a speed-up buys 5 of them (1 gold), the instant finish the rest.
		host.Do("tap UnitDeployPopup.UpgradeBtnDelegate");
		// A little time may pass after the tap, so anything between 6 and 7 s is accepted.
		Assert.InRange(infantry.TimeRemainingToCompleteUpgrade, 6, 7);
		Assert.True(SceneObject<UnitDeployPopup>("UnitDeployPopup").speedUpBtn.interactable);
		host.Do("tap UnitDeployPopup.SpeedUpBtnDelegate");
		Assert.Equal(2, infantry.CurrentLevel);
		// 7 − 5 leaves 1 to 2 s, still short of level 3.
		Assert.InRange(infantry.TimeRemainingToCompleteUpgrade, 1, 2);
		Assert.Equal(97, Cash.BalanceGold);

		// Without gold the not-enough-gold popup asks for it.
		Cash.SubtrackGold(97);
		string screen = host.Do("tap UnitDeployPopup.InstantBtnDelegate");
		Assert.Contains("NotEnoughResourcePopup/titleTxt: " + Text("not_enough_gold_txt"), screen);
		// The remaining 1 to 2 s cost 1 gold, which the player no longer has.
		Assert.Contains("NotEnoughResourcePopup/requiredResourceTxt: " + string.Format(Text("cust_required_resource_txt"), "#GOLD", Utility.FormatNumber(1, 2)), screen);
		Assert.Equal(2, infantry.CurrentLevel);
	}

	[Fact]
	public void MissilesAreTrainedDisbandedAndUpgradedInTheirOwnPopup()
	{
		var host = UnitsScreen();
		UnitInfo rocket = Unit("rocket");
		string screen = host.Do("tap UnitsScreenManager/missilesPanel/rocket.DeployUnitDelegate");
		Assert.Contains("MissileDeployPopup [", screen);
		// The count starts at 1, so one plus makes 2 rockets at 300 each.
		host.Do("tap MissileDeployPopup.DeployPlusBtnDelegate");
		host.Do("tap MissileDeployPopup.DeployBtnDelegate");
		Assert.Equal(7, rocket.OwnedQty);
		Assert.Equal(30000 - 2 * 300, Cash.BalanceCash);
		// With the disband count at 1, one rocket sells for 150.
		host.Do("tap MissileDeployPopup.DisbandBtnDelegate");
		Assert.Equal(6, rocket.OwnedQty);
		Assert.Equal(29400 + 150, Cash.BalanceCash);
		host.Do("tap MissileDeployPopup.CloseDelegate");

		Cash.AddCash(35000);
		host.Do("tap UnitsScreenManager/missilesPanel/rocket.UpgradeUnitDelegate");
		// 35000 is added to 29550, and the upgrade costs 35000, leaving 29550.
		host.Do("tap MissileDeployPopup.UpgradeBtnDelegate");
		Assert.Equal(29550, Cash.BalanceCash);
		Assert.True(rocket.IsUpgradeInProgress);
		host.Do("tap MissileDeployPopup.InstantBtnDelegate");
		Assert.Equal(2, rocket.CurrentLevel);
		// Finishing the rocket's upgrade at once costs 1 gold.
		Assert.Equal(98, Cash.BalanceGold);
	}

	// A missile's upgrade waits for the running unit upgrade; finishing that one reopens the missile's popup.
	[Fact]
	public void FinishingTheRunningUpgradeReopensTheMissilesOwnPopup()
	{
		var host = UnitsScreen();
		// The 35000 added to 30000 pays for both upgrades: the infantry's 30000 now and the
		// rocket's later.
		Cash.AddCash(35000);
		host.Do("tap UnitsScreenManager/armyPanel/infantry.UpgradeUnitDelegate");
		host.Do("tap UnitDeployPopup.UpgradeBtnDelegate");
		host.Do("tap UnitDeployPopup.CloseDelegate");
		host.Do("tap UnitsScreenManager/missilesPanel/rocket.UpgradeUnitDelegate");
		// The infantry upgrade is still running, so this opens the instant-complete offer instead
		// of starting the rocket's.
		host.Do("tap MissileDeployPopup.UpgradeBtnDelegate");
		// Paying to finish the infantry returns to the popup the player came from, the missile
		// one.
		string screen = host.Do("tap InstantCompleteUpgradePopup.InstantBtnDelegate");
		Assert.Equal(2, Unit("infantry").CurrentLevel);
		Assert.Contains("MissileDeployPopup [", screen);
		Assert.DoesNotContain("UnitDeployPopup [", screen);
	}

	[Fact]
	public void DefensesAreDeployedUpToTheHeadquartersCapAndUpgradeBesideUnits()
	{
		var host = Player();
		host.Do("tap MenuManager.ShowScreen PropertiesScreenManager");
		string screen = host.Do("tap PropertiesScreenManager/defenseToggleBtn");
		Assert.Contains("PropertiesScreenManager/defensePanel/bunker/quantityTxt: " + string.Format(Text("cust_unit_owned_txt"), 2), screen);
		Assert.Contains("PropertiesScreenManager/defensePanel/bunker/healthPerVal: 100.0%", screen);
		// 2 bunkers owned of the 5 that the level 1 headquarters allows.
		Assert.Contains("PropertiesScreenManager/defensesTxt: 2/5", screen);

		UnitInfo bunker = Unit("bunker");
		host.Do("tap PropertiesScreenManager/defensePanel/bunker.DeployUnitDelegate");
		host.Do("tap DefenseDeployPopup.DeployPlusBtnDelegate");
		// From 1, two taps make 3 bunkers at 1500 each: 30000 − 4500 = 25500.
		host.Do("tap DefenseDeployPopup.DeployPlusBtnDelegate");
		screen = host.Do("tap DefenseDeployPopup.DeployBtnDelegate");
		Assert.Equal(5, bunker.OwnedQty);
		Assert.Equal(30000 - 3 * 1500, Cash.BalanceCash);
		Assert.Contains("PropertiesScreenManager/defensesTxt: 5/5", screen);
		host.Do("tap DefenseDeployPopup.DeployPlusBtnDelegate");
		// A sixth bunker would pass the cap of 5, so nothing is bought.
		screen = host.Do("tap DefenseDeployPopup.DeployBtnDelegate");
		Assert.Contains("LimitReachedPopup/infoTxt2: " + string.Format(Text("custom_defenses_limit_txt"), "#POPULATION", 5, 5), screen);
		Assert.Equal(5, bunker.OwnedQty);
		host.Do("tap LimitReachedPopup.CloseDelegate");

		host.Do("tap PropertiesScreenManager/defensePanel/bunker.DeployUnitDelegate");
		// One bunker sells for 750: 25500 + 750 = 26250.
		host.Do("tap DefenseDeployPopup.DisbandBtnDelegate");
		Assert.Equal(4, bunker.OwnedQty);
		Assert.Equal(25500 + 750, Cash.BalanceCash);
		host.Do("tap DefenseDeployPopup.CloseDelegate");

		// A unit's upgrade does not hold up a defense's.
		Unit("infantry").StartUpgrade();
		Cash.AddCash(40000);
		host.Do("tap PropertiesScreenManager/defensePanel/bunker.UpgradeUnitDelegate");
		// 40000 was added and the bunker's upgrade costs 40000, so cash is back at 26250.
		host.Do("tap DefenseDeployPopup.UpgradeBtnDelegate");
		Assert.True(bunker.IsUpgradeInProgress);
		Assert.Equal(26250, Cash.BalanceCash);
		// Waiting the remaining time plus one second lets the upgrade finish.
		host.Do("wait " + (bunker.TimeRemainingToCompleteUpgrade + 1));
		Assert.Equal(2, bunker.CurrentLevel);
	}
}
