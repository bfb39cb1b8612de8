/*
 * Plays missions and special operations through a GameHost by text commands ("tap path.Delegate",
 * "tap MenuManager.ShowScreen name", "wait seconds", "set field value"), then checks the screen
 * text each command returns, one "path: text" line per element. The helpers open a sub-mission's
 * tasks or the first operation's attack panel, engage a task, let the reward popup close, and take
 * short units through the more-units and deploy popups. Each test starts its own host from Veteran
 * and reads state from singletons such as MyProfile.Instance and EnergyManager.Instance. A popup's
 * delegate is tapped only after the step that shows it. Restart followed by guest sign-in checks
 * which progress is kept.
 */
using UnityEngine.UI;
using Xunit;
using static Play;

// Missions and special operations, played the way a player plays them.
public class MissionsTests
{
	/// <summary>
	/// Path prefix of the Harbor Gate task panel. Task paths are built by appending "task_N". Every
	/// screen line for that panel starts with this prefix, so DoesNotContain(Harbor) proves the
	/// panel is hidden.
	/// </summary>
	const string Harbor = "TasksScreenManager/m_panels/sector_1/";
	/// <summary>
	/// A whole command, passed straight to host.Do. Each call is one attack on the operation whose
	/// panel is open.
	/// </summary>
	const string Attack = "tap SpOpsScreenManager/spOpsAttackPanel.AttackBtnDelegate";

	// A veteran on the tasks screen of the first sub-mission.
	static GameHost OpenTasks()
	{
		var host = Veteran();
		// The mission screen is shown first, so that the sub-mission row under missionScr exists
		// when it is tapped.
		host.Do("tap MenuManager.ShowScreen missionScr");
		host.Do("tap missionScr/missionContents/container-mission_1/sub_mission_1");
		return host;
	}

	static string Engage(GameHost host, string taskPath)
	{
		// The returned screen shows the reward popup, or the popup that blocks the engage: more
		// units, upgrade or supply refill.
		return host.Do("tap " + taskPath + ".EngageDelegate");
	}

	// The engagement's reward popup closes by itself a second later; the next queued popup shows.
	static string AfterReward(GameHost host)
	{
		// Waiting 1.2 s leaves a margin over the popup's one-second close, so a popup queued
		// behind it, such as TaskCompletedPopup, is on the returned screen.
		return host.Do("wait 1.2");
	}

	// The more-units popup's deploy walks the short units through the deploy popup.
	static string DeployShortUnits(GameHost host)
	{
		// The first tap opens the deploy popup for the missing units. The second confirms it, and
		// the screen after that confirm is returned.
		host.Do("tap MoreUnitsPopup.DeployBtnDelegate");
		return host.Do("tap UnitDeployPopup.DeployBtnDelegate");
	}

	// Leaves the player with that many supplies.
	static void SpendSupplyDownTo(int left)
	{
		// ConsumeSupply takes the amount spent, not the amount left. From a full 20,
		// SpendSupplyDownTo(1) consumes 19.
		EnergyPanelManager.Instance.ConsumeSupply(EnergyManager.Instance.SupplyObj.CurrentEnergyCount - left);
	}

	static string OpenSpOps(GameHost host)
	{
		host.Do("tap MenuManager.ShowScreen SpOpsScreenManager");
		// Returns the screen with the first operation's attack panel open.
		return host.Do("tap SpOpsScreenManager/spOpsList/sp_ops_1.EngageBtnDelegate");
	}

