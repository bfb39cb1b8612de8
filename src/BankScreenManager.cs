/*
 * Drives a bank screen where the player moves cash between their own balance and the bank kept by
 * BankSystem. On enable it starts a screen sound and fills the rate and fee labels. It also
 * derives three quick-add withdrawal steps as 1%, 5% and 10% of the level's deposit limit.
 * UpdateDetail redraws the balances, suggests a deposit amount, and enables each quick-add button
 * only while adding its step keeps the pending withdrawal within the bank balance. The deposit and
 * withdraw handlers check the typed text, call BankSystem, adjust the player's cash, redraw
 * through UpdateDetail and log an analytics event, while m_withdrawAmt is shared by the text
 * handler, the step buttons and the withdraw handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using GameSparks.Core;
using Firebase.Analytics;

public class BankScreenManager : BaseScreen {
	public Text interestRateTxt;
	public Text dailyPayoutTxt;
	public Text bankBalanceValTxt;
	public Text depositLimitValTxt;
    public Text depositMoreTxt;
    public Text depositFeeTxt;

    public InputField depositAmountEntered;
	public InputField withdrawAmountEntered;
	public Text depositErrorMsgTxt;
	public Text withdrawErrorMsgTxt;

    [SerializeField]
    private Button prefix1Btn;
    [SerializeField]
    private Button prefix2Btn;
    [SerializeField]
    private Button prefix3Btn;
    [SerializeField]
    private Text prefix1Text;
    [SerializeField]
    private Text prefix2Text;
    [SerializeField]
    private Text prefix3Text;

    /// <summary>
    /// Quick-add steps for the withdrawal field, set in OnEnable from the current level's deposit
    /// limit.
    /// </summary>
    private long m_prefix1Amt;
    private long m_prefix2Amt;
    private long m_prefix3Amt;
    /// <summary>
    /// Pending withdrawal amount, written by WithdrawalTextDelegate and the step buttons, shown by
    /// UpdateDetail, and reset to 0 only after a successful withdrawal; OnEnable does not clear it,
    /// so it carries over when the screen is reopened.
    /// </summary>
    private long m_withdrawAmt;

    /// <summary>
    /// The source returned by PlayClip on enable, kept so OnDisable can fade out that same sound.
    /// </summary>
    private AudioSource m_scrAudioSource;

    // Use this for initialization
    void Awake ()
    {
        base.Awake();
    }

	// Use this for initialization
	void Start () {
        base.Start();
	}

	// Update is called once per frame
	void Update () {
        base.Update();
	}

    void OnEnable()
    {
        base.OnEnable();

        m_scrAudioSource = SoundController.Instance.PlayClip(eSoundType.BankScrActive);

        interestRateTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_interest_rate_txt"), BankSystem.Instance.InterestRate);
        depositFeeTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_deposit_fee_txt"), BankSystem.Instance.DepositFeeRate);
        // With a limit of 10,000 the steps are 100, 500 and 1,000; Convert.ToInt64 rounds a
        // fractional product to the nearest whole number.
        m_prefix1Amt = Convert.ToInt64(PlayerLevelManager.Instance.PlayerLevelDataObj.BankDepositLimit*0.01f);
        m_prefix2Amt = Convert.ToInt64(PlayerLevelManager.Instance.PlayerLevelDataObj.BankDepositLimit*0.05f);
        m_prefix3Amt = Convert.ToInt64(PlayerLevelManager.Instance.PlayerLevelDataObj.BankDepositLimit*0.1f);

        prefix1Text.text = String.Format("+{0}", Utility.FormatNumber(m_prefix1Amt, 2));
        prefix2Text.text = String.Format("+{0}", Utility.FormatNumber(m_prefix2Amt, 2));
        prefix3Text.text = String.Format("+{0}", Utility.FormatNumber(m_prefix3Amt, 2));

        // UpdateDetail also overwrites the deposit field with a suggested amount, so each opening
        // of the screen starts with a fresh suggestion.
        UpdateDetail();
        depositErrorMsgTxt.text = string.Empty;
		withdrawErrorMsgTxt.text = string.Empty;
	}

    void OnDisable()
    {
        // The null check lets OnDisable run even when no SoundController instance exists.
        if (SoundController.Instance != null)
            SoundController.Instance.FadeOutSFX(m_scrAudioSource);
    }

    private void UpdateDetail(){
        // Rebuilds every label from current bank and level data; it runs on enable and after every
        // change to either balance or to the pending withdrawal.
        dailyPayoutTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_daily_payout_txt"), "#CASH", Utility.FormatNumber(BankSystem.Instance.DailyPayout,2));
        bankBalanceValTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(BankSystem.Instance.Balance, 2));
        depositLimitValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_deposit_limit_txt"), "#CASH", Utility.FormatNumber(PlayerLevelManager.Instance.PlayerLevelDataObj.BankDepositLimit, 2));
        depositMoreTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_more_deposit_txt"), "#CASH", Utility.FormatNumber(BankSystem.Instance.AmountDiffWithMaxLimit, 2));

        // When the player's cash is above the suggested maximum, the field is filled with the room
        // left under the limit; otherwise BankSystem suggests an amount from the player's cash.
        // Any deposit amount already typed is replaced each time this runs, including on every
        // withdrawal keystroke.
        if (MyProfile.Instance.CurrencyBalance.BalanceCash > BankSystem.Instance.SuggestedMaxAmountToDeposit)
        {
            depositAmountEntered.text = string.Format("{0}", BankSystem.Instance.AmountDiffWithMaxLimit);
        } else {
            depositAmountEntered.text = string.Format("{0}", BankSystem.Instance.GetSuggestedAmountBasedOnPlayerBalance(MyProfile.Instance.CurrencyBalance.BalanceCash));
        }

        withdrawAmountEntered.text = string.Format("{0}", m_withdrawAmt);

        // A step button stays enabled only while the pending amount plus its step fits in the bank
        // balance: with a balance of 1,000, 450 pending and steps of 100, 500 and 1,000, the first
        // two stay enabled (550 and 950) and the third is disabled (1,450).
        if (m_withdrawAmt + m_prefix3Amt > BankSystem.Instance.Balance)
        {
            prefix3Btn.interactable = false;
        } else {
            prefix3Btn.interactable = true;
        }
        if (m_withdrawAmt + m_prefix2Amt > BankSystem.Instance.Balance)
        {
            prefix2Btn.interactable = false;
        } else {
            prefix2Btn.interactable = true;
        }
        if (m_withdrawAmt + m_prefix1Amt > BankSystem.Instance.Balance)
        {
            prefix1Btn.interactable = false;
        } else {
            prefix1Btn.interactable = true;
        }
    }

	/*
	 * UI Evennt Handlers
	 */
	public void DepositBtnDelegate(){
		SoundController.Instance.PlayClip(eSoundType.Click);
		depositErrorMsgTxt.text = string.Empty;

		if (string.IsNullOrEmpty(depositAmountEntered.text)){
			depositErrorMsgTxt.text = LangaugesTextManager.Instance.GetTextById("error_enter_amount");
            return;
		}

		// Text that is not a whole number or is outside the long range reads as 0.
		long depositAmt;
		long.TryParse(depositAmountEntered.text, out depositAmt);

        // Zero, negative or unreadable amounts end here with no message shown.
        if (depositAmt <= 0) {
            return;
        }

        // The fee is charged on top of the deposit, so the player needs both: depositing 1,000
        // with a fee of 50 needs at least 1,050 cash.
        if (depositAmt + BankSystem.Instance.GetDepositFee(depositAmt) > MyProfile.Instance.CurrencyBalance.BalanceCash){
			depositErrorMsgTxt.text = LangaugesTextManager.Instance.GetTextById("error_not_enough_cash_deposit");
            return;	
		}

		// A false result from Deposit is reported as exceeding the deposit limit, and the player's
		// cash changes only after a true result.
		if (!BankSystem.Instance.Deposit(depositAmt))
        {
			depositErrorMsgTxt.text = LangaugesTextManager.Instance.GetTextById("error_exceeding_deposit_limit");
            return;
        }

        // These values are read after the bank has taken the deposit but before the player's cash
        // is reduced, so the logged bank balance includes the deposit while the logged player
        // balance does not yet reflect it.
        long bankBalance = BankSystem.Instance.Balance;
        long playerBalance = MyProfile.Instance.CurrencyBalance.BalanceCash;
        // The fee is worked out again from the same amount, and that value is used both for the
        // cash deduction and for the log.
        long cashSpent = BankSystem.Instance.GetDepositFee(depositAmt);

        MyProfile.Instance.CurrencyBalance.SubtrackCash(depositAmt + cashSpent);
        TopPanelManager.Instance.UpdateCashPanel();
        // The deposited amount feeds the integrity honor; a true result from IncreaseHonorValue
        // queues a notification and refreshes the bottom panel's indicator.
        if (MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.integrity].IncreaseHonorValue(depositAmt, true))
        {
            NotificationSystem.Instance.AddNotification(MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.integrity]);
            BaseUI.m_menuManager.bottomPanelMgr.UpdateNotificationsIndicator();
        }

        // The UpdateDetail call that follows at once replaces this 0 with a new suggested amount.
        depositAmountEntered.text = "0";
        UpdateDetail();

        List<Parameter> eventValues = new List<Parameter>();
        eventValues.Add(new Parameter("TransactionAmount", depositAmt));
        eventValues.Add(new Parameter("BankBalance", bankBalance));
        eventValues.Add(new Parameter("PlayerBalance", playerBalance));
        eventValues.Add(new Parameter("CashSpent", cashSpent));
        CustomAnalyticsEvent.LogEvent("CashDeposited", eventValues);
    }

    public void WithdrawBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        withdrawErrorMsgTxt.text = string.Empty;

        if (string.IsNullOrEmpty(withdrawAmountEntered.text))
        {
            withdrawErrorMsgTxt.text = LangaugesTextManager.Instance.GetTextById("error_enter_amount");
            return;
        }

        // Both balances are read before the withdrawal here, unlike the deposit path, which reads
        // the bank balance after the bank has changed.
        long bankBalance = BankSystem.Instance.Balance;
        long playerBalance = MyProfile.Instance.CurrencyBalance.BalanceCash;
        long withdrawAmt;
        long.TryParse(withdrawAmountEntered.text, out withdrawAmt);
        // Zero, or text that is not a whole number, does nothing. Any other value goes to
        // Withdraw, and a false result is shown as not enough cash.
        if (withdrawAmt == 0) {
            return;
        }

        if (!BankSystem.Instance.Withdraw(withdrawAmt))
        {
            withdrawErrorMsgTxt.text = LangaugesTextManager.Instance.GetTextById("error_not_enough_cash_withdraw");
            return;
        }

        // Cash is credited only after Withdraw succeeds, and the pending amount then resets, so
        // the step buttons are judged from zero again.
        MyProfile.Instance.CurrencyBalance.AddCash(withdrawAmt);
        TopPanelManager.Instance.UpdateCashPanel();

	    m_withdrawAmt=0;
        UpdateDetail();

        List<Parameter> eventValues = new List<Parameter>();
        eventValues.Add(new Parameter("TransactionAmount", withdrawAmt));
        eventValues.Add(new Parameter("BankBalance", bankBalance));
        eventValues.Add(new Parameter("PlayerBalance", playerBalance));
        CustomAnalyticsEvent.LogEvent("CashWithdrawn", eventValues);
    }

	/// <summary>
	/// Keeps m_withdrawAmt in step with typed text. An empty field, or text that is not a whole
	/// number (a lone minus sign, a number too long), counts as 0.
	/// </summary>
	public void WithdrawalTextDelegate(){
        if (string.IsNullOrEmpty(withdrawAmountEntered.text))
        {
            m_withdrawAmt = 0;
        } else {
            long.TryParse(withdrawAmountEntered.text, out m_withdrawAmt);
        }
        // Redrawing on every keystroke enables or disables the step buttons against the newly
        // typed amount.
        UpdateDetail();
        return;
	}

    public void Prefix1PercBtnDelegate()
    {
        withdrawErrorMsgTxt.text = string.Empty;
        // Steps accumulate: with a limit of 10,000, two taps add 200 to the pending amount. Only
        // the button's enabled state, set by UpdateDetail, keeps each tap from pushing the sum
        // past the bank balance.
        m_withdrawAmt += m_prefix1Amt;
        UpdateDetail();
    }

    public void Prefix2PercBtnDelegate()
    {
        // Works the same way as the 1% step, adding the 5% amount instead.
        withdrawErrorMsgTxt.text = string.Empty;
        m_withdrawAmt += m_prefix2Amt;
        UpdateDetail();
    }

    public void Prefix3PercBtnDelegate()
    {
        withdrawErrorMsgTxt.text = string.Empty;
        // The 10% step is the first button to be disabled as the pending amount grows, since it is
        // the largest step.
        m_withdrawAmt += m_prefix3Amt;
        UpdateDetail();
    }
}
