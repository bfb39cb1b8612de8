/*
 * Shows one task's card (name, supply cost, rewards, sector phase, progress and required unit
 * slots) and routes its engage and unit-slot buttons. FillDetail must run first, because it stores
 * the TaskInfo and the TasksScreenManager that every other method reads; UpdateInfo later rewrites
 * only the phase, progress, button and slot parts. Engaging goes through CheckMissionRequirements,
 * which queues an upgrade popup if any unit is under-levelled, otherwise a more-units popup if any
 * count is short. Only when both checks pass and supply is high enough does it open the engagement
 * panel. Each of those popups, and the supply refill popup, is handed EngageDelegate through
 * AddListner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskInfoPanel : BasePanel
{
    public Text name;
    public Text supplyRequiredTxt;
    public Text xpRewardTxt;
    public Text currencyRewardTxt;
    public Text phaseTxt;
    public Text engagePercentageTxt;
    public ProgressBarUpdate engageBar;
    public Button engageBtn;
    public Text engageBtnTxt;
    /// <summary>
    /// Slot transforms found by child name: each needs "level_number" and "qty" Text children and
    /// an "img" Image child. Slot i shows RequiredUnitList[i] and is opened by the
    /// Unit(i+1)Delegate button.
    /// </summary>
    public Transform[] units;

    /// <summary>
    /// Progress runs from 0 to 100; dividing by this gives the slider fraction, e.g. 62.5 becomes
    /// 0.625.
    /// </summary>
    private const float PERCENTAGE = 100.0f;

    private TaskInfo m_taskInfo;
    private TasksScreenManager m_tasksScrMgr;
    private ScrollRect m_scrollRectObj;

    /// <summary>
    /// Profile UnitInfo for each required unit, kept in the same order as RequiredUnitList so
    /// ShowUnitDeployPopup can use one index for both.
    /// </summary>
    private List<UnitInfo> m_unitInfoList = new List<UnitInfo>();

    private void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    private void Start()
    {
        base.Start();

        // GetComponentInParent searches this object and its ancestors, and yields null when no
        // ScrollRect encloses the panel.
        m_scrollRectObj = GetComponentInParent<ScrollRect>();
    }

    // Update is called once per frame
    private void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Forwards to the screen manager, so it needs m_tasksScrMgr already set by FillDetail.
    /// </summary>
    public override void UpdatePanel()
    {
        m_tasksScrMgr.UpdateMissions();
    }

    public void UpdateInfo()
    {
        // The localized template receives the sector's UnlockPhase as {0} and MAX_PHASE as {1}.
        phaseTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_current_phase_txt"), m_taskInfo.ParentSectorInfo.UnlockPhase, m_taskInfo.ParentSectorInfo.MAX_PHASE);
        // One decimal place, e.g. 62.46 shows as "62.5%".
        engagePercentageTxt.text = string.Format("{0:0.0}%", m_taskInfo.AccompliedPercentage);
        engageBar.SetDefaultSlider(m_taskInfo.AccompliedPercentage / PERCENTAGE);

        // An exact float comparison: only a value of exactly 100 locks the button, so 99.99 still
        // offers engage.
        if (m_taskInfo.AccompliedPercentage == PERCENTAGE)
        {
            engageBtn.interactable = false;
            engageBtnTxt.text = LangaugesTextManager.Instance.GetTextById("completed_txt");
        }
        else
        {
            engageBtn.interactable = true;
            engageBtnTxt.text = LangaugesTextManager.Instance.GetTextById("engage_txt");
        }

        FillRequiredUnitDetails();
    }

    /// <summary>
    /// Stores the task and its screen manager, then writes every text, including the name, supply
    /// and reward fields that UpdateInfo leaves alone.
    /// </summary>
    public void FillDetail(TaskInfo taskInfo, TasksScreenManager scrMgr)
    {
        m_taskInfo = taskInfo;
        m_tasksScrMgr = scrMgr;

        name.text = m_taskInfo.Name;
        supplyRequiredTxt.text = "x" + m_taskInfo.SupplyRequired;
        xpRewardTxt.text = "x" + m_taskInfo.XPReward;
        // Shown as a min~max range, each end passed through Utility.FormatNumber with 0 as its
        // second argument.
        currencyRewardTxt.text = Utility.FormatNumber(m_taskInfo.CurrencyMinReward, 0) + "~" + Utility.FormatNumber(m_taskInfo.CurrencyMaxReward, 0);
        phaseTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_current_phase_txt"), m_taskInfo.ParentSectorInfo.UnlockPhase, m_taskInfo.ParentSectorInfo.MAX_PHASE);
        engagePercentageTxt.text = string.Format("{0:0.0}%", m_taskInfo.AccompliedPercentage);
        engageBar.SetDefaultSlider(m_taskInfo.AccompliedPercentage / PERCENTAGE);

        if (m_taskInfo.AccompliedPercentage == PERCENTAGE)
        {
            engageBtn.interactable = false;
            engageBtnTxt.text = LangaugesTextManager.Instance.GetTextById("completed_txt");
        }
        else
        {
            engageBtn.interactable = true;
            engageBtnTxt.text = LangaugesTextManager.Instance.GetTextById("engage_txt");
        }

        FillRequiredUnitDetails();
    }

    private static GameObject m_lastMissionActiveGO = null;

    /// <summary>
    /// The units array needs at least as many slots as RequiredUnitList has entries, or indexing
    /// throws. Each required unit must also exist in AllUnitList under its UnitID. Every slot is
    /// hidden first, so slots past the list stay hidden and the rest are filled afresh.
    /// </summary>
    private void FillRequiredUnitDetails()
    {
        // The list is rebuilt from empty so that its index stays equal to the slot index used by
        // the deploy popups.
        m_unitInfoList.Clear();
        foreach (Transform unit in units)
            unit.gameObject.SetActive(false);
        for (int index = 0; index < m_taskInfo.RequiredUnitList.Count; index++)
        {
            // Fill the details
            UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[m_taskInfo.RequiredUnitList[index].UnitID];
            m_unitInfoList.Add(unitInfo);

            // A slot that is already visible only gets its colors refreshed. As every slot is
            // hidden above, each one is activated and gets its texts and image below.
            if (units[index].gameObject.activeSelf)
            {
                if (m_taskInfo.RequiredUnitList[index].RequiredLevel > unitInfo.CurrentLevel)
                {
                    units[index].Find("level_number").GetComponent<Text>().color = Utility.NEGATIVE_COLOR;
                }
                else
                {
                    units[index].Find("level_number").GetComponent<Text>().color = Utility.NATURAL_COLOR;
                }

                if (m_taskInfo.RequiredUnitList[index].RequiredQty > unitInfo.OwnedQty)
                {
                    units[index].Find("qty").GetComponent<Text>().color = Utility.NEGATIVE_COLOR;
                }
                else
                {
                    units[index].Find("qty").GetComponent<Text>().color = Utility.NATURAL_COLOR;
                }
            }
            else
            {
                units[index].gameObject.SetActive(true);

                // The level text uses the localized level template with the required level; the
                // qty text shows the required count, not the owned one.
                units[index].Find("level_number").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), m_taskInfo.RequiredUnitList[index].RequiredLevel);
                units[index].Find("qty").GetComponent<Text>().text = string.Format("{0}", m_taskInfo.RequiredUnitList[index].RequiredQty);

                // The required level is compared against the player's current level, e.g. required
                // 5 and current 3 gives NEGATIVE_COLOR, while an equal level passes.
                if (m_taskInfo.RequiredUnitList[index].RequiredLevel > unitInfo.CurrentLevel)
                {
                    units[index].Find("level_number").GetComponent<Text>().color = Utility.NEGATIVE_COLOR;
                }
                else
                {
                    units[index].Find("level_number").GetComponent<Text>().color = Utility.NATURAL_COLOR;
                }

                // Same test for count: required 8 and owned 5 is marked negative, and owned 8
                // passes.
                if (m_taskInfo.RequiredUnitList[index].RequiredQty > unitInfo.OwnedQty)
                {
                    units[index].Find("qty").GetComponent<Text>().color = Utility.NEGATIVE_COLOR;
                }
                else
                {
                    units[index].Find("qty").GetComponent<Text>().color = Utility.NATURAL_COLOR;
                }

                // The sprite is rebuilt from Resources on each fill. If the texture is missing,
                // the slot keeps whatever sprite it had before.
                Texture2D unitImg = Resources.Load("images/units/listing/" + unitInfo.ImageName) as Texture2D;
                if (unitImg != null)
                {
                    units[index].Find("img").GetComponent<Image>().sprite = Sprite.Create(unitImg, new Rect(0.0f, 0.0f, unitImg.width, unitImg.height), new Vector2(0.5f, 0.5f));
                }
            }
        }
    }

    public TaskInfo TaskInfoObj
    {
        get
        {
            return m_taskInfo;
        }
    }

    /// <summary>
    /// Clicking repeats through here after popups call back. A failed requirement check still
    /// advances the first-time tutorial step before returning.
    /// </summary>
    public void EngageDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        if (!CheckMissionRequirements())
        {
            if (!FTUEConfigManager.Instance.IsFTUECompleted)
                BaseUI.m_menuManager.ftueMgr.NextFTUEStep();

            return;
        }

        // The mission ID is stored before the supply test, so it is recorded even when supply
        // falls short.
        ServerPlayerPref.SetString("LastEngageMissionID", m_taskInfo.ID);

        // Equal supply is enough, e.g. 10 energy for a cost of 10 proceeds.
        if (EnergyManager.Instance.SupplyObj.CurrentEnergyCount >= m_taskInfo.SupplyRequired)
        {
            m_tasksScrMgr.taskEngagementPanel.gameObject.SetActive(true);

            m_tasksScrMgr.taskEngagementPanel.FillDetail(m_taskInfo, this, m_tasksScrMgr);

            if (!FTUEConfigManager.Instance.IsFTUECompleted)
                BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
        }
        else
        {
            // When supply falls short and no refill popup exists, the click does nothing beyond
            // the sound and the saved ID.
            if (EnergyPanelManager.Instance.supplyRefillPopup != null)
            {
                EnergyPanelManager.Instance.supplyRefillPopup.AddListner(EngageDelegate);

                BaseUI.m_menuManager.ShowPopupInQueue(EnergyPanelManager.Instance.supplyRefillPopup);
            }
        }
    }

    /// <summary>
    /// The index guard makes slot buttons beyond the required list do nothing.
    /// </summary>
    private void ShowUnitDeployPopup(int unitIndex)
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        if (m_unitInfoList.Count > unitIndex)
        {
            // The shortfall becomes the default deploy count, e.g. required 8 and owned 5 gives 3.
            // Any zero or negative result, such as owned 10, becomes 1.
            int reqUnitQty = m_taskInfo.RequiredUnitList[unitIndex].RequiredQty - m_unitInfoList[unitIndex].OwnedQty;

            if (reqUnitQty <= 0)
            {
                reqUnitQty = 1;
            }

            m_tasksScrMgr.moreUnitsPopup.unitDeployPopup.popupType = UnitDeployPopup.eUnitPopupType.DEPLOY;
            m_tasksScrMgr.moreUnitsPopup.unitDeployPopup.UnitInfoObj = m_unitInfoList[unitIndex];
            m_tasksScrMgr.moreUnitsPopup.unitDeployPopup.ParentPanelObj = this;
            m_tasksScrMgr.moreUnitsPopup.unitDeployPopup.UnitCount = reqUnitQty;
            m_tasksScrMgr.moreUnitsPopup.unitDeployPopup.AddListner(null);

            BaseUI.m_menuManager.ShowPopupInQueue(m_tasksScrMgr.moreUnitsPopup.unitDeployPopup);
        }
    }

    /// <summary>
    /// Button hooks for slots one to six, each passing its zero-based index.
    /// </summary>
    public void Unit1Delegate()
    {
        ShowUnitDeployPopup(0);
    }

    public void Unit2Delegate()
    {
        ShowUnitDeployPopup(1);
    }

    public void Unit3Delegate()
    {
        ShowUnitDeployPopup(2);
    }

    public void Unit4Delegate()
    {
        ShowUnitDeployPopup(3);
    }

    public void Unit5Delegate()
    {
        ShowUnitDeployPopup(4);
    }

    public void Unit6Delegate()
    {
        ShowUnitDeployPopup(5);
    }

    /// <summary>
    /// Levels are checked before counts. When any level fails, the method returns before the count
    /// pass, so a task short on both shows only the upgrade popup.
    /// </summary>
    private bool CheckMissionRequirements()
    {
        bool isRequirementsMet = true;

        // These lists live on the shared popup, so they are cleared each call to hold only this
        // task's units.
        m_tasksScrMgr.upgradeUnitsPopup.UnitInfoListObj.Clear();
        m_tasksScrMgr.upgradeUnitsPopup.UnitLevelList.Clear();

        for (int index = 0; index < m_taskInfo.RequiredUnitList.Count; index++)
        {
            // Fill the details
            UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[m_taskInfo.RequiredUnitList[index].UnitID];

            if (m_taskInfo.RequiredUnitList[index].RequiredLevel > unitInfo.CurrentLevel)
            {
                m_tasksScrMgr.upgradeUnitsPopup.UnitInfoListObj.Add(unitInfo);
                // Parallel lists: UnitLevelList[i] is the level needed for UnitInfoListObj[i].
                m_tasksScrMgr.upgradeUnitsPopup.UnitLevelList.Add(m_taskInfo.RequiredUnitList[index].RequiredLevel);

                isRequirementsMet = false;
            }
        }

        if (!isRequirementsMet)
        {
            m_tasksScrMgr.upgradeUnitsPopup.ParentPanelObj = this;
            m_tasksScrMgr.upgradeUnitsPopup.AddListner(EngageDelegate);

            BaseUI.m_menuManager.ShowPopupInQueue(m_tasksScrMgr.upgradeUnitsPopup);

            return isRequirementsMet;
        }

        m_tasksScrMgr.moreUnitsPopup.UnitInfoListObj.Clear();
        m_tasksScrMgr.moreUnitsPopup.UnitQtyList.Clear();

        for (int index = 0; index < m_taskInfo.RequiredUnitList.Count; index++)
        {
            // Fill the details
            UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[m_taskInfo.RequiredUnitList[index].UnitID];

            if (m_taskInfo.RequiredUnitList[index].RequiredQty > unitInfo.OwnedQty)
            {
                m_tasksScrMgr.moreUnitsPopup.UnitInfoListObj.Add(unitInfo);
                // Stores the missing amount, e.g. 8 required with 5 owned adds 3.
                m_tasksScrMgr.moreUnitsPopup.UnitQtyList.Add((m_taskInfo.RequiredUnitList[index].RequiredQty - unitInfo.OwnedQty));

                isRequirementsMet = false;
            }
        }

        if (!isRequirementsMet)
        {
            m_tasksScrMgr.moreUnitsPopup.ParentPanelObj = this;
            m_tasksScrMgr.moreUnitsPopup.AddListner(EngageDelegate);

            BaseUI.m_menuManager.ShowPopupInQueue(m_tasksScrMgr.moreUnitsPopup);
        }

        return isRequirementsMet;
    }
}
