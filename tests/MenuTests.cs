/*
 * Runs the menu scene's screens and popups through the GameHost command language and checks the
 * screen dump, the scene name, the quit flag and the game's singletons. Tests start from Veteran,
 * or from Guest where the tutorial's first steps matter. Many tests raise a popup directly,
 * through its singleton or ShowPopupInQueue, and then wait 0.1 s so the popup is on screen before
 * the dump is read. Balances are captured before an action so checks compare changes rather than
 * fixed totals.
 */
using System;
using System.IO;
using System.Linq;
using GameSparks.Server;
using UnityEngine;
using Xunit;
using static Play;

// The menu scene's jobs, run the way a player runs them.
public class MenuTests
{
	[Fact]
	public void HomeShowsThePlayersProfileInTheTopBar()
	{
		// A Guest lands on the Menu scene as a new player at level 1 with 0 XP.
		var host = Guest();
		string screen = host.Screen();
		Assert.Equal("Menu", host.SceneName);
		Assert.Contains("TopPanelManager/screenTitle: Home", screen);
		Assert.Contains("TopPanelManager/playerLevelTxt: Level 1", screen);
		Assert.Contains("TopPanelManager/playerXPTxt: #X#P 0/" + PlayerLevelManager.Instance.RequiredXP, screen);
		Assert.Contains("TopPanelManager/cashTxt/txtComp: " + Utility.FormatNumber(MyProfile.Instance.CurrencyBalance.BalanceCash, 2), screen);
		Assert.Contains("TopPanelManager/goldTxt/txtComp: " + Utility.FormatNumber(MyProfile.Instance.CurrencyBalance.BalanceGold, 2), screen);
		Assert.Contains("TopPanelManager/playerPowerTxt: Power " + Utility.FormatNumber(MyProfile.Instance.Power, 2), screen);
		// Population shows the units' total size over the barrack's current level value.
		Assert.Contains(string.Format("TopPanelManager/populationTxt: #POPULATION {0}/{1}", Utility.FormatNumber(MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize(), 2),
			Utility.FormatNumber(MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue, 2)), screen);
	}

	[Fact]
	public void TheBottomBarSwitchesScreensAndTitles()
	{
		var host = Veteran();
		Assert.Contains("TopPanelManager/screenTitle: Menu", host.Do("set BottomPanelManager.menuToggle true"));
		Assert.Contains("TopPanelManager/screenTitle: Notifications", host.Do("set BottomPanelManager.alertToggle true"));
		// Opening the notifications tab clears the new-notifications flag.
		Assert.False(MyProfile.Instance.NewNotifications);
		Assert.Contains("TopPanelManager/screenTitle: Items", host.Do("set BottomPanelManager.invertoryItemsToggle true"));
		Assert.Contains("TopPanelManager/screenTitle: Home", host.Do("set BottomPanelManager.homeToggle true"));
		// Switching to home turns every other tab's toggle off.
		var bar = SceneObject<BottomPanelManager>("BottomPanelManager");
		Assert.False(bar.menuToggle.isOn || bar.alertToggle.isOn || bar.invertoryItemsToggle.isOn);
	}

	[Fact]
	public void BackClosesThePopupFirstThenReturnsToTheScreenBefore()
	{
		var host = Veteran();
		host.Do("set BottomPanelManager.menuToggle true");
		// The profile opens with UserRegisterPopup on top. The first back closes only the popup,
		// the second returns to Menu, and BackScreenDelegate does the same as that second back.
		string screen = host.Do("tap TopPanelManager.PlayerProfileDelegate");
		Assert.Contains("TopPanelManager/screenTitle: Profile", screen);
		Assert.Contains("UserRegisterPopup [", screen);
		screen = host.Do("back");
		Assert.DoesNotContain("UserRegisterPopup [", screen);
		Assert.Contains("TopPanelManager/screenTitle: Profile", screen);
		Assert.Contains("TopPanelManager/screenTitle: Menu", host.Do("back"));
		host.Do("tap TopPanelManager.PlayerProfileDelegate");
		host.Do("tap UserRegisterPopup.CloseDelegate");
		Assert.Contains("TopPanelManager/screenTitle: Menu", host.Do("tap MenuManager.BackScreenDelegate"));
	}

