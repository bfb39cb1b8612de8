/*
 * Unity popup for one defense unit. In DEPLOY mode it shows the unit's stats and lets the player
 * buy (deploy) or sell (disband) several copies for cash. In UPGRADE mode it starts a level
 * upgrade, shows its progress and sells speed-ups or an instant finish for gold. The caller sets
 * UnitInfoObj and popupType before the popup is enabled, because OnEnable reads both to fill every
 * field and choose the panels. Each purchase changes MyProfile balances and then refreshes the top
 * panel, the optional parent panel and the properties screen. A failed limit, upkeep or funds
 * check hands off to another popup and closes this one. Upgrade progress is tracked by a
 * CountDownTimer that calls TimeUpCallBack, and by a coroutine that re-runs every second.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class DefenseDeployPopup : BasePopup
{
    /// <summary>
    /// Chooses which controls OnEnable shows. DEPLOY shows the buy and sell counters; UPGRADE hands
    /// panel choice to CheckUpgradeAvailable.
    /// </summary>
    public enum eUnitPopupType
    {
        DEPLOY,
        UPGRADE
    }
    /// <summary>
    /// Set from outside before the popup is enabled. OnEnable and GotoBtnDelegate both branch on
    /// it.
    /// </summary>
    public eUnitPopupType popupType;

    /// <summary>
    /// These six objects are switched as a group. CheckUpgradeAvailable turns all of them off and
    /// then turns on at most one. DEPLOY mode shows either deployPanel or deployLockPanel.
    /// </summary>
    public GameObject deployPanel;
    public GameObject deployLockPanel;
    public GameObject upgradePanel;
    public GameObject upgradeLockPanel;
    public GameObject maxedTxt;

    public GameObject progressPanel;

    public Image defenseImg;
    public Text nameTxt;
    /// <summary>
    /// SetNumber gives these their first value and format when the popup opens. Later changes after
    /// a purchase or upgrade go through SetNewNumber.
    /// </summary>
    public NumberChangeNotification ownedCountVal;
    public NumberChangeNotification powerVal;
    public NumberChangeNotification defenseVal;
    public NumberChangeNotification healthVal;
    public Text speedVal;
    public NumberChangeNotification upkeepVal;
    public Text unitTypeVal;
    public Text strongVsVal;
    public Text weekVsVal;
    public NumberChangeNotification unitCostVal;
    public Text totalSellCostVal;
    public Text disbandCountTxt;
    public Text totalCostVal;
    public Text deployCountTxt;
    public Text upgradeCostVal;
    public Text timeTxt;
    public Text speedUpCostTxt;
    public Text instantCostTxt;
    public Text speedUpDetailTxt;
    public Button speedUpBtn;

    /// <summary>
    /// Counts down the running upgrade. CheckUpgradeAvailable registers TimeUpCallBack with it, and
    /// OnApplicationPause re-syncs it on resume.
    /// </summary>
    public CountDownTimer upgradingTimer;
    public Slider upgradingBar;

    public Text unlockDeployTxt;
    public Text unlockUpgradeTxt;

    public Button disbandBtn;

    // Reference
    public LimitReachedPopup limitPopup;
    /// <summary>
    /// Shown instead of upgrading when another defense already has an upgrade in progress.
    /// </summary>
    public InstantCompleteUpgradePopup instantUpgradePopup;

    private UnitInfo m_unitInfo;
    private BasePanel m_parentPanel;
    private PropertiesScreenManager m_propertiesScrMgr;

    /// <summary>
    /// Kept between 1 and OwnedQty by the disband buttons, or 0 when nothing is owned.
    /// </summary>
    private int m_disbandUnitCount;
    /// <summary>
    /// Kept between 1 and m_maxUnitSelection by the deploy buttons, which wrap around at both ends.
    /// </summary>
    private int m_deployUnitCount;
    /// <summary>
    /// Upper bound for the deploy counter. The UnitInfoObj setter resets it to DeployMaxLimit, and
    /// the UnitCount setter can only raise it.
    /// </summary>
    private int m_maxUnitSelection;
    /// <summary>
    /// Fixed amount of time skipped by one speed-up purchase. The detail text shows it divided by
    /// 60, and the speed-up gold cost is derived from it.
    /// </summary>
    private long m_speedUpTime;

    /// <summary>
    /// Awake runs once per object, so the config value is read only once and both counters start at
    /// 1 only the first time. After that they carry over between openings.
    /// </summary>
    private void Awake()
    {
        base.Awake();

        m_speedUpTime = GameConfigDataManager.Instance.ConfigDataList["speed_up_time"];

        m_disbandUnitCount = 1;
        m_deployUnitCount = 1;
    }

    // Use this for initialization
    private void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    private void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Called with false when the app resumes. The countdown may be stale because real time kept
    /// passing while paused, so it is reset from the unit's own remaining time.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            if (upgradingTimer.IsActive == true)
            {
                long timeRemaining = m_unitInfo.TimeRemainingToCompleteUpgrade;
                if (timeRemaining > 0)
                {
                    upgradingTimer.SetTime(timeRemaining);
                }
                else
                {
                    // The upgrade ended while paused. The timer is stopped and the completion
                    // refresh runs shortly after instead.
                    upgradingTimer.IsActive = false;
                    Invoke("TimeUpCallBack", 0.1f);   // If using Invoke with 0 DelayTime then sometime it does not work
                }
            }
        }
    }

    /// <summary>
    /// Assigning a unit also resets m_maxUnitSelection to its DeployMaxLimit. Set this before
    /// UnitCount, or the raised maximum from UnitCount is lost.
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

    /// <summary>
    /// Raises the selection maximum when the value is larger. For example, with DeployMaxLimit 10,
    /// setting 15 makes the plus button wrap after 15. Smaller values are not clamped, and
    /// deployCountTxt is only updated on the next OnEnable.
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

    public BasePanel ParentPanelObj
    {
        get { return m_parentPanel; }
        set { m_parentPanel = value; }
    }

    public PropertiesScreenManager PropertiesScrMgrObj
    {
        get { return m_propertiesScrMgr; }
        set { m_propertiesScrMgr = value; }
    }

    /// <summary>
    /// Rebuilds the whole popup each time it is shown, so it always reflects the current UnitInfo.
    /// </summary>
    private void OnEnable()
    {
        base.OnEnable();

        // The level part uses the rich-text size tag so it renders smaller than the name.
        nameTxt.text = string.Format("{0} <size=42>({1})</size>", m_unitInfo.Name,
           string.Format(LangaugesTextManager.Instance.GetTextById("custom_unit_level_txt"), m_unitInfo.CurrentLevel));

        // The image is loaded by the unit's ImageName. If no texture is found, the previously
        // shown sprite stays on screen.
        Texture2D texture2d = Resources.Load("images/properties/defense/popup/" + m_unitInfo.ImageName) as Texture2D;

        if (texture2d != null)
        {
            defenseImg.sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));
        }

        powerVal.SetNumber(m_unitInfo.CurrentPower);
        speedVal.text = string.Format("{0}", m_unitInfo.UnitSpeed.ToString());

        upkeepVal.SetNumber(m_unitInfo.CurrentLevelObj.Upkeep, "#CASH {0}");

        unitTypeVal.text = m_unitInfo.UnitType.ToString();

        // Advantage data is looked up by unit ID. Each list is joined with ", " (for example two
        // types become "A, B"), and an empty list leaves the text empty.
        List<eUnitType> strongVsList = UnitAdvantageList.Instance.AdvantageList[m_unitInfo.ID].StrongVsList;

        StringBuilder strongSbr = new StringBuilder();

        foreach (eUnitType unitType in strongVsList)
        {
            if (strongSbr.Length > 0)
            {
                strongSbr.Append(", ");
            }
            strongSbr.Append(unitType.ToString());
        }

        List<eUnitType> weekVsList = UnitAdvantageList.Instance.AdvantageList[m_unitInfo.ID].WeekVsList;

        StringBuilder weekSbr = new StringBuilder();

        foreach (eUnitType unitType in weekVsList)
        {
            if (weekSbr.Length > 0)
            {
                weekSbr.Append(", ");
            }
            weekSbr.Append(unitType.ToString());
        }

        strongVsVal.text = strongSbr.ToString();
        weekVsVal.text = weekSbr.ToString();

        if (popupType == eUnitPopupType.DEPLOY)
        {
            // The outer Format passes a literal "{0}" through as the first argument, so SetNumber
            // still has a placeholder to fill with the stat, followed by the blue bonus suffix.
            defenseVal.SetNumber(m_unitInfo.CurrentLevelObj.DefenseStat,
                   string.Format("{0} <color=#0064FFFF>+{1:0.0}</color>", "{0}", Utility.FormatNumber(m_unitInfo.DefenseBonus, 1)));

            healthVal.SetNumber(m_unitInfo.CurrentLevelObj.HealthStat,
                   string.Format("{0} <color=#0064FFFF>+{1:0.0}</color>", "{0}", Utility.FormatNumber(m_unitInfo.HealthBonus, 1)));

            ownedCountVal.SetNumber(m_unitInfo.OwnedQty, LangaugesTextManager.Instance.GetTextById("cust_unit_owned_txt"));

            // Cost texts are written only for Cash-priced units. Any other currency leaves
            // whatever text was there before.
            if(m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
            {
                unitCostVal.SetNumber(m_unitInfo.CurrentLevelObj.BuyCost,"#CASH {0}");

                // Total equals BuyCost times the selected count; for example 500 × 3 = 1500.
                totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount,2));
            }

            deployCountTxt.text = string.Format("{0}", m_deployUnitCount);

            // Disbanding is possible only when some units are owned. A count that fell to 0 while
            // none were owned is restored to 1.
            if (m_unitInfo.OwnedQty > 0)
            {
                disbandBtn.interactable = true;

                if (m_disbandUnitCount == 0)     // To Fix if m_disbandUnitCount was 0 if there is no Defense
                {
                    m_disbandUnitCount = 1;
                }
            }
            else
            {
                disbandBtn.interactable = false;
            }

            // Clamps the sell count to what is owned. With nothing owned it becomes 0, so the sell
            // total shows 0.
            if (m_disbandUnitCount > m_unitInfo.OwnedQty)
            {
                m_disbandUnitCount = m_unitInfo.OwnedQty;
            }

            disbandCountTxt.text = string.Format("{0}", m_disbandUnitCount);

            totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"),
                                                                "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2));

            // Upgrade-mode panels are hidden. Only the deploy panel or its lock panel remains,
            // chosen by player level.
            upgradePanel.SetActive(false);
            upgradeLockPanel.SetActive(false);
            maxedTxt.SetActive(false);
            progressPanel.SetActive(false);

            // Deploying unlocks at the unit's UnlockLevel. Below that level the lock panel shows
            // the required level instead.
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

        // Upgrade mode shows the raw defense and health stats without the bonus suffix.
        if (popupType == eUnitPopupType.UPGRADE)
        {
            defenseVal.SetNumber(m_unitInfo.CurrentLevelObj.DefenseStat);

            healthVal.SetNumber(m_unitInfo.CurrentLevelObj.HealthStat);

            if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
            {
                unitCostVal.SetNumber(m_unitInfo.CurrentLevelObj.BuyCost, "#CASH {0}");
            }

            CheckUpgradeAvailable();
        }
    }

    /// <summary>
    /// Picks exactly one upgrade-mode panel. It shows progress when an upgrade is running, the
    /// maxed text at max level, the upgrade panel when the unlocking property is high enough, and
    /// the lock panel otherwise. Called from OnEnable and after every upgrade state change through
    /// UpdateInfoOnUpgrade.
    /// </summary>
    private void CheckUpgradeAvailable()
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

            // TimeUpCallBack is registered with the timer so the popup refreshes when the
            // countdown ends.
            upgradingTimer.AddListner(TimeUpCallBack);

            // Speed Up
            speedUpCostTxt.text = string.Format("#GOLD {0}",Utility.TimeToGold(m_speedUpTime));

            speedUpDetailTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_speedup_detail_txt"),m_speedUpTime / 60);

            // If the popup is not active yet, the timer and bar are not started here. The next
            // OnEnable runs this check again.
            if (gameObject.activeInHierarchy == true)   // Start coroutine can be called only is MonoBehavior is active in Heirarchy.
            {
                upgradingTimer.SetTime(timeRemaining); 
                StartCoroutine(UpdateBuildBarAndInstantCost());
            }
        }
        else
        {
            // The cost text is filled before the max-level check, so it is written even when the
            // maxed text ends up shown.
            if (m_unitInfo.NextLevelObj.UpgradeCostType == eCurrencyType.Cash)
            {
                upgradeCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.NextLevelObj.UpgradeCost,2));
            }

            if (m_unitInfo.IsMaxLevel == true)
            {
                maxedTxt.SetActive(true);
            }
            else
            {
                FacilityPropertyInfo unlockPropertyInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList
                                                      .Find(x => x.PropertyID == m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID);

                // An unknown unlock property ID is logged, and the upgrade panel is still shown so
                // the unit can be upgraded.
                if (unlockPropertyInfo == null)
                {
                    Debug.Log(string.Format("Unlock ID {0} is not correct", m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID));
                    upgradePanel.SetActive(true);
                }
                else
                {
                    // For example, if property level 3 is required, a property at level 3 shows
                    // the upgrade panel with the next level's time, and one at level 2 shows the
                    // lock text.
                    if (unlockPropertyInfo.CurrentLevel >= m_unitInfo.CurrentLevelObj.UnlockPropertyLevel)
                    {
                        timeTxt.text = string.Format("{0}", Utility.FormatTime(m_unitInfo.NextLevelObj.UpgradeTime));
                        upgradePanel.SetActive(true);
                    }
                    else
                    {
                        upgradeLockPanel.SetActive(true);

                        unlockUpgradeTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_upgrade_requirement_txt"),
                                                                m_unitInfo.CurrentLevelObj.UnlockPropertyLevel,unlockPropertyInfo.PropertyName);
                    }
                }
            }
        }
    }

    #region ButtonCallbacks

    /// <summary>
    /// Performs the purchase without checking the balance. DeployBtnDelegate checks it first, or
    /// the resource popup calls this as its listener. Cost uses the counts current at call time.
    /// Owned count is added before UpdateUpkeep and UpdatePower so those totals include the new
    /// units.
    /// </summary>
    private void DeployDefenseUsingCash()
    {
        // Cash
        long cost = m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount;

        MyProfile.Instance.CurrencyBalance.SubtrackCash(cost);
        TopPanelManager.Instance.UpdateCashPanel();
        m_unitInfo.AddOwned(m_deployUnitCount);

        MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
        TopPanelManager.Instance.UpdatePower();

        ownedCountVal.SetNewNumber(m_unitInfo.OwnedQty);

        // The first deploy from zero owned: the disband controls were disabled, so the count is
        // reset to 1 and the button is enabled again.
        if (disbandBtn.interactable == false)
        {
            m_disbandUnitCount = 1;
            disbandCountTxt.text = string.Format("{0}", m_disbandUnitCount);

            totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"),
                                                                "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2));

            disbandBtn.interactable = true;
        }

        if (m_parentPanel != null)
        {
            m_parentPanel.UpdatePanel();
        }

        if (m_propertiesScrMgr != null)
        {
            m_propertiesScrMgr.UpdateInfo();
            m_propertiesScrMgr.UpdateListing();
        }
    }

    /// <summary>
    /// Runs its checks in a fixed order: the headquarters unit cap, then upkeep against hourly
    /// income, then cash. Any failing check shows another popup and closes this one without buying.
    /// </summary>
    public void DeployBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        long totalDefense = MyProfile.Instance.UnitMgrObj.GetTotalUnits(eUnitCommandType.Defense);

        // Cap example: 48 defenses owned, 3 selected and a cap of 50 gives 51 > 50, so the limit
        // popup opens.
        if (totalDefense + m_deployUnitCount > MyProfile.Instance.PropertiesMgrObj.Headquarter.CurrentLevelInfo.InfluecingValueEx)
        {
            limitPopup.titleTxt.text = LangaugesTextManager.Instance.GetTextById("defenses_txt");
            limitPopup.infoTxt1.text = LangaugesTextManager.Instance.GetTextById("limit_reached_txt");
            limitPopup.infoTxt2.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_defenses_limit_txt"),
													 "#POPULATION", totalDefense, MyProfile.Instance.PropertiesMgrObj.Headquarter.CurrentLevelInfo.InfluecingValueEx);

            limitPopup.infoTxt3.text = LangaugesTextManager.Instance.GetTextById("defenses_limit_info_txt");
            limitPopup.LimitType = eLimitType.Defense;
            BaseUI.m_menuManager.ShowPopupInQueue(limitPopup);
            base.CloseDelegate();
            return;
        }

        // Projected upkeep after the purchase. For example, 900 current upkeep plus 50 × 3 = 1050,
        // which exceeds an income of 1000 and triggers the low cash flow warning.
        long totalUpkeep = MyProfile.Instance.UnitMgrObj.TotalUpkeep + (m_unitInfo.CurrentLevelObj.Upkeep * m_deployUnitCount);

        if (totalUpkeep > MyProfile.Instance.StatsObj.TotalIncomePerHour)
        {
            ConfirmPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("low_cash_flow_title"),
                LangaugesTextManager.Instance.GetTextById("low_cash_flow_txt"),
                string.Empty,
                ConfirmPopup.eConfirmPopupType.GOTO,
                (result) =>
                {
                    // GOTO opens the properties screen, remembers the current screen for the back
                    // button, and switches on the income detail toggle.
                    if (result == ConfirmPopup.eConfirmPopupCallback.GOTO)
                    {
                        BaseUI.m_menuManager.propertiesScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
                        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.propertiesScr);
                        // Open income detail panel as well
                        BaseUI.m_menuManager.propertiesScr.incomeToggleBtn.isOn = true;
                    }
                });
            base.CloseDelegate();
            return;
        }

        // Only Cash-priced units can be deployed here. Any other cost type falls through with no
        // action.
        if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
        {
            long cash = m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount;

            if (MyProfile.Instance.CurrencyBalance.BalanceCash >= cash)
            {
                DeployDefenseUsingCash();

                // The analytics event is logged only on this direct path. The resource popup's
                // listener calls DeployDefenseUsingCash, which logs nothing.
                List<Parameter> parameters = new List<Parameter>();
                parameters.Add(new Parameter("DefenseID", m_unitInfo.ID));
                parameters.Add(new Parameter("DefenseLevel", m_unitInfo.CurrentLevel));
                parameters.Add(new Parameter("DefensesBought", m_deployUnitCount));
                parameters.Add(new Parameter("CashSpent", cash));
                CustomAnalyticsEvent.LogEvent("DefenseDeploy", parameters);
            }
            else
            {
                // Shortfall passed to the resource popup; for example, a cost of 1500 with a
                // balance of 1200 gives 300.
                long diffCash = cash - MyProfile.Instance.CurrencyBalance.BalanceCash;

                NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Cash;
                NotEnoughResourcePopup.Instance.Quantity = diffCash;
                // DeployDefenseUsingCash is registered as the resource popup's listener. It reads
                // m_deployUnitCount only when it actually runs.
                NotEnoughResourcePopup.Instance.AddListner(DeployDefenseUsingCash);
                BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
                base.CloseDelegate();
                return;
            }
        }
    }

    /// <summary>
    /// Decrements with wraparound: at 1 the count jumps to m_maxUnitSelection (for example 1
    /// becomes 10 when the maximum is 10). The total cost is recomputed afterwards.
    /// </summary>
    public void DeployMinusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        m_deployUnitCount--;
        if (m_deployUnitCount < 1)
        {
            m_deployUnitCount = m_maxUnitSelection;
        }

        deployCountTxt.text = string.Format("{0}", m_deployUnitCount);

        if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
        {
            totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount,2));
        }
    }

    /// <summary>
    /// Increments with wraparound: past m_maxUnitSelection the count returns to 1 (for example 10
    /// becomes 1 when the maximum is 10).
    /// </summary>
    public void DeployPlusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        m_deployUnitCount++;
        if (m_deployUnitCount > m_maxUnitSelection)
        {
            m_deployUnitCount = 1;
        }

        deployCountTxt.text = string.Format("{0}", m_deployUnitCount);

        if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
        {
            totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount,2));
        }
    }

    /// <summary>
    /// Decrements with wraparound to OwnedQty. With nothing owned, 0 goes to -1 and then back to 0,
    /// so the count stays 0.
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

        if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
        {
            totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"),
                                                    "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2));
        }
    }

    /// <summary>
    /// Increments with wraparound. Past OwnedQty the count returns to 1, or to 0 when nothing is
    /// owned.
    /// </summary>
    public void DisbandPlusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        m_disbandUnitCount++;
        if (m_disbandUnitCount > m_unitInfo.OwnedQty)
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

        if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
        {
            totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"),
                                                                "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2));
        }
    }

    /// <summary>
    /// Sells only when units are owned and the unit is Cash-priced. The sold count is captured
    /// first because the counter may be clamped below before the analytics event is logged.
    /// </summary>
    public void DisbandBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        if (m_unitInfo.OwnedQty > 0 && m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
        {
            // Cash
            long cost = m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount;
            int soldCount = m_disbandUnitCount;

            MyProfile.Instance.CurrencyBalance.AddCash(cost);
            TopPanelManager.Instance.UpdateCashPanel();
            m_unitInfo.SubtrackOwned(m_disbandUnitCount);

            MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
            TopPanelManager.Instance.UpdatePower();

            ownedCountVal.SetNewNumber(m_unitInfo.OwnedQty);

            // Keeps the counter within the new owned count. For example, owning 5 and selling 3
            // leaves 2, so the count drops from 3 to 2.
            if (m_unitInfo.OwnedQty < m_disbandUnitCount)
            {
                m_disbandUnitCount = m_unitInfo.OwnedQty;
                disbandCountTxt.text = string.Format("{0}", m_disbandUnitCount);
                totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"),
                                                                "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2));
            }

            // Disabled at zero owned. The next deploy turns it back on.
            if (m_unitInfo.OwnedQty <= 0)
            {
                disbandBtn.interactable = false;
            }

            if (m_parentPanel != null)
            {
                m_parentPanel.UpdatePanel();
            }

            if (m_propertiesScrMgr != null)
            {
                m_propertiesScrMgr.UpdateInfo();
                m_propertiesScrMgr.UpdateListing();
            }


            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("DefenseID", m_unitInfo.ID));
            parameters.Add(new Parameter("DefenseLevel", m_unitInfo.CurrentLevel));
            parameters.Add(new Parameter("DefensesSold", soldCount));
            parameters.Add(new Parameter("CashEarned", cost));
            CustomAnalyticsEvent.LogEvent("DefenseDisband", parameters);
        }
    }

    /// <summary>
    /// Refreshes the name and changed stats through SetNewNumber, then re-chooses the upgrade
    /// panels. Unlike OnEnable, the name here has no size tag.
    /// </summary>
    private void UpdateInfoOnUpgrade()
    {
        nameTxt.text = string.Format("{0} ({1})", m_unitInfo.Name,
                        string.Format(LangaugesTextManager.Instance.GetTextById("custom_unit_level_txt"), m_unitInfo.CurrentLevel));

        powerVal.SetNewNumber(m_unitInfo.CurrentPower);

        defenseVal.SetNewNumber(m_unitInfo.CurrentLevelObj.DefenseStat);

        healthVal.SetNewNumber(m_unitInfo.CurrentLevelObj.HealthStat);

        upkeepVal.SetNewNumber(m_unitInfo.CurrentLevelObj.Upkeep);

        unitCostVal.SetNewNumber(m_unitInfo.CurrentLevelObj.BuyCost);

        CheckUpgradeAvailable();
    }

    /// <summary>
    /// Charges the next level's cost and starts the upgrade, then refreshes this popup and the
    /// screens behind it. It is also the listener for the cash resource popup, so this path logs
    /// analytics either way. The logged level is CurrentLevel + 1.
    /// </summary>
    private void UpgradeUsingCash()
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

        if(m_propertiesScrMgr != null)
        {
            m_propertiesScrMgr.UpdateInfo();
            m_propertiesScrMgr.UpdateListing();
        }

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("DefenseID", m_unitInfo.ID));
        parameters.Add(new Parameter("DefenseLevel", m_unitInfo.CurrentLevel + 1));
        parameters.Add(new Parameter("CashSpent", m_unitInfo.NextLevelObj.UpgradeCost));
        CustomAnalyticsEvent.LogEvent("DefenseUpgrade", parameters);
    }

    /// <summary>
    /// Only one defense can upgrade at a time. If any is already upgrading, the instant-complete
    /// popup opens for it. Otherwise the upkeep and cash checks run in that order.
    /// </summary>
    public void UpgradeBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        UnitInfo upgradingUnitInfo = MyProfile.Instance.UnitMgrObj.AnyDefenseUpgrading;

        if (upgradingUnitInfo != null)
        {
            instantUpgradePopup.InstantUpgradeType = InstantCompleteUpgradePopup.eInstantUpgradeType.Defense;
            instantUpgradePopup.UpgradingUnitInfo = upgradingUnitInfo;
            instantUpgradePopup.UnitInfoToUpgrade = m_unitInfo;
            instantUpgradePopup.PropertiesScrMgrObj = m_propertiesScrMgr;
            instantUpgradePopup.infoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_upgrade_in_progress_info_txt")
                                                                                , upgradingUnitInfo.Name);
            BaseUI.m_menuManager.ShowPopupInQueue(instantUpgradePopup);
            base.CloseDelegate();
            return;
        }

        // Projected upkeep after the upgrade adds the per-unit increase for every owned unit. For
        // example, next 60 minus current 50 across 4 owned units adds 40.
        long totalUpkeep = MyProfile.Instance.UnitMgrObj.TotalUpkeep + ((m_unitInfo.NextLevelObj.Upkeep - m_unitInfo.CurrentLevelObj.Upkeep) * m_unitInfo.OwnedQty);

        if (totalUpkeep > MyProfile.Instance.StatsObj.TotalIncomePerHour)
        {
            ConfirmPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("low_cash_flow_title"),
                LangaugesTextManager.Instance.GetTextById("low_cash_flow_txt"),
                string.Empty,
                ConfirmPopup.eConfirmPopupType.GOTO,
                (result) =>
                {
                    if (result == ConfirmPopup.eConfirmPopupCallback.GOTO)
                    {
                        BaseUI.m_menuManager.propertiesScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
                        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.propertiesScr);
                        // Open income detail panel as well
                        BaseUI.m_menuManager.propertiesScr.incomeToggleBtn.isOn = true;
                    }
                });
            base.CloseDelegate();
            return;
        }

        // Only Cash upgrade costs are handled. A shortfall is computed the same way as for
        // deploying and passed to the resource popup with UpgradeUsingCash as its listener.
        if (m_unitInfo.NextLevelObj.UpgradeCostType == eCurrencyType.Cash)
        {
            if (MyProfile.Instance.CurrencyBalance.BalanceCash >= m_unitInfo.NextLevelObj.UpgradeCost)
            {
                UpgradeUsingCash();
            }
            else
            {
                long diffCash = m_unitInfo.NextLevelObj.UpgradeCost - MyProfile.Instance.CurrencyBalance.BalanceCash;

                NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Cash;
                NotEnoughResourcePopup.Instance.Quantity = diffCash;
                NotEnoughResourcePopup.Instance.AddListner(UpgradeUsingCash);
                BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
                base.CloseDelegate();
                return;
            }
        }
    }

    /// <summary>
    /// In DEPLOY mode this opens the mission screen. In UPGRADE mode it opens the facility popup of
    /// the property that unlocks the next level, or only logs when that property ID is not found.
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
            FacilityPropertyInfo unlockPropertyInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList
                                                      .Find(x => x.PropertyID == m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID);

            if (unlockPropertyInfo != null)
            {
                BaseUI.m_menuManager.facilityPopup.FacilityPropertyInfoObj = unlockPropertyInfo;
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
    /// Buys a skip of exactly m_speedUpTime for a fixed gold price. The coroutine disables this
    /// button once less than that much time remains. On too little gold, the resource popup opens
    /// with no listener, so nothing is bought afterwards.
    /// </summary>
    public void SpeedUpBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        int cost = Utility.TimeToGold(m_speedUpTime);

        if (MyProfile.Instance.CurrencyBalance.BalanceGold >= cost)
        {
            MyProfile.Instance.CurrencyBalance.SubtrackGold(cost);
            TopPanelManager.Instance.UpdateGoldPanel();

            m_unitInfo.SkipTime(m_speedUpTime);

            MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
            TopPanelManager.Instance.UpdatePower();
            UpdateInfoOnUpgrade();

            if (m_propertiesScrMgr != null)
            {
                m_propertiesScrMgr.UpdateInfo();
                m_propertiesScrMgr.UpdateListing();
            }

            if(m_parentPanel != null)
            {
                m_parentPanel.UpdatePanel();
            }

            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("DefenseID", m_unitInfo.ID));
            parameters.Add(new Parameter("DefenseLevel", m_unitInfo.CurrentLevel));
            parameters.Add(new Parameter("GoldSpent", cost));
            CustomAnalyticsEvent.LogEvent("DefenseUpgradeSpeedUp", parameters);
        }
        else
        {
            long diff = cost - MyProfile.Instance.CurrencyBalance.BalanceGold;

            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
            NotEnoughResourcePopup.Instance.Quantity = diff;
            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
            base.CloseDelegate();
        }
    }

    /// <summary>
    /// Finishes the upgrade by skipping all remaining time. The price is derived from the time
    /// remaining when the button is pressed, which can be 0.
    /// </summary>
    public void InstantBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        long timeRemaining = m_unitInfo.TimeRemainingToCompleteUpgrade;
        int cost = Utility.TimeToGold(timeRemaining);

        if (MyProfile.Instance.CurrencyBalance.BalanceGold >= cost)
        {
            MyProfile.Instance.CurrencyBalance.SubtrackGold(cost);
            TopPanelManager.Instance.UpdateGoldPanel();

            m_unitInfo.SkipTime(timeRemaining);

            MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
            TopPanelManager.Instance.UpdatePower();
            UpdateInfoOnUpgrade();

            if (m_propertiesScrMgr != null)
            {
                m_propertiesScrMgr.UpdateInfo();
                m_propertiesScrMgr.UpdateListing();
            }

            if (m_parentPanel != null)
            {
                m_parentPanel.UpdatePanel();
            }

            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("DefenseID", m_unitInfo.ID));
            parameters.Add(new Parameter("DefenseLevel", m_unitInfo.CurrentLevel));
            parameters.Add(new Parameter("GoldSpent", cost));
            CustomAnalyticsEvent.LogEvent("DefenseUpgradeInstant", parameters);
        }
        else
        {
            long diff = cost - MyProfile.Instance.CurrencyBalance.BalanceGold;

            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
            NotEnoughResourcePopup.Instance.Quantity = diff;
            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
            base.CloseDelegate();
        }
    }

    #endregion // ButtonCallbacks

    /// <summary>
    /// Refreshes everything after an upgrade completes. It is called by the timer and, by method
    /// name, through Invoke in OnApplicationPause, so renaming it breaks that Invoke.
    /// </summary>
    public void TimeUpCallBack()
    {
        MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
        TopPanelManager.Instance.UpdatePower();
        UpdateInfoOnUpgrade();

        if (m_propertiesScrMgr != null)
        {
            m_propertiesScrMgr.UpdateInfo();
            m_propertiesScrMgr.UpdateListing();
        }

        if (m_parentPanel != null)
        {
            m_parentPanel.UpdatePanel();
        }
    }

    /// <summary>
    /// Each pass reads the remaining time and updates the bar, the speed-up button and the instant
    /// price, then waits one second. For example, an UpgradeTime of 600 with 150 remaining sets the
    /// bar to 450 of 600.
    /// </summary>
    private IEnumerator UpdateBuildBarAndInstantCost()
    {
        long timeRemaining = m_unitInfo.TimeRemainingToCompleteUpgrade;
        upgradingBar.maxValue = m_unitInfo.NextLevelObj.UpgradeTime;
        upgradingBar.value = m_unitInfo.NextLevelObj.UpgradeTime - timeRemaining;

        if (timeRemaining < m_speedUpTime)
        {
            speedUpBtn.interactable = false;
        }
        else
        {
            speedUpBtn.interactable = true;
        }

        int instantCost = Utility.TimeToGold(timeRemaining);

        // A zero price shows the free text instead of a gold amount.
        if (instantCost > 0)
        {
            instantCostTxt.text = string.Format("#GOLD {0}", instantCost);
        }
        else
        {
            instantCostTxt.text = LangaugesTextManager.Instance.GetTextById("free_txt");
        }

        yield return new WaitForSeconds(1);

        // Restarts only if time remained at the start of this pass, so one final pass runs after
        // the upgrade ends and shows its state. Unity stops the coroutine if the object is
        // deactivated.
        if (timeRemaining > 0)
        {
            StartCoroutine(UpdateBuildBarAndInstantCost());
        }
    }

    /// <summary>
    /// The close-button handler plays the close sound. Internal closes call base.CloseDelegate
    /// directly and make no sound.
    /// </summary>
    public void CloseDelegate()
    {
        base.CloseDelegate();

        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
}