	[Fact]
	public void MissionsShowTheirShareOrUnlockLevelAndASubMissionOpensItsSectorTabs()
	{
		var host = Veteran();
		string screen = host.Do("tap MenuManager.ShowScreen missionScr");
		Assert.Contains("missionScr/missionContents/mission_1/completed_perc_txt: 0.0% completed", screen);
		Assert.Contains("missionScr/missionContents/mission_2/unlock_txt: Unlocks at player level 2", screen);
		Assert.Contains("container-mission_2/sub_mission_2/unlock_txt: Unlocks at player level 2", screen);
		Assert.Contains("container-mission_1/sub_mission_1/unlock_txt: In Progress", screen);
		// Mission 2 unlocks at level 2 and the veteran starts at level 1, so its button is not
		// interactable.
		Assert.False(host.Find("missionScr/missionContents/mission_2").GetComponent<Button>().interactable);

		screen = host.Do("tap missionScr/missionContents/container-mission_1/sub_mission_1");
		Assert.Contains("TopPanelManager/screenTitle: Tasks", screen);
		Assert.Contains("TasksScreenManager/missinSubMissionTxt: Coastal Defense > Secure the Harbor", screen);
		Assert.Contains("TasksScreenManager/m_sectors/Harbor Gate/current_phase_txt: Phase 1 of 2", screen);
		Assert.Contains("TasksScreenManager/m_sectors/Lighthouse/current_phase_txt: Phase 1 of 1", screen);
		Assert.Contains(Harbor + "task_1/engageBtnTxt: ENGAGE", screen);
		// Task 4 belongs to sector_3, whose panel is not built until its sector tab is tapped.
		Assert.DoesNotContain("sector_3/task_4", screen);
		screen = host.Do("tap TasksScreenManager/m_sectors/Lighthouse");
		Assert.Contains("TasksScreenManager/m_panels/sector_3/task_4/name: Storm the Lighthouse", screen);
		Assert.DoesNotContain(Harbor, screen);
		// Opening the sub-mission records its ID under LastSubMissionVisitedID.
		Assert.Equal("sub_mission_1", ServerPlayerPref.GetString("LastSubMissionVisitedID", ""));
	}

	[Fact]
	public void EngagingATaskSpendsItsSupplyAndPaysXPAndCashInItsRange()
	{
		var host = OpenTasks();
		long cash = MyProfile.Instance.CurrencyBalance.BalanceCash;
		string screen = Engage(host, Harbor + "task_1");
		// Task 1 costs 2 supply: 20 becomes 18, and 20 XP is paid toward the 100 needed.
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 18/20", screen);
		Assert.Contains("TaskEngageRewardPopup/xpRewardTxt: 20", screen);
		Assert.Contains("TaskEngageRewardPopup/supplyConsumedTxt: 2", screen);
		Assert.Contains("TopPanelManager/playerXPTxt: #X#P 20/100", screen);
		// The cash reward is random, so it is read from the popup and only bounded.
		long reward = long.Parse(host.Find("TaskEngageRewardPopup/cashRewardTxt").GetComponent<Text>().text);
		Assert.InRange(reward, 100, 300);
		// Income may have been paid in the same moment.
		Assert.Contains(MyProfile.Instance.CurrencyBalance.BalanceCash - cash - reward, new[] { 0L, MyProfile.Instance.StatsObj.CashFlow });
		// One engage brings the task to 50%. The mission's share stays 0% until a task is
		// completed.
		Assert.Contains(Harbor + "task_1/engagePercentageTxt: 50.0%", screen);
		Assert.Contains("TasksScreenManager/missinCompletedPercTxt: 0.0% completed", screen);
		// A popup's own entry is its name followed by " [". Its absence shows the popup has
		// closed.
		Assert.DoesNotContain("TaskEngageRewardPopup [", AfterReward(host));
	}

	[Fact]
	public void AShortUnitCountOffersMoreUnitsWhoseDeployEngagesAgain()
	{
		var host = OpenTasks();
		string screen = Engage(host, Harbor + "task_2");
		// Task 2 needs 3 tanks and 2 are owned, so one more is offered and no supply is spent.
		Assert.Contains("MoreUnitsPopup/units0/qty: +1", screen);
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 20/20", screen);
		Assert.Equal(2, MyProfile.Instance.UnitMgrObj.AllUnitList["tank"].OwnedQty);
		screen = DeployShortUnits(host);
		// The deploy adds the missing tank and the engage goes ahead, bringing the task to 50%.
		Assert.Equal(3, MyProfile.Instance.UnitMgrObj.AllUnitList["tank"].OwnedQty);
		Assert.Contains("TaskEngageRewardPopup [", screen);
		Assert.Contains(Harbor + "task_2/engagePercentageTxt: 50.0%", screen);
	}

