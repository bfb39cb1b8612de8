/*
 * Runs the base's screens on a Veteran host by tapping, typing and waiting through host.Do, and
 * checks both the model objects and the screen text each command returns. Player raises the cash
 * flow collection time so cash changes only by what a test does, and PropertiesScreen opens the
 * properties screen on one tab. The helper properties look the profile up on every read, so they
 * still work after SignInAgainAsGuest loads the profile again. Expected texts are built with Text
 * and Utility.FormatNumber, so they follow the game's own wording and number formatting.
 */
using System;
using System.Linq;
using Xunit;
using static Play;

// The base's jobs, run the way a player runs them: facilities built and upgraded, income
// properties bought and sold, the hospital and the bank. The numbers are data/'s: a veteran has
// 30000 cash and 99 gold, the headquarters, hospital (capacity 20) and barrack at levels 1, 1 and 2,
// 4 apartments (100 an hour each, 7321 for the next) and 145 upkeep; 4 infantry are injured.
public class PropertiesTests
{
	// A veteran whose cash flow is not collected while the test runs, so its cash moves only by what the test does.
	static GameHost Player()
	{
		var host = Veteran();
		// Set in the loaded config after sign-in, so this test's run uses the longer collection
		// time.
		GameConfigDataManager.Instance.ConfigDataList["cash_flow_collect_time"] = 3600;
		return host;
	}

	static GameHost PropertiesScreen(string tab)
	{
		var host = Player();
		host.Do("tap MenuManager.ShowScreen PropertiesScreenManager");
		// The tab name is joined into the toggle's path, so "facility" and "income" are the tabs
		// the tests use.
		host.Do("tap PropertiesScreenManager/" + tab + "ToggleBtn");
		return host;
	}

	static FacilityPropertyInfo Facility(string id)
	{
		// First throws when no facility has the id, so a wrong id fails the test outright.
		return MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.First(f => f.PropertyID == id);
	}

	static IncomePropertyInfo Apartment
	{
		// A property rather than a stored reference, so after a new sign-in it reads the newly
		// loaded list.
		get { return MyProfile.Instance.PropertiesMgrObj.IncomePropertyInfoList.First(p => p.PropertyID == "apartment"); }
	}

	static Currency Cash
	{
		get { return MyProfile.Instance.CurrencyBalance; }
	}

	static FacilityPropertyInfoPopup FacilityPopup
	{
		// Found among the root objects whether shown or hidden, so tests can check which of its
		// panels are active.
		get { return SceneObject<FacilityPropertyInfoPopup>("FacilityPropertyInfoPopup"); }
	}

	[Fact]
	public void BuildingAFacilityTakesItsCostAndTimeAndARestartKeepsIt()
	{
		var host = PropertiesScreen("facility");
		string screen = host.Do("tap PropertiesScreenManager/facilityPanel/intelligence_center.BuildBtnDelegate");
		// The intelligence centre costs 20000, leaving 10000 of the veteran's 30000 once built.
		Assert.Contains("FacilityPropertyInfoPopup/costTxt: #CASH " + Utility.FormatNumber(20000, 2), screen);
		Assert.True(FacilityPopup.buildBtn.activeSelf);
		host.Do("tap FacilityPropertyInfoPopup.BulidBtnDelegate");
		Assert.Equal(10000, Cash.BalanceCash);
		Assert.True(Facility("intelligence_center").IsUpgradeInProgress);
		Assert.True(FacilityPopup.progressPanel.activeSelf);
		host.Do("tap FacilityPropertyInfoPopup.CloseDelegate");

		// Another facility waits for it: its upgrade offers to finish the build.
		host.Do("tap PropertiesScreenManager/facilityPanel/hq.UpgradeBtnDelegate");
		screen = host.Do("tap FacilityPropertyInfoPopup.UpgradeBtnDelegate");
		// A second upgrade is not started while the build runs; the popup names the facility that
		// is in progress.
		Assert.Contains("InstantCompleteUpgradePopup/infoTxt: " + string.Format(Text("custom_upgrade_in_progress_info_txt"), "Intelligence Centre"), screen);
		host.Do("tap InstantCompleteUpgradePopup.CloseDelegate");

		// The build's start is in the player's data: after a restart it still completes.
		ModelPlay.SignInAgainAsGuest(host);
		// WaitReal rather than "wait", because the build's timer reads the real clock and must
		// pass its end after the restart.
		ModelPlay.WaitReal(host, 2.2);
		Assert.Equal(1, Facility("intelligence_center").CurrentLevel);
		// Signing in once more after completion checks that the finished level was stored and the
		// build no longer counts as running.
		ModelPlay.SignInAgainAsGuest(host);
		Assert.Equal(1, Facility("intelligence_center").CurrentLevel);
		Assert.False(Facility("intelligence_center").IsUpgradeInProgress);
	}

