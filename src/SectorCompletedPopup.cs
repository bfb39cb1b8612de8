/*
 * Announces a completed sector and pays its cash and skill-point rewards when shown. SectorInfoObj
 * must be set before enabling, because OnEnable builds the texts, the reward grant and the
 * analytics event from it. SpOpsUnlock is a flag the caller may set so that closing the popup
 * triggers a follow-up FTUE.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using System.Collections.Generic;

public class SectorCompletedPopup : BasePopup 
{
    #region Variables
    public Text sectorCompletedTitleTxt;
    public Text sectorCompletionTxt1;
    public Text sectorCompletionTxt2;
    public Text cashRewardTxt;
    public Text skillPointsTxt;

    private SectorInfo m_sectorInfo;
    private bool m_spOpsUnlock;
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
        sectorCompletedTitleTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_sector_completed_title"),m_sectorInfo.Name);
        sectorCompletionTxt1.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_sector_completed_txt1"),m_sectorInfo.CurrentPhase,m_sectorInfo.Name);
        sectorCompletionTxt2.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_sector_completed_txt2"),m_sectorInfo.UnlockPhase);
        // When the current phase equals the unlock phase, the second line is blanked, so it
        // appears only for other phases.
        if(m_sectorInfo.CurrentPhase == m_sectorInfo.UnlockPhase)
        {
            sectorCompletionTxt2.text = string.Empty;
        }
        cashRewardTxt.text = string.Format("{0}", Utility.FormatNumber(m_sectorInfo.CashReward, 1));
        skillPointsTxt.text = string.Format("{0}", m_sectorInfo.SkillPointsReward);

        // Rewards are credited inside OnEnable, so every enable grants them again; the popup is
        // expected to be shown once per completion.
        MyProfile.Instance.CurrencyBalance.AddCash(m_sectorInfo.CashReward);
        TopPanelManager.Instance.UpdateCashPanel();
        MyProfile.Instance.AddSkillPoints(m_sectorInfo.SkillPointsReward);
        List<Parameter> _paramObjList = new List<Parameter>();
        _paramObjList.Add(new Parameter("SectorID", m_sectorInfo.ID));
        // Needs the sector's parent sub-mission, and that sub-mission's parent mission, to be set.
        _paramObjList.Add(new Parameter("SubMissionID", m_sectorInfo.ParentSubMission.ID));
        _paramObjList.Add(new Parameter("MissionID", m_sectorInfo.ParentSubMission.ParentMission.ID));
        _paramObjList.Add(new Parameter("Phase",m_sectorInfo.CurrentPhase));
        _paramObjList.Add(new Parameter("CashReward",m_sectorInfo.CashReward));
        _paramObjList.Add(new Parameter("SkillPointsReward", m_sectorInfo.SkillPointsReward));
        CustomAnalyticsEvent.LogEvent("SectorCompleted", _paramObjList);
    }

    void OnDisable()
    {
        if (m_spOpsUnlock)
        {
            // The flag is reset after triggering, so later closes do not trigger the FTUE again
            // until a caller sets it once more.
            BaseUI.m_menuManager.ftueMgr.TriggerFTUE(241);
            m_spOpsUnlock = false;
        }
    }
    #endregion

    #region Properties
    public SectorInfo SectorInfoObj
    {
        get
        {
            return m_sectorInfo;
        }
        set
        {
            m_sectorInfo = value;
        }
    }

    public bool SpOpsUnlock
    {
        get
        {
            return m_spOpsUnlock;
        }
        set
        {
            m_spOpsUnlock = value;
        }
    }
    #endregion

    public void ContinueBtnDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.Click);
        // The FTUE is advanced and saved only while it is still in progress; once it is complete,
        // continuing just closes the popup.
        if (!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
            FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
        }
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
}
