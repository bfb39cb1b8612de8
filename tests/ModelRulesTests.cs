using Xunit;

// The rules the signed-in player's model keeps, driven through the calls the screens make.
// The numbers are those of data/: NewPlayerProfile.json owns 10 infantry (4 more injured),
// 2 tanks, 5 rockets, 2 bunkers and 4 apartments (400 income an hour).
public class ModelRulesTests
{
	[Fact]
	public void UpkeepCountsInjuredUnitsAndReservesARunningUpgrade()
	{
		var host = ModelPlay.SignInAsGuest();
		UnitManager units = MyProfile.Instance.UnitMgrObj;
		Stats stats = MyProfile.Instance.StatsObj;
		// Upkeep a unit: infantry 5, tank 20, rocket 3, bunker 10. Owned: 50 + 40 + 15 + 20.
		Assert.Equal(125, units.ActualUpkeep);
		Assert.Equal(145, units.TotalUpkeep);
		Assert.Equal(20, units.ReservedUpkeep);
		Assert.Equal(125, stats.ActualUpkeep);
		Assert.Equal(400 - 125, stats.CashFlow);

		// The training screen pays and starts the infantry's level 2 (upkeep 7, 3 s).
		UnitInfo infantry = units.AllUnitList["infantry"];
		MyProfile.Instance.CurrencyBalance.SubtrackCash(infantry.NextLevelObj.UpgradeCost);
		infantry.StartUpgrade();
		units.UpdateUpkeep();
		Assert.Equal(145 + 14 * 2, units.TotalUpkeep);
		Assert.Equal(20 + 14 * 2, units.ReservedUpkeep);
		Assert.Equal(125, units.ActualUpkeep);
		Assert.Null(units.CheckUpgradeCompleted());

		// The menu's timer completes it once its time is up.
		ModelPlay.WaitReal(host, 3.2);
		units.CheckUpgradeCompleted();
		units.UpdateUpkeep();
		Assert.Equal(2, infantry.CurrentLevel);
		Assert.Equal(125 + 10 * 2, units.ActualUpkeep);
		Assert.Equal(145 + 14 * 2, units.TotalUpkeep);
		Assert.Equal(4 * 7, units.ReservedUpkeep);
		Assert.Equal(400 - 145, stats.CashFlow);
	}

	[Fact]
	public void PowerAddsOwnedUnitsAndIncome()
	{
		var host = ModelPlay.SignInAsGuest();
		MyProfile profile = MyProfile.Instance;
		// A unit's power is attack + defense + health at full health: infantry 68, tank 275,
		// rocket 80, bunker 360. Injured units add none; income adds 400 * 0.5 * 2; no captain is owned.
		profile.UpdateTotalPower();
		Assert.Equal(10 * 68 + 2 * 275 + 5 * 80 + 2 * 360 + 400, profile.Power);

		// The deploy screen's purchase of 3 tanks.
		UnitInfo tank = profile.UnitMgrObj.AllUnitList["tank"];
		profile.CurrencyBalance.SubtrackCash(3 * tank.CurrentLevelObj.BuyCost);
		tank.AddOwned(3);
		profile.UnitMgrObj.UpdateUpkeep();
		profile.UpdateTotalPower();
		Assert.Equal(2750 + 3 * 275, profile.Power);
		Assert.Equal(125 + 3 * 20, profile.UnitMgrObj.ActualUpkeep);
	}

	[Fact]
	public void TheBankTakesItsFeeOnTopAndKeepsToTheLevelsLimit()
	{
		var host = ModelPlay.SignInAsGuest();
		BankSystem bank = BankSystem.Instance;
		Currency cash = MyProfile.Instance.CurrencyBalance;
		// The fee is 10%; level 1 may keep 20000 in the bank.
		Assert.Equal(5000, bank.GetSuggestedAmountBasedOnPlayerBalance(5500));
		Assert.Equal(22000, bank.SuggestedMaxAmountToDeposit);

		// The bank screen's deposit: the bank takes it, then the cash pays it with the fee.
		Assert.True(bank.Deposit(15000));
		cash.SubtrackCash(15000 + bank.GetDepositFee(15000));
		Assert.Equal(50000 - 16500, cash.BalanceCash);
		Assert.Equal(15000, bank.Balance);
		Assert.Equal(5000, bank.AmountDiffWithMaxLimit);
		Assert.Equal(750, bank.DailyPayout);

		Assert.False(bank.Deposit(5001));
		Assert.Equal(15000, bank.Balance);
		Assert.False(bank.Withdraw(15001));
		Assert.True(bank.Withdraw(1000));
		Assert.Equal(14000, bank.Balance);

		// Level 2 may keep 40000.
		PlayerLevelManager.Instance.AddXP(100);
		Assert.Equal(40000 - 14000, bank.AmountDiffWithMaxLimit);
		Assert.True(bank.Deposit(26000));
	}