	[Fact]
	public void AnUpgradeCompletesOnTimeAndItsEffectShows()
	{
		var host = PropertiesScreen("facility");
		// The barrack's next level needs the headquarters at level 2.
		host.Do("tap PropertiesScreenManager/facilityPanel/barrack.UpgradeBtnDelegate");
		// The lock panel shows while the headquarters is still at level 1.
		Assert.True(FacilityPopup.lockPanel.activeSelf);
		host.Do("tap FacilityPropertyInfoPopup.CloseDelegate");

		host.Do("tap PropertiesScreenManager/facilityPanel/hq.UpgradeBtnDelegate");
		host.Do("tap FacilityPropertyInfoPopup.UpgradeBtnDelegate");
		// The headquarters upgrade takes all 30000 of the veteran's cash.
		Assert.Equal(0, Cash.BalanceCash);
		host.Do("tap FacilityPropertyInfoPopup.CloseDelegate");
		host.Do("wait 2");
		// Still level 1 after 2 s and level 2 after 3.5 s, so the upgrade ends between those
		// times.
		Assert.Equal(1, Facility("hq").CurrentLevel);
		string screen = host.Do("wait 1.5");
		Assert.Equal(2, Facility("hq").CurrentLevel);
		Assert.Contains("PropertiesScreenManager/facilityPanel/hq/propertyLevelTxt: " + string.Format(Text("custom_level_number"), 2), screen);
		// The headquarters' new level raises the total property cap to 20; the 4 apartments are
		// what is owned.
		Assert.Contains("PropertiesScreenManager/propertiesOwnedTxt: 4/20", screen);
		Assert.Contains("PropertiesScreenManager/defensesTxt: 2/10", screen);

		// Now the barrack may grow, but 40000 is more than the player has.
		Cash.AddCash(15000);
		host.Do("tap PropertiesScreenManager/facilityPanel/barrack.UpgradeBtnDelegate");
		screen = host.Do("tap FacilityPropertyInfoPopup.UpgradeBtnDelegate");
		// 15000 cash against 40000 needed gives a shortfall of 25000.
		Assert.Contains("NotEnoughResourcePopup/requiredResourceTxt: " + string.Format(Text("cust_required_resource_txt"), "#CASH", Utility.FormatNumber(25000, 2)), screen);
		Assert.False(Facility("barrack").IsUpgradeInProgress);
	}