	[Fact]
	public void PopupsShowOneAtATimeInTheOrderTheyCame()
	{
		var host = Veteran();
		host.Do("tap TopPanelManager.CashPanelDelegate");
		// Show sets the info popup's title and text and the queue holds it. It stays hidden while
		// the cash flow popup is open and appears once back closes that popup.
		InfoPopup.Instance.Show("First", "one");
		BaseUI.m_menuManager.ShowPopupInQueue(InfoPopup.Instance);
		string screen = host.Do("wait 0.1");
		Assert.Contains("CashFlowDetailPopup [", screen);
		Assert.DoesNotContain("InfoPopup [", screen);
		screen = host.Do("back");
		Assert.DoesNotContain("CashFlowDetailPopup [", screen);
		Assert.Contains("InfoPopup/titleTxt: First", screen);
		Assert.DoesNotContain("InfoPopup [", host.Do("tap InfoPopup.OkBtnDelegate"));
	}

	[Fact]
	public void BackOnHomeAsksToQuit()
	{
		var host = Veteran();
		string screen = host.Do("back");
		Assert.Contains("InfoPopup/titleTxt: " + Text("app_quit_title"), screen);
		Assert.Contains("InfoPopup/infoTxt: " + Text("app_quit_msg_txt"), screen);
		// No closes the quit question and stays on Home; the second back asks again and Yes sets
		// the host's quit flag.
		screen = host.Do("tap InfoPopup.NoBtnDelegate");
		Assert.False(host.Quit);
		Assert.Contains("TopPanelManager/screenTitle: Home", screen);
		host.Do("back");
		host.Do("tap InfoPopup.YesBtnDelegate");
		Assert.True(host.Quit);
	}

	[Fact]
	public void TheTopBarCollectsTheCashFlowAndShowsItsDetail()
	{
		var host = Veteran();
		long flow = MyProfile.Instance.StatsObj.CashFlow;
		// The flow must be positive, or the payout check below would pass with no payout at all.
		Assert.True(flow > 0);
		Assert.Contains("TopPanelManager/cashFlowTxt: +" + Utility.FormatNumber(flow, 1) + " in ", host.Screen());
		long cash = MyProfile.Instance.CurrencyBalance.BalanceCash;
		// Waiting the seconds left plus 1.5 passes exactly one collection; for example, 30 s left
		// means a wait of 31.5 s.
		host.Do("wait " + (MyProfile.Instance.TimeRemainingForCashFlowCollection + 1.5));
		Assert.Equal(cash + flow, MyProfile.Instance.CurrencyBalance.BalanceCash);
		Assert.Contains("TopPanelManager/cashTxt/txtComp: " + Utility.FormatNumber(cash + flow, 1), host.Screen());
		string screen = host.Do("tap TopPanelManager.CashPanelDelegate");
		Assert.Contains("CashFlowDetailPopup/cashFlowTxt: ", screen);
		Assert.Contains("CashFlowDetailPopup/totalIncomeTxt: ", screen);
		Assert.Contains("CashFlowDetailPopup/totalUpkeepTxt: ", screen);
	}

