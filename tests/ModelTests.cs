/*
 * Signs players in through a GameHost, checks what the model builds from the stored profile and
 * game content, and signs in again to see which values come back. ModelPlay holds the shared
 * moves: a guest sign-in, a restart followed by a guest sign-in on a chosen device id, a sign-out
 * through the profile popup, an email login, opening another player's profile, and capturing
 * standard error. The tests change the model, call host.Settle so pending work finishes before the
 * next sign-in, and then re-read MyProfile.Instance and the other singletons rather than keep
 * earlier references.
 */
using System;
using System.IO;
using System.Linq;
using GameSparks.Server;
using Xunit;

// What a player does around the model: sign in, log out, open another player's profile.
static class ModelPlay
{
	public const string Email = "returning@example.com";
	public const string Password = "secret1";

	/// <summary>
	/// Starts a fresh host and taps the guest button. The assertion stops the test at once if
	/// sign-in did not reach the Menu scene, so callers can read MyProfile.Instance straight away.
	/// </summary>
	public static GameHost SignInAsGuest()
	{
		var host = new GameHost();
		host.Do("tap ChooseAccountScreenManager.GuestSignInDegelate");
		Assert.Equal("Menu", host.SceneName);
		return host;
	}

	// The game is closed and started again, and the player goes to the login screen.
	public static void LogOut(GameHost host)
	{
		// Each tap needs the screen the one before opened: email sign-in leads to the register
		// screen, and its login button leads to the login screen that LogIn fills in.
		host.Restart();
		host.Do("tap ChooseAccountScreenManager.EmailSignInDelegate");
		host.Do("tap UserRegisterScreenManager.LoginBtnDelegate");
	}

	// Restarts the game and signs in as the guest of a device (the same device finds the same account).
	public static void SignInAgainAsGuest(GameHost host, string device = "device-1")
	{
		host.Restart();
		// The id is set after the restart and before the tap, so the sign-in below uses it.
		// Passing "device-2" gives a second guest account, as
		// AnotherPlayerShowsOnlyTheLootableShareOfCashABotAllOfIt checks.
		BackendServer.DeviceId = device;
		host.Do("tap ChooseAccountScreenManager.GuestSignInDegelate");
		Assert.Equal("Menu", host.SceneName);
	}

	// Signs out from the profile's register popup and in again as the same guest, without a restart.
	public static void SignOutAndInAsGuest(GameHost host)
	{
		// The taps depend on one another's screens, so their order cannot change; the last one
		// asserts Menu like the other guest sign-ins.
		host.Do("tap SergeantReportingPopup.CloseDelegate");
		host.Do("tap TopPanelManager.PlayerProfileDelegate");
		host.Do("tap UserRegisterPopup.LoginBtnDelegate");
		host.Do("tap LoginScreenManager.BackBtnDegelate");
		host.Do("tap ChooseAccountScreenManager.GuestSignInDegelate");
		Assert.Equal("Menu", host.SceneName);
	}

	public static void LogIn(GameHost host, string email, string password)
	{
		// The set commands type into the login fields before the tap. No scene is asserted here,
		// so each caller checks the outcome itself.
		host.Do("set LoginScreenManager.emailIF " + email);
		host.Do("set LoginScreenManager.passwordIF " + password);
		host.Do("tap LoginScreenManager.LoginDelegate");
	}

	// Another player's profile as the opponent panel opens it.
	public static OpponentProfile OpenProfile(GameHost host, string playerId)
	{
		// The result arrives through the callback, and only host.Settle lets it run, so profile
		// stays null until then. NotNull fails the test if no answer came.
		OpponentProfile profile = null;
		PvPSystem.GetProfile(playerId, result => profile = result);
		host.Settle();
		Assert.NotNull(profile);
		return profile;
	}