	[Fact]
	public void ALowUnitLevelOffersTheUpgradeAndTheEngageFollowsItsEnd()
	{
		var host = OpenTasks();
		host.Do("tap TasksScreenManager/m_sectors/Lighthouse");
		string screen = Engage(host, "TasksScreenManager/m_panels/sector_3/task_4");
		// Task 4 needs infantry at level 2, so the upgrade popup appears instead of the engage.
		Assert.Contains("UpgradeUnitsPopup/units0/level_number: Level 2", screen);
		host.Do("tap UpgradeUnitsPopup.UpgradeBtnDelegate");
		screen = host.Do("tap UnitDeployPopup.UpgradeBtnDelegate");
		// While the upgrade runs, the task's progress is still 0%.
		Assert.Contains("sector_3/task_4/engagePercentageTxt: 0.0%", screen);
		// The upgrade takes a few seconds; the engage runs when it ends, and finishes the task.
		screen = host.Do("wait 4");
		Assert.Equal(2, MyProfile.Instance.UnitMgrObj.AllUnitList["infantry"].CurrentLevel);
		Assert.Contains("TaskCompletedPopup/taskCompletionTxt: Phase 1: Storm the Lighthouse completed", screen);
		Assert.Contains("sector_3/task_4/engageBtnTxt: COMPLETED", screen);
		// A completed task's engage button is disabled as well as relabelled.
		Assert.False(host.Find("sector_3/task_4").GetComponent<TaskInfoPanel>().engageBtn.interactable);
		// The sector's only phase is done: its task stays completed and no next phase is announced.
		screen = host.Do("tap TaskCompletedPopup.ContinueBtndelegate");
		Assert.Contains("SectorCompletedPopup/sectorCompletionTxt1: Phase 1 of Lighthouse is complete.", screen);
		Assert.DoesNotContain("SectorCompletedPopup/sectorCompletionTxt2", screen);
		Assert.Contains("TasksScreenManager/m_sectors/Lighthouse/current_phase_txt: Phase 1 of 1", screen);
		// One completed task gives the mission 20%. Completing the two Harbor Gate tasks later
		// gives 40%.
		Assert.Contains("TasksScreenManager/missinCompletedPercTxt: 20.0% completed", screen);
	}

	[Fact]
	public void AUnitSlotOffersItsShortfallAndASlotPastTheListNothingAfterARefresh()
	{
		var host = OpenTasks();
		// Task 2 lists a second unit slot needing 3. Task 1 lists a single unit, so it has no
		// units1.
		Assert.Contains(Harbor + "task_2/units1/qty: 3", host.Screen());
		Assert.Null(host.Find(Harbor + "task_1/units1"));
		// The second slot's tap opens the deploy popup for the shortfall: 3 needed minus 2 owned
		// is 1.
		string screen = host.Do("tap " + Harbor + "task_2.Unit2Delegate");
		Assert.Contains("UnitDeployPopup/nameTxt: Battle Tank", screen);
		Assert.Contains("UnitDeployPopup/deployCountTxt: 1", screen);
		host.Do("tap UnitDeployPopup.CloseDelegate");
		Engage(host, Harbor + "task_1");
		AfterReward(host);
		// After the engage refreshes task 1's panel, tapping a slot past its one-unit list opens
		// no popup.
		screen = host.Do("tap " + Harbor + "task_1.Unit2Delegate");
		Assert.DoesNotContain("UnitDeployPopup [", screen);
	}