	[Fact]
	public void GoldSpeedsUpOrFinishesAFacility()
	{
		var host = PropertiesScreen("facility");
		// 30000 + 135000 = 165000, enough to pay both facility upgrades without a cash shortfall.
		Cash.AddCash(135000);
		// Finished at once, the barrack's new level raises the population cap on the top bar.
		host.Do("tap PropertiesScreenManager/facilityPanel/hq.UpgradeBtnDelegate");
		host.Do("tap FacilityPropertyInfoPopup.UpgradeBtnDelegate");
		host.Do("tap FacilityPropertyInfoPopup.InstantBtnDelegate");
		host.Do("tap FacilityPropertyInfoPopup.CloseDelegate");
		host.Do("tap PropertiesScreenManager/facilityPanel/barrack.UpgradeBtnDelegate");
		host.Do("tap FacilityPropertyInfoPopup.UpgradeBtnDelegate");
		string screen = host.Do("tap FacilityPropertyInfoPopup.InstantBtnDelegate");
		Assert.Equal(3, Facility("barrack").CurrentLevel);
		Assert.Contains("TopPanelManager/populationTxt: #POPULATION 25/150", screen);
		// The two instant finishes together cost 99 − 97 = 2 gold.
		Assert.Equal(97, Cash.BalanceGold);
		host.Do("tap FacilityPropertyInfoPopup.CloseDelegate");

		// The hospital's third level takes 5 s, what a speed-up buys for TimeToGold(5) = 1 gold.
		host.Do("tap PropertiesScreenManager/facilityPanel/hospital.UpgradeBtnDelegate");
		host.Do("tap FacilityPropertyInfoPopup.UpgradeBtnDelegate");
		// The hospital is first finished at once to level 2, then its next upgrade is started and
		// sped up.
		host.Do("tap FacilityPropertyInfoPopup.InstantBtnDelegate");
		host.Do("tap FacilityPropertyInfoPopup.UpgradeBtnDelegate");
		Assert.True(FacilityPopup.speedUpBtn.interactable);
		host.Do("tap FacilityPropertyInfoPopup.SpeedUpBtnDelegate");
		Assert.Equal(3, Facility("hospital").CurrentLevel);
		// 97 − 95 = 2: one gold for finishing level 2 and the one gold the speed-up costs.
		Assert.Equal(95, Cash.BalanceGold);

		// Without gold the not-enough-gold popup asks for it.
		Cash.SubtrackGold(95);
		host.Do("tap FacilityPropertyInfoPopup.CloseDelegate");
		host.Do("tap PropertiesScreenManager/facilityPanel/intelligence_center.BuildBtnDelegate");
		host.Do("tap FacilityPropertyInfoPopup.BulidBtnDelegate");
		screen = host.Do("tap FacilityPropertyInfoPopup.InstantBtnDelegate");
		Assert.Contains("NotEnoughResourcePopup/titleTxt: " + Text("not_enough_gold_txt"), screen);
		Assert.True(Facility("intelligence_center").IsUpgradeInProgress);
	}

	// The price grows by the inflation for every apartment ever bought, selling included.
	[Fact]
	public void BuyingPropertiesPaysTheInflatingPriceAndRaisesTheIncome()
	{
		var host = PropertiesScreen("income");
		long power = MyProfile.Instance.Power;
		string screen = host.Do("tap PropertiesScreenManager/incomePanel/apartment.BuyBtnDelegate");
		// With 4 owned, the next apartment costs 7321.
		Assert.Contains("IncomePropertyInfoPopup/costTxt: " + string.Format(Text("cust_current_property_cost_txt"), "#CASH", Utility.FormatNumber(7321, 2)), screen);
		// The count wraps between 1 and 5; two cost 7321 + 8053.
		Assert.Contains("IncomePropertyInfoPopup/buyCountTxt: 5", host.Do("tap IncomePropertyInfoPopup.BuyMinusBtnDelegate"));
		host.Do("tap IncomePropertyInfoPopup.BuyPlusBtnDelegate");
		screen = host.Do("tap IncomePropertyInfoPopup.BuyPlusBtnDelegate");
		Assert.Contains("IncomePropertyInfoPopup/totalCostVal: #CASH " + Utility.FormatNumber(15374, 2), screen);

		screen = host.Do("tap IncomePropertyInfoPopup.BuyBtnDelegate");
		// 30000 − 15374 = 14626 cash left.
		Assert.Equal(30000 - 15374, Cash.BalanceCash);
		Assert.Equal(6, Apartment.OwnedQty);
		// 6 apartments at 100 an hour give 600; the cash flow subtracts the 125 actual upkeep,
		// 475.
		Assert.Equal(600, MyProfile.Instance.StatsObj.TotalIncomePerHour);
		Assert.Equal(600 - 125, MyProfile.Instance.StatsObj.CashFlow);
		// Two apartments add 200 power.
		Assert.Equal(power + 200, MyProfile.Instance.Power);
		Assert.Contains("PropertiesScreenManager/propertiesOwnedTxt: 6/10", screen);
		// 6 of the total cap of 10, and 6 of the apartment's own cap of 8.
		Assert.Contains("PropertiesScreenManager/incomePanel/apartment/propertyOwnedTxt: 6/8", screen);

		host.Do("tap IncomePropertyInfoPopup.SellBtnDelegate");
		Assert.Equal(5, Apartment.OwnedQty);
		ModelPlay.SignInAgainAsGuest(host);
		Assert.Equal(5, Apartment.OwnedQty);
		// OwnedQty drops with the sale, but TotalOwnedQty keeps every apartment ever bought: 4 + 2
		// = 6.
		Assert.Equal(6, Apartment.TotalOwnedQty);
		host.Do("tap MenuManager.ShowScreen PropertiesScreenManager");
		screen = host.Do("tap PropertiesScreenManager/incomeToggleBtn");
		// The price follows the total bought, not the count owned: 7321, 8053 and 8858 as the
		// total goes 4, 5 and 6.
		Assert.Contains("PropertiesScreenManager/incomePanel/apartment/costTxt: #CASH " + Utility.FormatNumber(8858, 2), screen);
	}