	[Fact]
	public void GainingALevelQueuesTheLevelUpPopupAndAddsItsRewards()
	{
		var host = Veteran();
		long cash = MyProfile.Instance.CurrencyBalance.BalanceCash;
		long gold = MyProfile.Instance.CurrencyBalance.BalanceGold;
		int skillPoints = MyProfile.Instance.SkillPoints;
		// As an XP item does: a true AddXP queues the popup.
		Assert.True(PlayerLevelManager.Instance.AddXP(PlayerLevelManager.Instance.RequiredXP - PlayerLevelManager.Instance.CurrentXP));
		// With AddXP true, the popup gets the level data and is queued, and the top bar is
		// refreshed.
		LevelUpPopup.Instance.PlayerLevelDataObj = PlayerLevelManager.Instance.PlayerLevelDataObj;
		BaseUI.m_menuManager.ShowPopupInQueue(LevelUpPopup.Instance);
		TopPanelManager.Instance.UpdateLevelPanel();
		PlayerLevelData level = PlayerLevelManager.Instance.PlayerLevelDataObj;
		string screen = host.Do("wait 0.1");
		Assert.Contains("LevelUpPopup/prevLevelNumberTxt: 1", screen);
		Assert.Contains("LevelUpPopup/currentLevelNumberTxt: 2", screen);
		Assert.Contains("LevelUpPopup/reward2Txt: " + level.GoldReward, screen);
		Assert.Contains("TopPanelManager/playerLevelTxt: Level 2", screen);
		// The cash, gold and skill point rewards are added before Continue is tapped.
		Assert.Equal(cash + level.CashReward, MyProfile.Instance.CurrencyBalance.BalanceCash);
		Assert.Equal(gold + level.GoldReward, MyProfile.Instance.CurrencyBalance.BalanceGold);
		Assert.Equal(skillPoints + level.SkillPoints, MyProfile.Instance.SkillPoints);
		Assert.Equal(2, MyProfile.Instance.PlayerLevel);
		screen = host.Do("tap LevelUpPopup.ContinueBtnDelegate");
		Assert.DoesNotContain("LevelUpPopup [", screen);
		Assert.Contains("TopPanelManager/goldTxt/txtComp: " + Utility.FormatNumber(gold + level.GoldReward, 1), screen);
	}

	[Fact]
	public void ANewPlayerPlaysTheTutorialStepByStep()
	{
		var host = Guest();
		string screen = host.Screen();
		Assert.Equal(1, FTUEConfigManager.Instance.CurrentStep);
		Assert.Contains("SergeantReportingPopup/commanderNameTxt: Commander " + MyProfile.Instance.PlayerName, screen);
		screen = host.Do("tap SergeantReportingPopup.ContinueBtnDelegate");
		Assert.Contains("NPCOneTextPopup/infoOneTxt: " + Text("ftue_build_barrack_txt"), screen);
		Assert.DoesNotContain("SergeantReportingPopup [", screen);
		screen = host.Do("tap NPCOneTextPopup.ContinueBtnDelegate");
		Assert.Contains("FacilityPropertyInfoPopup/nameTxt: Barrack", screen);
		host.Do("tap FacilityPropertyInfoPopup.UpgradeBtnDelegate");
		// The first continue, the second continue and the upgrade tap bring the tutorial to step
		// 4.
		Assert.Equal(4, FTUEConfigManager.Instance.CurrentStep);
		// Waiting out the barrack upgrade plus 1 s completes it at level 2 and moves the tutorial
		// on.
		screen = host.Do("wait " + (MyProfile.Instance.PropertiesMgrObj.Barrack.TimeRemainingToCompleteUpgrade + 1));
		Assert.Equal(2, MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevel);
		Assert.DoesNotContain("FacilityPropertyInfoPopup [", screen);
		Assert.Contains("NPCOneTextPopup/infoOneTxt: " + Text("ftue_deploy_units_txt"), screen);
		screen = host.Do("tap NPCOneTextPopup.ContinueBtnDelegate");
		Assert.Contains("NPCOneTextPopup/infoOneTxt: " + Text("ftue_complete_txt"), screen);
		screen = host.Do("tap NPCOneTextPopup.ContinueBtnDelegate");
		Assert.DoesNotContain("NPCOneTextPopup [", screen);
		Assert.True(FTUEConfigManager.Instance.IsFTUECompleted);
	}

