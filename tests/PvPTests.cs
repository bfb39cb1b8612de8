using System.Linq;
using Xunit;
using static Play;

// Player versus player: the first guest (device-1) is attacked, the second (device-2)
// attacks. data/: a veteran has 30000 cash, 10 infantry, 2 tanks and 2 bunkers; captain_1 commands
// 20 of army, 16 of it filled (loot capacity 1600). bot_1: 5000 cash, 5 infantry, a bunker. A win
// gives 40 XP (a loss 15), half against a bot; phase 1 adds 5% of loot and XP; 30% of a player's
// cash is lootable; an attacked opponent waits 30 s.
public class PvPTests
{
	const string Ground = "BattleGroundScreenManager/";
	const string Result = "BattleResultScreenManager/";

	static void Shows(string screen, params string[] lines)
	{
		foreach (string line in lines)
			Assert.Contains(line, screen);
	}

	// The tutorial, as Play.Veteran plays it, for the guest signed in now.
	static void PlayTutorial(GameHost host)
	{
		host.Do("tap SergeantReportingPopup.ContinueBtnDelegate");
		host.Do("tap NPCOneTextPopup.ContinueBtnDelegate");
		host.Do("tap FacilityPropertyInfoPopup.UpgradeBtnDelegate");
		host.Do("tap FacilityPropertyInfoPopup.InstantBtnDelegate");
		host.Do("tap NPCOneTextPopup.ContinueBtnDelegate");
		host.Do("tap NPCOneTextPopup.ContinueBtnDelegate");
	}

	// A new player owns no captain, so no unit could join an attack.
	static void RecruitCaptain(GameHost host)
	{
		host.Do("tap MenuManager.ShowScreen LeadersScreenManager");
		host.Do("tap captain_1.RecruitDelegate");
		host.Do("tap CaptainPopup.RecruitDelegate");
		host.Do("tap CaptainPopup.CloseDelegate");
	}

	static string Battleground(GameHost host)
	{
		return host.Do("tap MenuManager.ShowScreen BattleGroundScreenManager");
	}

	// The second guest plays the tutorial; the first player's id and name come back.
	static string SecondPlayer(GameHost host, out string firstName)
	{
		string first = MyProfile.Instance.PlayerId;
		firstName = MyProfile.Instance.PlayerName;
		ModelPlay.SignInAgainAsGuest(host, "device-2");
		PlayTutorial(host);
		return first;
	}

	// The first player beats bot_2, keeping 6 of its 12 units and at most the given cash; the
	// second recruits its captain and opens the battleground.
	static string Weakened(GameHost host, long cash, out string firstName)
	{
		RecruitCaptain(host);
		Battleground(host);
		host.Do("tap bot_2.AttackDelegate");
		Assert.Contains(Result + "battleResultStatusTxt: YOU WIN", Fight(host));
		Continue(host);
		MyProfile.Instance.CurrencyBalance.SubtrackCash(System.Math.Max(0, MyProfile.Instance.CurrencyBalance.BalanceCash - cash));
		string first = SecondPlayer(host, out firstName);
		RecruitCaptain(host);
		Battleground(host);
		return first;
	}

	// Attacks with the units selected and waits for the result screen.
	static string Fight(GameHost host)
	{
		host.Do("tap UnitSelectionScreenManager.AttackDelegate");
		return WaitForResult(host);
	}

	static string Continue(GameHost host)
	{
		return host.Do("tap BattleResultScreenManager.ContinueBtnDelegate");
	}

	static string WaitForResult(GameHost host)
	{
		for (int i = 0; i < 60 && host.Find("BattleResultScreenManager") == null; i++)
			host.Do("wait 0.5");
		return host.Screen();
	}

	// Buys an 8-hour shield in the store and uses it.
	static void UseShield(GameHost host)
	{
		host.Do("tap TopPanelManager.ShieldPanelDelegate");
		host.Do("tap bronzeShieldStorePanel.BuyBtnDelegate");
		host.Do("tap InventoryItemBuyPopup.BuyBtnDelegate");
		host.Do("set inventoryScr.invetoryToggle true");
		host.Do("tap shield_pack1.UseBtnDelegate");
		Assert.True(ShieldManager.Instance.IsShieldActive);
	}

