/*
 * Shows one opponent's row in the battleground list: level, name, avatar, power (left blank for
 * bots), phase text, and either a ready-to-attack panel or a preparing panel with a countdown.
 * FillDetails must run first, because every other method reads the stored profile and screen
 * manager. The attack, info and attack-now buttons check shields first. For a non-bot they then
 * fetch a fresh profile through PvPSystem.GetProfile, copy over the local CurrentPhase and
 * LastAttackTimeTick, and store it in PvPOpponentsManager's list before going on. The countdown's
 * expiry and an app resume both switch the row to the ready state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Firebase.Analytics;

public class OpponentPanel : BasePanel
{
    public Image opponentThumbnail;
    public Text opponentPlayerLevel;
    public Text opponentName;
    public Text opponentPower;
    public Text phaseInfoTxt;
    
	/// <summary>
	/// readyAttackPanel and preparingAttackPanel are always set as a pair, one on and the other
	/// off, both in ShowActivePanels and in TimeUpCallback.
	/// </summary>
	public GameObject readyAttackPanel;
	public GameObject preparingAttackPanel;
	/// <summary>
	/// Its expiry calls TimeUpCallback through the listener added in Start.
	/// </summary>
	public CountDownTimer preparingAttackTimer;
	/// <summary>
	/// Hidden at the start of every ShowActivePanels pass and shown again only under that method's
	/// shield-or-phase test.
	/// </summary>
	public GameObject removeBtnObj;


    /// <summary>
    /// Assigned by FillDetails and replaced by freshly fetched profiles in the GetProfile
    /// callbacks; every method dereferences it, so none can run before FillDetails.
    /// </summary>
    OpponentProfile m_opponentProfile;
    BattleGroundScreenManager m_battleGroundScrMgr;

    void Awake()
    {
        // Forwards Unity's Awake to BasePanel so the base setup still runs; Start and Update
        // forward in the same way.
        base.Awake();
    }
	// Use this for initialization
	void Start () {
        base.Start();
        // Added once here; TimeUpCallback reads m_opponentProfile, so the timer must not expire
        // before FillDetails has run.
        preparingAttackTimer.AddListner(TimeUpCallback);
	}

    void Update()
    {
        base.Update();
    }
    
    void OnApplicationPause(bool pause)
    {
        // Acts only on resume (pause is false) and only while the timer is running; the remaining
        // time is read again from the profile rather than trusted from the timer.
        if (!pause)
        {
            if (preparingAttackTimer.IsActive)
            {
                long attackRemaingTime = m_opponentProfile.TimeRemainingToAttack;
                if (attackRemaingTime > 0)
                {
                    preparingAttackTimer.SetTime(attackRemaingTime, LangaugesTextManager.Instance.GetTextById("cust_preparing_for_attack_txt"));
                }
                else
                {
                    // When the wait ran out while paused, the timer is switched off and the ready
                    // state is shown directly through TimeUpCallback.
                    preparingAttackTimer.IsActive = false;
                    TimeUpCallback();
                }
            }
        }
    }

    /// <summary>
    /// Reruns only the state-dependent part; the name, level and avatar set in FillDetails are left
    /// unchanged.
    /// </summary>
    public override void UpdatePanel()
    {
        ShowActivePanels();
    }
    
    /// <summary>
    /// Stores the profile and the manager, fills the fixed texts, then picks the active panels.
    /// </summary>
    public void FillDetails(OpponentProfile opponentPorfile, BattleGroundScreenManager scrMgr)
    {
        m_opponentProfile = opponentPorfile;
        m_battleGroundScrMgr = scrMgr;
        opponentPlayerLevel.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), m_opponentProfile.PlayerLevel);
        opponentName.text = m_opponentProfile.PlayerName;
        // The avatar is loaded from Resources at images/avatars/<AvatarImageName>; if that texture
        // is missing, the previous sprite stays.
        Texture2D thumb2D = Resources.Load("images/avatars/" + m_opponentProfile.AvatarImageName) as Texture2D;
        if (thumb2D != null)
        {
            // The sprite covers the whole texture, with its pivot at the centre.
            opponentThumbnail.sprite = Sprite.Create(thumb2D, new Rect(0, 0, thumb2D.width, thumb2D.height), new Vector2(0.5f, 0.5f));
        }
        ShowActivePanels();
    }
    
    private void ShowActivePanels()
    {
        removeBtnObj.SetActive(false);
		if(m_opponentProfile.IsBot)
		{
			opponentPower.text = string.Empty;
		}
		else
		{
			opponentPower.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_power_val"),Utility.FormatNumber(m_opponentProfile.Power, 2));
		}
		long attackRemaingTime = m_opponentProfile.TimeRemainingToAttack;
		// Example: 0 seconds remaining shows the ready panel with "current phase" filled from
		// CurrentPhase and MaxAttackPhase; 120 remaining with CurrentPhase 3 shows the preparing
		// panel, phase 2 as completed, and starts the timer at 120.
		if(attackRemaingTime>0)
		{
			readyAttackPanel.SetActive(false);
			preparingAttackPanel.SetActive(true);
			phaseInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_phase_completed_txt"), m_opponentProfile.CurrentPhase-1);
			preparingAttackTimer.SetTime(attackRemaingTime,LangaugesTextManager.Instance.GetTextById("cust_preparing_for_attack_txt"));
		}
		else
		{
			readyAttackPanel.SetActive(true);
			preparingAttackPanel.SetActive(false);
			phaseInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_current_phase_txt"), m_opponentProfile.CurrentPhase,m_opponentProfile.MaxAttackPhase);
		}
        // The remove button is shown when the opponent's shield is active or it is past phase 1;
        // at phase 1 with no shield it stays hidden.
        if (m_opponentProfile.IsShieldActive || m_opponentProfile.CurrentPhase>1)
        {
            removeBtnObj.SetActive(true);
        }
    }
    
    /// <summary>
    /// If the opponent's shield is up, this fills and queues the shield-info popup, whose listener
    /// refreshes the opponent list. Otherwise it sets up the unit-selection screen (back target,
    /// and the battle screen's opponent profile), shows it, and advances the FTUE if that isn't
    /// finished.
    /// </summary>
    void AttackOpponent()
    {
        if (m_opponentProfile.IsShieldActive)
        {
            m_battleGroundScrMgr.opponentShieldActiveInfoPopup.OpponentId = m_opponentProfile.PlayerId;	
            m_battleGroundScrMgr.opponentShieldActiveInfoPopup.OpponentName = m_opponentProfile.PlayerName;	
            BaseUI.m_menuManager.ShowPopupInQueue(m_battleGroundScrMgr.opponentShieldActiveInfoPopup);
            m_battleGroundScrMgr.opponentShieldActiveInfoPopup.AddListner(delegate ()
            {
                m_battleGroundScrMgr.UpdateOpponentList();
            });
        }
        else
        {
			m_battleGroundScrMgr.unitSelectionScrMgr.backScreenObj = m_battleGroundScrMgr;
            m_battleGroundScrMgr.battleScrMgr.OpponentProfile = m_opponentProfile;
            BaseUI.m_menuManager.ShowScreen(m_battleGroundScrMgr.unitSelectionScrMgr);
            if (!FTUEConfigManager.Instance.IsFTUECompleted)
            {
                BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
            }
        }
    }
    
    void AttackNow()
    {
        // Clears the attack tick both locally and through PvPSystem before the attack flow starts.
        m_opponentProfile.LastAttackTimeTick = 0;
        PvPSystem.ResetAttackTimeTick(m_opponentProfile.PlayerId);
        if (m_opponentProfile.IsBot)
        {
            AttackOpponent();
        }
        else
        {
            BaseUI.m_menuManager.ShowConnectingStatus();
            // The connecting status is hidden whether the fetch succeeds or returns null; on null
            // nothing else happens.
            PvPSystem.GetProfile(m_opponentProfile.PlayerId, delegate (OpponentProfile opponentProfile) {
                if (opponentProfile != null)
                {
                    // Phase and tick are copied from the old profile before m_opponentProfile is
                    // replaced, since the old values are no longer reachable after that.
                    opponentProfile.CurrentPhase = m_opponentProfile.CurrentPhase;
                    opponentProfile.LastAttackTimeTick = m_opponentProfile.LastAttackTimeTick;
                    m_opponentProfile = opponentProfile;
                    // Overwrites the entry under this PlayerId, so the manager's list and this
                    // panel hold the same profile object.
                    PvPOpponentsManager.Instance.OpponentProfileList[m_opponentProfile.PlayerId] = m_opponentProfile;
                    AttackOpponent();
                }
                BaseUI.m_menuManager.HideConnectingStatus();

            });
        }
    }
    
    
    /// <summary>
    /// Plays the click sound. For a non-bot while the player's own shield is active, it first asks
    /// for confirmation with AttackOpponent as the listener, so the confirmed path attacks with the
    /// stored profile and no fetch. Bots skip that prompt.
    /// </summary>
    public void AttackDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        if (!m_opponentProfile.IsBot && ShieldManager.Instance.IsShieldActive)
        {
            m_battleGroundScrMgr.shieldDeactivateConfirmPopup.AddListner(AttackOpponent);
            BaseUI.m_menuManager.ShowPopupInQueue(m_battleGroundScrMgr.shieldDeactivateConfirmPopup);
        }
        else
        {
            if (m_opponentProfile.IsBot)
            {
                AttackOpponent();
            }
            else
            {
                BaseUI.m_menuManager.ShowConnectingStatus();
                PvPSystem.GetProfile(m_opponentProfile.PlayerId, delegate (OpponentProfile opponentProfile) {
                    if (opponentProfile != null)
                    {
                        opponentProfile.CurrentPhase = m_opponentProfile.CurrentPhase;
                        opponentProfile.LastAttackTimeTick = m_opponentProfile.LastAttackTimeTick;
                        m_opponentProfile = opponentProfile;
                        PvPOpponentsManager.Instance.OpponentProfileList[m_opponentProfile.PlayerId] = m_opponentProfile;
                        AttackOpponent();
                    }
                    BaseUI.m_menuManager.HideConnectingStatus();
                    
                });
            }
        }
    }
    
    /// <summary>
    /// Plays the click sound. A bot opens the info screen directly and advances the FTUE if that
    /// isn't finished. A non-bot is fetched first, then either the shield-info popup or the info
    /// screen is shown; that path does not advance the FTUE.
    /// </summary>
    public void InfoDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        if (m_opponentProfile.IsBot)
        {
            m_battleGroundScrMgr.opponentInfoScrMgr.OpponentProfile = m_opponentProfile;
            
            m_battleGroundScrMgr.opponentInfoScrMgr.backScreenObj = m_battleGroundScrMgr;
            BaseUI.m_menuManager.ShowScreen(m_battleGroundScrMgr.opponentInfoScrMgr);
            if (!FTUEConfigManager.Instance.IsFTUECompleted)
            {
                BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
            }
        }
        else
        {
            BaseUI.m_menuManager.ShowConnectingStatus();
            PvPSystem.GetProfile(m_opponentProfile.PlayerId, delegate (OpponentProfile opponentProfile) {
                if (opponentProfile != null)
                {
                    opponentProfile.CurrentPhase = m_opponentProfile.CurrentPhase;
                    opponentProfile.LastAttackTimeTick = m_opponentProfile.LastAttackTimeTick;
                    m_opponentProfile = opponentProfile;
                    PvPOpponentsManager.Instance.OpponentProfileList[m_opponentProfile.PlayerId] = m_opponentProfile;
                    if (m_opponentProfile.IsShieldActive)
                    {
                        m_battleGroundScrMgr.opponentShieldActiveInfoPopup.OpponentId = m_opponentProfile.PlayerId;	
                        m_battleGroundScrMgr.opponentShieldActiveInfoPopup.OpponentName = m_opponentProfile.PlayerName;	
                        BaseUI.m_menuManager.ShowPopupInQueue(m_battleGroundScrMgr.opponentShieldActiveInfoPopup);
                        m_battleGroundScrMgr.opponentShieldActiveInfoPopup.AddListner(delegate ()
                        {
                            m_battleGroundScrMgr.UpdateOpponentList();
                        });
                    }
                    else
                    {
                        m_battleGroundScrMgr.opponentInfoScrMgr.OpponentProfile = m_opponentProfile;
                        m_battleGroundScrMgr.opponentInfoScrMgr.backScreenObj = m_battleGroundScrMgr;
                        BaseUI.m_menuManager.ShowScreen(m_battleGroundScrMgr.opponentInfoScrMgr);
                    }
                }
                BaseUI.m_menuManager.HideConnectingStatus();
                
            });
            
        }
    }

    /// <summary>
    /// While the player's own shield is active, the confirm popup's listener is this same method,
    /// so confirming runs it again and reaches the skip-time branch once the shield is no longer
    /// active.
    /// </summary>
    public void AttackNowDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        if (ShieldManager.Instance.IsShieldActive)
        {
            m_battleGroundScrMgr.shieldDeactivateConfirmPopup.AddListner(AttackNowDelegate);
            BaseUI.m_menuManager.ShowPopupInQueue(m_battleGroundScrMgr.shieldDeactivateConfirmPopup);
        }
        else
        {
            // The gold cost is computed once from the remaining time; the same value is shown in
            // the popup and logged on confirmation.
            int timeSkipCost = Utility.TimeToGold(m_opponentProfile.TimeRemainingToAttack);
            m_battleGroundScrMgr.skipTimePopup.ShowPopup(
                   LangaugesTextManager.Instance.GetTextById("attack_now_title"),
                   LangaugesTextManager.Instance.GetTextById("attack_now_msg_txt"),
                   LangaugesTextManager.Instance.GetTextById("attack_now_txt"),
                   timeSkipCost,
                   () =>
                   {
                       // AttackNow runs first. For a non-bot its fetch is asynchronous, but
                       // CurrentPhase is carried into the fetched profile, so the logged Phase
                       // value is the same either way.
                       AttackNow();
                       List<Parameter> parameters = new List<Parameter>();
                       parameters.Add(new Parameter("Phase", m_opponentProfile.CurrentPhase));
                       parameters.Add(new Parameter("GoldSpent", timeSkipCost));
                       CustomAnalyticsEvent.LogEvent("PvPPhaseWaitingTimeSkip", parameters);
                   });
        }
    }
    
    /// <summary>
    /// Mirrors the ready branch of ShowActivePanels; it leaves the power text and the remove button
    /// as they were.
    /// </summary>
    void TimeUpCallback()
    {
        readyAttackPanel.SetActive(true);
        preparingAttackPanel.SetActive(false);
        phaseInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_current_phase_txt"), m_opponentProfile.CurrentPhase,m_opponentProfile.MaxAttackPhase);
    }

    public void RemoveBtnDelegate()
    {
        // Only a YES removes the opponent: first from the local dictionary, then on the server,
        // then the list is rebuilt. Any other answer leaves everything unchanged.
        InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("remove_player_txt"), LangaugesTextManager.Instance.GetTextById("reconfirm_player_remove_txt"), InfoPopup.eInfoPopupType.YESNO, (InfoPopup.eInfoPopupCallback retVal) =>
        {
            if (retVal == InfoPopup.eInfoPopupCallback.YES)
            {
                PvPOpponentsManager.Instance.OpponentProfileList.Remove(m_opponentProfile.PlayerId);
                ServerUpdates.RemoveOpponentFromOpponentList(m_opponentProfile.PlayerId);
                m_battleGroundScrMgr.UpdateOpponentList();
            }
        });
    }
}