	[Fact]
	public void ShortSupplyOffersTheRefillWhichEngagesAgain()
	{
		var host = OpenTasks();
		// One supply is less than task 1's cost of 2, so the engage is blocked.
		SpendSupplyDownTo(1);
		string screen = Engage(host, Harbor + "task_1");
		Assert.Contains("SupplyRefillPopup [", screen);
		Assert.Contains(Harbor + "task_1/engagePercentageTxt: 0.0%", screen);
		screen = host.Do("tap SupplyRefillPopup.RefillBtnDelegate");
		// The refill fills supply to 20 and the engage then spends 2, which leaves 18/20.
		Assert.Contains(Harbor + "task_1/engagePercentageTxt: 50.0%", screen);
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 18/20", screen);
	}

	[Fact]
	public void FinishingASectorsTasksCompletesItsPhaseUnlocksTheSpOpAndIsKeptAcrossARestart()
	{
		var host = OpenTasks();
		Engage(host, Harbor + "task_1");
		AfterReward(host);
		// Two engages at 50% each complete task 1. Its completion popup waits behind the reward
		// popup and appears after AfterReward.
		string screen = Engage(host, Harbor + "task_1");
		Assert.Contains(Harbor + "task_1/engageBtnTxt: COMPLETED", screen);
		Assert.Contains("TaskCompletedPopup/taskCompletionTxt: Phase 1: Clear the Checkpoint completed", AfterReward(host));
		host.Do("tap TaskCompletedPopup.ContinueBtndelegate");
		Engage(host, Harbor + "task_2");
		DeployShortUnits(host);
		AfterReward(host);
		// Cash and skill points are taken before the last engage, so the task's and the sector's
		// rewards can be told apart.
		long cash = MyProfile.Instance.CurrencyBalance.BalanceCash;
		int skillPoints = MyProfile.Instance.SkillPoints;
		screen = Engage(host, Harbor + "task_2");
		// The next phase is open and its tasks start again.
		Assert.Contains("TasksScreenManager/m_sectors/Harbor Gate/current_phase_txt: Phase 2 of 2", screen);
		Assert.Contains(Harbor + "task_1/engagePercentageTxt: 0.0%", screen);
		Assert.Contains(Harbor + "task_2/engageBtnTxt: ENGAGE", screen);
		// Completing task 2 ends phase 1 of Harbor Gate. The phase advances, its tasks reset to
		// 0%, and two completed tasks give 40%.
		Assert.Contains("TasksScreenManager/missinCompletedPercTxt: 40.0% completed", screen);
		Assert.Contains("TaskCompletedPopup/taskCompletionTxt: Phase 1: Hold the Pier completed", AfterReward(host));
		long taskReward = MyProfile.Instance.CurrencyBalance.BalanceCash - cash;
		screen = host.Do("tap TaskCompletedPopup.ContinueBtndelegate");
		Assert.Contains("SectorCompletedPopup/sectorCompletedTitleTxt: Harbor Gate Completed", screen);
		Assert.Contains("SectorCompletedPopup/sectorCompletionTxt1: Phase 1 of Harbor Gate is complete.", screen);
		Assert.Contains("SectorCompletedPopup/sectorCompletionTxt2: Next phase unlocks at phase 2.", screen);
		Assert.Contains("SectorCompletedPopup/cashRewardTxt: 2.0K", screen);
		// The sector's reward is 2000 cash. One hourly income (CashFlow) may have been paid as
		// well.
		Assert.Contains(MyProfile.Instance.CurrencyBalance.BalanceCash - cash - taskReward, new[] { 2000L, 2000L + MyProfile.Instance.StatsObj.CashFlow });
		Assert.Equal(skillPoints + 2, MyProfile.Instance.SkillPoints);
		// SpOpsUnlock is set while the sector popup is up and cleared by its continue.
		Assert.True(SceneObject<SectorCompletedPopup>("SectorCompletedPopup").SpOpsUnlock);
		host.Do("tap SectorCompletedPopup.ContinueBtnDelegate");
		Assert.False(SceneObject<SectorCompletedPopup>("SectorCompletedPopup").SpOpsUnlock);

		// The first completed phase of the sector the operation names unlocks it; its row opens it.
		screen = host.Do("set BottomPanelManager.alertToggle true");
		Assert.Contains("notificationList/sp_ops_1/unlock_noti_title_txt: Special Operation Unlocked", screen);
		Assert.Contains("notificationList/sp_ops_1/unlock_noti_detail_txt: Night Raid is now open.", screen);
		screen = host.Do("tap notificationList/sp_ops_1");
		Assert.Contains("TopPanelManager/screenTitle: Special Operations", screen);
		Assert.Contains("SpOpsScreenManager/spOpsList/sp_ops_1/spOpsNameTxt: Night Raid", screen);

		// A restart followed by guest sign-in reloads the same player, whose 40% and phase 2 were
		// kept.
		host.Restart();
		host.Do("tap ChooseAccountScreenManager.GuestSignInDegelate");
		host.Do("tap MenuManager.ShowScreen missionScr");
		Assert.Contains("mission_1/completed_perc_txt: 40.0% completed", host.Screen());
		screen = host.Do("tap missionScr/missionContents/container-mission_1/sub_mission_1");
		Assert.Contains("TasksScreenManager/m_sectors/Harbor Gate/current_phase_txt: Phase 2 of 2", screen);
		Assert.Contains(Harbor + "task_1/engagePercentageTxt: 0.0%", screen);
	}