	[Fact]
	public void TheTutorialResumesAtTheSavedStep()
	{
		var host = Guest();
		host.Do("tap SergeantReportingPopup.ContinueBtnDelegate");
		// Sign out and in again on the same device.
		host.Do("tap TopPanelManager.PlayerProfileDelegate");
		// This goes out through the login screen and back to the account choice, then signs in
		// again as a guest on the same device.
		host.Do("tap UserRegisterPopup.LoginBtnDelegate");
		host.Do("tap LoginScreenManager.BackBtnDegelate");
		string screen = host.Do("tap ChooseAccountScreenManager.GuestSignInDegelate");
		Assert.Equal("Menu", host.SceneName);
		// Step 2 was saved after the first continue, so the sergeant popup is skipped.
		Assert.Equal(2, FTUEConfigManager.Instance.CurrentStep);
		Assert.Contains("NPCOneTextPopup/infoOneTxt: " + Text("ftue_build_barrack_txt"), screen);
		Assert.DoesNotContain("SergeantReportingPopup [", screen);
	}

	[Fact]
	public void BackDuringTheTutorialAsksToQuitAndPausesIt()
	{
		var host = Guest();
		// Back hides the tutorial popup behind the quit question; No brings it back at step 1.
		string screen = host.Do("back");
		Assert.Contains("InfoPopup/titleTxt: " + Text("app_quit_title"), screen);
		Assert.DoesNotContain("SergeantReportingPopup [", screen);
		screen = host.Do("tap InfoPopup.NoBtnDelegate");
		Assert.Contains("SergeantReportingPopup/commanderNameTxt", screen);
		Assert.Equal(1, FTUEConfigManager.Instance.CurrentStep);
		Assert.Contains("TopPanelManager/screenTitle: Home", screen);
		host.Do("back");
		host.Do("tap InfoPopup.YesBtnDelegate");
		Assert.True(host.Quit);
	}

	[Fact]
	public void TheMenuScreenOpensTheShopHelpAndSettingsAndKeepsTheMusicVolume()
	{
		var host = Veteran();
		host.Do("set BottomPanelManager.menuToggle true");
		var menu = SceneObject<MenuScreenManager>("menuScr");
		// The buttons pass their screens, as the scene binds them.
		menu.SettingsBtnDelegate(SceneObject<BaseScreen>("settingsScr"));
		Assert.Contains("TopPanelManager/screenTitle: Settings", host.Do("wait 0.1"));
		Assert.Contains("TopPanelManager/screenTitle: Menu", host.Do("back"));
		menu.HelpAndFAQBtnDelegate(SceneObject<BaseScreen>("helpAndFAQScr"));
		Assert.Contains("TopPanelManager/screenTitle: Help & FAQ", host.Do("wait 0.1"));
		Assert.Contains("TopPanelManager/screenTitle: Menu", host.Do("tap MenuManager.BackScreenDelegate"));
		// Console.Out is swapped to capture the URL the privacy button opens, and it is restored
		// in finally even if the tap throws.
		var output = new StringWriter();
		TextWriter stdout = Console.Out;
		Console.SetOut(output);
		try
		{
			host.Do("tap menuScr.PrivacyPolicyBtnDelegate");
		}
		finally
		{
			Console.SetOut(stdout);
		}
		Assert.Contains("OpenURL: https://", output.ToString());
		menu.ShopBtnDelegate(SceneObject<ShopScreenManager>("ShopScreenManager"));
		Assert.Contains("TopPanelManager/screenTitle: Shop", host.Do("wait 0.1"));

		// With nothing set, the stored music volume reads the maximum.
		Assert.Equal(MusicController.MAX_MUSIC_VOL, PlayerPrefs.GetFloat("MusicVol", 0));
		MusicController.Instance.MusicVol = 0.2f;
		Assert.Equal(0.2f, PlayerPrefs.GetFloat("MusicVol", 0));
		// The background music already playing takes the new volume.
		host.Do("wait 0.1");
		// The main background track's source takes the new volume after a frame.
		Assert.Equal(0.2f, MusicController.Instance.MusicSourceList.Find(x => x.MusicType == eMusicType.MainBG).MusicSource.volume);
	}

