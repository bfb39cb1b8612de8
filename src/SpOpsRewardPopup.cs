/*
 * Shows and credits the rewards of a finished special operation: XP, gold, cash and skill points
 * taken from SpOpsInfoObj, which must be set before enabling. If the XP causes a level-up,
 * LevelUpPopup is queued with the new level data. On close, a follow-up FTUE is triggered only
 * when no level-up popup was queued.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using System.Collections.Generic;

public class SpOpsRewardPopup : BasePopup 
{
    #region Variables
    public Text spOpsNameTxt;
    public Text xpRewardTxt;
    public Text goldRewardTxt;
    public Text cashRewardTxt;
    public Text skillPointsTxt;

    private SpOpsInfo m_spOpsInfo;
    private bool m_spOpsCompleted;
    private bool m_isLevelUpCalled;
    #endregion

    #region UnityMethods
    void Awake()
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
        // Both flags are reset on each enable; m_spOpsCompleted is passed on to LevelUpPopup and
        // checked again in OnDisable.
        m_spOpsCompleted = true;
        m_isLevelUpCalled = false;
        spOpsNameTxt.text = m_spOpsInfo.SpOpsName;
        xpRewardTxt.text = string.Format("{0}", m_spOpsInfo.XPReward);
        goldRewardTxt.text = string.Format("{0}", m_spOpsInfo.GoldReward);
        cashRewardTxt.text = string.Format("{0}", Utility.FormatNumber(m_spOpsInfo.CashReward, 2));
        skillPointsTxt.text = string.Format("{0}", m_spOpsInfo.SkillPointsReward);
        // A true result from AddXP is treated as a level-up: LevelUpPopup is queued and the flag
        // below records that it was.
        if (PlayerLevelManager.Instance.AddXP(m_spOpsInfo.XPReward))
        {
            LevelUpPopup.Instance.PlayerLevelDataObj = PlayerLevelManager.Instance.PlayerLevelDataObj;
            LevelUpPopup.Instance.SpOpsCompleted = m_spOpsCompleted;
            BaseUI.m_menuManager.ShowPopupInQueue(LevelUpPopup.Instance);
            m_isLevelUpCalled = true;
        }
        // The level panel is refreshed whether or not the level changed, because XP was added
        // either way.
        TopPanelManager.Instance.UpdateLevelPanel();
        // Rewards are granted on each enable, so showing the popup twice pays twice.
        MyProfile.Instance.CurrencyBalance.AddGold(m_spOpsInfo.GoldReward);
        TopPanelManager.Instance.UpdateGoldPanel();
        MyProfile.Instance.CurrencyBalance.AddCash(m_spOpsInfo.CashReward);
        TopPanelManager.Instance.UpdateCashPanel();
        MyProfile.Instance.AddSkillPoints(m_spOpsInfo.SkillPointsReward);
        List<Parameter> _paramObjList = new List<Parameter>();
        _paramObjList.Add(new Parameter("SpSpsID",m_spOpsInfo.ID));
        _paramObjList.Add(new Parameter("XPReward", m_spOpsInfo.XPReward));
        _paramObjList.Add(new Parameter("GoldReward", m_spOpsInfo.GoldReward));
        _paramObjList.Add(new Parameter("CashReward", m_spOpsInfo.CashReward));
        _paramObjList.Add(new Parameter("SkillPointsReward", m_spOpsInfo.SkillPointsReward));
        _paramObjList.Add(new Parameter("SupplyRequired", m_spOpsInfo.TotalSupplyRequired));
        CustomAnalyticsEvent.LogEvent("SpOpsCompleted", _paramObjList);
    }

    void OnDisable()
    {
        // After any enable m_spOpsCompleted is true, so in practice the FTUE is triggered only
        // when no level-up popup was queued.
        if (m_spOpsCompleted && !m_isLevelUpCalled)
        {
            BaseUI.m_menuManager.ftueMgr.TriggerFTUE(251);
        }
    }
    #endregion

    #region Properties
    public SpOpsInfo SpOpsInfoObj
    {
        get
        {
            return m_spOpsInfo;
        }
        set
        {
            m_spOpsInfo = value;
        }
    }
    #endregion

    public void ContinueBtnDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.Click);
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
}
