/*
 * Drives the captains, leaders, assignments, drills and skills screens through host.Do commands
 * that tap named delegates and return the screen text. Each check then reads either that text or
 * the profile state behind MyProfile.Instance and EnergyManager.Instance. The static helpers read
 * those singletons on every call, so after SignInAgainAsGuest they read whatever profile the
 * reload put in place. Timed behaviour is moved forward with ModelPlay.WaitReal followed by
 * host.Settle. Cash is checked through CashMoved, because a periodic cash-flow collection can land
 * between two readings.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The captains, assignments, mercenaries, drills and skills jobs, run the way a player runs them.
public class CaptainsTests
{
	/// <summary>
	/// A getter re-reads MyProfile.Instance on each access instead of caching it, so the helpers
	/// follow the instance if a sign-in replaces it.
	/// </summary>
	static MyProfile Me { get { return MyProfile.Instance; } }
	static long Cash { get { return Me.CurrencyBalance.BalanceCash; } }
	static long Gold { get { return Me.CurrencyBalance.BalanceGold; } }
	static EnergyInfo Supply { get { return EnergyManager.Instance.SupplyObj; } }
	static EnergyInfo Ammo { get { return EnergyManager.Instance.AmmoObj; } }
	/// <summary>
	/// First throws InvalidOperationException when no captain has the id, so a wrong id fails at
	/// the lookup.
	/// </summary>
	static CaptainInfo Captain(string id) { return Me.CaptainsMgrObj.CaptainsList.First(c => c.CaptainID == id); }
	static MercenaryInfo Merc(string id) { return Me.MercenariesMgrObj.MercenariesList.First(m => m.MercenaryID == id); }
	static MilitaryDrillInfo Drill(eMilitaryDrillType type) { return Me.MilitaryDrillsMgrObj.MilitaryDrillList[type]; }
	static UnitInfo Unit(string id) { return Me.UnitMgrObj.AllUnitList[id]; }
	/// <summary>
	/// host.Find gives null for an object that is not in the scene, as the Assert.Null checks show,
	/// so a wrong path ends in a NullReferenceException here.
	/// </summary>
	static T Shown<T>(GameHost host, string path) where T : Component { return host.Find(path).GetComponent<T>(); }

	// The cash flow may be collected meanwhile: cash moved by change, or by change plus one collection.
	static void CashMoved(long before, long change)
	{
		// Example: with 10000 cash before and a 1000 purchase (change -1000), a balance of 9000
		// leaves extra 0. If one collection of flow F landed meanwhile, the balance is 9000 + F
		// and extra equals F. Any other amount, two collections included, fails with the total
		// movement in the message.
		long extra = Cash - before - change;
		Assert.True(extra == 0 || extra == Me.StatsObj.CashFlow, "cash moved by " + (Cash - before));
	}

	/// <summary>
	/// Leaves the leaders screen showing, so callers that need another screen must open it next.
	/// </summary>
	static void Recruit(GameHost host, string captainId)
	{
		host.Do("tap MenuManager.ShowScreen LeadersScreenManager");
		host.Do("tap " + captainId + ".RecruitDelegate");
		host.Do("tap CaptainPopup.RecruitDelegate");
		host.Do("tap CaptainPopup.CloseDelegate");
	}

	// Captain Reyes's first assignment fought through: its XP makes level 2.
	static void FightFirstAssignment(GameHost host)
	{
		Recruit(host, "captain_1");
		host.Do("tap MenuManager.ShowScreen CaptainsAssignmentsScreenManager");
		host.Do("tap captain_1.EngageBtnDelegate");
		// Three attacks finish the first assignment, since each one is a third of it (33.3%).
		for (int i = 0; i < 3; i++)
			host.Do("tap assignmentEngagementPanel.AttackBtnDelegate");
		// The reward popup and then the level-up popup are closed, in the order they stack.
		host.Do("tap AssignmentRewardPopup.CloseDelegate");
		host.Do("tap LevelUpPopup.CloseDelegate");
	}

	[Fact]
	public void RecruitingARegularCaptainTakesCashAndStrengthensItsCommand()
	{
		var host = Veteran();
		string screen = host.Do("tap MenuManager.ShowScreen LeadersScreenManager");
		// Before recruiting, captain_1's card offers it for 1.00K cash, while captain_2's card
		// stays locked behind player level 2.
		Assert.Contains("listingPanel/captain_1/captainNameTxt: Captain Reyes", screen);
		Assert.Contains("listingPanel/captain_1/costTxt: #CASH 1.00K", screen);
		Assert.Contains("listingPanel/captain_2/unlockTxt: Unlocks at player level 2", screen);
		Assert.True(Shown<PremiumCaptainPanel>(host, "listingPanel/captain_2").lockPanel.activeSelf);
		// These values are taken just before the purchase, so CashMoved and the power check
		// measure the recruit alone.
		long cash = Cash, power = Me.Power;

		host.Do("tap captain_1.RecruitDelegate");
		screen = host.Do("tap CaptainPopup.RecruitDelegate");
		// Recruiting costs 1000. The popup then shows rank 1 and the 2.00K price of the next rank.
		CashMoved(cash, -1000);
		Assert.True(Captain("captain_1").IsOwn);
		Assert.Contains("CaptainPopup/rankValTxt: Rank 1", screen);
		Assert.Contains("CaptainPopup/costTxt: #CASH 2.00K", screen);
		// Rank 1 gives the army command a capacity of 20, and rank 2 below gives 40: a step of 20
		// per rank.
		Assert.Equal(20, Me.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Army));
		// +5% attack to the army: infantry's 10 gains 0.5.
		Assert.Equal(0.5f, Unit("infantry").AttackBonus, 3);
		Assert.True(Me.Power > power);
		// The expected text is built with the same Utility.FormatNumber call on the new power, so
		// formatting cannot make it differ from a literal.
		Assert.Contains("TopPanelManager/playerPowerTxt: Power " + Utility.FormatNumber(Me.Power, 2), screen);

		// Cash is read again so that the 2000 rank-up cost is measured on its own.
		cash = Cash;
		screen = host.Do("tap CaptainPopup.RankUpDelegate");
		CashMoved(cash, -2000);
		Assert.Equal(2, Captain("captain_1").CurrentRank);
		Assert.Equal(40, Me.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Army));
		// Rank 2 gives +10% attack to the army, so infantry's attack of 10 gains 1.0.
		Assert.Equal(1f, Unit("infantry").AttackBonus, 3);
		// Rank 3 needs level 2: the popup shows when instead of the button.
		Assert.Contains("CaptainPopup/rankupUnlockTxt: Unlocks at player level 2", screen);
		Assert.Contains("listingPanel/captain_1/rankUpTxt: Rank 2", screen);

		host.Do("tap CaptainPopup.CloseDelegate");
		// The home screen's commanding list shows the same rank, so the change reaches screens
		// beyond the leaders list.
		Assert.Contains("homeScr/CommandingPanel/commandingList/captain_1/captain_rank: Rank 2", host.Do("tap MenuManager.ShowScreen homeScr"));
	}

	[Fact]
	public void APremiumCaptainIsRecruitedAndRankedUpWithGold()
	{
		var host = Veteran();
		// captain_2 unlocks at player level 2, so the first assignment is fought to reach that
		// level.
		FightFirstAssignment(host);
		Assert.Equal(2, PlayerLevelManager.Instance.CurrentPlayerLevel);
		host.Do("tap MenuManager.ShowScreen LeadersScreenManager");
		long gold = Gold;

		// Premium captains are paid in gold, 20 for the recruit.
		Assert.Contains("PremiumCaptainPopup/costTxt: #GOLD 20", host.Do("tap captain_2.RecruitDelegate"));
		string screen = host.Do("tap PremiumCaptainPopup.RecruitDelegate");
		Assert.Equal(gold - 20, Gold);
		// Rank 1 gives the navy command 30 capacity and destroyers a defense bonus of 5. The popup
		// then prices rank 2 at 60 gold.
		Assert.Equal(1, Captain("captain_2").CurrentRank);
		Assert.Equal(30, Me.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Navy));
		Assert.Equal(5f, Unit("destroyer").DefenseBonus, 3);
		Assert.Contains("PremiumCaptainPopup/costTxt: #GOLD 60", screen);

		host.Do("tap PremiumCaptainPopup.UpgradeDelegate");
		// Gold spent so far is 20 + 60 = 80, and rank 2 doubles the navy capacity to 60.
		Assert.Equal(gold - 80, Gold);
		Assert.Equal(2, Captain("captain_2").CurrentRank);
		Assert.Equal(60, Me.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Navy));

		// Rank 3 costs 300 gold: the shortfall is asked for and nothing changes.
		screen = host.Do("tap PremiumCaptainPopup.UpgradeDelegate");
		Assert.Contains("NotEnoughResourcePopup/titleTxt: " + Text("not_enough_gold_txt"), screen);
		// The shortfall is 300 minus the gold now held. For example, 100 gold left reads "Needed:
		// #GOLD 200".
		Assert.Contains("NotEnoughResourcePopup/requiredResourceTxt: Needed: #GOLD " + (300 - Gold), screen);
		// No premium popup entry appears in the returned screen, because the shortfall popup is
		// what the tap shows.
		Assert.DoesNotContain("PremiumCaptainPopup [", screen);
		Assert.Equal(gold - 80, Gold);
		Assert.Equal(2, Captain("captain_2").CurrentRank);
	}

	[Fact]
	public void AnAssignmentFoughtThroughPaysItsRewardsAndTheNextOneFollows()
	{
		var host = Veteran();
		Recruit(host, "captain_1");
		host.Do("tap MenuManager.ShowScreen CaptainsAssignmentsScreenManager");
		string screen = host.Do("tap captain_1.EngageBtnDelegate");
		CaptainInfo reyes = Captain("captain_1");
		// Engaging starts the assignment's clock, which shows 10s on the engagement panel.
		Assert.True(reyes.IsAttackActive);
		Assert.Contains("assignmentEngagementPanel/timeToCompleteTimer/timerTxt: 10s", screen);

		screen = host.Do("tap assignmentEngagementPanel.AttackBtnDelegate");
		// The first attack leaves 9 ammo and a third of the assignment done.
		Assert.Equal(9, Ammo.CurrentEnergyCount);
		Assert.Contains("assignmentEngagementPanel/engagementPercVal: 33.3%", screen);
		host.Do("tap assignmentEngagementPanel.AttackBtnDelegate");
		// Balances are taken before the third, finishing attack, so the rewards below are measured
		// from it alone.
		long cash = Cash, gold = Gold;
		int points = Me.SkillPoints;
		screen = host.Do("tap assignmentEngagementPanel.AttackBtnDelegate");

		Assert.Contains("AssignmentRewardPopup/assignmentCompletedTxt: Assignment 1 completed", screen);
		Assert.Contains("AssignmentRewardPopup/nextAssignmentAvailableTimeTxt: Next assignment in 05s", screen);
		// The rewards for assignment 1 are 500 cash, 5 gold, 2 skill points, and enough XP for
		// player level 2.
		CashMoved(cash, 500);
		Assert.Equal(gold + 5, Gold);
		Assert.Equal(points + 2, Me.SkillPoints);
		Assert.Equal(2, PlayerLevelManager.Instance.CurrentPlayerLevel);
		// Completion also counts in the stats and in the fighter honor.
		Assert.Equal(1, Me.StatsObj.AssignmentCompleted);
		Assert.Equal(1, Me.HonorsMgrObj.HonorsList[eHonorIDs.fighter].CurrentHonorValue);
		// The captain moves on to assignment 2 and must wait 5 seconds before engaging it.
		Assert.False(reyes.IsAttackActive);
		Assert.Equal(2, reyes.CurrentAssignmentNumber);
		Assert.True(reyes.IsNextAssignmentWaitActive);
		// Back on the list, the card shows the next assignment and its wait.
		Assert.Null(host.Find("assignmentEngagementPanel"));
		Assert.Contains("captain_1/assignmentNumberTxt: Assignment 2", screen);
		Assert.Contains("captain_1/xpRewardVal: #XP 150", screen);
		Assert.Contains("captain_1/nextAssignmentTimer/timerTxt: Next assignment in 05s", screen);

		// Continuing from the reward popup and then closing the level-up popup leaves the
		// captain's popup showing.
		host.Do("tap AssignmentRewardPopup.ContinueDelegate");
		Assert.Contains("CaptainPopup/captainNameTxt: Captain Reyes", host.Do("tap LevelUpPopup.CloseDelegate"));
	}

	[Fact]
	public void AnAssignmentCardShowsTheUnitsOfItsCurrentAssignment()
	{
		var host = Veteran();
		Recruit(host, "captain_1");
		string screen = host.Do("tap MenuManager.ShowScreen CaptainsAssignmentsScreenManager");
		// Assignment 1 fills one unit slot with 5 units, and no second slot exists yet.
		Assert.Contains("captain_1/units0/qty: 5", screen);
		Assert.Null(host.Find("captain_1/units1"));
		host.Do("tap captain_1.EngageBtnDelegate");
		for (int i = 0; i < 3; i++)
			host.Do("tap assignmentEngagementPanel.AttackBtnDelegate");
		host.Do("tap AssignmentRewardPopup.CloseDelegate");
		// Assignment 2 adds 4 tanks in the second slot, and that slot offers them.
		Assert.Contains("captain_1/units1/qty: 4", host.Do("tap LevelUpPopup.CloseDelegate"));
		Assert.Contains("UnitDeployPopup/nameTxt: Battle Tank", host.Do("tap captain_1.Unit2Delegate"));
	}

	[Fact]
	public void AHiredMercenaryBoostsItsUnitsUntilTheContractRunsOut()
	{
		var host = Veteran();
		host.Do("tap MenuManager.ShowScreen LeadersScreenManager");
		long cash = Cash, power = Me.Power;
		// merc_1's contract costs 500 cash, and the popup shows that price before the hire.
		Assert.Contains("MercenaryPopup/costTxt: #CASH 500", host.Do("tap merc_1Panel.HireDelegate"));
		string screen = host.Do("tap MercenaryPopup.HireDelegate");
		CashMoved(cash, -500);
		Assert.True(Merc("merc_1").IsHired);
		// A contract lasts about 4 seconds, so the timer reads 04s straight after the hire.
		Assert.Contains("MercenaryPopup/contractRemaining/timerTxt: Time left: 04s", screen);
		// +10% attack to infantry.
		Assert.Equal(1f, Unit("infantry").AttackBonus, 3);
		Assert.True(Me.Power > power);
		host.Do("tap MercenaryPopup.CloseDelegate");

		// Waiting out the time left plus 0.3 s, then settling, lets the expiry run. The bonus then
		// drops to 0 and power returns exactly to its value before the hire.
		ModelPlay.WaitReal(host, Merc("merc_1").TimeRemaining + 0.3);
		host.Settle();
		Assert.False(Merc("merc_1").IsHired);
		Assert.Equal(0f, Unit("infantry").AttackBonus);
		Assert.Equal(power, Me.Power);
	}

	[Fact]
	public void ADrillSpendsSupplyAndAmmoUpToFullAndThenDepletes()
	{
		var host = Veteran();
		string screen = host.Do("tap MenuManager.ShowScreen MilitaryDrillsScreenManager");
		// The army drill starts at 0%, and the defense drill stays locked until player level 2.
		Assert.Contains("armyDrillPanel/engagePercentageTxt: 0%", screen);
		Assert.Contains("defenseDrillPanel/unlockTxt: Unlocks at player level 2", screen);
		screen = host.Do("tap armyDrillPanel.ConductDelegate");
		// One drill costs 2 supply (18 left) and one ammo, and adds 25% engagement.
		Assert.Equal(18, Supply.CurrentEnergyCount);
		Assert.Equal(9, Ammo.CurrentEnergyCount);
		Assert.Contains("armyDrillPanel/engagePercentageTxt: 25%", screen);
		// At 25% engagement the bonus is a quarter of the 10% maximum, 2.5%, so infantry's attack
		// of 10 gains 0.25.
		Assert.Contains("armyDrillPanel/currentInfluencingTxt: Current bonus: 2.5%", screen);
		Assert.Equal(0.25f, Unit("infantry").AttackBonus, 3);

		for (int i = 0; i < 3; i++)
			screen = host.Do("tap armyDrillPanel.ConductDelegate");
		// Three more drills reach 100% and the full 10%, and the conduct button then turns off.
		Assert.Contains("armyDrillPanel/engagePercentageTxt: 100%", screen);
		Assert.Equal(10f, Drill(eMilitaryDrillType.army).CurrentInfluencePercentage);
		var drills = SceneObject<MilitaryDrillsScreenManager>("MilitaryDrillsScreenManager");
		Assert.False(drills.armyDrillPanel.conductBtn.interactable);
		// A further tap spends nothing: supply stays at 12, which is 18 minus three more drills at
		// 2 each.
		host.Do("tap armyDrillPanel.ConductDelegate");
		Assert.Equal(12, Supply.CurrentEnergyCount);

		// 25% goes every 5 seconds after the last drill.
		ModelPlay.WaitReal(host, 5.2);
		host.Settle();
		// After 5.2 s one 25% step has gone, taking engagement from 100 to 75. The bonus is then
		// 7.5%, or 0.75 of infantry's 10.
		Assert.Equal(75f, Drill(eMilitaryDrillType.army).CurrentEngagementPercentage);
		Assert.Equal(10 * 0.075f, Unit("infantry").AttackBonus, 3);
		// The drills screen is left and reopened, and the panel then reads 75% with the conduct
		// button back on, because the drill is below full again.
		host.Do("tap MenuManager.ShowScreen homeScr");
		Assert.Contains("armyDrillPanel/engagePercentageTxt: 75%", host.Do("tap MenuManager.ShowScreen MilitaryDrillsScreenManager"));
		Assert.True(drills.armyDrillPanel.conductBtn.interactable);
	}

	[Fact]
	public void SkillPointsBuyOneStepOfAStatAndLeavingThePanelSavesThem()
	{
		var host = Veteran();
		// The first assignment leaves 5 skill points on the panel.
		FightFirstAssignment(host);
		string screen = host.Do("tap MenuManager.ShowScreen homeScr");
		Assert.Contains("homeScr/SkillsPanel/skillPointsValTxt: Skill points: 5", screen);
		var skills = Shown<SkillsPanel>(host, "homeScr/SkillsPanel");
		int maxSupply = Supply.MaxEnergyCount, maxAmmo = Ammo.MaxEnergyCount;

		// Supply costs 1: the maximum rises by one for one payment.
		screen = host.Do("tap homeScr/SkillsPanel.SupplyUpgradeDelegate");
		Assert.Equal(maxSupply + 1, Supply.MaxEnergyCount);
		Assert.Contains("homeScr/SkillsPanel/maxSupplyValTxt: " + (maxSupply + 1), screen);
		// Ammo also costs one point, which leaves 3.
		host.Do("tap homeScr/SkillsPanel.AmmoUpgradeDelegate");
		Assert.Equal(maxAmmo + 1, Ammo.MaxEnergyCount);
		long power = Me.Power;
		float infantryAttack = Unit("infantry").AttackBonus;
		// The attack bonus costs 2 points (5 − 1 − 1 − 2 = 1 left) and adds 1% to the attack of
		// every unit, so infantry's 10 gains 0.1.
		screen = host.Do("tap homeScr/SkillsPanel.AttackBonusUpgradeDelegate");
		Assert.Equal(1f, Me.StatsObj.AttackBonus);
		Assert.Equal(infantryAttack + 0.1f, Unit("infantry").AttackBonus, 3);
		Assert.True(Me.Power > power);
		Assert.Contains("homeScr/SkillsPanel/skillPointsValTxt: Skill points: 1", screen);
		Assert.Contains("homeScr/SkillsPanel/attackBonusValTxt: 1%", screen);
		// One point left: the 2-point buttons are off.
		Assert.True(skills.supplyUpgradeBtn.interactable && skills.ammoUpgradeBtn.interactable);
		Assert.False(skills.attackUpgradeBtn.interactable || skills.defenseUpgradeBtn.interactable || skills.healthUpgradeBtn.interactable);

		// The panel is left before signing in again, so the values read back come from what was
		// saved on leaving it.
		host.Do("tap MenuManager.ShowScreen LeadersScreenManager");
		ModelPlay.SignInAgainAsGuest(host);
		Assert.Equal(1, MyProfile.Instance.SkillPoints);
		Assert.Equal(maxSupply + 1, MyProfile.Instance.StatsObj.MaxSupply);
		Assert.Equal(1f, MyProfile.Instance.StatsObj.AttackBonus);
		Assert.Equal(20, ServerPlayerPref.GetInt("SkillPointsUpgradeCalloutCount"));
	}

	// Captains add by command, mercenaries by unit type, drills by command, skills to all.
	[Fact]
	public void CaptainsMercenariesDrillsAndSkillsAddUpInAUnitsStats()
	{
		var host = Veteran();
		Recruit(host, "captain_1");
		Recruit(host, "captain_3");
		host.Do("tap merc_1Panel.HireDelegate");
		host.Do("tap MercenaryPopup.HireDelegate");
		host.Do("tap MercenaryPopup.CloseDelegate");
		host.Do("tap merc_2Panel.HireDelegate");
		host.Do("tap MercenaryPopup.HireDelegate");
		host.Do("tap MenuManager.ShowScreen MilitaryDrillsScreenManager");
		host.Do("tap armyDrillPanel.ConductDelegate");
		// Two points are granted directly, so the 2-point attack upgrade can be bought whatever
		// the earlier balance.
		Me.AddSkillPoints(2);
		host.Do("tap MenuManager.ShowScreen homeScr");
		host.Do("tap homeScr/SkillsPanel.AttackBonusUpgradeDelegate");

		// attack, defense, health percentages
		AssertBonus("infantry", 5 + 10 + 2.5f + 1, 2.5f, 2.5f);
		// Tanks get the same army shares except merc_1's, plus 15 defense from merc_2.
		AssertBonus("tank", 5 + 2.5f + 1, 15 + 2.5f, 2.5f);
		AssertBonus("helicopter", 1, 0, 5);
		AssertBonus("destroyer", 1, 15, 0);
		AssertBonus("rocket", 1, 0, 0);
	}

	/// <summary>
	/// Turns percentages into absolute bonuses on the unit's current-level stats, compared to 3
	/// decimal places. For example, infantry's attack of 10 at 18.5% expects 1.85.
	/// </summary>
	static void AssertBonus(string unitId, float attack, float defense, float health)
	{
		UnitInfo unit = Unit(unitId);
		Assert.Equal(unit.CurrentLevelObj.AttackStat * attack / 100f, unit.AttackBonus, 3);
		Assert.Equal(unit.CurrentLevelObj.DefenseStat * defense / 100f, unit.DefenseBonus, 3);
		Assert.Equal(unit.CurrentLevelObj.HealthStat * health / 100f, unit.HealthBonus, 3);
	}

	[Fact]
	public void AnAssignmentAsksForUnitLevelsFirstThenNumbersOpensAfterItsWaitAndFailsWhenTimeRunsOut()
	{
		var host = Veteran();
		Recruit(host, "captain_3");
		// captain_3 is recruited before the first assignment, which lifts the player to level 2
		// and leaves captain_1 waiting for assignment 2.
		FightFirstAssignment(host);

		// Colonel Vega needs level-2 infantry (and more tanks): only the levels are asked for.
		string screen = host.Do("tap captain_3.EngageBtnDelegate");
		Assert.Contains("UpgradeUnitsPopup/units0/level_number: Level 2", screen);
		Assert.DoesNotContain("MoreUnitsPopup [", screen);
		// Nothing starts while units are short.
		Assert.False(Captain("captain_3").IsAttackActive);
		host.Do("tap UpgradeUnitsPopup.CloseDelegate");

		CaptainInfo reyes = Captain("captain_1");
		// The engage panel is absent during the wait. It appears once the wait, plus 0.2 s, has
		// run out and the host has settled.
		Assert.Null(host.Find("captain_1/engagePanel"));
		ModelPlay.WaitReal(host, reyes.NextAssignmentWaitTime + 0.2);
		host.Settle();
		Assert.False(reyes.IsNextAssignmentWaitActive);
		Assert.NotNull(host.Find("captain_1/engagePanel"));

		// Assignment 2 needs 4 tanks of the 2 owned: deploying the 2 missing engages it.
		screen = host.Do("tap captain_1.EngageBtnDelegate");
		Assert.Contains("MoreUnitsPopup/units0/qty: +2", screen);
		Assert.False(reyes.IsAttackActive);
		// The more-units popup leads to the unit deploy popup. That popup buys the 2 missing tanks
		// for 2000 cash, 1000 each, and starts the assignment.
		host.Do("tap MoreUnitsPopup.DeployBtnDelegate");
		long cash = Cash;
		screen = host.Do("tap UnitDeployPopup.DeployBtnDelegate");
		CashMoved(cash, -2000);
		Assert.Equal(4, Unit("tank").OwnedQty);
		Assert.True(reyes.IsAttackActive);
		Assert.Contains("assignmentEngagementPanel/assignmentNumberTxt: Assignment 2", screen);
		host.Do("tap assignmentEngagementPanel.AttackBtnDelegate");
		// One attack does half of assignment 2, so it takes two attacks to finish.
		Assert.Equal(50f, reyes.CurrentEngagementPercentage);

		// 3 seconds to complete it: then it is lost and the list comes back.
		ModelPlay.WaitReal(host, reyes.TimeRemaining + 0.2);
		host.Settle();
		// On time-out the assignment is lost: engagement resets to 0, but the captain stays on
		// assignment 2.
		Assert.False(reyes.IsAttackActive);
		Assert.Equal(0f, reyes.CurrentEngagementPercentage);
		Assert.Equal(2, reyes.CurrentAssignmentNumber);
		Assert.Null(host.Find("assignmentEngagementPanel"));
	}

	[Fact]
	public void ShortAmmoOrSupplyOpensTheRefillPopupAndSpendsNothing()
	{
		var host = Veteran();
		Recruit(host, "captain_1");
		host.Do("tap MenuManager.ShowScreen CaptainsAssignmentsScreenManager");
		host.Do("tap captain_1.EngageBtnDelegate");
		host.Do("tap assignmentEngagementPanel.AttackBtnDelegate");
		// The rest of the ammo went elsewhere.
		EnergyPanelManager.Instance.ConsumeAmmo(Ammo.CurrentEnergyCount);
		// With no ammo, the attack opens the refill popup, and progress stays at one attack's
		// 33.3%.
		string screen = host.Do("tap assignmentEngagementPanel.AttackBtnDelegate");
		Assert.Contains("AmmoRefillPopup [", screen);
		Assert.Contains("assignmentEngagementPanel/engagementPercVal: 33.3%", screen);
		host.Do("tap AmmoRefillPopup.CloseDelegate");

		host.Do("tap MenuManager.ShowScreen MilitaryDrillsScreenManager");
		EnergyPanelManager.Instance.ConsumeAmmo(Ammo.CurrentEnergyCount);
		// Out of ammo, a drill opens the ammo refill popup and takes no supply either.
		int supply = Supply.CurrentEnergyCount;
		Assert.Contains("AmmoRefillPopup [", host.Do("tap armyDrillPanel.ConductDelegate"));
		Assert.Equal(supply, Supply.CurrentEnergyCount);
		host.Do("tap AmmoRefillPopup.CloseDelegate");
		// Out of supply, the supply popup opens instead, and the drill stays at 0%.
		EnergyPanelManager.Instance.ConsumeSupply(Supply.CurrentEnergyCount);
		Assert.Contains("SupplyRefillPopup [", host.Do("tap armyDrillPanel.ConductDelegate"));
		Assert.Equal(0f, Drill(eMilitaryDrillType.army).CurrentEngagementPercentage);
	}

	[Fact]
	public void AContractExtendsUpToTheMaximumAndShortCashIsBoughtWithGold()
	{
		var host = Veteran();
		host.Do("tap MenuManager.ShowScreen LeadersScreenManager");
		long gold = Gold;
		// Three 10-second merc_2 contracts at 5 gold each come to 15 gold and about 30 s, the
		// maximum.
		for (int i = 1; i <= 3; i++)
		{
			string popup = host.Do("tap merc_2Panel.HireDelegate");
			// Offered while what remains plus one contract is within 30 s.
			Assert.Contains("MercenaryPopup/costTxt: #GOLD 5", popup);
			host.Do("tap MercenaryPopup.HireDelegate");
			// Read on the clock: the second may have turned since the hire.
			Assert.InRange(Merc("merc_2").TimeRemaining, 10 * i - 1, 10 * i);
		}
		Assert.Equal(gold - 15, Gold);
		// With 30 s left, a fourth contract would pass the maximum. The popup therefore shows the
		// max-time object, with no extend button and no price.
		string screen = host.Do("tap merc_2Panel.HireDelegate");
		Assert.NotNull(host.Find("MercenaryPopup/maxTimeObj"));
		Assert.Null(host.Find("MercenaryPopup/extendBtnObj"));
		Assert.DoesNotContain("MercenaryPopup/costTxt", screen);
		host.Do("tap MercenaryPopup.CloseDelegate");

		// 300 cash for a 500 contract: the 200 missing are bought with gold and the hire goes through.
		Me.CurrencyBalance.SubtrackCash(Cash - 300);
		host.Do("tap merc_1Panel.HireDelegate");
		screen = host.Do("tap MercenaryPopup.HireDelegate");
		Assert.Contains("NotEnoughResourcePopup/titleTxt: " + Text("not_enough_cash_txt"), screen);
		Assert.Contains("NotEnoughResourcePopup/requiredResourceTxt: Needed: #CASH 200", screen);
		Assert.False(Merc("merc_1").IsHired);
		gold = Gold;
		// Buying the shortfall spends gold and completes the hire. The 300 cash held goes into it
		// too, ending at 0 apart from any cash-flow collection.
		host.Do("tap NotEnoughResourcePopup.BuyBtnDelegate");
		Assert.True(Merc("merc_1").IsHired);
		Assert.True(Gold < gold);
		CashMoved(300, -300);
	}

	[Fact]
	public void TheExtendButtonComesBackOnceAnotherContractFitsAgain()
	{
		var host = Veteran();
		host.Do("tap MenuManager.ShowScreen LeadersScreenManager");
		host.Do("tap merc_1Panel.HireDelegate");
		// 4 s a contract, 30 s at most: after seven no eighth fits.
		for (int i = 0; i < 7; i++)
			host.Do("tap MercenaryPopup.HireDelegate");
		host.Do("tap MercenaryPopup.CloseDelegate");
		Assert.Null(host.Find("merc_1Panel/extendBtnObj"));
		// Waiting until 26 s remain, plus 0.2 s, lets one more 4-second contract fit within 30 s.
		// For example, 27.9 s left means a 2.1 s wait, leaving 25.8, and 25.8 + 4 = 29.8.
		ModelPlay.WaitReal(host, Merc("merc_1").TimeRemaining - 26 + 0.2);
		// The leaders screen is left and reopened so that its listing is shown anew after the
		// wait.
		host.Do("tap MenuManager.ShowScreen homeScr");
		host.Do("tap MenuManager.ShowScreen LeadersScreenManager");
		Assert.NotNull(host.Find("merc_1Panel/extendBtnObj"));
	}

	[Fact]
	public void CaptainsContractsDrillsAndAssignmentsComeBackAfterARestart()
	{
		var host = Veteran();
		Recruit(host, "captain_1");
		// A rank-up from the card and then one from the popup take captain_1 to rank 2.
		host.Do("tap captain_1.RankUpDelegate");
		host.Do("tap CaptainPopup.RankUpDelegate");
		host.Do("tap CaptainPopup.CloseDelegate");
		host.Do("tap merc_2Panel.HireDelegate");
		host.Do("tap MercenaryPopup.HireDelegate");
		host.Do("tap MenuManager.ShowScreen CaptainsAssignmentsScreenManager");
		host.Do("tap captain_1.EngageBtnDelegate");
		host.Do("tap assignmentEngagementPanel.AttackBtnDelegate");
		host.Do("tap MenuManager.ShowScreen MilitaryDrillsScreenManager");
		host.Do("tap armyDrillPanel.ConductDelegate");

		// Everything below is read after the reload, from the state that the sign-in restored.
		ModelPlay.SignInAgainAsGuest(host);
		CaptainInfo reyes = Captain("captain_1");
		Assert.True(reyes.IsOwn);
		Assert.Equal(2, reyes.CurrentRank);
		Assert.True(Merc("merc_2").IsHired);
		// merc_2's 10-second contract keeps running through the restart, so between 1 and 10 s
		// remain.
		Assert.InRange(Merc("merc_2").TimeRemaining, 1, 10);
		Assert.True(reyes.IsAttackActive);
		// One of three attacks was made before the restart, which is 33.3%.
		Assert.Equal(100f / 3, reyes.CurrentEngagementPercentage, 3);
		Assert.Equal(25f, Drill(eMilitaryDrillType.army).CurrentEngagementPercentage);
		// Rank 2 (+10% attack), the army drill (+2.5%) and the hired mercenary (+15% defense to tanks).
		AssertBonus("tank", 12.5f, 17.5f, 2.5f);
	}

	// The goto buttons and notifications scroll the list to an item whose scroll helper the prefab supplies.
	[Fact]
	public void ScrollingToACaptainOrMercenaryCardWorks()
	{
		var host = Veteran();
		Recruit(host, "captain_1");
		host.Do("tap MenuManager.ShowScreen CaptainsAssignmentsScreenManager");
		string screen = null;
		// The whole scroll sequence runs inside CaptureLog, so any exception logged during it
		// shows up in the log string.
		string log = ModelPlay.CaptureLog(() =>
		{
			// The goto button on an assignment card switches to the leaders screen, and each
			// half-second wait gives scrolling time to run.
			screen = host.Do("tap captain_1.GotoBtnDelegate");
			host.Do("wait 0.5");
			// ScrollToCaptainId is set before going back, so the returning assignments screen has
			// a captain to scroll to.
			SceneObject<CaptainsAssignmentsScreenManager>("CaptainsAssignmentsScreenManager").ScrollToCaptainId = "captain_1";
			Assert.Contains("TopPanelManager/screenTitle: Captain Assignments", host.Do("back"));
			host.Do("wait 0.5");
			SceneObject<LeadersScreenManager>("LeadersScreenManager").mercenariesListingPanel.ScrollToMercId = "merc_2";
			host.Do("tap MenuManager.ShowScreen LeadersScreenManager");
			host.Do("wait 0.5");
		});
		Assert.Contains("TopPanelManager/screenTitle: Leaders", screen);
		Assert.DoesNotContain("Exception", log);
		// Each card holds exactly one MakeMeVisibleInScroll, so scrolling added no duplicate
		// helper.
		Assert.Single(host.Find("listingPanel/captain_1").GetComponents<MakeMeVisibleInScroll>());
		Assert.Single(host.Find("listingPanel/merc_2Panel").GetComponents<MakeMeVisibleInScroll>());
		host.Do("tap MenuManager.ShowScreen CaptainsAssignmentsScreenManager");
		Assert.Single(host.Find("scrollContents/captain_1").GetComponents<MakeMeVisibleInScroll>());
	}
}