	[Fact]
	public void APlainInfoPopupAnswersNoEarlierCaller()
	{
		var host = Veteran();
		var answers = new System.Collections.Generic.List<InfoPopup.eInfoPopupCallback>();
		// The YES/NO popup's callback records NO. The later plain OK popup is shown with no
		// callback, and the list must still hold only NO, so OK does not call the earlier callback
		// again.
		InfoPopup.Instance.Show("Remove", "Remove the player?", InfoPopup.eInfoPopupType.YESNO, answer => answers.Add(answer));
		host.Do("wait 0.1");
		host.Do("tap InfoPopup.NoBtnDelegate");
		InfoPopup.Instance.Show("First", "one");
		host.Do("wait 0.1");
		host.Do("tap InfoPopup.OkBtnDelegate");
		Assert.Equal(new[] { InfoPopup.eInfoPopupCallback.NO }, answers);
	}

	[Fact]
	public void AGuestLinksTheAccountToAnEmailAndLogsInWithIt()
	{
		var host = Veteran();
		string name = MyProfile.Instance.PlayerName;
		host.Do("tap TopPanelManager.PlayerProfileDelegate");
		// A blank e-mail and a blank password are each rejected with their own status message
		// before registration succeeds.
		Assert.Contains("UserRegisterPopup/statusTxt: " + Text("email_cant_blank_txt"), host.Do("tap UserRegisterPopup.RegisterDelegate"));
		host.Do("set UserRegisterPopup.emailIF guest@example.com");
		Assert.Contains("UserRegisterPopup/statusTxt: " + Text("password_cant_blank_txt"), host.Do("tap UserRegisterPopup.RegisterDelegate"));
		host.Do("set UserRegisterPopup.passwordIF secret1");
		host.Do("set UserRegisterPopup.confirmPasswordIF secret1");
		string screen = host.Do("tap UserRegisterPopup.RegisterDelegate");
		Assert.DoesNotContain("UserRegisterPopup [", screen);
		Assert.Contains("InfoPopup/titleTxt: " + Text("account_linked_title"), screen);
		host.Do("tap InfoPopup.OkBtnDelegate");
		// Once linked, the profile tap no longer raises UserRegisterPopup.
		Assert.DoesNotContain("UserRegisterPopup [", host.Do("tap TopPanelManager.PlayerProfileDelegate"));

		// A new start of the game: log in with the e-mail.
		host.LoadScene("Splash");
		// Settle lets the splash scene reach the account choice before the e-mail sign-in is
		// tapped.
		host.Settle();
		host.Do("tap ChooseAccountScreenManager.EmailSignInDelegate");
		host.Do("tap UserRegisterScreenManager.LoginBtnDelegate");
		host.Do("set LoginScreenManager.emailIF guest@example.com");
		host.Do("set LoginScreenManager.passwordIF secret1");
		host.Do("tap LoginScreenManager.LoginDelegate");
		Assert.Equal("Menu", host.SceneName);
		// The same name and a finished tutorial show that the e-mail login reached the linked
		// account.
		Assert.Equal(name, MyProfile.Instance.PlayerName);
		Assert.True(FTUEConfigManager.Instance.IsFTUECompleted);
	}

	[Fact]
	public void TheRegisterPopupsLoginLogsOutToTheLoginScreen()
	{
		var host = Veteran();
		host.Do("tap TopPanelManager.PlayerProfileDelegate");
		// The popup's login logs out: the scene goes back to Splash with the login screen and no
		// authentication.
		string screen = host.Do("tap UserRegisterPopup.LoginBtnDelegate");
		Assert.Equal("Splash", host.SceneName);
		Assert.Contains("LoginScreenManager [", screen);
		Assert.False(GameSparks.Core.GS.Authenticated);
	}