	static long Value(string screen, string field)
	{
		return long.Parse(screen.Split(Result + field + ": ")[1].Split('\n')[0]);
	}

	[Fact]
	public void InfoShowsTheOpponentsUnitCountsOnlyAsAnEstimate()
	{
		var host = Veteran();
		// An intelligence centre at level 2 reveals the units.
		MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.Upgrade();
		MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.Upgrade();
		Battleground(host);
		string screen = host.Do("tap bot_1.InfoDelegate");
		Assert.Contains("OpponentInfoScreenManager/armyUnitsGrid/infantry/owned_count: ~X ", screen);
		Assert.DoesNotContain("infantry/owned_count: X 5", screen);
	}

	[Fact]
	public void AFailedFetchOfAPlayersProfileTakesTheConnectingStatusDown()
	{
		var host = Veteran();
		string firstName;
		string first = SecondPlayer(host, out firstName);
		Battleground(host);
		// The player is unknown to the backend now: its profile fetch fails.
		OpponentProfile opponent = PvPOpponentsManager.Instance.OpponentProfileList[first];
		typeof(Profile).GetField("m_playerId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(opponent, "gone");
		Assert.DoesNotContain("OpponentInfoScreenManager [", host.Do("tap " + first + ".InfoDelegate"));
		Assert.Null(host.Find("MenuManager/connectingStatusPanel"));
		Assert.DoesNotContain("UnitSelectionScreenManager [", host.Do("tap " + first + ".AttackDelegate"));
		Assert.Null(host.Find("MenuManager/connectingStatusPanel"));
		opponent.LastAttackTimeTick = System.DateTime.UtcNow.Ticks;
		host.Do("tap " + first + ".AttackNowDelegate");
		Assert.DoesNotContain("UnitSelectionScreenManager [", host.Do("tap SkipTimePopup.SkipNowDelegate"));
		Assert.Null(host.Find("MenuManager/connectingStatusPanel"));
	}

	[Fact]
	public void AttackNowWithTheOwnShieldUpStillCostsTheSkip()
	{
		var host = Veteran();
		RecruitCaptain(host);
		UseShield(host);
		Battleground(host);
		OpponentProfile bot = PvPOpponentsManager.Instance.OpponentProfileList["bot_1"];
		bot.LastAttackTimeTick = System.DateTime.UtcNow.Ticks;
		host.Do("tap bot_1.AttackNowDelegate");
		long gold = MyProfile.Instance.CurrencyBalance.BalanceGold;
		int cost = Utility.TimeToGold(bot.TimeRemainingToAttack);
		string screen = host.Do("tap ShieldDeactivateConfirmPopup.ContinueBtnDelegate");
		Shows(screen, "SkipTimePopup/popupTitle: " + Text("attack_now_title"), "SkipTimePopup/costTxt: #GOLD " + cost);
		Assert.DoesNotContain("UnitSelectionScreenManager [", screen);
		Assert.Contains("UnitSelectionScreenManager [", host.Do("tap SkipTimePopup.SkipNowDelegate"));
		Assert.Equal(gold - cost, MyProfile.Instance.CurrencyBalance.BalanceGold);
		Assert.Equal(0, bot.TimeRemainingToAttack);
	}

	[Fact]
	public void TheBattlegroundListsPlayersAndBotsAndARefreshInTheCooldownCostsGold()
	{
		var host = Veteran();
		long firstPower = MyProfile.Instance.Power;
		string firstName;
		string first = SecondPlayer(host, out firstName);
		string screen = Battleground(host);
		string row = Ground + "opponentListPanel/" + first + "/";
		Shows(screen, Ground + "ammoRequiredTxt: Needs #AMMO 1", row + "opponentPlayerLevel: Level 1", row + "opponentName: " + firstName,
			row + "opponentPower: Power " + Utility.FormatNumber(firstPower, 2), row + "phaseInfoTxt: Phase 1 of 3",
			Ground + "refreshRemainingTimeTxt/timerTxt: Refresh in ");
		// Bots show no power and have one phase.
		Shows(screen, "bot_1/opponentName: Recruit Rex", "bot_1/phaseInfoTxt: Phase 1 of 1");
		Assert.DoesNotContain("bot_1/opponentPower", screen);

		long gold = MyProfile.Instance.CurrencyBalance.BalanceGold;
		int cost = Utility.TimeToGold(PvPOpponentsManager.Instance.TimeRemaining);
		Shows(host.Do("tap BattleGroundScreenManager.RefreshBtnDelegate"), "SkipTimePopup/popupTitle: Refresh Now", "SkipTimePopup/costTxt: #GOLD " + cost);
		screen = host.Do("tap SkipTimePopup.SkipNowDelegate");
		Assert.Equal(gold - cost, MyProfile.Instance.CurrencyBalance.BalanceGold);
		Assert.Contains(row + "opponentName: " + firstName, screen);
	}

	[Fact]
	public void AnAttackedPlayerWaitsItsTurnOrGoldSkipsItAndRemovingItAsksFirst()
	{
		var host = Veteran();
		string firstName;
		string first = SecondPlayer(host, out firstName);
		RecruitCaptain(host);
		Battleground(host);
		host.Do("tap " + first + ".AttackDelegate");
		Fight(host);
		string row = "opponentListPanel/" + first;
		Shows(Continue(host), row + "/phaseInfoTxt: Phases completed: 1", row + "/preparingAttackTimer/timerTxt: Preparing: ");
		OpponentProfile opponent = PvPOpponentsManager.Instance.OpponentProfileList[first];
		// The info screen hides Attack while the opponent prepares.
		host.Do("tap " + first + ".InfoDelegate");
		Assert.Null(host.Find("OpponentInfoScreenManager/attackBtnObj"));
		host.Do("tap MenuManager.BackScreenDelegate");

		// Attack Now buys the wait off with gold.
		long gold = MyProfile.Instance.CurrencyBalance.BalanceGold;
		int cost = Utility.TimeToGold(opponent.TimeRemainingToAttack);
		Shows(host.Do("tap " + first + ".AttackNowDelegate"), "SkipTimePopup/popupTitle: " + Text("attack_now_title"), "SkipTimePopup/costTxt: #GOLD " + cost);
		Assert.Contains("UnitSelectionScreenManager [", host.Do("tap SkipTimePopup.SkipNowDelegate"));
		Assert.Equal(gold - cost, MyProfile.Instance.CurrencyBalance.BalanceGold);
		Assert.Equal(0, PvPOpponentsManager.Instance.OpponentProfileList[first].TimeRemainingToAttack);
		Assert.Contains(row + "/phaseInfoTxt: Phase 2 of 3", host.Do("tap MenuManager.BackScreenDelegate"));

		// Past phase 1 the row offers Remove, which asks first.
		Assert.NotNull(host.Find(row + "/removeBtnObj"));
		Shows(host.Do("tap " + first + ".RemoveBtnDelegate"), "InfoPopup/titleTxt: Remove Player", "InfoPopup/infoTxt: Remove this player from your opponent list?");
		host.Do("tap InfoPopup.NoBtnDelegate");
		Assert.NotNull(host.Find(row));
		host.Do("tap " + first + ".RemoveBtnDelegate");
		host.Do("tap InfoPopup.YesBtnDelegate");
		Assert.Null(host.Find(row));
		Assert.False(PvPOpponentsManager.Instance.OpponentProfileList.ContainsKey(first));
		// The backend leaves it out of the next list too.
		string screen = host.Do("tap BattleGroundScreenManager.RefreshBtnDelegate");
		if (host.Find("SkipTimePopup") != null)
			screen = host.Do("tap SkipTimePopup.SkipNowDelegate");
		Assert.Contains(Ground + "opponentListPanel/bot_1/", screen);
		Assert.Null(host.Find(row));
	}

	[Fact]
	public void InfoShowsTheOpponentAndWhatTheIntelligenceCentreCannotYetReveal()
	{
		var host = Veteran();
		long firstPower = MyProfile.Instance.Power;
		long firstCash = MyProfile.Instance.CurrencyBalance.BalanceCash;
		string firstName;
		string first = SecondPlayer(host, out firstName);
		Battleground(host);
		const string Info = "OpponentInfoScreenManager/";
		const string Needs = ": Needs Intelligence Center level ";
		// No intelligence centre is built: each section names the level it needs.
		Shows(host.Do("tap " + first + ".InfoDelegate"), Info + "opponentPlayerLevel: Level 1", Info + "opponentName: " + firstName,
			Info + "opponentPower: Power " + Utility.FormatNumber(firstPower, 2),
			Info + "lootAvailableTxt: Loot available: #CASH " + Utility.FormatNumber(firstCash * 30 / 100, 2),
			Info + "unitsLockInfoTxt0" + Needs + 2, Info + "captainsLockInfoTxt0" + Needs + 3, Info + "defenseLockInfoTxt" + Needs + 4,
			Info + "mercLockInfoTxt" + Needs + 5, Info + "militaryDrillBonusesLockTxt" + Needs + 6, Info + "playerBonusesLockTxt" + Needs + 7);
		Assert.Contains("IntelligenceUnlockDetailPopup [", host.Do("tap OpponentInfoScreenManager.InfoBtnDelegate"));
		host.Do("tap IntelligenceUnlockDetailPopup.OkBtnDelegate");

		// Shielded, the first player's row offers Remove and Info tells that it cannot be attacked.
		ModelPlay.SignInAgainAsGuest(host, "device-1");
		UseShield(host);
		ModelPlay.SignInAgainAsGuest(host, "device-2");
		Battleground(host);
		Assert.NotNull(host.Find("opponentListPanel/" + first + "/removeBtnObj"));
		string screen = host.Do("tap " + first + ".InfoDelegate");
		Assert.Contains("OpponentShieldActiveInfoPopup/custInfoTxt: <color=lightblue>" + firstName + "</color> is protected by a shield. You can't attack now.", screen);
		Assert.DoesNotContain("OpponentInfoScreenManager [", screen);
	}

	[Fact]
	public void AnAttackSpendsAmmoFightsTheBattleEvenPastTheBackKeyAndShowsTheOutcome()
	{
		var host = Veteran();
		RecruitCaptain(host);
		Battleground(host);
		// The army is preselected up to its captain's capacity; missiles have no captain.
		const string Selection = "UnitSelectionScreenManager/";
		Shows(host.Do("tap bot_1.AttackDelegate"), Selection + "armyCommandingCapacityTxt: #POPULATION 16/20",
			Selection + "selectedUnitGrid/infantrySelectedPanel/quantityTxt: X 10", Selection + "selectedUnitGrid/tankSelectedPanel/quantityTxt: X 2",
			Selection + "missilesSelectionList/rocketSelectionPanel/unitCountVal: 0", Selection + "selectedUnitsLootCapacityTxt: Loot capacity: 1.60K");

		long ammo = EnergyManager.Instance.AmmoObj.CurrentEnergyCount;
		long cash = MyProfile.Instance.CurrencyBalance.BalanceCash;
		int xp = PlayerLevelManager.Instance.CurrentXP;
		Assert.Contains("BattleScreenManager/opponentNameTxt: Recruit Rex", host.Do("tap UnitSelectionScreenManager.AttackDelegate"));
		Assert.Equal(ammo - 1, EnergyManager.Instance.AmmoObj.CurrentEnergyCount);
		// The back key mid-battle asks to quit; the battle goes on.
		Shows(host.Do("back"), "InfoPopup/titleTxt: " + Text("app_quit_title"), "BattleScreenManager/battleStatusTxt: ");
		host.Do("tap InfoPopup.NoBtnDelegate");
		// The loot capacity (1600) is below the bot's 5000; phase 1 adds 5%; a bot gives half of 40 XP.
		Shows(WaitForResult(host), Result + "battleResultStatusTxt: YOU WIN", Result + "cashLootedTxt: Cash looted: #CASH 1.60K",
			Result + "xpReawrdTxt: XP gained: #XP 20", Result + "pvpBonusPercTxt: Phase 1 bonus", Result + "bonusValTxt: #CASH 80 #XP 1");
		Assert.Equal(xp + 21, PlayerLevelManager.Instance.CurrentXP);
		Assert.InRange(MyProfile.Instance.CurrencyBalance.BalanceCash - cash, 1680, 1680 + MyProfile.Instance.StatsObj.CashFlow);

		// Beaten in its only phase, the bot leaves the list.
		Assert.Contains("TopPanelManager/screenTitle: " + Text("BattleGroundScreenManager"), Continue(host));
		Assert.Null(host.Find("opponentListPanel/bot_1"));
	}

	[Fact]
	public void AnAttackNeedsSelectedUnitsAndEnoughAmmo()
	{
		var host = Veteran();
		RecruitCaptain(host);
		Battleground(host);
		host.Do("tap bot_1.AttackDelegate");
		host.Do("set infantrySelectionPanel.selectionSlider 0");
		host.Do("set tankSelectionPanel.selectionSlider 0");
		long ammo = EnergyManager.Instance.AmmoObj.CurrentEnergyCount;
		Shows(host.Do("tap UnitSelectionScreenManager.AttackDelegate"), "InfoPopup/titleTxt: Select Units", "InfoPopup/infoTxt: Select the units to attack with.");
		Assert.Equal(ammo, EnergyManager.Instance.AmmoObj.CurrentEnergyCount);
		host.Do("tap InfoPopup.OkBtnDelegate");

		// With the ammo all spent, the refill popup comes instead of the battle.
		host.Do("set infantrySelectionPanel.selectionSlider 4");
		EnergyPanelManager.Instance.ConsumeAmmo((int)EnergyManager.Instance.AmmoObj.CurrentEnergyCount);
		Shows(host.Do("tap UnitSelectionScreenManager.AttackDelegate"), "AmmoRefillPopup [", "UnitSelectionScreenManager [");
		Assert.Null(host.Find("BattleScreenManager"));
	}

	[Fact]
	public void TheResultScreenShowsBothSidesAndSendsTheInjuredToHospital()
	{
		var host = Veteran();
		string firstName;
		string first = SecondPlayer(host, out firstName);
		RecruitCaptain(host);
		Battleground(host);
		host.Do("tap " + first + ".AttackDelegate");
		OpponentProfile opponent = SceneObject<BattleScreenManager>("BattleScreenManager").OpponentProfile;
		int xp = PlayerLevelManager.Instance.CurrentXP;
		string screen = Fight(host);
		// A whole army behind two bunkers holds: nothing is looted, the loser's 15 XP come with no bonus.
		// An attack sets the attacker's missiles against the defender's defences.
		Shows(screen, Result + "battleResultStatusTxt: YOU LOSE", Result + "cashLootedTxt: Cash looted: #CASH 0", Result + "xpReawrdTxt: XP gained: #XP 15",
			Result + "opponentNameTxt: " + firstName,
			Result + "playerPowerTxt: Power " + Utility.FormatNumber(MyProfile.Instance.Power, 2),
			Result + "opponentPowerTxt: Power " + Utility.FormatNumber(opponent.Power, 2), Result + "opponentPowerLostTxt: Power lost: ",
			Result + "playerMissileDefenseLossesTxt: Missile Losses", Result + "opponentMissileDefenseLossesTxt: Defense Damages");
		Assert.DoesNotContain("pvpBonusPercTxt", screen);
		Assert.Equal(xp + 15, PlayerLevelManager.Instance.CurrentXP);
		// The opponent's kills are the player's killed and injured; the 12 attackers are killed, injured or survive.
		long lost = Value(screen, "playerUnitLossesVal") + Value(screen, "playerUnitInjuredVal");
		Assert.True(lost > 0 && Value(screen, "playerUnitKillsVal") > 0);
		Assert.Equal(lost, Value(screen, "opponentUnitKillsVal"));
		Assert.Equal(12, lost + Value(screen, "playerUnitSurvivedVal"));

		Shows(host.Do("tap BattleResultScreenManager.MoreInfoDelegate"), Result + "unitsPanalObj/unitsLockInfoTxt: Needs Intelligence Center level 2",
			Result + "unitsPanalObj/playerUnitListPanel/");
		Assert.NotNull(host.Find(Result + "healingPanel"));
		Shows(host.Do("tap BattleResultScreenManager.HealDelegate"), "TopPanelManager/screenTitle: " + Text("HospitalScreenManager"), "HospitalScreenManager/injuredValTxt: ");
	}

	[Fact]
	public void TheBattleLogListsBothPlayersBattlesAndRevengeStrikesBack()
	{
		var host = Veteran();
		string firstName;
		string first = Weakened(host, long.MaxValue, out firstName);
		string secondName = MyProfile.Instance.PlayerName;
		host.Do("tap " + first + ".AttackDelegate");
		Assert.Contains(Result + "battleResultStatusTxt: YOU WIN", Fight(host));
		Continue(host);
		string screen = host.Do("set BattleGroundScreenManager.battleLogToggle true");
		BattleLogInfo attack = BattleLogManager.Instance.BattleLogList.Single();
		Assert.Contains(attack.ID + "/battleLogTxt: You attacked <color=lightblue>" + firstName + "</color> and you won", screen);
		Assert.Null(host.Find(attack.ID + "/revengePanel"));

		// The defender's log: the defence it lost above its own win over bot_2.
		ModelPlay.SignInAgainAsGuest(host, "device-1");
		Battleground(host);
		screen = host.Do("set BattleGroundScreenManager.battleLogToggle true");
		BattleLogInfo defense = BattleLogManager.Instance.BattleLogList.Single(log => log.BattleLogType == eBattleLogType.Defender);
		string botRow = Ground + "battleLogListPanel/" + BattleLogManager.Instance.BattleLogList.Single(log => log != defense).ID + "/";
		string row = Ground + "battleLogListPanel/" + defense.ID + "/";
		string lostDefense = "<color=lightblue>" + secondName + "</color> attacked you and you lost";
		Shows(screen, row + "battleLogTxt: " + lostDefense, row + "cashLootedTxt: Cash lost: #CASH " + Utility.FormatNumber(attack.CashLooted),
			botRow + "battleLogTxt: You attacked <color=lightblue>Sergeant Stone</color> and you won");
		Assert.True(screen.IndexOf(row) < screen.IndexOf(botRow));
		Assert.NotNull(host.Find(row + "revengePanel"));
		Assert.Null(host.Find(botRow + "revengePanel"));

		// More info replays the defence on the result screen, from the defender's side.
		Shows(host.Do("tap " + defense.ID + ".MoreInfoDelegate"), Result + "battleLogStatusTxt: " + lostDefense, Result + "playerNameTxt: " + firstName,
			Result + "opponentNameTxt: " + secondName, Result + "playerMissileDefenseLossesTxt: Defense Damages", Result + "opponentMissileDefenseLossesTxt: Missile Losses");
		Assert.Contains("TopPanelManager/screenTitle: " + Text("BattleGroundScreenManager"), Continue(host));

		// No unit stood the defence: the injured are healed at once. The revenge goes through the
		// attacker's info and, the beaten defender being shielded, drops the shield.
		host.Do("tap MenuManager.ShowScreen HospitalScreenManager");
		host.Do("tap HospitalScreenManager.HealBtnDelegate");
		host.Do("tap HospitalScreenManager.InstantBtnDelegate");
		Battleground(host);
		host.Do("set BattleGroundScreenManager.battleLogToggle true");
		Assert.Contains("OpponentInfoScreenManager/opponentName: " + secondName, host.Do("tap " + defense.ID + ".RevengeBtnDelegate"));
		host.Do("tap OpponentInfoScreenManager.AttackDelegate");
		host.Do("tap ShieldDeactivateConfirmPopup.ContinueBtnDelegate");
		OpponentProfile revenged = SceneObject<BattleScreenManager>("BattleScreenManager").OpponentProfile;
		screen = Fight(host);
		// A revenge stands outside the phases: no phase bonus, no phase moved on.
		Assert.Equal(0, revenged.CurrentPhase);
		Assert.DoesNotContain("pvpBonusPercTxt", screen);
		Continue(host);
		Assert.Null(host.Find(row + "revengePanel"));
		// The backend keeps it revenged.
		ModelPlay.SignInAgainAsGuest(host, "device-1");
		Battleground(host);
		host.Do("set BattleGroundScreenManager.battleLogToggle true");
		Assert.NotNull(host.Find(row + "battleLogTxt"));
		Assert.Null(host.Find(row + "revengePanel"));
	}

	[Fact]
	public void WithItsOwnShieldUpAPlayerIsAskedBeforeAttackingAnotherPlayer()
	{
		var host = Veteran();
		string firstName;
		string first = SecondPlayer(host, out firstName);
		RecruitCaptain(host);
		UseShield(host);
		Battleground(host);
		// A bot is attacked at once.
		string screen = host.Do("tap bot_1.AttackDelegate");
		Assert.Contains("UnitSelectionScreenManager [", screen);
		Assert.DoesNotContain("ShieldDeactivateConfirmPopup [", screen);
		host.Do("tap MenuManager.BackScreenDelegate");

		Assert.Contains("ShieldDeactivateConfirmPopup/custInfoTxt: Time left: 07h 59m", host.Do("tap " + first + ".AttackDelegate"));
		Assert.DoesNotContain("UnitSelectionScreenManager [", host.Do("tap ShieldDeactivateConfirmPopup.CloseDelegate"));
		Assert.True(ShieldManager.Instance.IsShieldActive);
		host.Do("tap " + first + ".AttackDelegate");
		Shows(host.Do("tap ShieldDeactivateConfirmPopup.ContinueBtnDelegate"), "EnergyPanelManager/shieldTimer/timerTxt: No Shield", "UnitSelectionScreenManager [");
		Assert.False(ShieldManager.Instance.IsShieldActive);
		// The backend has dropped it too.
		ModelPlay.SignInAgainAsGuest(host, "device-2");
		Assert.False(ShieldManager.Instance.IsShieldActive);
	}

	[Fact]
	public void ABeatenPlayerLosesTheLootableCashAndWithNoUnitLeftIsShielded()
	{
		var host = Veteran();
		string firstName;
		// The first player keeps 3000 cash: 900 are lootable, less than the attack's capacity.
		string first = Weakened(host, 3000, out firstName);
		Assert.Contains("lootAvailableTxt: Loot available: #CASH 900", host.Do("tap " + first + ".InfoDelegate"));
		host.Do("tap OpponentInfoScreenManager.AttackDelegate");
		Shows(Fight(host), Result + "battleResultStatusTxt: YOU WIN", Result + "cashLootedTxt: Cash looted: #CASH 900",
			Result + "bonusValTxt: #CASH 45 #XP 2", Result + "opponentUnitSurvivedVal: 0");

		// Left with no unit, the defender is shielded for two hours: it cannot be attacked.
		Continue(host);
		string screen = host.Do("tap " + first + ".AttackDelegate");
		Assert.Contains("OpponentShieldActiveInfoPopup/custInfoTxt: <color=lightblue>" + firstName + "</color> is protected by a shield.", screen);
		host.Do("tap OpponentShieldActiveInfoPopup.RemoveBtnDelegate");
		Assert.Null(host.Find("opponentListPanel/" + first));

		ModelPlay.SignInAgainAsGuest(host, "device-1");
		Assert.InRange(MyProfile.Instance.CurrencyBalance.BalanceCash, 2100, 2100 + MyProfile.Instance.StatsObj.CashFlow);
		Assert.Equal(eShieldType.Custom, ShieldManager.Instance.CurrentActiveShieldType);
		Assert.InRange(ShieldManager.Instance.TimeRemaining, 7200 - 60, 7200);
	}

	[Fact]
	public void EachGroupStrikesTheFirstTypeOfItsAttackOrderThatTheOtherSideHas()
	{
		var host = Guest();
		OpponentProfile bot = ModelPlay.OpenProfile(host, "bot_1");
		UnitInfo tank = MyProfile.Instance.UnitMgrObj.AllUnitList["tank"];
		tank.SelectedQty = 2;
		var battle = new BattleLogic();
		battle.AddPlayerUnits(new System.Collections.Generic.List<UnitInfo> { tank });
		battle.AddOpponentUnits(bot.UnitMgrObj.UnitList);
		UnitInfo bunker = bot.UnitMgrObj.AllUnitList["bunker"];
		UnitInfo infantry = bot.UnitMgrObj.AllUnitList["infantry"];
		float bunkerHealth = bunker.CurrentTotalHealth, infantryHealth = infantry.CurrentTotalHealth, tankHealth = tank.CurrentTotalHealth;

		// The bot's infantry and bunker find no infantry or tactical unit: they strike the tanks.
		while (battle.OpponentRemainingHealthSteps.Count == 0)
			Assert.True(battle.ProcessTurn());
		Assert.True(tank.CurrentTotalHealth < tankHealth);
		// Tanks strike armour, then defences, then infantry: the bunker, while it stands.
		Assert.True(bunker.CurrentTotalHealth < bunkerHealth);
		do
			Assert.Equal(infantryHealth, infantry.CurrentTotalHealth);
		while (bunker.CurrentTotalHealth > 0 && battle.ProcessTurn());
	}

	// Attacks a bot with one infantry and waits for the result screen.
	static string AttackWithOneInfantry(GameHost host, string bot)
	{
		host.Do("tap " + bot + ".AttackDelegate");
		host.Do("set infantrySelectionPanel.selectionSlider 1");
		host.Do("set tankSelectionPanel.selectionSlider 0");
		return Fight(host);
	}

	[Fact]
	public void OnceEveryListedOpponentIsAttackedTheEmptySearchEndsTheWait()
	{
		var host = Veteran();
		RecruitCaptain(host);
		// The list stays the same for ten minutes, so each bot, attacked in its only phase, leaves it.
		GameConfigDataManager.Instance.ConfigDataList["pvp_refresh_time"] = 600;
		Battleground(host);
		foreach (string bot in new[] { "bot_1", "bot_2", "bot_3" })
		{
			AttackWithOneInfantry(host, bot);
			Continue(host);
		}
		Assert.Empty(PvPOpponentsManager.Instance.OpponentProfileList);
		Assert.Null(host.Find("connectingStatusPanel"));
	}

	[Fact]
	public void AFailedBattleLogRequestEndsTheWait()
	{
		var host = Veteran();
		Battleground(host);
		GameSparks.Core.GS.Disconnect();
		host.Do("set BattleGroundScreenManager.battleLogToggle true");
		Assert.Null(host.Find("connectingStatusPanel"));
	}

	[Fact]
	public void AfterAnAttackTheMissilesHeaderStandsAboveItsGrid()
	{
		var host = Veteran();
		RecruitCaptain(host);
		Battleground(host);
		AttackWithOneInfantry(host, "bot_1");
		host.Do("tap BattleResultScreenManager.MoreInfoDelegate");
		const string Panel = Result + "missilesDefefsesPanalObj/";
		Assert.Equal(0, host.Find(Panel + "attackerHeaderPanel").transform.GetSiblingIndex());
		Assert.Equal(1, host.Find(Panel + "attackerGridPanel").transform.GetSiblingIndex());
	}
}