	// Runs frames until the clock (which the model's timers read) has moved on by that long.
	public static void WaitReal(GameHost host, double seconds)
	{
		// Time is read from the real clock, not counted in frames, so a 2.2 second wait really
		// takes that long and runs as many frames as fit.
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (DateTime.UtcNow < end)
			host.Frame();
	}

	public static string CaptureLog(Action action)
	{
		// Standard error is swapped for a StringWriter while the action runs. The finally block
		// puts the old writer back even if the action throws; the exception then propagates and no
		// log is returned.
		var log = new StringWriter();
		var error = Console.Error;
		Console.SetError(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetError(error);
		}
		return log.ToString();
	}
}

// Signing in builds the player's model from the stored profile and the game content, what the model stores
// comes back on the next sign-in, and how a profile document becomes a profile.
public class ModelTests
{
	[Fact]
	public void GuestSignInLoadsTheSevenBatchesAndBuildsTheModel()
	{
		GameHost host = null;
		string log = ModelPlay.CaptureLog(() => host = ModelPlay.SignInAsGuest());
		// One log line per config batch, C1 to C7, must appear during sign-in.
		for (int batch = 1; batch <= 7; batch++)
			Assert.Contains("LoadGameConfig data size C" + batch, log);

		// NewPlayerProfile.json: 50000 cash, 100 gold, level 1; 10 infantry (4 more injured) among its units.
		MyProfile profile = MyProfile.Instance;
		Assert.True(profile.Power > 0);
		// Name and power are read from the model, so only cash, gold and level are fixed by this
		// check.
		Assert.Contains(string.Format("Profile loaded: {0}, cash 50000, gold 100, level 1, power {1}", profile.PlayerName, profile.Power), log);
		Assert.Equal(10, profile.UnitMgrObj.AllUnitList["infantry"].OwnedQty);
		Assert.Equal(4, profile.UnitMgrObj.AllUnitList["infantry"].InjuredQty);
		Assert.Equal(1, profile.PropertiesMgrObj.HospitalObj.CurrentLevel);
		Assert.Equal(6, profile.HonorsMgrObj.HonorsList.Count);
		Assert.Equal(4, profile.MilitaryDrillsMgrObj.MilitaryDrillList.Count);
		// A new player starts with full ammo: the current count equals the stats' cap.
		Assert.Equal(profile.StatsObj.MaxAmmo, EnergyManager.Instance.AmmoObj.CurrentEnergyCount);
		Assert.Equal(1, PlayerLevelManager.Instance.CurrentPlayerLevel);
	}

	[Fact]
	public void AReturningPlayerGetsTheStoredProfile()
	{
		var host = new GameHost();
		host.Do("tap ChooseAccountScreenManager.EmailSignInDelegate");
		host.Do("set UserRegisterScreenManager.emailIF " + ModelPlay.Email);
		host.Do("set UserRegisterScreenManager.passwordIF " + ModelPlay.Password);
		host.Do("set UserRegisterScreenManager.confirmPasswordIF " + ModelPlay.Password);
		// Registers the email account and dismisses the message before the first login.
		host.Do("tap UserRegisterScreenManager.RegisterDelegate");
		host.Do("tap MessageScreenManager.OkDelegate");
		ModelPlay.LogIn(host, ModelPlay.Email, ModelPlay.Password);
		Assert.Equal("Menu", host.SceneName);
		string playerId = MyProfile.Instance.PlayerId;
		long cash = MyProfile.Instance.CurrencyBalance.BalanceCash;
		// Settle lets the spending be stored before LogOut restarts the game; otherwise the second
		// login could see the old balance.
		MyProfile.Instance.CurrencyBalance.SubtrackCash(1500);
		host.Settle();

		ModelPlay.LogOut(host);
		ModelPlay.LogIn(host, ModelPlay.Email, ModelPlay.Password);
		Assert.Equal("Menu", host.SceneName);
		Assert.Equal(playerId, MyProfile.Instance.PlayerId);
		Assert.Equal(cash - 1500, MyProfile.Instance.CurrencyBalance.BalanceCash);
	}