	[Fact]
	public void AnUnansweredRequestShowsTheConnectionLostPopup()
	{
		var host = Veteran();
		// Held responses never answer, and the flag is reset in finally so it does not outlast
		// this test.
		BackendServer.HoldResponses = true;
		try
		{
			host.Do("set BottomPanelManager.alertToggle true");
			// The popup is absent at 10 s and present 11 s later, so the request timeout falls
			// between the two.
			Assert.DoesNotContain("ConnectionLostPopup [", host.Do("wait 10"));
			string screen = host.Do("wait 11");
			Assert.Contains("ConnectionLostPopup/titleTxt: " + Text("connection_lost_title"), screen);
			Assert.False(GameSparks.Core.GS.Available);
			// The back key does nothing now.
			Assert.Contains("ConnectionLostPopup [", host.Do("back"));
		}
		finally
		{
			BackendServer.HoldResponses = false;
		}
		// Reconnect returns to Splash with the connection available again.
		host.Do("tap ConnectionLostPopup.ReconnectBtnDelegate");
		Assert.Equal("Splash", host.SceneName);
		Assert.True(GameSparks.Core.GS.Available);
	}

	[Fact]
	public void SkipTimeSpendsGoldOrAsksForMore()
	{
		var host = Veteran();
		var popup = SceneObject<SkipTimePopup>("SkipTimePopup");
		long gold = MyProfile.Instance.CurrencyBalance.BalanceGold;
		bool skipped = false;
		// A cost of 5 is paid from gold and the callback runs.
		popup.ShowPopup("Skip", "Skip the wait?", "SKIP", 5, () => skipped = true);
		Assert.Contains("SkipTimePopup/costTxt: #GOLD " + Utility.FormatNumber(5, 2), host.Do("wait 0.1"));
		host.Do("tap SkipTimePopup.SkipNowDelegate");
		Assert.True(skipped);
		Assert.Equal(gold - 5, MyProfile.Instance.CurrencyBalance.BalanceGold);

		// Here the balance is 5 below the stored gold and the cost is 10 above it, so 15 is
		// missing. The callback would set skipped to false; it stays true, so it is not called
		// when gold is short.
		popup.ShowPopup("Skip", "Skip the wait?", "SKIP", (int)gold + 10, () => skipped = false);
		host.Do("wait 0.1");
		string screen = host.Do("tap SkipTimePopup.SkipNowDelegate");
		Assert.True(skipped);
		Assert.Contains("NotEnoughResourcePopup/titleTxt: " + Text("not_enough_gold_txt"), screen);
		Assert.Contains("NotEnoughResourcePopup/requiredResourceTxt: " + string.Format(Text("cust_required_resource_txt"), "#GOLD", Utility.FormatNumber(15, 2)), screen);
		Assert.Contains("TopPanelManager/screenTitle: Shop", host.Do("tap NotEnoughResourcePopup.ShopBtnDelegate"));
	}

	[Fact]
	public void NotEnoughCashBuysTheShortfallWithGold()
	{
		var host = Veteran();
		long cash = MyProfile.Instance.CurrencyBalance.BalanceCash;
		long gold = MyProfile.Instance.CurrencyBalance.BalanceGold;
		bool retried = false;
		NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Cash;
		NotEnoughResourcePopup.Instance.Quantity = 1000;
		NotEnoughResourcePopup.Instance.AddListner(() => retried = true);
		NotEnoughResourcePopup.Instance.Show();
		// CashToGold gives the gold price of the missing 1000 cash. Buying charges that gold, adds
		// the cash and calls the listener so the blocked action can be tried again.
		int cost = Utility.CashToGold(1000);
		Assert.Contains("NotEnoughResourcePopup/costTxt: #GOLD " + cost, host.Do("wait 0.1"));
		host.Do("tap NotEnoughResourcePopup.BuyBtnDelegate");
		Assert.True(retried);
		Assert.Equal(cash + 1000, MyProfile.Instance.CurrencyBalance.BalanceCash);
		Assert.Equal(gold - cost, MyProfile.Instance.CurrencyBalance.BalanceGold);
	}

	[Fact]
	public void LimitReachedGoesToTheFacilityThatRaisesIt()
	{
		var host = Veteran();
		var popup = SceneObject<LimitReachedPopup>("LimitReachedPopup");
		// A unit limit sends the player to the barrack's upgrade popup.
		popup.LimitType = eLimitType.Unit;
		BaseUI.m_menuManager.ShowPopupInQueue(popup);
		host.Do("wait 0.1");
		string screen = host.Do("tap LimitReachedPopup.GotoBtnDelegate");
		Assert.DoesNotContain("LimitReachedPopup [", screen);
		Assert.Contains("FacilityPropertyInfoPopup/nameTxt: Barrack", screen);
	}