	// The headquarters' cap on all properties is checked before the property's own cap.
	[Fact]
	public void PurchasesStopAtTheTotalCapThenAtThePropertysOwn()
	{
		var host = PropertiesScreen("income");
		Cash.AddCash(100000);
		host.Do("tap PropertiesScreenManager/incomePanel/apartment.BuyBtnDelegate");
		for (int i = 0; i < 3; i++)
			host.Do("tap IncomePropertyInfoPopup.BuyPlusBtnDelegate");
		host.Do("tap IncomePropertyInfoPopup.BuyBtnDelegate");
		Assert.Equal(8, Apartment.OwnedQty);

		host.Do("tap IncomePropertyInfoPopup.BuyMinusBtnDelegate");
		string screen = host.Do("tap IncomePropertyInfoPopup.BuyBtnDelegate");
		// Buying more on top of 8 would pass the total cap of 10, so the total-cap message appears
		// and nothing is bought.
		Assert.Contains("LimitReachedPopup/infoTxt2: " + string.Format(Text("custom_total_properties_limit_txt"), 8, 10), screen);
		host.Do("tap LimitReachedPopup.CloseDelegate");

		host.Do("tap PropertiesScreenManager/incomePanel/apartment.BuyBtnDelegate");
		host.Do("tap IncomePropertyInfoPopup.BuyMinusBtnDelegate");
		host.Do("tap IncomePropertyInfoPopup.BuyMinusBtnDelegate");
		// The count the two minus taps leave must fit the total cap but not the apartment's own
		// cap of 8 already reached, so only the apartment's message can appear.
		screen = host.Do("tap IncomePropertyInfoPopup.BuyBtnDelegate");
		Assert.Contains("LimitReachedPopup/infoTxt2: " + string.Format(Text("custom_individual_property_mimt_txt"), "Apartment Block", 8, 8), screen);
		Assert.Equal(8, Apartment.OwnedQty);
	}