	[Fact]
	public void WhatTheModelStoresInTheProfileComesBackOnTheNextSignIn()
	{
		var host = ModelPlay.SignInAsGuest();
		MyProfile profile = MyProfile.Instance;
		profile.CurrencyBalance.SubtrackGold(10);
		profile.AddSkillPoints(3);
		PlayerLevelManager.Instance.AddXP(150);
		BankSystem.Instance.Deposit(5000);
		profile.UpgradeSupply();
		EnergyManager.Instance.SupplyObj.UpgradeEnergy();
		HonorInfo accertion = profile.HonorsMgrObj.HonorsList[eHonorIDs.accertion];
		accertion.IncreaseHonorValue(2, true);
		accertion.IncreaseLevelAchieved();
		UnitInfo infantry = profile.UnitMgrObj.AllUnitList["infantry"];
		infantry.StartUpgrade();
		Assert.True(infantry.SkipTime(infantry.TimeRemainingToCompleteUpgrade));
		// Settle stores every change above before the restart in SignInAgainAsGuest.
		host.Settle();

		ModelPlay.SignInAgainAsGuest(host);
		profile = MyProfile.Instance;
		// 100 gold less the 10 spent leaves 90.
		Assert.Equal(90, profile.CurrencyBalance.BalanceGold);
		Assert.Equal(3, profile.SkillPoints);
		// Level 1 needs 100 XP: 150 leave level 2 with 50.
		Assert.Equal(2, profile.PlayerLevel);
		Assert.Equal(2, PlayerLevelManager.Instance.CurrentPlayerLevel);
		Assert.Equal(50, PlayerLevelManager.Instance.CurrentXP);
		Assert.Equal(5000, BankSystem.Instance.Balance);
		Assert.Equal(21, profile.StatsObj.MaxSupply);
		Assert.Equal(21, EnergyManager.Instance.SupplyObj.MaxEnergyCount);
		accertion = profile.HonorsMgrObj.HonorsList[eHonorIDs.accertion];
		Assert.Equal(2, accertion.CurrentHonorValue);
		Assert.Equal(1, accertion.LevelAchieved);
		// SkipTime with the whole remaining time returned true above, so the upgrade completed and
		// its level was stored.
		Assert.Equal(2, profile.UnitMgrObj.AllUnitList["infantry"].CurrentLevel);
	}

	[Fact]
	public void KeysAProfileLacksTakeTheirDefaults()
	{
		var host = ModelPlay.SignInAsGuest();
		// A new profile keeps no caps, energy, bank or shield: the config's caps, full bars, an empty bank.
		long maxSupply = GameConfigDataManager.Instance.ConfigDataList["max_supply_count"];
		long maxAmmo = GameConfigDataManager.Instance.ConfigDataList["max_ammo_count"];
		Assert.Equal(maxSupply, MyProfile.Instance.StatsObj.MaxSupply);
		Assert.Equal(maxSupply, EnergyManager.Instance.SupplyObj.CurrentEnergyCount);
		Assert.Equal(maxAmmo, EnergyManager.Instance.AmmoObj.MaxEnergyCount);
		Assert.Equal(0, BankSystem.Instance.Balance);
		Assert.Equal(eShieldType.None, ShieldManager.Instance.CurrentActiveShieldType);

		// A bot's document has no avatar, sign-in type, caps, drills or honors.
		OpponentProfile bot = ModelPlay.OpenProfile(host, "bot_1");
		// The bot's missing avatar and sign-in type become "profile_picture" and an empty string.
		Assert.Equal("profile_picture", bot.AvatarImageName);
		Assert.Equal(string.Empty, bot.AuthType);
		Assert.Equal(maxSupply, bot.StatsObj.MaxSupply);
		// Four drills, the same count a signed-in player gets, even though the bot's document
		// lists none.
		Assert.Equal(4, bot.MilitaryDrillsMgrObj.MilitaryDrillList.Count);
		Assert.Equal(5, bot.UnitMgrObj.AllUnitList["infantry"].OwnedQty);
		Assert.Equal(0, bot.UnitMgrObj.AllUnitList["tank"].OwnedQty);
		Assert.False(bot.IsShieldActive);
	}