	[Fact]
	public void InstantCompleteFinishesTheRunningUpgradeForGold()
	{
		var host = Veteran();
		FacilityPropertyInfo hq = MyProfile.Instance.PropertiesMgrObj.Headquarter;
		hq.StartUpgrade();
		var popup = SceneObject<InstantCompleteUpgradePopup>("InstantCompleteUpgradePopup");
		popup.InstantUpgradeType = InstantCompleteUpgradePopup.eInstantUpgradeType.Facility;
		popup.UpgradingFacilityPropertyInfo = hq;
		BaseUI.m_menuManager.ShowPopupInQueue(popup);
		// The cost is computed from the time left before the popup shows; a cost of 0 shows the
		// free label in place of a gold price.
		int cost = Utility.TimeToGold(hq.TimeRemainingToCompleteUpgrade);
		long gold = MyProfile.Instance.CurrencyBalance.BalanceGold;
		Assert.Contains("InstantCompleteUpgradePopup/costTxt: " + (cost > 0 ? "#GOLD " + cost : Text("free_txt")), host.Do("wait 0.1"));
		host.Do("tap InstantCompleteUpgradePopup.InstantBtnDelegate");
		// Completing instantly raises the headquarters to level 2 and charges exactly that cost.
		Assert.Equal(2, hq.CurrentLevel);
		Assert.Equal(gold - cost, MyProfile.Instance.CurrencyBalance.BalanceGold);
	}
	[Fact]
	public void AFinishedUnitUpgradeIsNotifiedWithTheUnit()
	{
		var host = Veteran();
		UnitInfo infantry = MyProfile.Instance.UnitMgrObj.AllUnitList["infantry"];
		infantry.StartUpgrade();
		host.Do("wait " + (infantry.TimeRemainingToCompleteUpgrade + 1));
		Assert.Equal(2, infantry.CurrentLevel);
		// The notification's data holds the unit id and the new level as strings.
		NotificationItemInfo item = NotificationSystem.Instance.NotificationItemList.First(n => n.NotificationType == eNotificationType.UnitUpgradeCompleted);
		Assert.Equal("infantry", item.Data["unit_id"]);
		Assert.Equal("2", item.Data["level"]);
		Assert.True(MyProfile.Instance.NewNotifications);
	}

	[Fact]
	public void TheConfirmPopupAnswersWithTheButtonTapped()
	{
		var host = Veteran();
		// Starts at Close so the checks can tell whether the callback actually ran.
		ConfirmPopup.eConfirmPopupCallback answer = ConfirmPopup.eConfirmPopupCallback.Close;
		ConfirmPopup.Instance.Show("Supplies", "Use the pack?", "OK", ConfirmPopup.eConfirmPopupType.CONFIRM, result => answer = result);
		string screen = host.Do("wait 0.1");
		Assert.Contains("ConfirmPopup/titleTxt: Supplies", screen);
		Assert.Contains("ConfirmPopup/confirmBtnTxt: OK", screen);
		host.Do("tap ConfirmPopup.ConfirmBtnDelegate");
		Assert.Equal(ConfirmPopup.eConfirmPopupCallback.YES, answer);
		// A GOTO popup with an empty button text closes on its go-to button and answers GOTO.
		ConfirmPopup.Instance.Show("Low Cash Flow", "Buy income properties.", string.Empty, ConfirmPopup.eConfirmPopupType.GOTO, result => answer = result);
		host.Do("wait 0.1");
		Assert.DoesNotContain("ConfirmPopup [", host.Do("tap ConfirmPopup.GotoBtnDelegate"));
		Assert.Equal(ConfirmPopup.eConfirmPopupCallback.GOTO, answer);
	}
}
