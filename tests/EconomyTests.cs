/*
 * Drives the menu scene through a GameHost using text commands: taps on delegates, field sets,
 * waits and the back key. Each command returns a text dump of the screen, in which a line "path:
 * value" shows a label and "Name [" shows an open popup. Every test starts from a host returned by
 * Veteran, then checks both that dump and the game's singletons. Balances are captured before an
 * action and compared after it, so the checks measure the action's effect whatever the starting
 * amounts are. The helpers stock packs, read gold and replay the tap paths to the profile, the
 * bank and a level-up.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Play;

// Energy, items, the shop, daily rewards, honors, the profile, rankings and notifications, played
// the way a player plays them.
public class EconomyTests
{
	/// <summary>
	/// Returns the first inventory entry whose PackId matches. Tests change its quantity directly
	/// to stock packs without buying them, and read it back to see what a purchase or a use did.
	/// </summary>
	static InventoryItemInfo Pack(string packId)
	{
		return InventorySystem.Instance.InventoryList.Find(x => x.PackId == packId);
	}

	/// <summary>
	/// A getter, so it reads the live balance on each access; a value stored before a tap and read
	/// again after it gives exactly what that tap changed.
	/// </summary>
	static long Gold { get { return MyProfile.Instance.CurrencyBalance.BalanceGold; } }

	/// <summary>
	/// The profile tap also brings up UserRegisterPopup over the profile for this account, as the
	/// back-key test in MenuTests shows. That popup is closed here so the following taps reach the
	/// profile screen.
	/// </summary>
	static void OpenProfile(GameHost host)
	{
		host.Do("tap TopPanelManager.PlayerProfileDelegate");
		host.Do("tap UserRegisterPopup.CloseDelegate");
	}

	/// <summary>
	/// Opens the bank, types the amount into its entry field and confirms the deposit; a deposit of
	/// 1500 is what raises the integrity honor in the tests below.
	/// </summary>
	static void Deposit(GameHost host, long amount)
	{
		host.Do("tap MenuManager.ShowScreen BankScreenManager");
		host.Do("set BankScreenManager.depositAmountEntered " + amount);
		host.Do("tap BankScreenManager.DepositBtnDelegate");
	}

	// Two XP packs take a new player from level 1 (100 XP) to level 2.
	static void LevelUpWithXPPacks(GameHost host)
	{
		// Exactly two packs are stocked: the first use is not checked, and the screen after the
		// second use must show the level-up popup, which is then closed.
		Pack("xp_pack1").AddQuantity(2);
		// Going to home first means the items toggle then goes from off to on, whatever tab the
		// caller left open, because home turns every other tab's toggle off.
		host.Do("set BottomPanelManager.homeToggle true");
		host.Do("set BottomPanelManager.invertoryItemsToggle true");
		host.Do("tap xp_pack1.UseBtnDelegate");
		Assert.Contains("LevelUpPopup [", host.Do("tap xp_pack1.UseBtnDelegate"));
		host.Do("tap LevelUpPopup.CloseDelegate");
	}

	[Fact]
	public void SupplyAndAmmoGrowBackToTheirMaximumAndTheRefillPopupFillsThem()
	{
		var host = Veteran();
		// A Veteran starts with both bars full: supply at 20 of 20 and ammo at 10 of 10.
		string screen = host.Do("tap MenuManager.ShowScreen MilitaryDrillsScreenManager");
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 20/20", screen);
		Assert.Contains("EnergyPanelManager/ammoNumberText/txtComp: 10/10", screen);

		// A drill spends 2 supply and 1 ammo; a unit grows back every 3 s ("supply_refill_rate").
		screen = host.Do("tap armyDrillPanel.ConductDelegate");
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 18/20", screen);
		Assert.Contains("EnergyPanelManager/ammoNumberText/txtComp: 9/10", screen);
		// Right after the spend, the timer shows one full interval of 3 s until the next unit
		// returns.
		Assert.Contains("EnergyPanelManager/supplyTimer/timerTxt: 03s", screen);
		// After 3.3 s one unit is back (18 to 19); the extra 0.3 s keeps the check clear of the
		// tick itself.
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 19/20", host.Do("wait 3.3"));
		// Six more seconds cover the last unit (19 to 20 at 3 s each) with time to spare. Once the
		// bar is full, the timer shows the supplies label in place of a countdown.
		screen = host.Do("wait 6");
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 20/20", screen);
		Assert.Contains("EnergyPanelManager/supplyTimer/timerTxt: " + Text("supplies_txt"), screen);
		Assert.Contains("EnergyPanelManager/ammoNumberText/txtComp: 10/10", screen);

		// Short of supply, the drill offers the refill, free at first, and goes on after it.
		EnergyPanelManager.Instance.ConsumeSupply(19);
		// 20 minus 19 leaves 1 supply, less than the drill's 2, so conducting opens the refill
		// popup instead of running.
		screen = host.Do("tap armyDrillPanel.ConductDelegate");
		Assert.Contains("SupplyRefillPopup/refillCostTxt: " + Text("free_txt"), screen);
		long gold = Gold;
		// The refill fills the bar to 20 and the drill then runs and spends 2, giving 18/20. Gold
		// is unchanged because this is one of the free refills.
		screen = host.Do("tap SupplyRefillPopup.RefillBtnDelegate");
		Assert.DoesNotContain("SupplyRefillPopup [", screen);
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 18/20", screen);
		Assert.Equal(gold, Gold);
	}

	[Fact]
	public void TheStoreSellsPacksForGold()
	{
		var host = Veteran();
		long gold = Gold;
		host.Do("set BottomPanelManager.invertoryItemsToggle true");
		host.Do("tap inventoryScr/storeToggle");
		string screen = host.Do("tap suppliesStorePanel.BuyBtnDelegate");
		Assert.Contains("InventoryItemBuyPopup/packNameTxt: Supplies Pack", screen);
		// The count starts at 1; two plus taps make 3, and at 10 gold a pack the cost reads 30.
		host.Do("tap InventoryItemBuyPopup.PlusBtnDelegate");
		screen = host.Do("tap InventoryItemBuyPopup.PlusBtnDelegate");
		Assert.Contains("InventoryItemBuyPopup/itemCount: 3", screen);
		Assert.Contains("InventoryItemBuyPopup/costTxt: #GOLD 30", screen);
		screen = host.Do("tap InventoryItemBuyPopup.BuyBtnDelegate");
		Assert.Equal(gold - 30, Gold);
		Assert.Contains("TopPanelManager/goldTxt/txtComp: " + Utility.FormatNumber(gold - 30, 2), screen);
		Assert.Contains("inventoryScr/suppliesStorePanel/currentOwnTxt: Owned: 3", screen);
		// Switching back to the inventory tab lists the bought pack with its new count.
		Assert.Contains("inventoryScr/itemsList/supplies_pack1/itemQtyTxt: 3", host.Do("tap inventoryScr/invetoryToggle"));

		// A platinum shield costs 150: short of gold, the popup asks for the rest and nothing is bought.
		host.Do("tap inventoryScr/storeToggle");
		host.Do("tap platinumShieldStorePanel.BuyBtnDelegate");
		// Two minus taps from 1 leave the count at 1, so the count cannot go below one pack and
		// the cost stays at a single shield's 150.
		host.Do("tap InventoryItemBuyPopup.MinusBtnDelegate");
		screen = host.Do("tap InventoryItemBuyPopup.MinusBtnDelegate");
		Assert.Contains("InventoryItemBuyPopup/costTxt: #GOLD 150", screen);
		screen = host.Do("tap InventoryItemBuyPopup.BuyBtnDelegate");
		Assert.Contains("NotEnoughResourcePopup/titleTxt: " + Text("not_enough_gold_txt"), screen);
		// The amount needed is the price minus the balance: for example, 100 gold at the start
		// leaves 70 after the supplies, and the popup asks for 80.
		Assert.Contains("NotEnoughResourcePopup/requiredResourceTxt: Needed: #GOLD " + Utility.FormatNumber(150 - (gold - 30), 2), screen);
		Assert.Equal(gold - 30, Gold);
		// The platinum shield's quantity stays at 0, so a failed purchase adds nothing.
		Assert.Equal(0, Pack("shield_pack4").Quantity);
	}

	[Fact]
	public void UsingAPackGivesWhatItHolds()
	{
		var host = Veteran();
		// Packs are put straight into the inventory rather than bought, so no gold moves in this
		// test.
		Pack("supplies_pack1").AddQuantity(2);
		Pack("shield_pack1").AddQuantity(1);
		Pack("shield_pack2").AddQuantity(1);
		// The supply panel in the top bar opens the inventory with the supplies pack listed at 2.
		Assert.Contains("inventoryScr/itemsList/supplies_pack1/itemQtyTxt: 2", host.Do("tap TopPanelManager.SupplyPanelDelegate"));

		// A full bar takes nothing.
		string screen = host.Do("tap supplies_pack1.UseBtnDelegate");
		// Supply is still 20/20, so the use only shows an info popup and the count stays at 2.
		Assert.Contains("InfoPopup/infoTxt: " + Text("full_supply_info"), screen);
		Assert.Equal(2, Pack("supplies_pack1").Quantity);
		host.Do("tap InfoPopup.OkBtnDelegate");
		// Spending 15 leaves 5; one pack brings the bar to 15/20, so this pack adds 10, and the
		// listed count drops to 1.
		EnergyPanelManager.Instance.ConsumeSupply(15);
		screen = host.Do("tap supplies_pack1.UseBtnDelegate");
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 15/20", screen);
		Assert.Contains("inventoryScr/itemsList/supplies_pack1/itemQtyTxt: 1", screen);

		// A shield of the pack's length; the last pack's row goes.
		screen = host.Do("tap shield_pack1.UseBtnDelegate");
		// The timer reads 07h 59m rather than 08h 00m because the countdown has already started
		// when the screen is read.
		Assert.Equal(eShieldType.EightHrs, ShieldManager.Instance.CurrentActiveShieldType);
		Assert.Contains("EnergyPanelManager/shieldTimer/timerTxt: 07h 59m", screen);
		// A short wait lets the list drop the row of a pack whose quantity has reached 0.
		Assert.DoesNotContain("itemsList/shield_pack1", host.Do("wait 0.1"));
		Assert.Equal(0, Pack("shield_pack1").Quantity);

		// An active shield is replaced only when the player confirms.
		screen = host.Do("tap shield_pack2.UseBtnDelegate");
		// An eight-hour shield is active, so the one-day pack asks for confirmation first.
		// Confirming replaces the shield with the one-day type and uses up the pack.
		Assert.Contains("ConfirmPopup/infoTxt: " + Text("shield_replace_info_txt"), screen);
		screen = host.Do("tap ConfirmPopup.ConfirmBtnDelegate");
		Assert.Equal(eShieldType.OneDay, ShieldManager.Instance.CurrentActiveShieldType);
		Assert.Contains("EnergyPanelManager/shieldTimer/timerTxt: 23h 59m", screen);
		Assert.Equal(0, Pack("shield_pack2").Quantity);
	}

	[Fact]
	public void ASecondPacksNoticeStaysItsFullTime()
	{
		var host = Veteran();
		Pack("cash_pack1").AddQuantity(2);
		host.Do("set BottomPanelManager.invertoryItemsToggle true");
		host.Do("tap cash_pack1.UseBtnDelegate");
		host.Do("wait 1");
		// The second use comes 1 s after the first, and the notice is checked 0.5 s later. It must
		// still show then, so the second use restarts the notice's display time instead of
		// inheriting what was left of the first one's.
		host.Do("tap cash_pack1.UseBtnDelegate");
		// The first notice would have hidden by now.
		Assert.Contains("inventoryScr/itemUseFeedbackPanel/itemNameTxt: Cash Crate", host.Do("wait 0.5"));
	}

	[Fact]
	public void CashGoldXPSkillAndAmmoPacksEachGiveTheirOwnContent()
	{
		var host = Veteran();
		// One of each pack is stocked, so after use their summed quantity must be 0.
		foreach (string id in new[] { "cash_pack1", "gold_pack1", "skill_points_pack1", "ammo_pack1" })
			Pack(id).AddQuantity(1);
		host.Do("set BottomPanelManager.invertoryItemsToggle true");

		// The upper bound allows for at most one cash-flow payout landing during the tap.
		long cash = MyProfile.Instance.CurrencyBalance.BalanceCash;
		host.Do("tap cash_pack1.UseBtnDelegate");
		// The cash flow may pay out meanwhile.
		Assert.InRange(MyProfile.Instance.CurrencyBalance.BalanceCash - cash, 5000, 5000 + MyProfile.Instance.StatsObj.CashFlow);
		// A gold pack adds 10 gold, and a skill points pack adds 1 point.
		long gold = Gold;
		host.Do("tap gold_pack1.UseBtnDelegate");
		Assert.Equal(gold + 10, Gold);
		int skillPoints = MyProfile.Instance.SkillPoints;
		host.Do("tap skill_points_pack1.UseBtnDelegate");
		Assert.Equal(skillPoints + 1, MyProfile.Instance.SkillPoints);
		// This spends both XP packs, so xp_pack1 is also back to 0 for the sum below, where
		// ammo_pack1 is left out because it is used afterwards.
		LevelUpWithXPPacks(host);
		Assert.Equal(2, PlayerLevelManager.Instance.CurrentPlayerLevel);
		Assert.Equal(0, new[] { "cash_pack1", "gold_pack1", "skill_points_pack1", "xp_pack1" }.Sum(id => Pack(id).Quantity));

		// Only the room left is filled, once the player agrees; the rest of the pack is lost.
		EnergyPanelManager.Instance.ConsumeAmmo(2);
		// Spending 2 ammo leaves 8 of 10. The confirm text is formatted with 2 and 5, and after
		// confirming, the bar is at its maximum and the pack is gone.
		Assert.Contains("ConfirmPopup/infoTxt: " + string.Format(Text("custom_ammo_add_info_txt"), 2, 5), host.Do("tap ammo_pack1.UseBtnDelegate"));
		host.Do("tap ConfirmPopup.ConfirmBtnDelegate");
		Assert.Equal(EnergyManager.Instance.AmmoObj.MaxEnergyCount, EnergyManager.Instance.AmmoObj.CurrentEnergyCount);
		Assert.Equal(0, Pack("ammo_pack1").Quantity);
	}

	[Fact]
	public void TheShopSellsGoldPacksThroughTheStoreWhichAnswersUnpaid()
	{
		var host = Veteran();
		long gold = Gold;
		// The gold panel in the top bar opens the shop's gold pack list, which shows each pack's
		// name, gold amount and store price.
		string screen = host.Do("tap TopPanelManager.GoldPanelDelegate");
		Assert.Contains("goldPacksList/gold_pack_small/nameTxt: Pouch of Gold", screen);
		Assert.Contains("goldPacksList/gold_pack_medium/goldQuantityTxt: Get #GOLD 550", screen);
		Assert.Contains("goldPacksList/gold_pack_large/iapPriceTxt: $0.99", screen);

		// Without a prior AnswerNextPurchasePaid, the store answers the purchase as declined: an
		// info popup reports PaymentDeclined and no gold is added.
		screen = host.Do("tap gold_pack_medium.BuyBtnDelegate");
		Assert.Contains("InfoPopup/titleTxt: In App Purchase", screen);
		Assert.Contains("InfoPopup/infoTxt: PaymentDeclined", screen);
		Assert.Equal(gold, Gold);
		host.Do("tap InfoPopup.OkBtnDelegate");

		// Paid, the backend validates the receipt and the pack's gold comes.
		StandInStore.AnswerNextPurchasePaid();
		// Once the purchase is paid, the balance grows by the pack's 550 gold and the top bar
		// shows the new total.
		screen = host.Do("tap gold_pack_medium.BuyBtnDelegate");
		Assert.Equal(gold + 550, Gold);
		Assert.Contains("TopPanelManager/goldTxt/txtComp: " + Utility.FormatNumber(gold + 550, 2), screen);
		// StandInStore.Confirmed lists product ids the game confirmed back to the store; the last
		// one must be the pack just bought.
		Assert.Equal("gold_pack_medium", StandInStore.Confirmed.Last());
	}

	[Fact]
	public void TodaysDailyRewardIsClaimedOnce()
	{
		var host = Veteran();
		string screen = host.Do("tap MenuManager.ShowScreen RewardsScreenManager");
		// On the first day, only card 0 carries a claim button; card 1 has none yet.
		Assert.Contains("dailyRewardsPanel/rewardCardList0/itemNameTxt: Cash Crate", screen);
		Assert.NotNull(host.Find("rewardCardList0/claimBtnObj"));
		Assert.Null(host.Find("rewardCardList1/claimBtnObj"));

		// Claiming adds one Cash Crate to the inventory. Card 0 then swaps its button for the
		// claimed mark, and the panel shows that today's reward is taken.
		screen = host.Do("tap rewardCardList0.ClaimBtnDelegate");
		Assert.Equal(1, Pack("cash_pack1").Quantity);
		Assert.Contains("RewardsScreenManager/rewardCollectFeedbackPanel/itemNameTxt: Cash Crate", screen);
		Assert.Null(host.Find("rewardCardList0/claimBtnObj"));
		Assert.NotNull(host.Find("rewardCardList0/claimedObj"));
		Assert.NotNull(host.Find("dailyRewardsPanel/todayRewardClaimedTxtObj"));

		// Leaving for home and reopening rebuilds the screen. None of the seven cards offers a
		// claim and the crate count stays at 1, so a second claim on the same day is impossible.
		host.Do("set BottomPanelManager.homeToggle true");
		host.Do("tap MenuManager.ShowScreen RewardsScreenManager");
		for (int i = 0; i < 7; i++)
			Assert.Null(host.Find("rewardCardList" + i + "/claimBtnObj"));
		Assert.Equal(1, Pack("cash_pack1").Quantity);
	}

	[Fact]
	public void TheNextDayOffersTheNextCardAndTheWeekStartsAgainAfterTheLast()
	{
		var host = Veteran();
		host.Do("tap MenuManager.ShowScreen RewardsScreenManager");
		host.Do("tap rewardCardList0.ClaimBtnDelegate");

		// The last claim a day back: the game starts with the next card to claim and says so.
		ServerUpdates.UpdateProfileData("dailyRewardTick", DateTime.UtcNow.AddDays(-1).Ticks);
		// Signing in again reloads the profile with the rewritten tick, so the game sees the last
		// claim as a day old.
		ModelPlay.SignInAgainAsGuest(host);
		string screen = host.Do("set BottomPanelManager.alertToggle true");
		// The alert tab lists a daily-reward notification with the available title.
		Assert.Contains("dailyRewardPanelPrefab(Clone)/daily_reward_title_txt: " + Text("daily_reward_available_txt"), screen);
		// Tapping that notification opens the rewards screen, where card 0 shows as claimed and
		// card 1 as claimable.
		host.Do("tap notificationList/dailyRewardPanelPrefab(Clone)");
		Assert.NotNull(host.Find("rewardCardList0/claimedObj"));
		Assert.NotNull(host.Find("rewardCardList1/claimBtnObj"));

		// With the stored day at 7, the next sign-in starts the week over: card 0 is claimable
		// again and card 6 has no claimed mark.
		ServerUpdates.UpdateProfileData("dailyRewardDay", 7);
		ModelPlay.SignInAgainAsGuest(host);
		host.Do("tap MenuManager.ShowScreen RewardsScreenManager");
		Assert.NotNull(host.Find("rewardCardList0/claimBtnObj"));
		Assert.Null(host.Find("rewardCardList6/claimedObj"));
		host.Do("tap rewardCardList0.ClaimBtnDelegate");
		// Claiming card 0 of the new week sets RewardCollectedDay to 1.
		Assert.Equal(1, DailyRewardSystem.Instance.RewardCollectedDay);
	}

	[Fact]
	public void ABankDepositRaisesIntegrityWhoseRewardsAreCollected()
	{
		var host = Veteran();
		// A deposit of 1500 passes integrity's first target of 1,000, so its row shows a collect
		// button, while looter stays at 0 / 500 with none.
		Deposit(host, 1500);
		OpenProfile(host);
		string screen = host.Do("tap PlayerProfileScreenManager/honorsToggle");
		Assert.Contains("integrity_honor_desc_txt/honorProgressVal: 1,000 / 1,000", screen);
		Assert.Contains("looter_honor_desc_txt/honorProgressVal: 0 / 500", screen);
		Assert.NotNull(host.Find("integrity_honor_desc_txt/collectBtnObj"));
		Assert.Null(host.Find("looter_honor_desc_txt/collectBtnObj"));

		long gold = Gold;
		int skillPoints = MyProfile.Instance.SkillPoints;
		int xp = PlayerLevelManager.Instance.CurrentXP;
		// Integrity level 1 pays 1 gold, 1 skill point and 10 XP, and its popup shows +100 cash.
		screen = host.Do("tap integrity_honor_desc_txt.CollectBtnDelegate");
		Assert.Contains("HonorCollectRewardPopup/cashRewardTxt: +100", screen);
		Assert.Equal(gold + 1, Gold);
		Assert.Equal(skillPoints + 1, MyProfile.Instance.SkillPoints);
		Assert.Equal(xp + 10, PlayerLevelManager.Instance.CurrentXP);
		Assert.Equal(1, MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.integrity].LevelAchieved);
		// Progress is now measured against level 2's target of 5,000 and keeps the full 1,500
		// deposited. Level 2's gold reward reads 2, and the collect button is gone until that
		// target is reached.
		Assert.Contains("integrity_honor_desc_txt/honorProgressVal: 1,500 / 5,000", screen);
		Assert.Contains("integrity_honor_desc_txt/goldRewardTxt: #GOLD 2", screen);
		Assert.Null(host.Find("integrity_honor_desc_txt/collectBtnObj"));
	}

	[Fact]
	public void AnHonorIsAnnouncedOncePerTargetAndEndsAfterItsFifthLevel()
	{
		var host = Veteran();
		HonorInfo looter = MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.looter];
		// IncreaseHonorValue returns true only on the call that first reaches a target: 499 stays
		// under 500, and the next 1 makes exactly 500.
		Assert.False(looter.IncreaseHonorValue(499));
		Assert.True(looter.IncreaseHonorValue(1));
		// Reached and not collected yet: no second announcement.
		Assert.False(looter.IncreaseHonorValue(100));
		OpenProfile(host);
		host.Do("tap PlayerProfileScreenManager/honorsToggle");
		host.Do("tap looter_honor_desc_txt.CollectBtnDelegate");
		// Collecting level 1 moves the looter target to 2000 and removes the collect button.
		Assert.Equal(2000, looter.HonorLevelToAchieved.HonorTarget);
		Assert.Null(host.Find("looter_honor_desc_txt/collectBtnObj"));
		// Past every target at once: one announcement, then one collection per level.
		Assert.True(looter.SetHonorValue(60000));
		for (int level = 2; level <= 5; level++)
			host.Do("tap looter_honor_desc_txt.CollectBtnDelegate");
		Assert.Equal(5, looter.LevelAchieved);
		// At level 5, the row swaps its progress detail for the completed panel.
		Assert.NotNull(host.Find("looter_honor_desc_txt/honorCompletedPanel"));
		Assert.Null(host.Find("looter_honor_desc_txt/honorDetail"));

		// Signing in again reloads the honor from stored data, so level 5 and the value 60000 must
		// have been saved.
		ModelPlay.SignInAgainAsGuest(host);
		looter = MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.looter];
		Assert.Equal(5, looter.LevelAchieved);
		Assert.Equal(60000, looter.CurrentHonorValue);
	}

	[Fact]
	public void TheProfileShowsThePlayerAndTheirAssets()
	{
		var host = Veteran();
		MyProfile profile = MyProfile.Instance;
		// The profile is read without closing UserRegisterPopup; its fields are in the screen dump
		// all the same.
		string screen = host.Do("tap TopPanelManager.PlayerProfileDelegate");
		Assert.Contains("TopPanelManager/screenTitle: Profile", screen);
		Assert.Contains("PlayerProfileScreenManager/playerNameTxt: " + profile.PlayerName, screen);
		Assert.Contains("PlayerProfileScreenManager/playerLevelTxt: Level 1", screen);
		Assert.Contains("PlayerProfileScreenManager/playerPowerTxt: Power " + Utility.FormatNumber(profile.Power, 2), screen);
		// Each expected value is read from the same profile managers the screen displays, so the
		// check holds for any starting army.
		Assert.Contains("assetsPanel/totalUnitsValTxt: " + profile.UnitMgrObj.GetTotalUnits(), screen);
		Assert.Contains("assetsPanel/totalPropetiesValTxt: " + profile.PropertiesMgrObj.GetTotalProperties(), screen);
		Assert.Contains("assetsPanel/armyUnitsGrid/infantry/owned_count: X " + profile.UnitMgrObj.AllUnitList["infantry"].OwnedQty, screen);
		Assert.Contains("assetsPanel/facilitiesGrid/barrack/level_val: Level " + profile.PropertiesMgrObj.Barrack.CurrentLevel, screen);
		Assert.Contains("assetsPanel/defenseGrid/bunker/owned_count: X " + profile.UnitMgrObj.AllUnitList["bunker"].OwnedQty, screen);
	}

	[Fact]
	public void RankingsListTheStoredPlayersWithTheOwnRowMarked()
	{
		var host = Veteran();
		// Signing in with another device id creates the second player, kept as the rival. The call
		// without a device id then returns to the first player.
		ModelPlay.SignInAgainAsGuest(host, "device-2");
		string rival = MyProfile.Instance.PlayerId;
		ModelPlay.SignInAgainAsGuest(host);
		string me = MyProfile.Instance.PlayerId;
		OpenProfile(host);
		string screen = host.Do("tap PlayerProfileScreenManager/rankingsToggle");
		Assert.Contains("powerSelfRankingItem/player_name: " + MyProfile.Instance.PlayerName, screen);
		Assert.Contains("powerRankingTransform/" + me + "/val: " + Utility.FormatNumber(MyProfile.Instance.Power, 1), screen);
		Assert.Contains("powerRankingTransform/" + rival + "/player_level_val: 1", screen);
		// Only the player's own row takes POSITIVE_COLOR on its name.
		Assert.Equal(Utility.POSITIVE_COLOR, host.Find(me + "/player_name").GetComponent<Text>().color);
		Assert.NotEqual(Utility.POSITIVE_COLOR, host.Find(rival + "/player_name").GetComponent<Text>().color);

		// A player enters the PvP-wins board on reaching a level.
		LevelUpWithXPPacks(host);
		// At level 2 the player enters the PvP-wins board while the rival at level 1 does not, so
		// the own row ranks 1 and the rival is absent.
		OpenProfile(host);
		host.Do("tap PlayerProfileScreenManager/rankingsToggle");
		screen = host.Do("tap rankingPanel/pvpWinsRankingToggle");
		Assert.Contains("pvpWinsSelfRankingItem/rank_val: 1", screen);
		Assert.Contains("pvpWinsRankingTransform/" + me + "/player_level_val: 2", screen);
		Assert.DoesNotContain("pvpWinsRankingTransform/" + rival, screen);
	}

	[Fact]
	public void AFailedRankingsRequestTakesTheConnectingStatusDown()
	{
		var host = Veteran();
		OpenProfile(host);
		// The connection is lost: the leaderboard requests fail.
		GameSparks.Core.GS.Disconnect();
		// Each failed leaderboard request, first from the rankings tab and then from the PvP-wins
		// toggle, must leave no connecting status panel behind.
		host.Do("tap PlayerProfileScreenManager/rankingsToggle");
		Assert.Null(host.Find("MenuManager/connectingStatusPanel"));
		host.Do("tap rankingPanel/pvpWinsRankingToggle");
		Assert.Null(host.Find("MenuManager/connectingStatusPanel"));
	}

	[Fact]
	public void NotificationsListWhatHappenedAndOpenWhereTheyPoint()
	{
		var host = Veteran();
		string me = MyProfile.Instance.PlayerId;
		ModelPlay.SignInAgainAsGuest(host, "device-2");
		string rivalName = MyProfile.Instance.PlayerName;
		// Signed in as the rival, this records a battle against the first player, so that player
		// gets a defence notification.
		PvPSystem.UpdatePvPBattlePhase(me, 1, 1, MyProfile.Instance.PlayerId, "{}", "{}", "{}");
		// Settle lets the battle request finish before the sign-in switches back to the first
		// player.
		host.Settle();
		ModelPlay.SignInAgainAsGuest(host);

		// The level-up and the deposit add the level and integrity honor notifications; the honor
		// one comes last.
		LevelUpWithXPPacks(host);
		Deposit(host, 1500);
		string screen = host.Do("set BottomPanelManager.alertToggle true");
		Assert.Contains("attackPanelPrefab(Clone)/attack_detail_txt: " + string.Format(Text("cust_you_defend_battle_log_txt"), "<color=lightblue>" + rivalName + "</color>") + " " + Text("you_lost_battle_log_txt"), screen);
		Assert.Contains("unlockPanelPrefab(Clone)/unlock_noti_title_txt: " + Text("mission_unlocked_txt"), screen);
		Assert.Contains("unlockPanelPrefab(Clone)/unlock_noti_detail_txt: Integrity level 1 achieved.", screen);
		Assert.Contains("notification_time_txt/timerTxt: 00s ago", screen);
		// Exactly one attack row means the single battle is listed only once.
		Assert.Equal(1, screen.Split('\n').Count(l => l.Contains("attack_detail_txt")));

		// The newest row the game added is the honor: it opens the profile on its honors.
		screen = host.Do("tap notificationList/unlockPanelPrefab(Clone)");
		// The honor notification opens the profile on its honors tab.
		Assert.Contains("TopPanelManager/screenTitle: Profile", screen);
		Assert.Contains("honorsListTransform/integrity_honor_desc_txt/honorProgressVal", screen);
		// Opening a notification marks it read; only the honor notification is read now.
		Assert.Equal(new[] { eNotificationType.HonorAchieved }, NotificationSystem.Instance.NotificationItemList.Where(x => x.IsReaded).Select(x => x.NotificationType));

		// Back on the list: the same rows, the read one grey.
		screen = host.Do("back");
		// Back returns to the list with the attack row still listed once, so nothing was added or
		// duplicated.
		Assert.Equal(1, screen.Split('\n').Count(l => l.Contains("attack_detail_txt")));
		// The unlock rows' title texts are taken in list order: the first, the read honor row, is
		// grey (0.4, 0.4, 0.4), and the other keeps a different color.
		var titles = host.Find("notificationsScr/notificationList").transform.Cast<Transform>().Where(t => t.name == "unlockPanelPrefab(Clone)")
			.Select(t => t.Find("unlock_noti_title_txt").GetComponent<Text>()).ToList();
		Assert.Equal(new Color(0.4f, 0.4f, 0.4f), titles[0].color);
		Assert.NotEqual(new Color(0.4f, 0.4f, 0.4f), titles[1].color);
	}

	[Fact]
	public void RefillsAreFreeThreeTimesThenCostTheMissingSupplyOverTheRate()
	{
		var host = Veteran();
		host.Do("tap MenuManager.ShowScreen MilitaryDrillsScreenManager");
		string screen;
		// Each of three rounds drains supply to 1 and uses a free refill.
		for (int i = 0; i < 3; i++)
		{
			// Consuming the current count minus 1 always leaves exactly 1, below the drill's 2,
			// whatever the count was before.
			EnergyPanelManager.Instance.ConsumeSupply(EnergyManager.Instance.SupplyObj.CurrentEnergyCount - 1);
			Assert.Contains("SupplyRefillPopup/refillCostTxt: " + Text("free_txt"), host.Do("tap armyDrillPanel.ConductDelegate"));
			host.Do("tap SupplyRefillPopup.RefillBtnDelegate");
		}
		// 19 missing at 3 a gold: 6 gold.
		EnergyPanelManager.Instance.ConsumeSupply(EnergyManager.Instance.SupplyObj.CurrentEnergyCount - 1);
		// The fourth refill is no longer free and shows its gold price.
		Assert.Contains("SupplyRefillPopup/refillCostTxt: #GOLD 6", host.Do("tap armyDrillPanel.ConductDelegate"));
		long gold = Gold;
		screen = host.Do("tap SupplyRefillPopup.RefillBtnDelegate");
		Assert.Equal(gold - 6, Gold);
		// The refill reaches 20, and the drill then spends 2, giving 18/20.
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 18/20", screen);

		// Short of gold: the not-enough-gold popup asks for the rest, and nothing is refilled.
		MyProfile.Instance.CurrencyBalance.SubtrackGold(Gold - 2);
		// After SubtrackGold leaves 2 gold, the 6-gold refill lacks 4. The popup asks for that
		// amount, and both gold and supply stay where they were.
		EnergyPanelManager.Instance.ConsumeSupply(EnergyManager.Instance.SupplyObj.CurrentEnergyCount - 1);
		host.Do("tap armyDrillPanel.ConductDelegate");
		screen = host.Do("tap SupplyRefillPopup.RefillBtnDelegate");
		Assert.Contains("NotEnoughResourcePopup/requiredResourceTxt: Needed: #GOLD 4", screen);
		Assert.Equal(2, Gold);
		Assert.Equal(1, EnergyManager.Instance.SupplyObj.CurrentEnergyCount);
	}

	[Fact]
	public void ARefillPopupHiddenWithoutItsCloseForgetsTheDrillItWasOpenedFor()
	{
		var host = Veteran();
		host.Do("tap MenuManager.ShowScreen MilitaryDrillsScreenManager");
		EnergyPanelManager.Instance.ConsumeSupply(19);
		// Back hides the refill popup without going through its close delegate.
		Assert.Contains("SupplyRefillPopup [", host.Do("tap armyDrillPanel.ConductDelegate"));
		Assert.DoesNotContain("SupplyRefillPopup [", host.Do("back"));
		// The drill panel's percentage line is kept to show later that no drill ran.
		string drill = host.Screen().Split('\n').First(l => l.Contains("armyDrillPanel/engagePercentageTxt"));

		// Another screen queues the popup without a callback of its own (as the special ops do).
		BaseUI.m_menuManager.ShowPopupInQueue(EnergyPanelManager.Instance.supplyRefillPopup);
		// Settle lets the queued popup appear before its refill button is tapped.
		host.Settle();
		string screen = host.Do("tap SupplyRefillPopup.RefillBtnDelegate");
		// The bar fills to 20/20 and the drill line is unchanged, so the earlier drill was not run
		// on this refill.
		Assert.Contains("EnergyPanelManager/supplyNumberTxt/txtComp: 20/20", screen);
		Assert.Contains(drill, screen);
	}
}
