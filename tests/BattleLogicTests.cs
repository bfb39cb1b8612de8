using System.Collections.Generic;
using Xunit;

// The battle as the battle screen runs it: the player's selected units against an opponent's
// whole army. Speeds (data/GLOBAL_C7.json): Slow 20, Normal 30, Fast 40; a group acts once its
// speed reaches 100. bot_1 holds 5 infantry and a bunker (Slow, Defense); bot_3 12 infantry, 3 tanks
// (Slow), 2 helicopters (Fast), and a bunker and a flak gun (Normal) that make one Defense group.
public class BattleLogicTests
{
	static BattleLogic StartBattle(GameHost host, string opponentId, params (string unit, int qty)[] selected)
	{
		MyProfile.Instance.SelectedUnitList.Clear();
		foreach (var (unit, qty) in selected)
		{
			UnitInfo info = MyProfile.Instance.UnitMgrObj.AllUnitList[unit];
			info.SelectedQty = qty;
			MyProfile.Instance.SelectedUnitList[unit] = info;
		}
		OpponentProfile opponent = ModelPlay.OpenProfile(host, opponentId);
		var battle = new BattleLogic();
		battle.AddPlayerUnits(new List<UnitInfo>(MyProfile.Instance.SelectedUnitList.Values));
		battle.AddOpponentUnits(opponent.UnitMgrObj.UnitList);
		return battle;
	}

	[Fact]
	public void TheFastestGroupActsOnceItReaches100AndThePlayerWinsATie()
	{
		var host = ModelPlay.SignInAsGuest();
		BattleLogic battle = StartBattle(host, "bot_3", ("infantry", 6));

		// Helicopters 40, 80; the Defense group moves at its units' average, 25, 50; nobody acts.
		for (int turn = 0; turn < 2; turn++)
			Assert.True(battle.ProcessTurn());
		Assert.Empty(battle.PlayerRemainingHealthSteps);
		Assert.Empty(battle.OpponentRemainingHealthSteps);

		// Helicopters at 120 hit the player's infantry.
		Assert.True(battle.ProcessTurn());
		Assert.Single(battle.PlayerRemainingHealthSteps);
		Assert.Empty(battle.OpponentRemainingHealthSteps);

		// Infantry on both sides at 120: the player's goes first.
		Assert.True(battle.ProcessTurn());
		Assert.Single(battle.PlayerRemainingHealthSteps);
		Assert.Single(battle.OpponentRemainingHealthSteps);
		Assert.True(battle.ProcessTurn());
		Assert.Equal(2, battle.PlayerRemainingHealthSteps.Count);
	}

	[Fact]
	public void TheBattleEndsWhenASideFallsTo30PercentOfItsHealth()
	{
		var host = ModelPlay.SignInAsGuest();
		BattleLogic battle = StartBattle(host, "bot_1", ("infantry", 10), ("tank", 2));
		// 10 infantry (500) and 2 tanks (400) against 5 infantry (250) and a bunker (300).
		Assert.Equal(900, battle.PlayerTotalHealth, 3);
		Assert.Equal(550, battle.OpponentTotalHealth, 3);
		Assert.Equal(550 - 165, battle.OpponentSurrenderMaxHealth, 3);

		int turns = 0;
		while (battle.ProcessTurn())
			Assert.True(++turns < 1000);

		Assert.True(battle.OpponentCurrentHealth <= 0.3f * 550);
		Assert.True(battle.PlayerCurrentHealth > 0.3f * 900);
		Assert.Equal(0, battle.OpponentSurrenderCurrentHealth);
		Assert.True(battle.PlayerSurrenderCurrentHealth > 0);
		// Every hit before the last left the opponent above its end.
		List<float> steps = battle.OpponentRemainingHealthSteps;
		Assert.All(steps.GetRange(0, steps.Count - 1), step => Assert.True(step > 0));
	}

	[Fact]
	public void AGroupWithNoLivingTargetLeftStrikesNothing()
	{
		var host = ModelPlay.SignInAsGuest();
		// A rocket is used up by its own strike on the bunker; the bot's infantry then finds no
		// living unit on the player's side, and the battle ends with no hit on the player.
		BattleLogic battle = StartBattle(host, "bot_1", ("rocket", 1));
		int turns = 0;
		while (battle.ProcessTurn())
			Assert.True(++turns < 1000);
		Assert.Single(battle.OpponentRemainingHealthSteps);
		Assert.Empty(battle.PlayerRemainingHealthSteps);
	}
}
