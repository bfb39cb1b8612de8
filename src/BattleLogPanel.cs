/*
 * Shows one battle log entry: opponent level and avatar, a localized sentence on whether the
 * player attacked or defended and won or lost, cash looted or lost, and time elapsed since the
 * battle. FillDetails must run first, as it stores the BattleLogInfo and the
 * BattleGroundScreenManager the other methods use; UpdatePanel and OnEnable then only refresh the
 * elapsed time and hide the revenge panel once revenge is done. MoreInfoDelegate copies the entry
 * into the battle result screen and shows it, while OpponentInfoDelegate and RevengeBtnDelegate
 * fetch the opponent's profile and open the opponent info screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

public class BattleLogPanel : BasePanel
{
	public Image opponentThumbnail;
	public Text opponentPlayerLevel;
		
	public Text battleLogTxt;
	
	public Text cashLootedTxt;
		
	public CountUpTimer battleTimeTxt;
	
	public GameObject revengePanel;
	
	private BattleLogInfo m_battleLogInfo;
	private BattleGroundScreenManager m_battleGroundScrMgr;

	// Use this for initialization
	private void Awake()
	{
		base.Awake();
	}

	private void Start ()
	{
		base.Start();
	}

	// Update is called once per frame
	private void Update ()
	{
		base.Update();
	}
	
	void OnEnable()
	{
		// Without this check, enabling the panel before any log entry is set would dereference a
		// null log.
		if(m_battleLogInfo != null)
		{
			UpdatePanel();
		}
	}

	public override void UpdatePanel()
	{
		// BattleTimeTick is read as DateTime ticks and subtracted from UtcNow, so the stored ticks
		// must be UTC for the count to be right; e.g. a battle 90 minutes ago gives 5400 seconds,
		// which the CountUpTimer shows with the localized format.
		long timeDiff = (long)DateTime.UtcNow.Subtract(new DateTime(m_battleLogInfo.BattleTimeTick)).TotalSeconds;
		battleTimeTxt.SetTime(timeDiff, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));
		
		// This path only hides the revenge panel; showing it is left to FillDetails and
		// MoreInfoDelegate.
		if(m_battleLogInfo.IsRevengeDone)
		{
			revengePanel.SetActive(false);
		}		
	}
	
	/// <summary>
	/// Swaps in a new log entry without touching the screen manager or the texts FillDetails wrote,
	/// then refreshes time and revenge state.
	/// </summary>
	public void UpdatePanel(BattleLogInfo battleLogInfo)
	{
		m_battleLogInfo = battleLogInfo;
		UpdatePanel();
	}
	
	
	public void FillDetails(BattleLogInfo battleLogInfo, BattleGroundScreenManager scrMgr)
	{
		m_battleLogInfo = battleLogInfo;
		m_battleGroundScrMgr = scrMgr;
		
		opponentPlayerLevel.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), m_battleLogInfo.OpponentProfileObj.PlayerLevel);
		

		// The revenge panel starts hidden and is shown further down only for a defence whose
		// revenge is not done.
		revengePanel.SetActive(false);
		
		// A rich-text colour tag wraps the opponent name, which fills the {0} of the attack or
		// defend text.
		string playerName = string.Format("<color=lightblue>{0}</color>", m_battleLogInfo.OpponentProfileObj.PlayerName);

		{
			Texture2D imageTexture = Resources.Load("images/avatars/" + m_battleLogInfo.OpponentProfileObj.AvatarImageName) as Texture2D;
			if(imageTexture != null)
			{
				opponentThumbnail.sprite = Sprite.Create(imageTexture, new Rect(0, 0, imageTexture.width, imageTexture.height), new Vector2(0.5f, 0.5f));
			}
		}
		
		
		StringBuilder buffer = new StringBuilder();

		if(m_battleLogInfo.BattleLogType == eBattleLogType.Attacker)
		{
			// Result is compared with the exact string WON; any other value, null included, reads
			// as a loss.
			if(m_battleLogInfo.Result == "WON")
			{
				buffer.AppendFormat(LangaugesTextManager.Instance.GetTextById("cust_you_attack_battle_log_txt"), playerName);
				buffer.Append(" ");
				buffer.Append(LangaugesTextManager.Instance.GetTextById("you_won_battle_log_txt"));
			}
			else
			{
				buffer.AppendFormat(LangaugesTextManager.Instance.GetTextById("cust_you_attack_battle_log_txt"), playerName);
				buffer.Append(" ");
				buffer.Append(LangaugesTextManager.Instance.GetTextById("you_lost_battle_log_txt"));
			}

			// The format takes the #CASH tag as {0} and the formatted amount as {1}; for defences
			// the same CashLooted value is shown with the cash-lost text.
			cashLootedTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_cash_looted_txt"), "#CASH", Utility.FormatNumber(m_battleLogInfo.CashLooted));
		}
		else
		{
			if(m_battleLogInfo.Result == "WON")
			{
				buffer.AppendFormat(LangaugesTextManager.Instance.GetTextById("cust_you_defend_battle_log_txt"), playerName);
				buffer.Append(" ");
				buffer.Append(LangaugesTextManager.Instance.GetTextById("you_won_battle_log_txt"));
			}
			else
			{
				buffer.AppendFormat(LangaugesTextManager.Instance.GetTextById("cust_you_defend_battle_log_txt"), playerName);
				buffer.Append(" ");
				buffer.Append(LangaugesTextManager.Instance.GetTextById("you_lost_battle_log_txt"));
			}

			cashLootedTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_cash_lost_txt"), "#CASH", Utility.FormatNumber(m_battleLogInfo.CashLooted));
			
			if(!m_battleLogInfo.IsRevengeDone)
			{
				revengePanel.SetActive(true);
			}
		}
		
		battleLogTxt.text = buffer.ToString();
		
		long timeDiff = (long)DateTime.UtcNow.Subtract(new DateTime(m_battleLogInfo.BattleTimeTick)).TotalSeconds;
		battleTimeTxt.SetTime(timeDiff, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));
	}

	public void RevengeBtnDelegate()
	{
		OpponentInfoDelegate();
	}
	
	public void MoreInfoDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		
		// Advanced data is loaded on both profiles from the config properties before the result
		// screen receives them.
		m_battleLogInfo.MyProfileObj.LoadAdvanceData(ConfigManager.propertiesData);
		m_battleLogInfo.OpponentProfileObj.LoadAdvanceData(ConfigManager.propertiesData);
		
		string playerName = string.Format("<color=lightblue>{0}</color>", m_battleLogInfo.OpponentProfileObj.PlayerName);
		StringBuilder buffer = new StringBuilder();
		
		if(m_battleLogInfo.BattleLogType == eBattleLogType.Attacker)
		{
			if(m_battleLogInfo.Result == "WON")
			{
				buffer.AppendFormat(LangaugesTextManager.Instance.GetTextById("cust_you_attack_battle_log_txt"), playerName);
				buffer.Append(" ");
				buffer.Append(LangaugesTextManager.Instance.GetTextById("you_won_battle_log_txt"));
			}
			else
			{
				buffer.AppendFormat(LangaugesTextManager.Instance.GetTextById("cust_you_attack_battle_log_txt"), playerName);
				buffer.Append(" ");
				buffer.Append(LangaugesTextManager.Instance.GetTextById("you_lost_battle_log_txt"));
			}
			
			m_battleGroundScrMgr.battleResultScrMgr.cashLootedTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_cash_looted_txt"), "#CASH", Utility.FormatNumber(m_battleLogInfo.CashLooted));
			m_battleGroundScrMgr.battleResultScrMgr.xpReawrdTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_xp_gained_txt"), "#XP", m_battleLogInfo.XPGained);
			
			
			// The bonus panel appears only for attacks with a positive cash or XP bonus, showing
			// the phase and both bonus amounts.
			if(m_battleLogInfo.CashBonus > 0 || m_battleLogInfo.XPBonus > 0)
			{
				m_battleGroundScrMgr.battleResultScrMgr.bonusPanelObj.SetActive(true);
				m_battleGroundScrMgr.battleResultScrMgr.pvpBonusPercTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_pvp_phase_bonus_txt"), m_battleLogInfo.Phase);
				m_battleGroundScrMgr.battleResultScrMgr.bonusValTxt.text = string.Format("#CASH {0} #XP {1}", Utility.FormatNumber(m_battleLogInfo.CashBonus), m_battleLogInfo.XPBonus);
			}
			else
			{
				m_battleGroundScrMgr.battleResultScrMgr.bonusPanelObj.SetActive(false);
			}
		}
		else
		{
			if(m_battleLogInfo.Result == "WON")
			{
				buffer.AppendFormat(LangaugesTextManager.Instance.GetTextById("cust_you_defend_battle_log_txt"), playerName);
				buffer.Append(" ");
				buffer.Append(LangaugesTextManager.Instance.GetTextById("you_won_battle_log_txt"));
			}
			else
			{
				buffer.AppendFormat(LangaugesTextManager.Instance.GetTextById("cust_you_defend_battle_log_txt"), playerName);
				buffer.Append(" ");
				buffer.Append(LangaugesTextManager.Instance.GetTextById("you_lost_battle_log_txt"));

				// Here the revenge panel is shown only after a lost defence without revenge, while
				// FillDetails shows it for any defence without revenge.
				if(!m_battleLogInfo.IsRevengeDone)
				{
					revengePanel.SetActive(true);
				}
			}
			
			m_battleGroundScrMgr.battleResultScrMgr.cashLootedTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_cash_lost_txt"), "#CASH", Utility.FormatNumber(m_battleLogInfo.CashLooted));
			// Defences clear the XP text and hide the bonus panel; XP and bonuses are filled only
			// for attacks.
			m_battleGroundScrMgr.battleResultScrMgr.xpReawrdTxt.text = string.Empty;
			m_battleGroundScrMgr.battleResultScrMgr.bonusPanelObj.SetActive(false);
		}

		m_battleGroundScrMgr.battleResultScrMgr.battleLogStatusTxt.text = buffer.ToString();
		// The result status line is blanked, and the log sentence goes in battleLogStatusTxt
		// instead.
		m_battleGroundScrMgr.battleResultScrMgr.battleResultStatusTxt.text = string.Empty;
		m_battleGroundScrMgr.battleResultScrMgr.playerPowerTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_power_val"), Utility.FormatNumber(m_battleLogInfo.MyProfileObj.Power));
		m_battleGroundScrMgr.battleResultScrMgr.playerPowerLostTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_power_lost_txt"), Utility.FormatNumber(m_battleLogInfo.PlayerPowerLost));

		// Bot opponents get empty power lines; other opponents show power and power lost.
		if(m_battleLogInfo.OpponentProfileObj.IsBot)
		{
			 m_battleGroundScrMgr.battleResultScrMgr.opponentPowerTxt.text = string.Empty;
			 m_battleGroundScrMgr.battleResultScrMgr.opponentPowerLostTxt.text = string.Empty;
		}
		else
		{
			m_battleGroundScrMgr.battleResultScrMgr.opponentPowerTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_power_val"), Utility.FormatNumber(m_battleLogInfo.OpponentProfileObj.Power));
			m_battleGroundScrMgr.battleResultScrMgr.opponentPowerLostTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_power_lost_txt"), Utility.FormatNumber(m_battleLogInfo.OpponentPowerLost));
		}

		m_battleGroundScrMgr.battleResultScrMgr.BattleLogType = m_battleLogInfo.BattleLogType;
		m_battleGroundScrMgr.battleResultScrMgr.PlayerProfileObj = m_battleLogInfo.MyProfileObj;
		m_battleGroundScrMgr.battleResultScrMgr.OpponentProfileObj = m_battleLogInfo.OpponentProfileObj;
		
		// The result screen is given this screen manager as backScreenObj before it is shown.
		m_battleGroundScrMgr.battleResultScrMgr.backScreenObj = m_battleGroundScrMgr;
		BaseUI.m_menuManager.ShowScreen(m_battleGroundScrMgr.battleResultScrMgr);
	}
	
	public void OpponentInfoDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);

		// The connecting status is hidden in the callback whether or not a profile came back; on
		// null nothing else happens. A fetched profile is tagged with this log's ID before the
		// opponent info screen opens.
		BaseUI.m_menuManager.ShowConnectingStatus();
		PvPSystem.GetProfile(m_battleLogInfo.OpponentProfileObj.PlayerId, (OpponentProfile opponentProfile) =>
		{
			if(opponentProfile != null)
			{
				opponentProfile.BattleLogID = m_battleLogInfo.ID;

				m_battleGroundScrMgr.opponentInfoScrMgr.OpponentProfile = opponentProfile;
				m_battleGroundScrMgr.opponentInfoScrMgr.backScreenObj = m_battleGroundScrMgr;
				BaseUI.m_menuManager.ShowScreen(m_battleGroundScrMgr.opponentInfoScrMgr);
			}
			BaseUI.m_menuManager.HideConnectingStatus();
		});
	}
}