	[Fact]
	public void ASpecialOperationTakesItsAttacksToItsReward()
	{
		var host = Veteran();
		string screen = OpenSpOps(host);
		Assert.Contains("SpOpsScreenManager/spOpsAttackPanel/completionPercentage: 0.0%", screen);
		// The attack needs 3 tanks against the 2 owned.
		Assert.Contains("SpOpsScreenManager/spOpsAttackPanel/units1/qty: 3", screen);
		// A unit short: the more-units popup, and nothing is spent.
		screen = host.Do(Attack);
		Assert.Contains("MoreUnitsPopup/units0/qty: +1", screen);
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 20/20", screen);
		DeployShortUnits(host);
		screen = host.Do(Attack);
		// Each attack costs 3 supply (20 becomes 17) and adds 50%.
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 17/20", screen);
		Assert.Contains("SpOpsScreenManager/spOpsAttackPanel/completionPercentage: 50.0%", screen);

		long cash = MyProfile.Instance.CurrencyBalance.BalanceCash;
		long gold = MyProfile.Instance.CurrencyBalance.BalanceGold;
		int skillPoints = MyProfile.Instance.SkillPoints;
		// The second paid attack reaches 100%, which pays XP, gold, cash and skill points at once.
		screen = host.Do(Attack);
		Assert.Contains("SpOpsRewardPopup/xpRewardTxt: 60", screen);
		Assert.Contains("SpOpsRewardPopup/goldRewardTxt: 5", screen);
		Assert.Contains("SpOpsRewardPopup/cashRewardTxt: 3.00K", screen);
		Assert.Contains("SpOpsRewardPopup/skillPointsTxt: 2", screen);
		Assert.Contains("TopPanelManager/playerXPTxt: #X#P 60/100", screen);
		Assert.Equal(gold + 5, MyProfile.Instance.CurrencyBalance.BalanceGold);
		// The 3000 cash may come with one income payment added.
		Assert.Contains(MyProfile.Instance.CurrencyBalance.BalanceCash - cash, new[] { 3000L, 3000L + MyProfile.Instance.StatsObj.CashFlow });
		Assert.Equal(skillPoints + 2, MyProfile.Instance.SkillPoints);
		// The list is back, the operation done for good.
		Assert.Contains("spOpsList/sp_ops_1/completionPercentageTxt: 100.0%", screen);
		Assert.DoesNotContain("SpOpsScreenManager/spOpsAttackPanel [", screen);
		// After the reward, the operation no longer has an active attack.
		Assert.False(SpOpsManager.Instance.SpOpsList[0].IsAttackActive);
	}

