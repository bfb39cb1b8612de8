using System;
using GameSparks.Core;

/// <summary>
/// The player's bank: deposits pay a fee on top (DepositFeeRate percent of the amount), the
/// balance may not pass the level's BankDepositLimit, and once a day the bank pays InterestRate
/// percent of the balance into the player's cash. Rates come from the game config
/// ("bank_interest_rate", "bank_deposit_fee_rate", whole percents); the balance and the time of
/// the last payout are kept in the profile document ("bankBalance", "bankPayoutTick").
/// </summary>
public class BankSystem
{
	private static BankSystem m_instance;

	private long m_balance;
	private long m_lastPayoutTick;
	private int m_interestRate;
	private int m_depositFeeRate;

	public static BankSystem Instance {
		get {
			if (m_instance == null)
				m_instance = new BankSystem();
			return m_instance;
		}
	}

	public void Init()
	{
		m_interestRate = (int)GameConfigDataManager.Instance.ConfigDataList["bank_interest_rate"];
		m_depositFeeRate = (int)GameConfigDataManager.Instance.ConfigDataList["bank_deposit_fee_rate"];

		GSData profileData = PvPSystem.playerData.GetGSData("profile");

		m_balance = 0;
		if (profileData.ContainsKey("bankBalance"))
			m_balance = (long)profileData.GetLong("bankBalance");

		if (profileData.ContainsKey("bankPayoutTick"))
		{
			m_lastPayoutTick = (long)profileData.GetLong("bankPayoutTick");
		}
		else
		{
			m_lastPayoutTick = DateTime.UtcNow.Ticks;
			ServerUpdates.UpdateProfileData("bankPayoutTick", m_lastPayoutTick);
		}
	}

	public long Balance {
		get {
			return m_balance;
		}
	}

	public int InterestRate {
		get {
			return m_interestRate;
		}
	}

	public int DepositFeeRate {
		get {
			return m_depositFeeRate;
		}
	}

	public long DailyPayout {
		get {
			return m_balance * m_interestRate / 100;
		}
	}

	/// <summary>
	/// The room left under the level's deposit limit.
	/// </summary>
	public long AmountDiffWithMaxLimit {
		get {
			return PlayerLevelManager.Instance.PlayerLevelDataObj.BankDepositLimit - m_balance;
		}
	}

	/// <summary>
	/// The cash that fills the remaining room with its fee; with more cash than this the whole
	/// room can be deposited.
	/// </summary>
	public long SuggestedMaxAmountToDeposit {
		get {
			return AmountDiffWithMaxLimit + GetDepositFee(AmountDiffWithMaxLimit);
		}
	}

	public long GetDepositFee(long amount)
	{
		return amount * m_depositFeeRate / 100;
	}

	/// <summary>
	/// The largest deposit that the given cash pays for, fee included.
	/// </summary>
	public long GetSuggestedAmountBasedOnPlayerBalance(long cash)
	{
		return cash * 100 / (100 + m_depositFeeRate);
	}

	public bool Deposit(long amount)
	{
		if (amount > AmountDiffWithMaxLimit)
			return false;

		m_balance += amount;
		ServerUpdates.UpdateProfileData("bankBalance", m_balance);
		return true;
	}

	public bool Withdraw(long amount)
	{
		if (amount <= 0 || amount > m_balance)
			return false;

		m_balance -= amount;
		ServerUpdates.UpdateProfileData("bankBalance", m_balance);
		return true;
	}

	/// <summary>
	/// Pays the interest of every whole day since the last payout into the player's cash; true
	/// when cash was added.
	/// </summary>
	public bool CheckAndAddDailyPayout()
	{
		long days = (DateTime.UtcNow.Ticks - m_lastPayoutTick) / TimeSpan.TicksPerDay;
		if (days <= 0)
			return false;

		m_lastPayoutTick += days * TimeSpan.TicksPerDay;
		ServerUpdates.UpdateProfileData("bankPayoutTick", m_lastPayoutTick);

		long payout = DailyPayout * days;
		if (payout <= 0)
			return false;

		MyProfile.Instance.CurrencyBalance.AddCash(payout);
		return true;
	}
}