	[Fact]
	public void EnergyGrowsBackOneUnitAPeriodUpToItsMaximum()
	{
		var host = ModelPlay.SignInAsGuest();
		EnergyInfo ammo = EnergyManager.Instance.AmmoObj;
		EnergyInfo supply = EnergyManager.Instance.SupplyObj;
		// Both grow a unit every 3 s; ammo's maximum is 10, supply's 20.
		ammo.ConsumeEnergy(2);
		supply.ConsumeEnergy(1);
		Assert.Equal(8, ammo.CurrentEnergyCount);
		Assert.Equal(3, ammo.NextEnergyGenerationTime);
		Assert.False(supply.IsFull);

		// 4.5 s on: one unit back, the next due 3 s after the first, not 3 s from now.
		ModelPlay.WaitReal(host, 4.5);
		ammo.AddEnergy();
		Assert.Equal(9, ammo.CurrentEnergyCount);
		Assert.Equal(2, ammo.NextEnergyGenerationTime);

		// Two periods have passed with one supply missing (not looked at since): the bar stops at its maximum.
		ModelPlay.WaitReal(host, 2);
		Assert.Equal(10, ammo.CurrentEnergyCount);
		Assert.True(ammo.IsFull);
		Assert.Equal(0, ammo.NextEnergyGenerationTime);
		Assert.Equal(20, supply.CurrentEnergyCount);

		// A pack adds no more than the room left.
		supply.ConsumeEnergy(2);
		supply.AddEnergy(5);
		Assert.Equal(20, supply.CurrentEnergyCount);
	}

	[Fact]
	public void XPRaisesTheLevelByTheTableAndPilesUpAtTheTop()
	{
		var host = ModelPlay.SignInAsGuest();
		PlayerLevelManager levels = PlayerLevelManager.Instance;
		// XP to the next level: 100, 200, 400, 700, 1100, 1600, 2200, 2900, 3700; level 10 is the last.
		Assert.False(levels.AddXP(99));
		Assert.Equal(1, levels.CurrentPlayerLevel);
		Assert.True(levels.AddXP(1));
		Assert.Equal(2, levels.CurrentPlayerLevel);
		Assert.Equal(0, levels.CurrentXP);

		Assert.True(levels.AddXP(200 + 400 + 50));
		Assert.Equal(4, levels.CurrentPlayerLevel);
		Assert.Equal(50, levels.CurrentXP);

		Assert.True(levels.AddXP(700 + 1100 + 1600 + 2200 + 2900 + 3700 + 500));
		Assert.Equal(10, levels.CurrentPlayerLevel);
		Assert.Equal(550, levels.CurrentXP);
		Assert.False(levels.AddXP(10000));
		Assert.Equal(10, levels.CurrentPlayerLevel);
		Assert.Equal(10550, levels.CurrentXP);
	}

	[Fact]
	public void AnHonorSignalsEachTargetOnceAndMovesOnWhenCollected()
	{
		var host = ModelPlay.SignInAsGuest();
		// The accertion honor's targets: 1, 3, 5, 10, 20 properties bought.
		HonorInfo honor = MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.accertion];
		Assert.True(honor.IncreaseHonorValue(1, true));
		Assert.False(honor.IncreaseHonorValue(1, true));
		Assert.Equal(1, honor.HonorLevelToAchieved.HonorTarget);

		honor.IncreaseLevelAchieved();
		Assert.Equal(3, honor.HonorLevelToAchieved.HonorTarget);
		Assert.True(honor.IncreaseHonorValue(1, true));

		honor.IncreaseLevelAchieved();
		Assert.False(honor.IncreaseHonorValue(1, true));
		Assert.True(honor.IncreaseHonorValue(1, true));
		honor.IncreaseLevelAchieved();
		Assert.True(honor.IncreaseHonorValue(5, true));
		honor.IncreaseLevelAchieved();
		Assert.True(honor.IncreaseHonorValue(10, true));

		// All five collected: the last target stays, and nothing more is signalled.
		honor.IncreaseLevelAchieved();
		Assert.Equal(5, honor.LevelAchieved);
		Assert.Equal(20, honor.HonorLevelToAchieved.HonorTarget);
		Assert.False(honor.IncreaseHonorValue(1000, true));
	}
}
