/*
 * Runs a full PvP attack against the opponent set through OpponentProfile, then replays it and
 * reports the result. OnEnable builds a BattleLogic from the player's selected units and the
 * opponent's units and starts UpdateTurn. UpdateTurn resolves every turn at once, then settles
 * rewards, unit deaths, power, cash, attack phase and stats, sends the outcome to PvPSystem and
 * logs an analytics event. Only after that does it animate both health bars step by step, fill
 * battleResultScrMgr, show it, grant XP and close any revenge battle log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase.Analytics;

public class BattleScreenManager : BaseScreen
{
	public Text battleStatusTxt;
	public Text playerNameTxt;
	public Text opponentNameTxt;
	public ProgressBarUpdate playerHealthBar;
	public ProgressBarUpdate opponentHealthBar;
	/// <summary>
	/// Filled in and shown by UpdateTurn once the health-bar replay has finished.
	/// </summary>
	public BattleResultScreenManager battleResultScrMgr;
	[SerializeField]
	private Animator winAnimation;
	[SerializeField]
	private Animator loseAnimation;
	/// <summary>
	/// Seconds to wait between triggering the hide animation and showing the result screen.
	/// </summary>
	[SerializeField]
	private float endAnimationWaitTime = 0.5f;
	private OpponentProfile m_opponentProfile;
	private Image m_playerHealthFillImg, m_opponentHealthFillImg;
	/// <summary>
	/// Percent bonuses for attack phases 1 to 3, read in Start and indexed by the opponent's phase
	/// minus one.
	/// </summary>
	private List<float> m_cashBonusPercs = new List<float>();
	private List<float> m_xpBonusPercs = new List<float>();
	/// <summary>
	/// Percent of the normal PvP XP reward given when the opponent is a bot; for example a 200 XP
	/// reward at 50 gives 100.
	/// </summary>
	private float m_botBattleXPGainPercentage;
	/// <summary>
	/// Set from the battle's surrender max health; each remaining-health step is divided by these
	/// to get a bar fraction.
	/// </summary>
	private float m_playerMaxHealth, m_opponentMaxHealth;
	
	public BattleScreenManager()
	{
	}

	// Awake is called when the script instance is being loaded
	void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	void Start()
	{
		base.Start();
		// Every config value goes through Convert.ToSingle, so each key must exist and hold a
		// value convertible to float.
		m_cashBonusPercs.Add(Convert.ToSingle(GameConfigDataManager.Instance.ConfigDataList["pvp_battle_1_reward_bonus"]));
		m_cashBonusPercs.Add(Convert.ToSingle(GameConfigDataManager.Instance.ConfigDataList["pvp_battle_2_reward_bonus"]));
		m_cashBonusPercs.Add(Convert.ToSingle(GameConfigDataManager.Instance.ConfigDataList["pvp_battle_3_reward_bonus"]));
		m_xpBonusPercs.Add(Convert.ToSingle(GameConfigDataManager.Instance.ConfigDataList["pvp_battle_1_xp_bonus"]));
		m_xpBonusPercs.Add(Convert.ToSingle(GameConfigDataManager.Instance.ConfigDataList["pvp_battle_2_xp_bonus"]));
		m_xpBonusPercs.Add(Convert.ToSingle(GameConfigDataManager.Instance.ConfigDataList["pvp_battle_3_xp_bonus"]));
		m_botBattleXPGainPercentage = Convert.ToSingle(GameConfigDataManager.Instance.ConfigDataList["pvp_bot_battle_xp_gain_perc"]);
	}

	// Update is called once per frame
	void Update()
	{
		base.Update();
	}

	void OnEnable()
	{
		base.OnEnable();
		BaseUI.m_menuManager.ftueMgr.betweenInputControlPanel.SetActive(true);
		// m_opponentProfile is first used here, so OpponentProfile must be assigned before the
		// screen is enabled.
		m_opponentProfile.LoadAdvanceData(ConfigManager.propertiesData);
		battleStatusTxt.text = LangaugesTextManager.Instance.GetTextById("battle_progress_status_txt");
		playerNameTxt.text = MyProfile.Instance.PlayerName;
		opponentNameTxt.text = m_opponentProfile.PlayerName;
		
		BattleLogic battleLogic = new BattleLogic();
		// The player fights with its selected units only, while the opponent fights with its whole
		// unit list.
		battleLogic.AddPlayerUnits(new List<UnitInfo>(MyProfile.Instance.SelectedUnitList.Values));
		battleLogic.AddOpponentUnits(m_opponentProfile.UnitMgrObj.UnitList);

		// Both bars start full and pure green; UpdateTurn recolours them as they drop.
		playerHealthBar.SetDefaultSlider(1.0f);
		float newR = 0f;
		float newG = 1f;
		m_playerHealthFillImg = playerHealthBar.sliderComp.fillRect.GetComponent<Image>();
		m_playerHealthFillImg.color = new Color(newR, newG, 0f);

		opponentHealthBar.SetDefaultSlider(1.0f);
		m_opponentHealthFillImg = opponentHealthBar.sliderComp.fillRect.GetComponent<Image>();
		m_opponentHealthFillImg.color = new Color(newR, newG, 0f);

		// Each enable starts a new battle and a new coroutine.
		StartCoroutine(UpdateTurn(battleLogic));
	}

	void OnDisable()
	{
		BaseUI.m_menuManager.ftueMgr.betweenInputControlPanel.SetActive(false);
	}

	/// <summary>
	/// The fight is fully simulated before the first yield, so rewards and saved state depend only
	/// on the final healths; the per-turn health lists are used afterwards purely for the on-screen
	/// replay.
	/// </summary>
	IEnumerator UpdateTurn(BattleLogic battleLogic)
	{
		// ProcessTurn returns false once the battle is over; every turn runs inside this single
		// frame.
		while(battleLogic.ProcessTurn()) {}
		yield return new WaitForEndOfFrame();
		m_playerMaxHealth = battleLogic.PlayerSurrenderMaxHealth;
		m_opponentMaxHealth = battleLogic.OpponentSurrenderMaxHealth;

		long cashLooted = 0;
		long cashBonus = 0;
		int xpReward = 0, xpBonus = 0;
		string resultTxt = string.Empty;
		string winnerId;
		
		// A tie counts as a win, because the player loses only with strictly lower current health.
		if(battleLogic.PlayerCurrentHealth < battleLogic.OpponentCurrentHealth)
		{	//Lost battle
			resultTxt = LangaugesTextManager.Instance.GetTextById("you_lose_txt");
			winnerId = m_opponentProfile.PlayerId;
			MyProfile.Instance.StatsObj.PvPBattleLost += 1;
			// Against a bot the reward is scaled by m_botBattleXPGainPercentage and rounded by
			// Convert.ToInt32.
			if(m_opponentProfile.IsBot == true)
				xpReward = Convert.ToInt32(PlayerLevelManager.Instance.PlayerLevelDataObj.PvPLoseXPReward * m_botBattleXPGainPercentage / 100f);
			else
				xpReward = PlayerLevelManager.Instance.PlayerLevelDataObj.PvPLoseXPReward;
			loseAnimation.SetTrigger("show");
		}
		else
		{	//Won battle
			resultTxt = LangaugesTextManager.Instance.GetTextById("you_win_txt");
			winnerId = MyProfile.Instance.PlayerId;
			// Loot equals the player's total loot capacity, capped at the opponent's cash; with
			// capacity 5000 and opponent cash 3000, 3000 is looted.
			cashLooted = MyProfile.Instance.UnitMgrObj.GetTotalLootCapacity();
			if (m_opponentProfile.CurrencyBalance.BalanceCash < cashLooted)
			{
				cashLooted = m_opponentProfile.CurrencyBalance.BalanceCash;
			}
			MyProfile.Instance.StatsObj.PvPBattleWon += 1;
			if(m_opponentProfile.IsBot == true)
				xpReward = Convert.ToInt32(PlayerLevelManager.Instance.PlayerLevelDataObj.PvPWinXPReward * m_botBattleXPGainPercentage / 100f);
			else
				xpReward = PlayerLevelManager.Instance.PlayerLevelDataObj.PvPWinXPReward;
			
			// Phase 0 earns no bonus; phases 1 to 3 use the matching list entry. The float product
			// is truncated before the integer division by 100. For example, 1000 cash at 10
			// percent gives 100, and 50 XP at 20 percent gives 10.
			if(m_opponentProfile.CurrentPhase > 0)
			{
				cashBonus = ((long)((float)cashLooted * m_cashBonusPercs[m_opponentProfile.CurrentPhase - 1])) / 100;
				xpBonus = ((int)((float)xpReward * m_xpBonusPercs[m_opponentProfile.CurrentPhase - 1]))/100;
			}
			winAnimation.SetTrigger("show");
		}

		// Phase 0, reported below as a Revenge attack, stays 0. Any other phase advances, and that
		// new value is what gets sent, compared with MaxAttackPhase, logged and shown.
		if(m_opponentProfile.CurrentPhase != 0)
		{
			m_opponentProfile.CurrentPhase += 1;
		}
		m_opponentProfile.LastAttackTimeTick = DateTime.UtcNow.Ticks;
		
		//Update units for player
		long totalInjuredUnitsSize = MyProfile.Instance.UnitMgrObj.GetTotalInjuredUnitsSize() + MyProfile.Instance.UnitMgrObj.GetTotalCurrentInjuredUnitsSize();
		// Injured units beyond the hospital's capacity die; for example 120 injured with a
		// capacity of 100 passes 20 to ProcessUnitDie.
		if(totalInjuredUnitsSize > MyProfile.Instance.PropertiesMgrObj.HospitalObj.CurrentLevelInfo.InfluecingValue)
		{
			Debug.Log("Player ProcessUnitDie");
			MyProfile.Instance.UnitMgrObj.ProcessUnitDie(totalInjuredUnitsSize - MyProfile.Instance.PropertiesMgrObj.HospitalObj.CurrentLevelInfo.InfluecingValue);
		}
		// The unit JSON is captured after deaths are applied but before UpdateUnits runs.
		string playerUnitsJSON = MyProfile.Instance.UnitMgrObj.GetJSON();
		MyProfile.Instance.UpdateTotalPower();
		long oldPower = MyProfile.Instance.Power;
		MyProfile.Instance.UnitMgrObj.UpdateUnits();
		TopPanelManager.Instance.UpdatePower();
		TopPanelManager.Instance.UpdatePopulation();
		// The loss is the Power read just before UpdateUnits minus the Power afterwards.
		long playerPowerLost = oldPower - MyProfile.Instance.Power;

		//Update units for Opponent
		oldPower = m_opponentProfile.Power;
		// For a bot opponent nothing on its side is updated, so its power loss stays 0.
		long opponentPowerLost = 0;
		string opponentUnitsJSON = string.Empty;
		if(m_opponentProfile.IsBot == false)
		{
			// Same hospital-capacity rule as for the player's units.
			totalInjuredUnitsSize = m_opponentProfile.UnitMgrObj.GetTotalInjuredUnitsSize() + m_opponentProfile.UnitMgrObj.GetTotalCurrentInjuredUnitsSize();
			if(totalInjuredUnitsSize > m_opponentProfile.PropertiesMgrObj.HospitalObj.CurrentLevelInfo.InfluecingValue)
			{
				Debug.Log("Opponent ProcessUnitDie");
				m_opponentProfile.UnitMgrObj.ProcessUnitDie(totalInjuredUnitsSize - m_opponentProfile.PropertiesMgrObj.HospitalObj.CurrentLevelInfo.InfluecingValue);
			}
			opponentUnitsJSON = m_opponentProfile.UnitMgrObj.GetJSON();
			m_opponentProfile.UnitMgrObj.UpdateUnits();
			m_opponentProfile.UpdateTotalPower();
			long totalSelectedUnits = m_opponentProfile.UnitMgrObj.GetTotalSelectedUnits();
			long totalCurrentInjuredUnits = m_opponentProfile.UnitMgrObj.GetTotalCurrentInjuredUnits();
			long totalKilledUnits = m_opponentProfile.UnitMgrObj.GetTotalKilledUnits();
			// An opponent with no units left after subtracting injured and killed units from
			// selected ones gets a custom shield through PvPSystem with the value 7200.
			long remainingUnits = totalSelectedUnits - (totalCurrentInjuredUnits + totalKilledUnits);
			if(remainingUnits == 0)
			{
				PvPSystem.UpdateShield(m_opponentProfile.PlayerId, eShieldType.Custom.ToString(), 7200);
			}

			// Here UpdateTotalPower runs after UpdateUnits, so the loss compares the stored Power
			// from before the battle with the refreshed one.
			opponentPowerLost = oldPower - m_opponentProfile.Power;
		}
		else
		{
			opponentUnitsJSON = m_opponentProfile.UnitMgrObj.GetJSON();
		}

		//Reduce cash from Opponent, Add cash in Player
		if(cashLooted > 0)
		{
			// Cash is only taken from a real player; a bot's balance is untouched, but the player
			// still receives the loot plus the phase bonus.
			if(m_opponentProfile.IsBot == false)
				m_opponentProfile.CurrencyBalance.SubtrackCash(cashLooted);
			MyProfile.Instance.CurrencyBalance.AddCash(cashLooted + cashBonus);
			// The looter honor counts looted cash only, not the bonus; a true result queues that
			// honor as a notification.
			if(MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.looter].IncreaseHonorValue(cashLooted, true))
			{	//Add notification to show new Honor added popup
				NotificationSystem.Instance.AddNotification(MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.looter]);
				BaseUI.m_menuManager.bottomPanelMgr.UpdateNotificationsIndicator();
			}
		}

		// Built by hand, which works because every value appended is a number and needs no quoting
		// or escaping.
		System.Text.StringBuilder jsonData = new System.Text.StringBuilder("{");
		jsonData.Append("\"cashLooted\":");
		jsonData.Append(cashLooted);	//Positive value will add money in Attacker and subtarct from Defender
		jsonData.Append(",\"xpGained\":");
		jsonData.Append(xpReward);		//Positive value as attacker get xp for battle and defender gets nothing
		jsonData.Append(",\"cashBonus\":");
		jsonData.Append(cashBonus);		//Positive value will add money in Attacker
		jsonData.Append(",\"xpBonus\":");
		jsonData.Append(xpBonus);		//Positive value as attacker get xp for battle
		jsonData.Append(",\"attackerPowerLost\":");
		jsonData.Append(playerPowerLost);
		jsonData.Append(",\"defenderPowerLost\":");
		jsonData.Append(opponentPowerLost);
		jsonData.Append("}");
		
		PvPSystem.UpdatePvPBattlePhase(m_opponentProfile.PlayerId, m_opponentProfile.CurrentPhase, m_opponentProfile.MaxAttackPhase, winnerId, playerUnitsJSON, opponentUnitsJSON, jsonData.ToString());
		// Once the advanced phase passes MaxAttackPhase, the opponent is dropped from the local
		// opponents list.
		if(m_opponentProfile.CurrentPhase > m_opponentProfile.MaxAttackPhase)
		{
			PvPOpponentsManager.Instance.OpponentProfileList.Remove(m_opponentProfile.PlayerId);
		}

		// Kills come from the opponent's units and losses from the player's units, both through
		// GetTotalKilledUnits.
		MyProfile.Instance.StatsObj.UnitKilled += m_opponentProfile.UnitMgrObj.GetTotalKilledUnits();
		MyProfile.Instance.StatsObj.UnitLost += MyProfile.Instance.UnitMgrObj.GetTotalKilledUnits();

		//Firebase Event
		List<Parameter> customAnalyticsEvent = new List<Parameter>();
		customAnalyticsEvent.Add(new Parameter("OpponentID", m_opponentProfile.PlayerId));
		if(m_opponentProfile.IsBot == true)
			customAnalyticsEvent.Add(new Parameter("OpponentType", "Bot"));
		else
			customAnalyticsEvent.Add(new Parameter("OpponentType", "Player"));
		// oldPower holds the opponent's power from before its units were updated; for a bot it is
		// simply its current Power.
		customAnalyticsEvent.Add(new Parameter("OpponentPower", oldPower));
		if(m_opponentProfile.CurrentPhase != 0)
		{
			customAnalyticsEvent.Add(new Parameter("AttackType", "Attack"));
			customAnalyticsEvent.Add(new Parameter("Phase", m_opponentProfile.CurrentPhase));
		}
		else
		{
			customAnalyticsEvent.Add(new Parameter("AttackType", "Revenge"));
		}
		customAnalyticsEvent.Add(new Parameter("XPReward", xpReward));
		customAnalyticsEvent.Add(new Parameter("CashLooted", cashLooted));
		customAnalyticsEvent.Add(new Parameter("XPBonusReward", xpBonus));
		customAnalyticsEvent.Add(new Parameter("CashReward", cashBonus));
		if(winnerId == MyProfile.Instance.PlayerId)
			customAnalyticsEvent.Add(new Parameter("Result", "Victory"));
		else
			customAnalyticsEvent.Add(new Parameter("Result", "Defeat"));
		customAnalyticsEvent.Add(new Parameter("AmmoRequired", PlayerLevelManager.Instance.PlayerLevelDataObj.PvPBattleAmmoRequired));
		CustomAnalyticsEvent.LogEvent("PvPAttack", customAnalyticsEvent);

		//FTUE Step
		if(FTUEConfigManager.Instance.IsFTUECompleted == false)
		{
			// Saved here, before the replay and its waits, while NextFTUEStep runs only at the
			// very end.
			FTUEConfigManager.Instance.SaveFTUESkipPrimaryStep(3);
		}
		
		int playerCtr = 1;
		int opponentCtr = 1;

		// Both counters advance together every 0.6 seconds, and each side shows its next health
		// step while it has one. A side with fewer steps keeps its last value, and the do-while
		// makes at least one pass.
		do
		{
			float perc, newR, newG;
			// With no steps on either side, the opponent bar drops straight to zero and turns red,
			// and the loop ends after this one pass.
			if(battleLogic.PlayerRemainingHealthSteps.Count == 0 && battleLogic.OpponentRemainingHealthSteps.Count == 0)
			{
				perc = 0;
				opponentHealthBar.SetNewSliderPos(perc);
				newR = opponentHealthBar.sliderComp.maxValue - perc;
				newR = Mathf.Clamp((newR / opponentHealthBar.sliderComp.maxValue) * 2, 0f, 1f);
				newG = 1f;
				if(newR == 1f)
				{
					newG = (opponentHealthBar.sliderComp.maxValue - (opponentHealthBar.sliderComp.maxValue - perc));
					newG = Mathf.Clamp((newG / opponentHealthBar.sliderComp.maxValue) * 2, 0f, 1f);
				}
				m_opponentHealthFillImg.color = new Color(newR, newG, 0f);
			}

			if(playerCtr <= battleLogic.PlayerRemainingHealthSteps.Count)
			{
				perc = battleLogic.PlayerRemainingHealthSteps[playerCtr-1] / m_playerMaxHealth;
				playerHealthBar.SetNewSliderPos(perc);
				// The colour fades from green to red. With maxValue 1, red is clamp(2*(1-perc))
				// and green stays 1 until red reaches 1, then becomes clamp(2*perc). So perc 0.8
				// gives (0.4,1), 0.5 gives yellow, 0.3 gives (1,0.6) and 0 gives red.
				newR = playerHealthBar.sliderComp.maxValue - perc;
				newR = Mathf.Clamp((newR / playerHealthBar.sliderComp.maxValue) * 2, 0f, 1f);
				newG = 1f;
				if(newR == 1f)
				{
					newG = (playerHealthBar.sliderComp.maxValue - (playerHealthBar.sliderComp.maxValue - perc));
					newG = Mathf.Clamp((newG / playerHealthBar.sliderComp.maxValue) * 2, 0f, 1f);
				}
				m_playerHealthFillImg.color = new Color(newR, newG, 0f);
			}
			
			if(opponentCtr <= battleLogic.OpponentRemainingHealthSteps.Count)
			{
				perc = battleLogic.OpponentRemainingHealthSteps[opponentCtr-1] / m_opponentMaxHealth;
				opponentHealthBar.SetNewSliderPos(perc);
				newR = opponentHealthBar.sliderComp.maxValue - perc;
				newR = Mathf.Clamp((newR / opponentHealthBar.sliderComp.maxValue) * 2, 0f, 1f);
				newG = 1f;
				if(newR == 1f)
				{
					newG = (opponentHealthBar.sliderComp.maxValue - (opponentHealthBar.sliderComp.maxValue - perc));
					newG = Mathf.Clamp((newG / opponentHealthBar.sliderComp.maxValue) * 2, 0f, 1f);
				}
				m_opponentHealthFillImg.color = new Color(newR, newG, 0f);
			}

			playerCtr++;
			opponentCtr++;
			yield return new WaitForSeconds(0.6f);
		}while(playerCtr <= battleLogic.PlayerRemainingHealthSteps.Count || opponentCtr <= battleLogic.OpponentRemainingHealthSteps.Count);

		if(winnerId == MyProfile.Instance.PlayerId)
			winAnimation.SetTrigger("hide");
		else
			loseAnimation.SetTrigger("hide");

		yield return new WaitForSeconds(endAnimationWaitTime);

		battleResultScrMgr.battleResultStatusTxt.text = resultTxt;
		battleResultScrMgr.battleLogStatusTxt.text = string.Empty;
		battleResultScrMgr.cashLootedTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_cash_looted_txt"), "#CASH", Utility.FormatNumber(cashLooted, 2));
		battleResultScrMgr.xpReawrdTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_xp_gained_txt"), "#XP", xpReward);
		// The bonus panel appears only when a bonus is positive, which needs a win at phase 1 or
		// above.
		if(cashBonus > 0 || xpBonus > 0)
		{
			battleResultScrMgr.bonusPanelObj.SetActive(true);
			// The phase was already advanced, so CurrentPhase - 1 is the phase the bonus was
			// computed for.
			battleResultScrMgr.pvpBonusPercTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_pvp_phase_bonus_txt"), m_opponentProfile.CurrentPhase - 1);
			battleResultScrMgr.bonusValTxt.text = string.Format("#CASH {0} #XP {1}", Utility.FormatNumber(cashBonus, 2), xpBonus);
		}
		else
		{
			battleResultScrMgr.bonusPanelObj.SetActive(false);
		}

		battleResultScrMgr.playerPowerTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_power_val"), Utility.FormatNumber(MyProfile.Instance.Power, 2));
		battleResultScrMgr.playerPowerLostTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_power_lost_txt"), Utility.FormatNumber(playerPowerLost, 2));
		// A bot's power is never updated, so its power texts are left blank.
		if(m_opponentProfile.IsBot == false)
		{
			battleResultScrMgr.opponentPowerTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_power_val"), Utility.FormatNumber(m_opponentProfile.Power, 2));
			battleResultScrMgr.opponentPowerLostTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_power_lost_txt"), Utility.FormatNumber(opponentPowerLost, 2));
		}
		else
		{
			battleResultScrMgr.opponentPowerTxt.text = string.Empty;
			battleResultScrMgr.opponentPowerLostTxt.text = string.Empty;
		}

		battleResultScrMgr.BattleLogType = eBattleLogType.Attacker;
		battleResultScrMgr.PlayerProfileObj = MyProfile.Instance;
		battleResultScrMgr.OpponentProfileObj = m_opponentProfile;

		// Every result-screen field is set before the screen is shown.
		BaseUI.m_menuManager.ShowScreen(battleResultScrMgr);

		if(cashLooted > 0)
		{
			TopPanelManager.Instance.UpdateCashPanel();
		}
		// XP, including the bonus, is granted only after the result screen is shown; a true return
		// means a level-up, so the popup is queued.
		if(PlayerLevelManager.Instance.AddXP(xpReward + xpBonus))
		{	//XPLevel increased
			LevelUpPopup.Instance.PlayerLevelDataObj = PlayerLevelManager.Instance.PlayerLevelDataObj;
			BaseUI.m_menuManager.ShowPopupInQueue(LevelUpPopup.Instance);
		}
		TopPanelManager.Instance.UpdateLevelPanel();

		//Disable Battle Log
		if(string.IsNullOrEmpty(m_opponentProfile.BattleLogID) == false)
		{
			// Marks the matching entry in BattleLogManager's list as revenged, then reports it
			// through PvPSystem.
			BattleLogManager.Instance.BattleLogList.Find(x => x.ID == m_opponentProfile.BattleLogID).IsRevengeDone = true;
			PvPSystem.UpdateBattleLog(m_opponentProfile.BattleLogID);
		}

		//FTUE Step
		if(FTUEConfigManager.Instance.IsFTUECompleted == false)
		{
			BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
		}
	}

	/// <summary>
	/// Must be set before the screen is enabled; UpdateTurn also changes this profile's phase, last
	/// attack time and cash.
	/// </summary>
	public OpponentProfile OpponentProfile
	{
		get
		{
			return m_opponentProfile;
		}
		set
		{
			m_opponentProfile = value;
		}
	}
}