	[Fact]
	public void ReachingAMissionsLevelAddsItsUnlockNotificationAndOpensIt()
	{
		var host = OpenTasks();
		// XP here is 20 and 20 from task 1, plus 60 from the operation, for 100. That reaches the
		// 100 needed for level 2.
		Engage(host, Harbor + "task_1");
		AfterReward(host);
		Engage(host, Harbor + "task_1");
		AfterReward(host);
		host.Do("tap TaskCompletedPopup.ContinueBtndelegate");
		OpenSpOps(host);
		host.Do(Attack);
		DeployShortUnits(host);
		host.Do(Attack);
		string screen = host.Do(Attack);
		Assert.Contains("TopPanelManager/playerLevelTxt: Level 2", screen);
		// The level-up popup shows only after the operation's reward popup is continued.
		screen = host.Do("tap SpOpsRewardPopup.ContinueBtnDelegate");
		Assert.Contains("LevelUpPopup/currentLevelNumberTxt: 2", screen);
		host.Do("tap LevelUpPopup.ContinueBtnDelegate");

		screen = host.Do("set BottomPanelManager.alertToggle true");
		// Level 2 unlocks mission 2 and its sub-mission, and each gets its own notification.
		Assert.Contains("unlock_noti_title_txt: Mission Unlocked", screen);
		Assert.Contains("unlock_noti_detail_txt: Mountain Pass is now open.", screen);
		Assert.Contains("unlock_noti_title_txt: Sub-mission Unlocked", screen);
		Assert.Contains("unlock_noti_detail_txt: Take the Ridge is now open.", screen);
		screen = host.Do("tap MenuManager.ShowScreen missionScr");
		Assert.Contains("missionScr/missionContents/mission_2/completed_perc_txt: 0.0% completed", screen);
		Assert.DoesNotContain("missionContents/mission_2/unlock_txt", screen);
		Assert.Contains("container-mission_2/sub_mission_2/unlock_txt: In Progress", screen);
	}

	[Fact]
	public void AnAttackLosesItsProgressWhenItsTimeRunsOutAndIsKeptAcrossARestartTillThen()
	{
		var host = Veteran();
		OpenSpOps(host);
		host.Do(Attack);
		DeployShortUnits(host);
		// Two supply is below the attack's cost of 3, so the next attack shows the refill.
		SpendSupplyDownTo(2);
		string screen = host.Do(Attack);
		Assert.Contains("SupplyRefillPopup [", screen);
		Assert.Contains("spOpsAttackPanel/completionPercentage: 0.0%", screen);
		host.Do("tap SupplyRefillPopup.RefillBtnDelegate");
		Assert.Contains("spOpsAttackPanel/completionPercentage: 50.0%", host.Do(Attack));
		// After 10.5 s the attack's time has run out: the panel closes and the operation's
		// progress drops back to 0%.
		screen = host.Do("wait 10.5");
		Assert.DoesNotContain("SpOpsScreenManager/spOpsAttackPanel", screen);
		Assert.Contains("spOpsList/sp_ops_1/completionPercentageTxt: 0.0%", screen);

		host.Do("tap SpOpsScreenManager/spOpsList/sp_ops_1.EngageBtnDelegate");
		host.Do(Attack);
		// The restart comes while an attack at 50% is still running, and sign-in keeps it.
		host.Restart();
		host.Do("tap ChooseAccountScreenManager.GuestSignInDegelate");
		screen = host.Do("tap MenuManager.ShowScreen SpOpsScreenManager");
		// The special operations screen reopens straight on the running attack at 50%, with no
		// list row for it.
		Assert.Contains("SpOpsScreenManager/spOpsAttackPanel/completionPercentage: 50.0%", screen);
		Assert.DoesNotContain("spOpsList/sp_ops_1", screen);
	}
}
