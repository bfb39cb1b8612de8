/*
 * Displays one unit's stats and lets the player deploy (buy) or disband (sell) copies of it for
 * cash, or start, speed up or instantly finish a level upgrade. The caller sets UnitInfoObj, and
 * optionally the parent panel, screen manager, UnitCount and a deploy callback, before the popup
 * is enabled, because OnEnable reads that state to fill every text and to choose panels according
 * to popupType. Each button checks its gates (barrack capacity, hourly upkeep against income, cash
 * or gold balance) in turn. If a check fails, it queues another popup and closes this one. If all
 * pass, it changes the profile, refreshes the top panel, parent panel and unit listing, and logs
 * an analytics event. Upgrade progress is driven by the countdown timer's listener plus a
 * coroutine that re-runs itself every second.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Text;

public class MissileDeployPopup : BasePopup
{
    /// <summary>
    /// Chooses which panel set OnEnable and the buttons work with, so it must be set before the
    /// popup is enabled.
    /// </summary>
    public enum eUnitPopupType { DEPLOY, UPGRADE }
    public eUnitPopupType popupType;

    public GameObject deployPanel, deployLockPanel, upgradePanel, upgradeLockPanel, maxedTxt, progressPanel;
    public Image unitImg;
    public Text nameTxt;
    public NumberChangeNotification ownedCountVal;
    public NumberChangeNotification powerVal; // Total offensive power
    public NumberChangeNotification attackVal;
    public Text unitSizeVal;
    public Text unitSpeedVal;
    public NumberChangeNotification upkeepVal;
    public Text unitTypeVal;
    public Text strongVsVal;
    public Text weekVsVal;
    public NumberChangeNotification unitCostVal;
    public Text totalSellCostVal;
    public Text disbandCountTxt;

    public Text totalUnitSizeVal;
    public Text totalCostVal;
    public Text deployCountTxt;

    public Text upgradeCostVal;
    public Text timeTxt;

    public Text speedUpCostTxt;
    public Text instantCostTxt;
    public Text speedUpDetailTxt;
    public Button speedUpBtn;
    public CountDownTimer upgradingTimer;
    public Slider upgradingBar;

    public Text unlockDeployTxt, unlockUpgradeTxt;
    public Button disbandBtn;

    public LimitReachedPopup limitPopup;
    public InstantCompleteUpgradePopup instantUpgradePopup;

    /// <summary>
    /// Every method dereferences this without a null check, so UnitInfoObj must be assigned before
    /// the popup is first enabled.
    /// </summary>
    UnitInfo m_unitInfo;
    BasePanel m_parentPanel;
    UnitsScreenManager m_unitsScrMgr;

    /// <summary>
    /// Quantities chosen with the plus and minus buttons. Both start at 1 in Awake and keep their
    /// values between openings of the popup. The disband count can drop to 0 when nothing is owned.
    /// </summary>
    int m_disbandUnitCount, m_deployUnitCount;
    /// <summary>
    /// Upper bound for the deploy selector. It is seeded from DeployMaxLimit by the UnitInfoObj
    /// setter and can only be raised by the UnitCount setter.
    /// </summary>
    int m_maxUnitSelection;

    /// <summary>
    /// One-shot callback for a successful direct cash deploy. It is cleared before it runs.
    /// </summary>
    System.Action m_deployCallback;

    /// <summary>
    /// Read once from the "speed_up_time" config entry. The same number is both the time a speed-up
    /// skips and the input to its gold price.
    /// </summary>
    long m_speedUpTime;

    void Awake()
    {
        base.Awake();
        m_speedUpTime = GameConfigDataManager.Instance.ConfigDataList["speed_up_time"];
        m_disbandUnitCount = 1;
        m_deployUnitCount = 1;
    }

    void Start()
    {
        base.Start();
    }

    void Update()
    {
        base.Update();
    }

    void OnApplicationPause(bool pause)
    {
        // Only acts on resume while a countdown is running. The timer is reset from the unit's own
        // remaining time, because that value keeps counting while the app is paused.
        if (!pause && upgradingTimer.IsActive)
        {
            long remainingTime = m_unitInfo.TimeRemainingToCompleteUpgrade;
            if (remainingTime > 0)
            {
                upgradingTimer.SetTime(remainingTime);
            }
            else
            {
                // The upgrade finished while paused, so the timer is stopped and the completion
                // refresh is run by name via Unity's Invoke a tenth of a second later.
                upgradingTimer.IsActive = false;
                Invoke("TimeUpCallBack", 0.1f);
            }
        }
    }

    new void OnEnable()
    {
        base.OnEnable();

        // The inner format puts the current level into the localized level template. The outer
        // format appends that text, in smaller type, after the unit name.
        nameTxt.text = string.Format("{0} <size=42>({1})</size>", m_unitInfo.Name, string.Format(LangaugesTextManager.Instance.GetTextById("custom_unit_level_txt"), m_unitInfo.CurrentLevel));
        // The image name is loaded from the Resources folder. If nothing is found, the sprite
        // already on unitImg stays, and a found texture becomes a full-size sprite with a centred
        // pivot.
        Texture2D texture = Resources.Load("images/units/popup/" + m_unitInfo.ImageName) as Texture2D;
        if (texture != null)
        {
            unitImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
        powerVal.SetNumber(m_unitInfo.CurrentPower);
        unitSizeVal.text = string.Format("#POPULATION {0}", m_unitInfo.UnitSize);
        unitSpeedVal.text = string.Format("{0}", m_unitInfo.UnitSpeed.ToString());
        upkeepVal.SetNumber(m_unitInfo.CurrentLevelObj.Upkeep, "#CASH {0}");
        unitTypeVal.text = m_unitInfo.UnitType.ToString();

        // The advantage table is indexed by unit ID. Each list becomes a comma-separated string of
        // enum names, with the separator added only before the second and later entries. An empty
        // list yields an empty text.
        List<eUnitType> strongVsList = UnitAdvantageList.Instance.AdvantageList[m_unitInfo.ID].StrongVsList;
        StringBuilder strongVsListStr = new StringBuilder();
        foreach (eUnitType unit in strongVsList)
        {
            if (strongVsListStr.Length > 0)
            {
                strongVsListStr.Append(", ");
            }
            strongVsListStr.Append(unit.ToString());
        }

        List<eUnitType> weakVsList = UnitAdvantageList.Instance.AdvantageList[m_unitInfo.ID].WeekVsList;
        StringBuilder weakVsListStr = new StringBuilder();
        foreach (eUnitType unit in weakVsList)
        {
            if (weakVsListStr.Length > 0)
            {
                weakVsListStr.Append(", ");
            }
            weakVsListStr.Append(unit.ToString());
        }
        strongVsVal.text = strongVsListStr.ToString();
        weekVsVal.text = weakVsListStr.ToString();

        if (popupType == eUnitPopupType.DEPLOY)
        {
            // A literal "{0}" is passed as the first argument so that it survives this format call
            // for SetNumber to fill with the attack stat. The bonus is formatted to one decimal
            // now and coloured blue.
            attackVal.SetNumber(m_unitInfo.CurrentLevelObj.AttackStat, string.Format("{0} <color=#0064FFFF>+{1:0.0}</color>", "{0}", Utility.FormatNumber(m_unitInfo.AttackBonus, 1)));
            ownedCountVal.SetNumber(m_unitInfo.OwnedQty, LangaugesTextManager.Instance.GetTextById("cust_unit_owned_txt"));
            // Colours the population the chosen quantity would use red when it would exceed
            // barrack capacity. For example, 40 already used plus 3 units of size 5 is 55, which
            // is over a capacity of 50, so the text shows 15 in red. DeployBtnDelegate blocks on
            // the same test.
            if (MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize() + (m_deployUnitCount * m_unitInfo.UnitSize) <= MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue)
            {
                totalUnitSizeVal.text = string.Format("#POPULATION <color=#C9C4BBFF>{0}</color>", m_deployUnitCount * m_unitInfo.UnitSize);
            }
            else
            {
                totalUnitSizeVal.text = string.Format("#POPULATION <color=red>{0}</color>", m_deployUnitCount * m_unitInfo.UnitSize);
            }

            // Only the cash cost type writes the price texts. For any other type these labels keep
            // what they showed before.
            switch (m_unitInfo.CurrentLevelObj.CostType)
            {
                case eCurrencyType.Cash:
                    unitCostVal.SetNumber(m_unitInfo.CurrentLevelObj.BuyCost, "#CASH {0}");
                    totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount, 2));
                    break;
            }
            deployCountTxt.text = string.Format("{0}", m_deployUnitCount);

            // Ties the disband button to ownership. A disband count left at 0 by
            // DisbandPlusBtnDelegate while nothing was owned is restored to 1 once units exist.
            if (m_unitInfo.OwnedQty > 0)
            {
                disbandBtn.interactable = true;
                if (m_disbandUnitCount == 0)
                {
                    m_disbandUnitCount = 1;
                }
            }
            else
            {
                disbandBtn.interactable = false;
            }

            // Clamps a selection kept from an earlier opening to the current stock. For example, 5
            // selected with 2 owned becomes 2, and with 0 owned it becomes 0.
            if (m_disbandUnitCount > m_unitInfo.OwnedQty)
            {
                m_disbandUnitCount = m_unitInfo.OwnedQty;
            }

            disbandCountTxt.text = string.Format("{0}", m_disbandUnitCount);
            totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2));

            // Deploy mode hides all upgrade panels. It then shows either the deploy controls or a
            // lock message with the unit's unlock player level.
            upgradePanel.SetActive(false);
            upgradeLockPanel.SetActive(false);
            maxedTxt.SetActive(false);
            progressPanel.SetActive(false);
            if (PlayerLevelManager.Instance.CurrentPlayerLevel >= m_unitInfo.UnlockLevel)
            {
                deployPanel.SetActive(true);
                deployLockPanel.SetActive(false);
            }
            else
            {
                deployPanel.SetActive(false);
                deployLockPanel.SetActive(true);
                unlockDeployTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unlock_at_player_level"), m_unitInfo.UnlockLevel);
            }
        }

        // Upgrade mode shows the plain attack stat without the bonus, and lets
        // CheckUpgradeAvailable pick the panel.
        if (popupType == eUnitPopupType.UPGRADE)
        {
            attackVal.SetNumber(m_unitInfo.CurrentLevelObj.AttackStat);
            switch (m_unitInfo.CurrentLevelObj.CostType)
            {
                case eCurrencyType.Cash:
                    unitCostVal.SetNumber(m_unitInfo.CurrentLevelObj.BuyCost, "#CASH {0}");
                    break;
            }
            CheckUpgradeAvailable();
        }
    }

    /// <summary>
    /// Hides all six panels and then shows the single panel that fits the upgrade state: progress
    /// while an upgrade runs, the maxed text at max level, or the upgrade or upgrade-lock panel
    /// depending on the gating facility's level. It is called from OnEnable and again after every
    /// upgrade change through UpdateInfoOnUpgrade.
    /// </summary>
    void CheckUpgradeAvailable()
    {
        deployPanel.SetActive(false);
        deployLockPanel.SetActive(false);
        maxedTxt.SetActive(false);
        progressPanel.SetActive(false);
        upgradePanel.SetActive(false);
        upgradeLockPanel.SetActive(false);

        long timeRemaining = m_unitInfo.TimeRemainingToCompleteUpgrade;
        if (timeRemaining > 0)
        {
            progressPanel.SetActive(true);
            // TimeUpCallBack is registered as the countdown's listener so that the popup refreshes
            // when the upgrade completes.
            upgradingTimer.AddListner(TimeUpCallBack);
            speedUpCostTxt.text = string.Format("#GOLD {0}", Utility.TimeToGold(m_speedUpTime));
            // The speed-up time is divided by 60 with integer division, so a config value of 90
            // shows as 1.
            speedUpDetailTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_speedup_detail_txt"), m_speedUpTime / 60);
            if (gameObject.activeInHierarchy)       //OnEnable() is call only once while changing scene, so check gameObject
            {
                upgradingTimer.SetTime(timeRemaining);
                StartCoroutine(UpdateBuildBarAndInstantCost());
            }
        }
        else
        {
            // The upgrade price text is written before the max-level test and only for the cash
            // cost type.
            switch (m_unitInfo.NextLevelObj.UpgradeCostType)
            {
                case eCurrencyType.Cash:
                    upgradeCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.NextLevelObj.UpgradeCost, 2));
                    break;
            }
            if (m_unitInfo.IsMaxLevel)
            {
                maxedTxt.SetActive(true);
            }
            else
            {
                // Looks up the facility whose level gates this unit's next upgrade, using the
                // property ID stored on the current level.
                FacilityPropertyInfo facilityPropertyInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID);
                if (facilityPropertyInfo == null)
                {
                    // If no facility matches, a message is logged and the upgrade panel is shown
                    // without requiring the facility level, and timeTxt is not refreshed.
                    Debug.Log(string.Format("Unlock ID {0} is not correct", m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID));
                    upgradePanel.SetActive(true);
                    return;
                }

                // The upgrade is open once the facility reaches the required level. Otherwise the
                // lock text names the required level and the facility.
                if (facilityPropertyInfo.CurrentLevel >= m_unitInfo.CurrentLevelObj.UnlockPropertyLevel)
                {
                    timeTxt.text = string.Format("{0}", Utility.FormatTime(m_unitInfo.NextLevelObj.UpgradeTime));
                    upgradePanel.SetActive(true);
                }
                else
                {
                    upgradeLockPanel.SetActive(true);
                    unlockUpgradeTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_upgrade_requirement_txt"), m_unitInfo.CurrentLevelObj.UnlockPropertyLevel, facilityPropertyInfo.PropertyName);
                }
            }
        }
    }

    /// <summary>
    /// Setting the unit also resets the deploy selection bound to the unit's DeployMaxLimit, so it
    /// must be set before UnitCount.
    /// </summary>
    public UnitInfo UnitInfoObj
    {
        get { return m_unitInfo; }
        set
        {
            m_unitInfo = value;
            m_maxUnitSelection = m_unitInfo.DeployMaxLimit;
        }
    }
    public BasePanel ParentPanelObj { get { return m_parentPanel; } set { m_parentPanel = value; } }
    public UnitsScreenManager UnitsScrMgrObj { get { return m_unitsScrMgr; } set { m_unitsScrMgr = value; } }
    /// <summary>
    /// Presets the deploy quantity. A value above the current bound raises the bound to that value,
    /// so the plus and minus wrap range stays wide enough to include it.
    /// </summary>
    public int UnitCount
    {
        get { return m_deployUnitCount; }
        set
        {
            m_deployUnitCount = value;
            if (value > m_maxUnitSelection)
            {
                m_maxUnitSelection = value;
            }
        }
    }

    /// <summary>
    /// Charges the cash and adds the units without checking the balance. DeployBtnDelegate checks
    /// it first, and otherwise this method is only handed to NotEnoughResourcePopup as its
    /// listener. On that route no deploy callback runs and no analytics event is logged.
    /// </summary>
    void DeployUnitUsingCash()
    {
        long costToDeploy = m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount;
        MyProfile.Instance.CurrencyBalance.SubtrackCash(costToDeploy);
        TopPanelManager.Instance.UpdateCashPanel();

        m_unitInfo.AddOwned(m_deployUnitCount);
        MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
        TopPanelManager.Instance.UpdatePower();
        TopPanelManager.Instance.UpdatePopulation();

        ownedCountVal.SetNewNumber(m_unitInfo.OwnedQty);
        // A disband button that is not interactable means nothing was owned before this deploy.
        // The disband selector, which may be 0, is therefore reset to 1 and the button enabled.
        if (!disbandBtn.interactable)
        {
            m_disbandUnitCount = 1;
            disbandCountTxt.text = string.Format("{0}", m_disbandUnitCount);
            totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2));
            disbandBtn.interactable = true;
        }
        if (m_parentPanel != null)
        {
            m_parentPanel.UpdatePanel();
        }

        //update honors
        if (MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.powerful].IncreaseHonorValue(m_deployUnitCount, true))
        {
            // When the honor's IncreaseHonorValue call returns true, a notification is queued and
            // the bottom panel indicator is refreshed.
            NotificationSystem.Instance.AddNotification(MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.powerful]);
            BaseUI.m_menuManager.bottomPanelMgr.UpdateNotificationsIndicator();
        }
    }

    /// <summary>
    /// Stores a single callback, replacing any earlier one.
    /// </summary>
    public void AddListner(System.Action deployCallback)
    {
        m_deployCallback = deployCallback;
    }

    /// <summary>
    /// Runs three gates in order, and the first one that fails shows its own popup and closes this
    /// one. The gates are barrack population capacity, projected upkeep against hourly income, and
    /// the cash balance. Only a deploy that passes all three spends cash directly.
    /// </summary>
    public void DeployBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        long currentUnitsSize = MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize();
        // The same capacity test that colours the population text in OnEnable and in the selector
        // buttons. The limit popup reports current usage against capacity.
        if ((currentUnitsSize + (m_deployUnitCount * m_unitInfo.UnitSize)) > MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue)
        {
            limitPopup.titleTxt.text = LangaugesTextManager.Instance.GetTextById("more_units_title");
            limitPopup.infoTxt1.text = LangaugesTextManager.Instance.GetTextById("limit_reached_txt");
            limitPopup.infoTxt2.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_units_limit_txt"), "#POPULATION", currentUnitsSize, MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue);
            limitPopup.infoTxt3.text = LangaugesTextManager.Instance.GetTextById("units_limit_info_txt");
            limitPopup.LimitType = eLimitType.Unit;
            BaseUI.m_menuManager.ShowPopupInQueue(limitPopup);
            base.CloseDelegate();
            return;
        }

        // Projected upkeep is the current total plus this unit's per-level upkeep times the
        // quantity. For example, 900 plus 25 times 4 is 1000, which exceeds an income of 950 per
        // hour and so triggers the low cash flow prompt.
        long upkeepCost = MyProfile.Instance.UnitMgrObj.TotalUpkeep + (m_unitInfo.CurrentLevelObj.Upkeep * m_deployUnitCount);
        if (upkeepCost > MyProfile.Instance.StatsObj.TotalIncomePerHour)
        {
            ConfirmPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("low_cash_flow_title"), LangaugesTextManager.Instance.GetTextById("low_cash_flow_txt"), string.Empty, ConfirmPopup.eConfirmPopupType.GOTO,
                (result) =>
                {
                    if (result == ConfirmPopup.eConfirmPopupCallback.GOTO)
                    {
                        // The back screen is set before switching, so that the properties screen
                        // returns to the current screen. The income toggle is turned on after the
                        // screen is shown.
                        BaseUI.m_menuManager.propertiesScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
                        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.propertiesScr);
                        BaseUI.m_menuManager.propertiesScr.incomeToggleBtn.isOn = true;
                    }
                }
                );
            // The confirm popup answers later through the lambda, so this popup closes at once
            // whatever the player picks.
            base.CloseDelegate();
            return;
        }

        switch (m_unitInfo.CurrentLevelObj.CostType)
        {
            case eCurrencyType.Cash:
                long costToDeploy = m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount;
                if (MyProfile.Instance.CurrencyBalance.BalanceCash >= costToDeploy)
                {
                    DeployUnitUsingCash();
                    if (m_deployCallback != null)
                    {
                        // The callback is copied and the field cleared before invoking. It
                        // therefore runs only once per registration, and a callback that registers
                        // a new one keeps it.
                        System.Action callback = m_deployCallback;
                        m_deployCallback = null;
                        callback();
                    }

                    //log analytics event
                    List<Parameter> parameters = new List<Parameter>();
                    // Analytics are logged only on this direct-purchase path, using the cost
                    // computed before the deploy.
                    parameters.Add(new Parameter("MissileID", m_unitInfo.ID));
                    parameters.Add(new Parameter("MissileLevel", m_unitInfo.CurrentLevel));
                    parameters.Add(new Parameter("MissilesBought", m_deployUnitCount));
                    parameters.Add(new Parameter("CashSpent", costToDeploy));
                    CustomAnalyticsEvent.LogEvent("MissileDeploy", parameters);
                }
                else
                {
                    // Passes the shortfall to the resource popup. For example, a cost of 5000 with
                    // 3200 in hand asks for 1800.
                    long totalCashNeeded = costToDeploy - MyProfile.Instance.CurrencyBalance.BalanceCash;
                    NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Cash;
                    NotEnoughResourcePopup.Instance.Quantity = totalCashNeeded;
                    NotEnoughResourcePopup.Instance.AddListner(DeployUnitUsingCash);
                    BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
                    base.CloseDelegate();
                }
                break;
        }
    }

    /// <summary>
    /// Counts down and wraps from 1 to the selection bound. For example, with a bound of 10,
    /// pressing minus at 1 gives 10. The population colour and total cost are then recomputed as in
    /// OnEnable.
    /// </summary>
    public void DeployMinusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        m_deployUnitCount--;
        if (m_deployUnitCount < 1)
        {
            m_deployUnitCount = m_maxUnitSelection;
        }

        if (MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize() + (m_deployUnitCount * m_unitInfo.UnitSize) <= MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue)
        {
            totalUnitSizeVal.text = string.Format("#POPULATION <color=#C9C4BBFF>{0}</color>", m_deployUnitCount * m_unitInfo.UnitSize);
        }
        else
        {
            totalUnitSizeVal.text = string.Format("#POPULATION <color=red>{0}</color>", m_deployUnitCount * m_unitInfo.UnitSize);
        }

        deployCountTxt.text = string.Format("{0}", m_deployUnitCount);

        switch (m_unitInfo.CurrentLevelObj.CostType)
        {
            case eCurrencyType.Cash:
                totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount, 2));
                break;
        }
    }

    /// <summary>
    /// Counts up and wraps past the selection bound back to 1. For example, with a bound of 10,
    /// pressing plus at 10 gives 1.
    /// </summary>
    public void DeployPlusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        m_deployUnitCount++;
        if (m_deployUnitCount > m_maxUnitSelection)
        {
            m_deployUnitCount = 1;
        }

        if (MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize() + (m_deployUnitCount * m_unitInfo.UnitSize) <= MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue)
        {
            totalUnitSizeVal.text = string.Format("#POPULATION <color=#C9C4BBFF>{0}</color>", m_deployUnitCount * m_unitInfo.UnitSize);
        }
        else
        {
            totalUnitSizeVal.text = string.Format("#POPULATION <color=red>{0}</color>", m_deployUnitCount * m_unitInfo.UnitSize);
        }

        deployCountTxt.text = string.Format("{0}", m_deployUnitCount);

        switch (m_unitInfo.CurrentLevelObj.CostType)
        {
            case eCurrencyType.Cash:
                totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount, 2));
                break;
        }
    }

    /// <summary>
    /// Counts down and wraps from 1 to the owned quantity. With 3 owned, pressing minus at 1 gives
    /// 3. With nothing owned, the count stays 0.
    /// </summary>
    public void DisbandMinusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        m_disbandUnitCount--;
        if (m_disbandUnitCount < 1)
        {
            m_disbandUnitCount = m_unitInfo.OwnedQty;
        }
        disbandCountTxt.text = string.Format("{0}", m_disbandUnitCount);
        switch (m_unitInfo.CurrentLevelObj.CostType)
        {
            case eCurrencyType.Cash:
                totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2));
                break;
        }
    }

    /// <summary>
    /// Counts up and wraps past the owned quantity. With 3 owned, pressing plus at 3 gives 1. With
    /// none owned, it gives 0, which OnEnable later lifts back to 1 once units exist.
    /// </summary>
    public void DisbandPlusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        m_disbandUnitCount++;
        if (m_disbandUnitCount > m_unitInfo.OwnedQty)      //if none owned till now then can't disband
        {
            if (m_unitInfo.OwnedQty > 0)
            {
                m_disbandUnitCount = 1;
            }
            else
            {
                m_disbandUnitCount = 0;
            }
        }
        disbandCountTxt.text = string.Format("{0}", m_disbandUnitCount);

        switch (m_unitInfo.CurrentLevelObj.CostType)
        {
            case eCurrencyType.Cash:
                totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2)); ;
                break;
        }
    }

    /// <summary>
    /// Does nothing when no units are owned. The sale is paid at the current level's sell price per
    /// unit, and only the cash cost type is handled.
    /// </summary>
    public void DisbandBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        if (m_unitInfo.OwnedQty > 0)
        {
            switch (m_unitInfo.CurrentLevelObj.CostType)
            {
                case eCurrencyType.Cash:
                    long sellCost = m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount;
                    // The quantity is captured before the clamp below changes m_disbandUnitCount,
                    // so that analytics report the number actually sold.
                    int soldCount = m_disbandUnitCount;
                    MyProfile.Instance.CurrencyBalance.AddCash(sellCost);
                    TopPanelManager.Instance.UpdateCashPanel();

                    m_unitInfo.SubtrackOwned(m_disbandUnitCount);
                    MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
                    TopPanelManager.Instance.UpdatePower();
                    TopPanelManager.Instance.UpdatePopulation();

                    ownedCountVal.SetNewNumber(m_unitInfo.OwnedQty);
                    // Keeps the selection within the remaining stock. For example, owning 5 and
                    // selling 3 leaves 2, so the selection becomes 2. Selling everything leaves
                    // the selection at 0 and disables the button.
                    if (m_unitInfo.OwnedQty < m_disbandUnitCount)
                    {
                        m_disbandUnitCount = m_unitInfo.OwnedQty;
                        disbandCountTxt.text = string.Format("{0}", m_disbandUnitCount);
                        totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2)); ;
                    }
                    if (m_unitInfo.OwnedQty <= 0)
                    {
                        disbandBtn.interactable = false;
                    }
                    if (m_parentPanel != null)
                    {
                        m_parentPanel.UpdatePanel();
                    }

                    //log analytics event
                    List<Parameter> parameters = new List<Parameter>();
                    parameters.Add(new Parameter("MissileID", m_unitInfo.ID));
                    parameters.Add(new Parameter("MissileLevel", m_unitInfo.CurrentLevel));
                    parameters.Add(new Parameter("MissilesSold", soldCount));
                    parameters.Add(new Parameter("CashEarned", sellCost));
                    CustomAnalyticsEvent.LogEvent("MissileDisband", parameters);

                    break;
            }
        }
    }

    /// <summary>
    /// Refreshes the stats that change with level and then re-runs CheckUpgradeAvailable to choose
    /// the panel again. This is the shared tail of every upgrade start, skip and completion.
    /// </summary>
    void UpdateInfoOnUpgrade()
    {
        nameTxt.text = string.Format("{0} ({1})", m_unitInfo.Name, string.Format(LangaugesTextManager.Instance.GetTextById("custom_unit_level_txt"), m_unitInfo.CurrentLevel));
        powerVal.SetNewNumber(m_unitInfo.CurrentPower);
        attackVal.SetNewNumber(m_unitInfo.CurrentLevelObj.AttackStat);
        upkeepVal.SetNewNumber(m_unitInfo.CurrentLevelObj.Upkeep);
        unitCostVal.SetNewNumber(m_unitInfo.CurrentLevelObj.BuyCost);
        CheckUpgradeAvailable();
    }

    /// <summary>
    /// Spends the next level's cost without checking the balance. The upgrade button checks it
    /// first, or the method is handed to NotEnoughResourcePopup. After StartUpgrade, upkeep, the
    /// popup, the parent panel and the unit listing are refreshed.
    /// </summary>
    void UpgradeUsingCash()
    {
        MyProfile.Instance.CurrencyBalance.SubtrackCash(m_unitInfo.NextLevelObj.UpgradeCost);
        TopPanelManager.Instance.UpdateCashPanel();
        m_unitInfo.StartUpgrade();
        MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
        UpdateInfoOnUpgrade();
        if (m_parentPanel != null)
        {
            m_parentPanel.UpdatePanel();
        }
        if (m_unitsScrMgr != null)
        {
            m_unitsScrMgr.UpdateListing();
        }

        //log analytics event
        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("MissileID", m_unitInfo.ID));
        parameters.Add(new Parameter("MissileLevel", m_unitInfo.CurrentLevel));
        parameters.Add(new Parameter("CashSpent", m_unitInfo.NextLevelObj.UpgradeCost));
        CustomAnalyticsEvent.LogEvent("MissileUpgrade", parameters);
    }

    /// <summary>
    /// If any unit's upgrade is already running, the request is routed to the instant-complete
    /// popup, which is given both units, instead of starting a second upgrade.
    /// </summary>
    public void UpgradeBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        UnitInfo upgradingUnitInfo = MyProfile.Instance.UnitMgrObj.AnyUnitUpgrading;
        if (upgradingUnitInfo != null)
        {
            instantUpgradePopup.InstantUpgradeType = InstantCompleteUpgradePopup.eInstantUpgradeType.Unit;
            instantUpgradePopup.UpgradingUnitInfo = upgradingUnitInfo;
            instantUpgradePopup.UnitInfoToUpgrade = m_unitInfo;
            instantUpgradePopup.UnitsScrMgrObj = m_unitsScrMgr;
            instantUpgradePopup.infoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_upgrade_in_progress_info_txt"), upgradingUnitInfo.Name);
            BaseUI.m_menuManager.ShowPopupInQueue(instantUpgradePopup);
            base.CloseDelegate();
        }
        else
        {
            // Extra upkeep is the per-unit upkeep rise times all owned and injured units. For
            // example, going from 10 to 12 with 4 owned and 1 injured adds 2 times 5, which is 10.
            // The total is then compared with hourly income.
            long expenseToBeAdd = (m_unitInfo.NextLevelObj.Upkeep - m_unitInfo.CurrentLevelObj.Upkeep) * (m_unitInfo.OwnedQty + m_unitInfo.InjuredQty);
            long upkeepCost = MyProfile.Instance.UnitMgrObj.TotalUpkeep + expenseToBeAdd;
            if (upkeepCost > MyProfile.Instance.StatsObj.TotalIncomePerHour)
            {
                ConfirmPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("low_cash_flow_title"), LangaugesTextManager.Instance.GetTextById("low_cash_flow_txt"), string.Empty, ConfirmPopup.eConfirmPopupType.GOTO,
                (result) =>
                {
                    if (result == ConfirmPopup.eConfirmPopupCallback.GOTO)
                    {
                        BaseUI.m_menuManager.propertiesScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
                        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.propertiesScr);
                        BaseUI.m_menuManager.propertiesScr.incomeToggleBtn.isOn = true;
                    }
                }
                );
                base.CloseDelegate();
            }
            else
            {
                switch (m_unitInfo.NextLevelObj.UpgradeCostType)
                {
                    case eCurrencyType.Cash:
                        if (MyProfile.Instance.CurrencyBalance.BalanceCash >= m_unitInfo.NextLevelObj.UpgradeCost)
                        {
                            UpgradeUsingCash();
                        }
                        else
                        {
                            long totalCashNeeded = m_unitInfo.NextLevelObj.UpgradeCost - MyProfile.Instance.CurrencyBalance.BalanceCash;
                            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Cash;
                            NotEnoughResourcePopup.Instance.Quantity = totalCashNeeded;
                            NotEnoughResourcePopup.Instance.AddListner(UpgradeUsingCash);
                            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
                            base.CloseDelegate();
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// In deploy mode this opens the mission screen. In upgrade mode it opens the popup of the
    /// facility that gates the upgrade, or only logs a message if that facility is not found.
    /// </summary>
    public void GotoBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        if (popupType == eUnitPopupType.DEPLOY)
        {
            BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.missionScr);
        }

        if (popupType == eUnitPopupType.UPGRADE)
        {
            FacilityPropertyInfo facilityPropertyInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID);
            if (facilityPropertyInfo != null)
            {
                BaseUI.m_menuManager.facilityPopup.FacilityPropertyInfoObj = facilityPropertyInfo;
                BaseUI.m_menuManager.ShowPopupInQueue(BaseUI.m_menuManager.facilityPopup);
                base.CloseDelegate();
            }
            else
            {
                Debug.Log(string.Format("Unlock ID {0} is not correct", m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID));
            }
        }
    }

    /// <summary>
    /// Spends a fixed gold price for skipping the configured speed-up time. The progress coroutine
    /// disables this button when less time than that remains.
    /// </summary>
    public void SpeedUpBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        int requiredGold = Utility.TimeToGold(m_speedUpTime);
        if (MyProfile.Instance.CurrencyBalance.BalanceGold >= requiredGold)
        {
            MyProfile.Instance.CurrencyBalance.SubtrackGold(requiredGold);
            TopPanelManager.Instance.UpdateGoldPanel();

            m_unitInfo.SkipTime(m_speedUpTime);
            MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
            TopPanelManager.Instance.UpdatePower();
            TopPanelManager.Instance.UpdatePopulation();
            UpdateInfoOnUpgrade();
            if (m_parentPanel != null)
            {
                m_parentPanel.UpdatePanel();
            }
            if (m_unitsScrMgr != null)
            {
                m_unitsScrMgr.UpdateListing();
            }

            //log analytics event
            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("MissileID", m_unitInfo.ID));
            parameters.Add(new Parameter("MissileLevel", m_unitInfo.CurrentLevel));
            parameters.Add(new Parameter("GoldSpent", requiredGold));
            CustomAnalyticsEvent.LogEvent("MissileUpgradeSpeedUp", parameters);
        }
        else
        {
            // The resource popup gets no listener here, unlike the cash routes, so after buying
            // gold the speed-up must be pressed again.
            long totalGoldNeeded = requiredGold - MyProfile.Instance.CurrencyBalance.BalanceGold;
            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
            NotEnoughResourcePopup.Instance.Quantity = totalGoldNeeded;
            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
            base.CloseDelegate();
        }
    }

    /// <summary>
    /// Prices the whole remaining time in gold and skips all of it. When TimeToGold returns 0, the
    /// balance test passes and the upgrade completes with nothing spent, which matches the free
    /// label shown by the progress coroutine.
    /// </summary>
    public void InstantBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        long timeRemaining = m_unitInfo.TimeRemainingToCompleteUpgrade;
        int requiredGold = Utility.TimeToGold(timeRemaining);
        if (MyProfile.Instance.CurrencyBalance.BalanceGold >= requiredGold)
        {
            MyProfile.Instance.CurrencyBalance.SubtrackGold(requiredGold);
            TopPanelManager.Instance.UpdateGoldPanel();

            m_unitInfo.SkipTime(timeRemaining);
            MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
            TopPanelManager.Instance.UpdatePower();
            TopPanelManager.Instance.UpdatePopulation();
            UpdateInfoOnUpgrade();
            if (m_parentPanel != null)
            {
                m_parentPanel.UpdatePanel();
            }
            if (m_unitsScrMgr != null)
            {
                m_unitsScrMgr.UpdateListing();
            }

            //log analytics event
            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("MissileID", m_unitInfo.ID));
            parameters.Add(new Parameter("MissileLevel", m_unitInfo.CurrentLevel));
            parameters.Add(new Parameter("GoldSpent", requiredGold));
            CustomAnalyticsEvent.LogEvent("MissileUpgradeInstant", parameters);
        }
        else
        {
            long totalGoldNeeded = requiredGold - MyProfile.Instance.CurrencyBalance.BalanceGold;
            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
            NotEnoughResourcePopup.Instance.Quantity = totalGoldNeeded;
            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
            base.CloseDelegate();
        }
    }

    /// <summary>
    /// Runs when the countdown ends, whether through the timer listener or through the delayed
    /// Invoke on resume. It applies the same refreshes as a speed-up, without spending anything.
    /// </summary>
    public void TimeUpCallBack()
    {
        MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
        TopPanelManager.Instance.UpdatePower();
        TopPanelManager.Instance.UpdatePopulation();
        UpdateInfoOnUpgrade();
        if (m_parentPanel != null)
        {
            m_parentPanel.UpdatePanel();
        }
        if (m_unitsScrMgr != null)
        {
            m_unitsScrMgr.UpdateListing();
        }
    }

    /// <summary>
    /// Each run redraws one frame of progress, waits one second, and starts a fresh copy of itself
    /// while the remaining time read at its start was above zero. The final run therefore draws the
    /// completed state and stops.
    /// </summary>
    IEnumerator UpdateBuildBarAndInstantCost()
    {
        long timeRemaining = m_unitInfo.TimeRemainingToCompleteUpgrade;

        // The bar spans the full upgrade time and is filled with the elapsed part. For example,
        // 600 total with 150 left gives 450.
        upgradingBar.maxValue = m_unitInfo.NextLevelObj.UpgradeTime;
        upgradingBar.value = m_unitInfo.NextLevelObj.UpgradeTime - timeRemaining;

        // A speed-up is only offered while at least the configured skip time remains, so it cannot
        // skip more time than is left.
        if (timeRemaining < m_speedUpTime)
        {
            speedUpBtn.interactable = false;
        }
        else
        {
            speedUpBtn.interactable = true;
        }

        int instantCost = Utility.TimeToGold(timeRemaining);
        if (instantCost > 0)
        {
            instantCostTxt.text = string.Format("#GOLD {0}", instantCost);
        }
        else
        {
            instantCostTxt.text = LangaugesTextManager.Instance.GetTextById("free_txt");
        }

        yield return new WaitForSeconds(1);

        if (timeRemaining > 0)
        {
            StartCoroutine(UpdateBuildBarAndInstantCost());
        }
    }

    /// <summary>
    /// Hides the base method to add the close sound. Internal routes call base.CloseDelegate
    /// directly, so they close without playing it.
    /// </summary>
    new public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
}