	[Fact]
	public void AnotherPlayerShowsOnlyTheLootableShareOfCashABotAllOfIt()
	{
		var host = ModelPlay.SignInAsGuest();
		string firstPlayer = MyProfile.Instance.PlayerId;
		// 50000 less 10000 leaves 40000 stored for the first player.
		MyProfile.Instance.CurrencyBalance.SubtrackCash(10000);
		host.Settle();

		ModelPlay.SignInAgainAsGuest(host, "device-2");
		Assert.NotEqual(firstPlayer, MyProfile.Instance.PlayerId);
		Assert.Equal(50000, MyProfile.Instance.CurrencyBalance.BalanceCash);
		// Level 1's loot share is 30%.
		Assert.Equal(40000 * 30 / 100, ModelPlay.OpenProfile(host, firstPlayer).CurrencyBalance.BalanceCash);
		Assert.Equal(12000, ModelPlay.OpenProfile(host, "bot_2").CurrencyBalance.BalanceCash);
	}

	[Fact]
	public void OnlyTheOwnProfileSetsTheShield()
	{
		var host = ModelPlay.SignInAsGuest();
		string shielded = MyProfile.Instance.PlayerId;
		ShieldManager.Instance.Activate(eShieldType.EightHrs);
		host.Settle();

		ModelPlay.SignInAgainAsGuest(host, "device-2");
		// The second account has no shield of its own, and opening the shielded player's profile
		// does not change ShieldManager.
		Assert.False(ShieldManager.Instance.IsShieldActive);
		Assert.True(ModelPlay.OpenProfile(host, shielded).IsShieldActive);
		Assert.Equal(eShieldType.None, ShieldManager.Instance.CurrentActiveShieldType);

		ModelPlay.SignInAgainAsGuest(host, "device-1");
		Assert.Equal(shielded, MyProfile.Instance.PlayerId);
		Assert.Equal(eShieldType.EightHrs, ShieldManager.Instance.CurrentActiveShieldType);
		// Eight hours is 28800 s; the range allows up to a minute for the time the test has taken.
		Assert.InRange(ShieldManager.Instance.TimeRemaining, 8 * 3600 - 60, 8 * 3600);
	}

	[Fact]
	public void AShieldTurnedOffIsGoneWhenTheProfileLoadsAgain()
	{
		var host = ModelPlay.SignInAsGuest();
		ShieldManager.Instance.Activate(eShieldType.EightHrs);
		host.Settle();
		ModelPlay.SignInAgainAsGuest(host);
		Assert.True(MyProfile.Instance.IsShieldActive);

		// Deactivating and settling stores the change, and the sign-in below happens without a
		// restart.
		ShieldManager.Instance.Deactivate();
		host.Settle();
		ModelPlay.SignOutAndInAsGuest(host);
		Assert.False(MyProfile.Instance.IsShieldActive);
	}

	[Fact]
	public void DeletingAllPrefsDropsTheUnsentOnesToo()
	{
		var host = ModelPlay.SignInAsGuest();
		ServerPlayerPref.SetString("LastMissionVisitedID", "mission_1");
		// The key set just before is deleted before any sync sends it, so the stored profile never
		// holds it.
		ServerPlayerPref.DeleteAllKeys();
		ServerUpdates.SyncProfileJSONData();
		host.Settle();

		ModelPlay.SignInAgainAsGuest(host);
		Assert.False(ServerPlayerPref.HasKey("LastMissionVisitedID"));
	}
}