	[Fact]
	public void SellingGivesTheSellingPriceUnlessUpkeepWouldPassTheIncome()
	{
		var host = PropertiesScreen("income");
		host.Do("tap PropertiesScreenManager/incomePanel/apartment.BuyBtnDelegate");
		string screen = host.Do("tap IncomePropertyInfoPopup.SellPlusBtnDelegate");
		// Two apartments sell for 2500 each, 5000 together.
		Assert.Contains("IncomePropertyInfoPopup/totalSellCostVal: " + string.Format(Text("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(5000, 2)), screen);
		host.Do("tap IncomePropertyInfoPopup.SellBtnDelegate");
		// 30000 + 5000 = 35000 cash, and 4 − 2 = 2 apartments give 200 income.
		Assert.Equal(30000 + 2 * 2500, Cash.BalanceCash);
		Assert.Equal(2, Apartment.OwnedQty);
		Assert.Equal(200, MyProfile.Instance.StatsObj.TotalIncomePerHour);

		// 145 upkeep against the 100 an hour one apartment less would leave.
		screen = host.Do("tap IncomePropertyInfoPopup.SellBtnDelegate");
		// The refusal leaves the apartments and cash exactly as they were.
		Assert.Contains("InfoPopup/infoTxt: " + Text("unable_to_sell_properties_info_txt"), screen);
		Assert.Equal(2, Apartment.OwnedQty);
		Assert.Equal(35000, Cash.BalanceCash);
	}

	// A level's unlock id that names no facility keeps it locked; an income property without one is free to buy.
	[Fact]
	public void UnlockIdsThatNameNoFacilityLeaveTheCardsAndPopupsWorking()
	{
		var host = Player();
		// The next level's unlock id names no facility, so that level stays locked.
		Facility("intelligence_center").NextLevelInfo.UnlockLevelOfPropertyID = "nowhere";
		MyProfile.Instance.PropertiesMgrObj.IncomePropertyInfoList.First(p => p.PropertyID == "shopping_mall").UnlockLevelOfPropertyID = null;
		host.Do("tap MenuManager.ShowScreen PropertiesScreenManager");
		host.Do("tap PropertiesScreenManager/facilityToggleBtn");
		host.Do("tap PropertiesScreenManager/facilityPanel/hq.UpgradeBtnDelegate");
		// The headquarters' popup still opens its detail panel; only the facility with the unknown
		// id is affected.
		Assert.True(FacilityPopup.detailPanel.activeSelf);
		host.Do("tap FacilityPropertyInfoPopup.CloseDelegate");
		host.Do("tap PropertiesScreenManager/facilityPanel/intelligence_center.InfoBtnDelegate");
		Assert.True(FacilityPopup.lockPanel.activeSelf);
		Assert.False(FacilityPopup.detailPanel.activeSelf);
		host.Do("tap FacilityPropertyInfoPopup.CloseDelegate");

		string screen = host.Do("tap PropertiesScreenManager/incomeToggleBtn");
		// The card and the popup both show the plain 15000 price, since the null unlock id blocks
		// nothing.
		Assert.Contains("PropertiesScreenManager/incomePanel/shopping_mall/costTxt: #CASH " + Utility.FormatNumber(15000, 2), screen);
		screen = host.Do("tap PropertiesScreenManager/incomePanel/shopping_mall.BuyBtnDelegate");
		Assert.Contains("IncomePropertyInfoPopup/totalCostVal: #CASH " + Utility.FormatNumber(15000, 2), screen);
	}

	[Fact]
	public void TheHospitalHealsTheInjuredForCashAndTime()
	{
		var host = Player();
		UnitInfo infantry = MyProfile.Instance.UnitMgrObj.AllUnitList["infantry"];
		string screen = host.Do("tap MenuManager.ShowScreen HospitalScreenManager");
		// The 4 injured infantry are preselected, 4 population in all.
		Assert.Contains("HospitalScreenManager/selectedValTxt: " + string.Format(Text("custom_selected_txt"), "#POPULATION", 4), screen);
		// At 50 each, 4 infantry cost 200 to heal; the heal time is derived from that cash cost.
		Assert.Contains("HospitalScreenManager/healCostTxt: #CASH " + Utility.FormatNumber(4 * 50, 1), screen);
		Assert.Contains("HospitalScreenManager/healTimeTxt: " + Utility.FormatTime(Utility.CashCostToTime(200)), screen);
		host.Do("tap HospitalScreenManager.HealBtnDelegate");
		Assert.Equal(30000 - 200, Cash.BalanceCash);
		Assert.True(MyProfile.Instance.PropertiesMgrObj.HospitalObj.IsHealingActive);
		// The healed units join only when the heal completes, so 10 are owned until then.
		Assert.Equal(10, infantry.OwnedQty);

		host.Do("wait 1.5");
		Assert.Equal(14, infantry.OwnedQty);
		Assert.Equal(0, infantry.InjuredQty);
		Assert.Equal(4, MyProfile.Instance.StatsObj.UnitHealed);
		// Healing moves the 4 × 5 = 20 reserved upkeep into the actual upkeep: 125 + 20 = 145.
		Assert.Equal(125 + 4 * 5, MyProfile.Instance.UnitMgrObj.ActualUpkeep);
		ModelPlay.SignInAgainAsGuest(host);
		Assert.Equal(14, MyProfile.Instance.UnitMgrObj.AllUnitList["infantry"].OwnedQty);
		// The finished heal was stored, so the next sign-in does not resume it.
		Assert.False(MyProfile.Instance.PropertiesMgrObj.HospitalObj.IsHealingActive);
	}

	// The preselection fills the capacity (20 population) in list order; nothing selected heals nothing.
	[Fact]
	public void TheHospitalSelectsWhatFitsItsCapacity()
	{
		var host = Player();
		MyProfile.Instance.UnitMgrObj.AllUnitList["tank"].InjuredQty = 10;
		string screen = host.Do("tap MenuManager.ShowScreen HospitalScreenManager");
		// 4 infantry (size 1) and (20 - 4) / 3 = 5 tanks.
		Assert.Contains("HospitalScreenManager/selectionPanel/tankSelectionPanel/unitCountVal: 5", screen);
		Assert.Contains("HospitalScreenManager/selectedValTxt: " + string.Format(Text("custom_selected_txt"), "#POPULATION", 19), screen);
		// 4 × 50 for the infantry and 5 × 200 for the tanks give 1200.
		Assert.Contains("HospitalScreenManager/healCostTxt: #CASH " + Utility.FormatNumber(4 * 50 + 5 * 200, 1), screen);
		// A sixth tank does not fit.
		screen = host.Do("tap HospitalScreenManager/selectionPanel/tankSelectionPanel.PlusBtnDelegate");
		// A sixth tank would make 19 + 3 = 22, past the capacity of 20, so the count stays at 5.
		Assert.Contains("HospitalScreenManager/selectionPanel/tankSelectionPanel/unitCountVal: 5", screen);

		for (int i = 0; i < 5; i++)
			host.Do("tap HospitalScreenManager/selectionPanel/tankSelectionPanel.MinusBtnDelegate");
		for (int i = 0; i < 4; i++)
			host.Do("tap HospitalScreenManager/selectionPanel/infantrySelectionPanel.MinusBtnDelegate");
		screen = host.Do("tap HospitalScreenManager.HealBtnDelegate");
		Assert.Contains("InfoPopup/titleTxt: " + Text("select_units_error_title"), screen);
		Assert.Contains("InfoPopup/infoTxt: " + Text("select_units_for_heal_msg"), screen);
		Assert.False(MyProfile.Instance.PropertiesMgrObj.HospitalObj.IsHealingActive);
		// With nothing selected, no heal starts and no cash is taken.
		Assert.Equal(30000, Cash.BalanceCash);
	}

	// A heal finished with gold ends its countdown: the hospital does not complete it again later, and
	// a selection fits the injured left even when fewer remain than were selected on the last visit.
	[Fact]
	public void AFinishedHealStaysFinishedAndTheSelectionFitsTheInjured()
	{
		var host = Player();
		UnitInfo tank = MyProfile.Instance.UnitMgrObj.AllUnitList["tank"];
		tank.InjuredQty = 10;
		host.Do("tap MenuManager.ShowScreen HospitalScreenManager");
		host.Do("tap HospitalScreenManager.HealBtnDelegate");
		host.Do("tap HospitalScreenManager.InstantBtnDelegate");
		// The instant finish healed 5 of the 10 tanks, leaving 5 injured, and stopped the screen's
		// timer.
		Assert.Equal(5, tank.InjuredQty);
		Assert.False(SceneObject<HospitalScreenManager>("HospitalScreenManager").healingTimer.IsActive);
		host.Do("tap HospitalScreenManager/selectionPanel/tankSelectionPanel.MinusBtnDelegate");
		host.Do("tap HospitalScreenManager/selectionPanel/tankSelectionPanel.MinusBtnDelegate");
		string screen = host.Do("wait 1.5");
		// Two minus taps leave 3 tanks, 3 × 3 = 9 population; after the wait the selection is
		// unchanged because the finished heal does not complete again.
		Assert.Contains("HospitalScreenManager/selectedValTxt: " + string.Format(Text("custom_selected_txt"), "#POPULATION", 9), screen);

		// Two of the five tanks are left injured when the player comes back.
		host.Do("tap MenuManager.BackScreenDelegate");
		tank.InjuredQty = 2;
		screen = host.Do("tap MenuManager.ShowScreen HospitalScreenManager");
		// Only 2 injured tanks remain, so the selection drops from 3 to 2: 2 × 3 = 6 population
		// and 2 × 200 = 400 cash.
		Assert.Contains("HospitalScreenManager/selectedValTxt: " + string.Format(Text("custom_selected_txt"), "#POPULATION", 6), screen);
		Assert.Contains("HospitalScreenManager/healCostTxt: #CASH " + Utility.FormatNumber(2 * 200, 1), screen);
	}

	[Fact]
	public void GoldSpeedsUpOrFinishesAHeal()
	{
		var host = Player();
		// A ten-minute heal of the 4 injured infantry, as the player's data can hold.
		HospitalPropertyInfo hospital = MyProfile.Instance.PropertiesMgrObj.HospitalObj;
		UnitInfo infantry = MyProfile.Instance.UnitMgrObj.AllUnitList["infantry"];
		infantry.HealingQty = 4;
		hospital.SelectedUnitList.Add(infantry.ID, infantry);
		// The heal is started directly on the model, with the unit already in its selection,
		// before the screen opens.
		hospital.StartHealing(600);
		host.Do("tap MenuManager.ShowScreen HospitalScreenManager");
		Assert.True(SceneObject<HospitalScreenManager>("HospitalScreenManager").speedUpBtn.interactable);
		host.Do("tap HospitalScreenManager.SpeedUpBtnDelegate");
		// The speed-up cost 99 − 98 = 1 gold.
		Assert.Equal(98, Cash.BalanceGold);
		// The range allows for the time that passes while the test runs.
		Assert.InRange(hospital.TimeRemaining, 594, 595);

		// The instant price is read from the remaining time before the tap, the same way the game
		// prices it.
		int instant = Utility.TimeToGold(hospital.TimeRemaining);
		string screen = host.Do("tap HospitalScreenManager.InstantBtnDelegate");
		Assert.Equal(98 - instant, Cash.BalanceGold);
		Assert.Equal(14, infantry.OwnedQty);
		Assert.False(hospital.IsHealingActive);

		MyProfile.Instance.UnitMgrObj.AllUnitList["tank"].InjuredQty = 1;
		host.Do("tap MenuManager.BackScreenDelegate");
		host.Do("tap MenuManager.ShowScreen HospitalScreenManager");
		hospital.StartHealing(600);
		Cash.SubtrackGold(Cash.BalanceGold);
		screen = host.Do("tap HospitalScreenManager.InstantBtnDelegate");
		Assert.Contains("NotEnoughResourcePopup/titleTxt: " + Text("not_enough_gold_txt"), screen);
		// With no gold, the not-enough-gold popup appears and the heal keeps running.
		Assert.True(hospital.IsHealingActive);
	}

	[Fact]
	public void TheBankTakesDepositsWithTheirFeeAndGivesThemBack()
	{
		var host = Player();
		host.Do("tap MenuManager.ShowScreen BankScreenManager");
		host.Do("set BankScreenManager.depositAmountEntered");
		Assert.Contains("BankScreenManager/depositErrorMsgTxt: " + Text("error_enter_amount"), host.Do("tap BankScreenManager.DepositBtnDelegate"));
		host.Do("set BankScreenManager.depositAmountEntered 15000");
		string screen = host.Do("tap BankScreenManager.DepositBtnDelegate");
		// The 15000 deposit carries a 1500 fee, 10%, leaving 30000 − 16500 = 13500.
		Assert.Equal(30000 - 15000 - 1500, Cash.BalanceCash);
		Assert.Equal(15000, BankSystem.Instance.Balance);
		Assert.Contains("BankScreenManager/bankBalanceValTxt: #CASH " + Utility.FormatNumber(15000, 2), screen);
		// The daily payout on 15000 is 750, 5% of the balance.
		Assert.Contains("BankScreenManager/dailyPayoutTxt: " + string.Format(Text("cust_daily_payout_txt"), "#CASH", Utility.FormatNumber(750, 2)), screen);

		// 13000 and its fee are more than the 13500 left; 6000 is more than the 5000 the level's limit leaves.
		host.Do("set BankScreenManager.depositAmountEntered 13000");
		// 13000 plus its 1300 fee is 14300, more than the 13500 cash.
		Assert.Contains("BankScreenManager/depositErrorMsgTxt: " + Text("error_not_enough_cash_deposit"), host.Do("tap BankScreenManager.DepositBtnDelegate"));
		host.Do("set BankScreenManager.depositAmountEntered 6000");
		// The level's limit of 20000 less the 15000 deposited leaves room for 5000.
		Assert.Contains("BankScreenManager/depositErrorMsgTxt: " + Text("error_exceeding_deposit_limit"), host.Do("tap BankScreenManager.DepositBtnDelegate"));
		Assert.Equal(15000, BankSystem.Instance.Balance);

		host.Do("set BankScreenManager.withdrawAmountEntered 16000");
		host.Do("tap BankScreenManager.WithdrawalTextDelegate");
		// Only 15000 is in the bank, so 16000 cannot be withdrawn.
		Assert.Contains("BankScreenManager/withdrawErrorMsgTxt: " + Text("error_not_enough_cash_withdraw"), host.Do("tap BankScreenManager.WithdrawBtnDelegate"));
		host.Do("set BankScreenManager.withdrawAmountEntered");
		host.Do("tap BankScreenManager.WithdrawalTextDelegate");
		// The quick amounts are 1%, 5% and 10% of the 20000 limit, and add up.
		host.Do("tap BankScreenManager.Prefix3PercBtnDelegate");
		host.Do("tap BankScreenManager.Prefix1PercBtnDelegate");
		host.Do("tap BankScreenManager.WithdrawBtnDelegate");
		Assert.Equal(15000 - 2200, BankSystem.Instance.Balance);
		// 13500 + 2200 = 15700 cash after the withdrawal.
		Assert.Equal(13500 + 2200, Cash.BalanceCash);
	}

	[Fact]
	public void TheBankPaysItsInterestOnceADay()
	{
		var host = Player();
		host.Do("tap MenuManager.ShowScreen BankScreenManager");
		host.Do("set BankScreenManager.depositAmountEntered 10000");
		host.Do("tap BankScreenManager.DepositBtnDelegate");
		long cash = Cash.BalanceCash;
		// The last payout was a day and a minute ago; the cash flow was just collected.
		ServerUpdates.UpdateProfileData("bankPayoutTick", DateTime.UtcNow.AddDays(-1).AddMinutes(-1).Ticks);
		// The cash flow was just collected, so the next sign-in adds no income to the balance
		// checked below.
		ServerUpdates.UpdateProfileData("cashFlowCollectTick", DateTime.UtcNow.Ticks);
		host.Settle();

		ModelPlay.SignInAgainAsGuest(host);
		// 5% of the 10000 deposit is 500.
		Assert.Equal(cash + 500, MyProfile.Instance.CurrencyBalance.BalanceCash);
		ModelPlay.WaitReal(host, 1.5);
		// Neither waiting nor signing in again pays a second time within the same day.
		Assert.Equal(cash + 500, MyProfile.Instance.CurrencyBalance.BalanceCash);
		ModelPlay.SignInAgainAsGuest(host);
		Assert.Equal(cash + 500, MyProfile.Instance.CurrencyBalance.BalanceCash);
	}

	[Fact]
	public void TheCashButtonShowsTheCashFlowFigures()
	{
		var host = Player();
		string screen = host.Do("tap TopPanelManager.CashPanelDelegate");
		// 4 apartments at 100 an hour give 400 income.
		Assert.Contains("CashFlowDetailPopup/totalIncomeTxt: #CASH " + Utility.FormatNumber(400, 2), screen);
		Assert.Contains("CashFlowDetailPopup/totalUpkeepTxt: #CASH " + Utility.FormatNumber(145, 2), screen);
		Assert.Contains("CashFlowDetailPopup/actualUpkeepTxt: #CASH " + Utility.FormatNumber(125, 2), screen);
		// The 4 injured infantry reserve 4 × 5 = 20 upkeep; 125 actual + 20 reserved = 145 total.
		Assert.Contains("CashFlowDetailPopup/reservedUpkeepTxt: #CASH " + Utility.FormatNumber(20, 2), screen);
		// 400 income less the 125 actual upkeep gives 275.
		Assert.Contains("CashFlowDetailPopup/cashFlowTxt: #CASH " + Utility.FormatNumber(275, 2), screen);
	}
}
