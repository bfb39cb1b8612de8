/*
 * A popup for one unit that shows its stats and either buys and sells copies of it or starts and
 * speeds up its next level, depending on popupType. The caller assigns UnitInfoObj, and may assign
 * ParentPanelObj, UnitsScrMgrObj, UnitCount and a callback through AddListner, before the popup is
 * enabled, because OnEnable reads the unit at once. OnEnable fills the shared labels and then
 * either sets up the deploy and disband steppers or calls CheckUpgradeAvailable, which picks one
 * upgrade panel. The buy and upgrade handlers check population space, then upkeep against hourly
 * income, then the balance; a failed check opens another popup and closes this one. After any
 * change they refresh the top panel, parent panel and unit listing, and some paths close the popup
 * and then run the stored callback once.
 */
using Firebase.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UnitDeployPopup : BasePopup
{
    /// <summary>
    /// Picks which half of OnEnable runs and what the goto button opens: DEPLOY shows buying and
    /// selling, UPGRADE shows the level-up panels.
    /// </summary>
    public enum eUnitPopupType
    {
        DEPLOY,
        UPGRADE
    }
    /// <summary>
    /// Read in OnEnable and GotoBtnDelegate, so it must be set before the popup is shown.
    /// </summary>
    public eUnitPopupType popupType;
    public GameObject deployPanel;
    public GameObject deployLockPanel;
    public GameObject upgradePanel;
    public GameObject upgradeLockPanel;
    public GameObject maxedTxt;
    public GameObject progressPanel;
    public Image unitImg;
    public Text nameTxt;
    public NumberChangeNotification ownedCountVal;
    public NumberChangeNotification powerVal;
    public NumberChangeNotification attackVal;
    public NumberChangeNotification defenseVal;
    public NumberChangeNotification healthVal;
    public NumberChangeNotification lootCapacityVal;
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
    public Text unlockDeployTxt;
    public Text unlockUpgradeTxt;
    public Button disbandBtn;
    /// <summary>
    /// Pre-wired popup that DeployBtnDelegate fills with capacity text and queues when the barrack
    /// population cap would be exceeded.
    /// </summary>
    public LimitReachedPopup limitPopup;
    /// <summary>
    /// Pre-wired popup that UpgradeBtnDelegate fills and queues when another unit is already
    /// upgrading.
    /// </summary>
    public InstantCompleteUpgradePopup instantUpgradePopup;
    [SerializeField] private ToolTips toolTipsObj;

    /// <summary>
    /// The unit being shown; every handler and OnEnable dereference it with no null check, so
    /// UnitInfoObj must be assigned first.
    /// </summary>
    private UnitInfo m_unitInfo;
    private BasePanel m_parentPanel;
    private UnitsScreenManager m_unitsScrMgr;
    /// <summary>
    /// Sell stepper value; OnEnable and DisbandBtnDelegate keep it no higher than OwnedQty, and it
    /// can be 0 only when nothing is owned.
    /// </summary>
    private int m_disbandUnitCount;
    /// <summary>
    /// Buy stepper value; the plus and minus handlers wrap it within 1 to m_maxUnitSelection.
    /// </summary>
    private int m_deployUnitCount;
    /// <summary>
    /// Upper end of the buy stepper, reset to DeployMaxLimit by the UnitInfoObj setter and raised
    /// by the UnitCount setter.
    /// </summary>
    private int m_maxUnitSelection;
    /// <summary>
    /// One-shot action; each invoking path copies it to a local and nulls the field before calling,
    /// so one registration runs at most once.
    /// </summary>
    private Action m_deployCallback;
    /// <summary>
    /// Fixed number of seconds skipped by the speed-up button, read from config once in Awake; it
    /// sets the gold price through TimeToGold and is divided by 60 for the detail text.
    /// </summary>
    private long m_speedUpTime;

    /// <summary>
    /// Both steppers start at 1. OnEnable does not reset the buy count, so a count chosen earlier
    /// stays on the next opening.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        m_speedUpTime = GameConfigDataManager.Instance.ConfigDataList ["speed_up_time"];
        m_disbandUnitCount = 1;
        m_deployUnitCount = 1;
    }

    private void Start()
    {
        base.Start();
    }

    private void Update()
    {
        base.Update();
    }

    /// <summary>
    /// On resume the countdown may have drifted while the app was paused, so it is resynced from
    /// the unit's remaining time. If the upgrade finished in the meantime the timer is stopped and
    /// TimeUpCallBack runs 0.1 s later. Invoke looks the method up by its string name, so renaming
    /// TimeUpCallBack would silently stop this.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause && upgradingTimer.IsActive) {
            long time = m_unitInfo.TimeRemainingToCompleteUpgrade;

            if (time > 0) {
                upgradingTimer.SetTime (time);
            } else {
                upgradingTimer.IsActive = false;
                Invoke ("TimeUpCallBack", 0.1f);
            }
        }
    }

    /// <summary>
    /// Rebuilds every label each time the popup is shown, so values changed elsewhere since the
    /// last opening are picked up.
    /// </summary>
    private void OnEnable()
    {
        base.OnEnable();
        // The level text is placed inside a smaller rich-text size tag after the unit name.
        nameTxt.text = string.Format("{0} <size=42>({1})</size>", m_unitInfo.Name, string.Format(LangaugesTextManager.Instance.GetTextById("custom_unit_level_txt"), m_unitInfo.CurrentLevel));
        // The texture path is built from the unit's ImageName under Resources; if nothing loads,
        // the sprite from the previous unit stays on screen.
        Texture2D unitTexture=Resources.Load("images/units/popup/"+m_unitInfo.ImageName) as Texture2D;
        if(unitTexture!=null)
            unitImg.sprite = Sprite.Create(unitTexture, new Rect(0, 0,unitTexture.width, unitTexture.height), new Vector2(0.5f, 0.5f));
        powerVal.SetNumber(m_unitInfo.CurrentPower);
        lootCapacityVal.SetNumber(m_unitInfo.CurrentLevelObj.LootCapacity);
        unitSizeVal.text = string.Format("#POPULATION {0}", m_unitInfo.UnitSize);
        unitSpeedVal.text = string.Format("{0}", m_unitInfo.UnitSpeed.ToString());
        upkeepVal.SetNumber(m_unitInfo.CurrentLevelObj.Upkeep,"#CASH {0}");
        unitTypeVal.text = m_unitInfo.UnitType.ToString();
        // Each advantage list is joined with ", " only between entries, so [A, B] becomes "A, B"
        // and an empty list gives an empty label.
        List<eUnitType> strongVsList = UnitAdvantageList.Instance.AdvantageList[m_unitInfo.ID].StrongVsList;
        StringBuilder strongVsBuilder = new StringBuilder();
        foreach (eUnitType entry in strongVsList)
        {
            if (strongVsBuilder.Length > 0)
            {
                strongVsBuilder.Append(", ");
            }
            strongVsBuilder.Append(entry.ToString());
        }
        List<eUnitType> weakVsList = UnitAdvantageList.Instance.AdvantageList[m_unitInfo.ID].WeekVsList;
        StringBuilder weakVsBuilder = new StringBuilder();
        foreach (eUnitType entry in weakVsList)
        {
            if (weakVsBuilder.Length > 0)
            {
                weakVsBuilder.Append(", ");
            }
            weakVsBuilder.Append(entry.ToString());
        }
        strongVsVal.text = strongVsBuilder.ToString();
        weekVsVal.text = weakVsBuilder.ToString();
        // Deploy mode: stats carry their bonus, and the buy and sell steppers and their totals are
        // filled.
        if (popupType == eUnitPopupType.DEPLOY)
        {
            // The outer Format keeps a literal "{0}" for SetNumber to fill with the base stat and
            // adds the bonus after it in blue.
            attackVal.SetNumber(m_unitInfo.CurrentLevelObj.AttackStat, string.Format("{0} <color=#0064FFFF>+{1:0.0}</color>", "{0}", Utility.FormatNumber(m_unitInfo.AttackBonus, 1)));
            defenseVal.SetNumber(m_unitInfo.CurrentLevelObj.DefenseStat, string.Format("{0} <color=#0064FFFF>+{1:0.0}</color>", "{0}", Utility.FormatNumber(m_unitInfo.DefenseBonus, 1)));
            healthVal.SetNumber(m_unitInfo.CurrentLevelObj.HealthStat, string.Format("{0} <color=#0064FFFF>+{1:0.0}</color>", "{0}", Utility.FormatNumber(m_unitInfo.HealthBonus, 1)));
            ownedCountVal.SetNumber(m_unitInfo.OwnedQty, LangaugesTextManager.Instance.GetTextById("cust_unit_owned_txt"));
            // Population check: current total size plus count × unit size against the barrack
            // capacity. Example: total 40, count 3, size 5 gives 55; with capacity 50 the figure
            // turns red, and with capacity 60 it stays grey. The stepper handlers repeat the same
            // test.
            if (MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize() + m_deployUnitCount * m_unitInfo.UnitSize <= MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue) {
                totalUnitSizeVal.text = string.Format ("#POPULATION <color=#C9C4BBFF>{0}</color>", (m_deployUnitCount * m_unitInfo.UnitSize));
            } else {
                totalUnitSizeVal.text = string.Format ("#POPULATION <color=red>{0}</color>", (m_deployUnitCount * m_unitInfo.UnitSize));
            }
            // Cost labels are only written for cash-priced units; for other currency types they
            // keep whatever text they had.
            if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
            {
                unitCostVal.SetNumber(m_unitInfo.CurrentLevelObj.BuyCost,"#CASH {0}");
                totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount,2));
            }
            deployCountTxt.text = string.Format("{0}", m_deployUnitCount);
            // Selling is enabled only when units are owned, and a sell count left at 0 from an
            // empty state is raised to 1.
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
            // Clamps the sell count to the owned quantity; with nothing owned it becomes 0, so the
            // sell total shows 0.
            if (m_disbandUnitCount > m_unitInfo.OwnedQty)
            {
                m_disbandUnitCount = m_unitInfo.OwnedQty;
               
            }
            disbandCountTxt.text = string.Format("{0}", m_disbandUnitCount);
            totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2));
            // Deploy mode hides all four upgrade-side panels.
            upgradePanel.SetActive(false);
            upgradeLockPanel.SetActive(false);
            maxedTxt.SetActive(false);
            progressPanel.SetActive(false);
            // Below the unit's unlock level the deploy controls are swapped for a lock panel
            // showing the level needed.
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

            // During the tutorial the tooltips are delayed 0.2 s and called by string name.
            if (!FTUEConfigManager.Instance.IsFTUECompleted) {
                Invoke ("ShowToolTipsInFTUE", 0.2f);
            }
        }
        // Upgrade mode shows the plain stats without bonuses, and CheckUpgradeAvailable picks the
        // panel.
        if (popupType == eUnitPopupType.UPGRADE)
        {
            attackVal.SetNumber(m_unitInfo.CurrentLevelObj.AttackStat);
            defenseVal.SetNumber(m_unitInfo.CurrentLevelObj.DefenseStat);
            healthVal.SetNumber(m_unitInfo.CurrentLevelObj.HealthStat);
            if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
            {
                unitCostVal.SetNumber(m_unitInfo.CurrentLevelObj.BuyCost,"#CASH {0}");
            }
            CheckUpgradeAvailable();
        }
    }

    /// <summary>
    /// Shows at most one introduction per call. The unit-size tip, together with the population tip
    /// in the top bar, comes first. The upkeep tip comes on a later opening. Each server pref key
    /// records that its tip was shown.
    /// </summary>
    void ShowToolTipsInFTUE()
    {
        if (!ServerPlayerPref.HasKey ("UnitSizeIntroduce")) {
            TopTipsManager.Show (eToolTipsAlignment.TopLeft, TopPanelManager.Instance.populationTooltipAnchor.position, LangaugesTextManager.Instance.GetTextById ("population_tt_info_txt"));
            toolTipsObj.Show (eToolTipsAlignment.BottomLeft, unitSizeVal.transform.position, LangaugesTextManager.Instance.GetTextById ("unit_size_tt_txt"));
            ServerPlayerPref.SetInt ("UnitSizeIntroduce", 1);
        } else if (!ServerPlayerPref.HasKey ("UpkeepIntroduce")) {
            toolTipsObj.Show (eToolTipsAlignment.BottomRight, upkeepVal.transform.position, LangaugesTextManager.Instance.GetTextById ("upkeep_tt_txt"));
            ServerPlayerPref.SetInt ("UpkeepIntroduce", 1);
        }
    }

    /// <summary>
    /// Hides all six panels first, so at most one stays visible. The checks run in order: upgrade
    /// running, max level, unknown gating property, property level high enough, otherwise locked.
    /// </summary>
    private void CheckUpgradeAvailable()
    {
        deployPanel.SetActive(false);
        deployLockPanel.SetActive(false);
        maxedTxt.SetActive(false);
        progressPanel.SetActive(false);
        upgradePanel.SetActive(false);
        upgradeLockPanel.SetActive(false);
        long time = m_unitInfo.TimeRemainingToCompleteUpgrade;
        // Upgrade running: the timer is told to call TimeUpCallBack when it ends, and the speed-up
        // price is shown.
        if (time > 0)
        {
            progressPanel.SetActive(true);
            upgradingTimer.AddListner(TimeUpCallBack);
            speedUpCostTxt.text = string.Format("#GOLD {0}", Utility.TimeToGold(m_speedUpTime));
            speedUpDetailTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_speedup_detail_txt"), (m_speedUpTime/60));
            // The countdown and the per-second coroutine start only when the object is active,
            // because Unity cannot start a coroutine on an inactive object. OnEnable calls this
            // again when the popup is shown.
            if (gameObject.activeInHierarchy)
            {
                upgradingTimer.SetTime(time);
                StartCoroutine(UpdateBuildBarAndInstantCost());
            }
        }
        else
        {
            if(m_unitInfo.NextLevelObj.UpgradeCostType==eCurrencyType.Cash)
            {
                upgradeCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.NextLevelObj.UpgradeCost, 2));
            }
            // At max level only the maxed label is shown, and the method returns before any
            // property lookup.
            if (m_unitInfo.IsMaxLevel)
            {
                maxedTxt.SetActive(true);
                return;
            }
            // Finds the property whose level gates the next unit level.
            FacilityPropertyInfo propertyInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID);
            // When no property matches the unlock ID, the ID is logged and the upgrade panel is
            // shown anyway, without setting timeTxt.
            if (propertyInfo == null)
            {
                Debug.Log(string.Format("Unlock ID {0} is not correct", m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID));
                upgradePanel.SetActive(true);
                upgradeLockPanel.SetActive(false);
                return;
            }
            // Example: required level 3 with the property at 3 shows the upgrade panel and its
            // duration; with the property at 2 the lock panel names level 3 and the property.
            if (propertyInfo.CurrentLevel >= m_unitInfo.CurrentLevelObj.UnlockPropertyLevel)
            {
                timeTxt.text = string.Format("{0}", Utility.FormatTime(m_unitInfo.NextLevelObj.UpgradeTime));
                upgradePanel.SetActive(true);
            }
            else
            {
                upgradeLockPanel.SetActive(true);
                unlockUpgradeTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_upgrade_requirement_txt"),
                    m_unitInfo.CurrentLevelObj.UnlockPropertyLevel, propertyInfo.PropertyName);
            }
        }
    }

    /// <summary>
    /// Assigning also resets m_maxUnitSelection to the unit's DeployMaxLimit, so it must come
    /// before UnitCount.
    /// </summary>
    public UnitInfo UnitInfoObj
    {
        get
        {
            return m_unitInfo;
        }
        set
        {
            m_unitInfo = value;
            m_maxUnitSelection = m_unitInfo.DeployMaxLimit;
        }
    }

    /// <summary>
    /// Optional; each use is null-checked, and it is refreshed after a buy, sell, upgrade or
    /// completion.
    /// </summary>
    public BasePanel ParentPanelObj
    {
        get
        {
            return m_parentPanel;
        }
        set
        {
            m_parentPanel = value;
        }
    }

    /// <summary>
    /// Optional screen manager whose listing is refreshed after upgrades; it is also passed on to
    /// instantUpgradePopup.
    /// </summary>
    public UnitsScreenManager UnitsScrMgrObj
    {
        get
        {
            return m_unitsScrMgr;
        }
        set
        {
            m_unitsScrMgr = value;
        }
    }

    /// <summary>
    /// Preselects the buy count and raises the stepper maximum if the value is above it. Example:
    /// DeployMaxLimit 10 and UnitCount = 15 make the stepper cycle 1–15. Setting UnitInfoObj later
    /// resets the maximum but keeps the count.
    /// </summary>
    public int UnitCount
    {
        get
        {
            return m_deployUnitCount;
        }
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
    /// Charges BuyCost × count and adds that many owned units without checking the balance itself.
    /// DeployBtnDelegate checks first, or the method is handed to NotEnoughResourcePopup as a
    /// callback and then uses whatever count is set when it runs.
    /// </summary>
    private void DeployUnitUsingCash()
    {
        long cost = m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount;
        MyProfile.Instance.CurrencyBalance.SubtrackCash(cost);
        TopPanelManager.Instance.UpdateCashPanel();
        m_unitInfo.AddOwned(m_deployUnitCount);
        // Upkeep is recalculated after ownership changes, then power and population are redrawn
        // from the new totals.
        MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
        TopPanelManager.Instance.UpdatePower();
        TopPanelManager.Instance.UpdatePopulation();
        ownedCountVal.SetNewNumber(m_unitInfo.OwnedQty);
        
        // When the sell button was disabled because nothing was owned, buying re-enables it and
        // resets the sell stepper to 1 with its total.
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
        // Honor progress rises by the number bought; a notification and the bottom indicator are
        // raised only when IncreaseHonorValue returns true.
        if (MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.powerful].IncreaseHonorValue(m_deployUnitCount, true))
        {
            NotificationSystem.Instance.AddNotification(MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.powerful]);
            BaseUI.m_menuManager.bottomPanelMgr.UpdateNotificationsIndicator();
        }
        
        // The analytics event records the unit, level, count bought and the cash computed above.
        List<Parameter> parameters = new List<Parameter> ();
        parameters.Add (new Parameter ("UnitID", m_unitInfo.ID));
        parameters.Add (new Parameter ("UnitLevel", m_unitInfo.CurrentLevel));
        parameters.Add (new Parameter ("UnitsBought", m_deployUnitCount));
        parameters.Add (new Parameter ("CashSpent", cost));
        CustomAnalyticsEvent.LogEvent ("UnitDeploy", parameters);
    }

    /// <summary>
    /// Stores a single callback, replacing any earlier one; it is cleared on close and after
    /// running.
    /// </summary>
    public void AddListner(Action deployCallback)
    {
        m_deployCallback = deployCallback;
    }

    /// <summary>
    /// Three checks run in order before buying: population cap, upkeep against hourly income, then
    /// cash. Each failure queues another popup and closes this one without buying.
    /// </summary>
    public void DeployBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        long totalUnitsSize = MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize();
        // Example: total size 48, buying 2 of size 2 gives 52; with a barrack capacity of 50 the
        // limit popup opens.
        if (totalUnitsSize + m_deployUnitCount * m_unitInfo.UnitSize > MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue)
        {
            limitPopup.titleTxt.text = LangaugesTextManager.Instance.GetTextById("more_units_title");
            limitPopup.infoTxt1.text = LangaugesTextManager.Instance.GetTextById("limit_reached_txt");
            limitPopup.infoTxt2.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_units_limit_txt"),
                "#POPULATION", totalUnitsSize, MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue);
            limitPopup.infoTxt3.text = LangaugesTextManager.Instance.GetTextById("units_limit_info_txt"); ;
            limitPopup.LimitType = eLimitType.Unit;
            BaseUI.m_menuManager.ShowPopupInQueue(limitPopup);
            base.CloseDelegate();

            return;
        }
        // Projected upkeep is the current total plus per-unit upkeep × count. Example: total 100
        // and 5 × 4 gives 120; with income 110 per hour the low-cash-flow warning opens and
        // nothing is bought.
        long cashFlow = MyProfile.Instance.UnitMgrObj.TotalUpkeep + m_unitInfo.CurrentLevelObj.Upkeep * m_deployUnitCount;
        if (cashFlow > MyProfile.Instance.StatsObj.TotalIncomePerHour)
        {
            ConfirmPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("low_cash_flow_title"),
                LangaugesTextManager.Instance.GetTextById("low_cash_flow_txt"), string.Empty, ConfirmPopup.eConfirmPopupType.GOTO,
                (ConfirmPopup.eConfirmPopupCallback result) =>
                {
                    if (result == ConfirmPopup.eConfirmPopupCallback.GOTO)
                    {
                        BaseUI.m_menuManager.propertiesScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
                        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.propertiesScr);
                        BaseUI.m_menuManager.propertiesScr.incomeToggleBtn.isOn = true;
                    }
                });
            base.CloseDelegate();
            // The tutorial step also moves forward on this path, not only on a successful
            // purchase.
            if (!FTUEConfigManager.Instance.IsFTUECompleted) {
                TopTipsManager.Hide ();
                toolTipsObj.Hide ();
                BaseUI.m_menuManager.ftueMgr.NextFTUEStep ();
            }
            return;
        }
        if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
        {
            long cost = m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount;
            if (MyProfile.Instance.CurrencyBalance.BalanceCash >= cost)
            {
                DeployUnitUsingCash();

                if (!FTUEConfigManager.Instance.IsFTUECompleted) {
                    TopTipsManager.Hide ();
                    toolTipsObj.Hide ();
                    BaseUI.m_menuManager.ftueMgr.NextFTUEStep ();
                    // The tutorial's primary step is saved only after a real purchase.
                    FTUEConfigManager.Instance.SaveFTUEPrimaryStep ();
                }
                // With a callback stored, the popup closes and the callback runs once. Without one
                // the popup stays open for further purchases.
                if (m_deployCallback != null)
                {
                    base.CloseDelegate();
                    Action delayedCallback = m_deployCallback;
                    m_deployCallback = null;
                    delayedCallback();
                }
            }
            else
            {
                // The shortfall is shown to the player, and DeployUnitUsingCash is registered so
                // that popup can complete the purchase.
                long deficitAmount = cost - MyProfile.Instance.CurrencyBalance.BalanceCash;
                NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Cash;
                NotEnoughResourcePopup.Instance.Quantity = deficitAmount;
                NotEnoughResourcePopup.Instance.AddListner(DeployUnitUsingCash);
                BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
                base.CloseDelegate();
            }
        }
       
    }

    /// <summary>
    /// Lowering from 1 wraps to the maximum; for example, a maximum of 10 and count 1 give 10. The
    /// population and cost labels are then redrawn.
    /// </summary>
    public void DeployMinusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        m_deployUnitCount--;
        if (m_deployUnitCount < 1)
        {
            m_deployUnitCount = m_maxUnitSelection;
        }
        if (MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize() + m_deployUnitCount * m_unitInfo.UnitSize <= MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue) {
            totalUnitSizeVal.text = string.Format ("#POPULATION <color=#C9C4BBFF>{0}</color>", (m_deployUnitCount * m_unitInfo.UnitSize));
        } else {
            totalUnitSizeVal.text = string.Format ("#POPULATION <color=red>{0}</color>", (m_deployUnitCount * m_unitInfo.UnitSize));
        }
        deployCountTxt.text = string.Format("{0}", m_deployUnitCount);
        if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
        {
            totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount,2));
        }
    }
    /// <summary>
    /// Raising past the maximum wraps back to 1, and the same labels are redrawn.
    /// </summary>
    public void DeployPlusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        m_deployUnitCount++;
        if (m_deployUnitCount > m_maxUnitSelection)
        {
            m_deployUnitCount = 1;
        }
        if (MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize() + m_deployUnitCount * m_unitInfo.UnitSize <= MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue) {
            totalUnitSizeVal.text = string.Format ("#POPULATION <color=#C9C4BBFF>{0}</color>", (m_deployUnitCount * m_unitInfo.UnitSize));
        } else {
            totalUnitSizeVal.text = string.Format ("#POPULATION <color=red>{0}</color>", (m_deployUnitCount * m_unitInfo.UnitSize));
        }
        deployCountTxt.text = string.Format("{0}", m_deployUnitCount);
        if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
        {
            totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.BuyCost * m_deployUnitCount,2));
        }
        
    }

    /// <summary>
    /// Lowering from 1 wraps to the owned quantity. With nothing owned the count becomes 0.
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
            totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2));
        }
    }
    /// <summary>
    /// Raising past the owned quantity wraps to 1, or to 0 when nothing is owned, so the count
    /// never goes above what can be sold.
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
            totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2));
        }
    }

    /// <summary>
    /// Selling runs only when units are owned and the unit is cash-priced, and it refunds SellCost
    /// × count.
    /// </summary>
    public void DisbandBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        if (m_unitInfo.OwnedQty > 0 && m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
        {
            long cost = m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount;
            // The count is captured before the clamp below, so analytics reports the number
            // actually sold.
            int soldCount = m_disbandUnitCount;
            MyProfile.Instance.CurrencyBalance.AddCash(cost);
            TopPanelManager.Instance.UpdateCashPanel();
            m_unitInfo.SubtrackOwned(m_disbandUnitCount);
            MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
            TopPanelManager.Instance.UpdatePower();
            TopPanelManager.Instance.UpdatePopulation();
            ownedCountVal.SetNewNumber(m_unitInfo.OwnedQty);
            // Keeps the stepper within the remaining stock. Example: 5 owned, sell 3 leaves 2, so
            // the count drops to 2.
            if (m_unitInfo.OwnedQty < m_disbandUnitCount)
            {
                m_disbandUnitCount = m_unitInfo.OwnedQty;
                disbandCountTxt.text = string.Format("{0}", m_disbandUnitCount);
                totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.SellCost * m_disbandUnitCount, 2));
            }
            // Once none are left, the sell button is disabled.
            if (m_unitInfo.OwnedQty <= 0)
            {
                disbandBtn.interactable = false;
            }
            if (m_parentPanel != null)
            {
                m_parentPanel.UpdatePanel();
            }
            List<Parameter> parameters = new List<Parameter> ();
            parameters.Add (new Parameter ("UnitID", m_unitInfo.ID));
            parameters.Add (new Parameter ("UnitLevel", m_unitInfo.CurrentLevel));
            parameters.Add (new Parameter ("UnitsSold", soldCount));
            parameters.Add (new Parameter ("CashEarned", cost));
            CustomAnalyticsEvent.LogEvent ("UnitDisband", parameters);
        }
    }

    /// <summary>
    /// Animates the new level's stats through SetNewNumber, then calls CheckUpgradeAvailable so the
    /// panel matches the new upgrade state.
    /// </summary>
    private void UpdateInfoOnUpgrade()
    {
        nameTxt.text = string.Format("{0} ({1})", m_unitInfo.Name, string.Format(LangaugesTextManager.Instance.GetTextById("custom_unit_level_txt"), m_unitInfo.CurrentLevel));
        powerVal.SetNewNumber(m_unitInfo.CurrentPower);
        attackVal.SetNewNumber(m_unitInfo.CurrentLevelObj.AttackStat);
        defenseVal.SetNewNumber(m_unitInfo.CurrentLevelObj.DefenseStat);
        healthVal.SetNewNumber(m_unitInfo.CurrentLevelObj.HealthStat);
        lootCapacityVal.SetNewNumber(m_unitInfo.CurrentLevelObj.LootCapacity);
        upkeepVal.SetNewNumber(m_unitInfo.CurrentLevelObj.Upkeep);
        unitCostVal.SetNewNumber(m_unitInfo.CurrentLevelObj.BuyCost);
        CheckUpgradeAvailable();
    }

    /// <summary>
    /// Charges the next level's cost and starts the upgrade. It does not check the balance itself,
    /// since it also runs as the NotEnoughResourcePopup callback.
    /// </summary>
    private void UpgradeUsingCash()
    {
        MyProfile.Instance.CurrencyBalance.SubtrackCash(m_unitInfo.NextLevelObj.UpgradeCost);
        TopPanelManager.Instance.UpdateCashPanel();
        m_unitInfo.StartUpgrade();
        MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
        // The popup stays open, and CheckUpgradeAvailable inside this call switches it to the
        // progress panel.
        UpdateInfoOnUpgrade();

        if (m_parentPanel != null)
        {
            m_parentPanel.UpdatePanel();
        }
        if (m_unitsScrMgr != null)
        {
            m_unitsScrMgr.UpdateListing();
        }
        // Analytics is logged after StartUpgrade, so it reads CurrentLevel and NextLevelObj as
        // they are at that point.
        List<Parameter> parameters = new List<Parameter> ();
        parameters.Add (new Parameter ("UnitID", m_unitInfo.ID));
        parameters.Add (new Parameter ("UnitLevel", m_unitInfo.CurrentLevel + 1));
        parameters.Add (new Parameter ("CashSpent", m_unitInfo.NextLevelObj.UpgradeCost));
        CustomAnalyticsEvent.LogEvent ("UnitUpgrade", parameters);
    }

    public void UpgradeBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        Debug.Log(m_unitsScrMgr);
        // While any unit is upgrading, the instant-complete popup gets both units and the screen
        // manager, and this popup closes with its callback dropped.
        UnitInfo upgradingUnit = MyProfile.Instance.UnitMgrObj.AnyUnitUpgrading;
        if (upgradingUnit != null)
        {
            instantUpgradePopup.InstantUpgradeType = InstantCompleteUpgradePopup.eInstantUpgradeType.Unit;
            instantUpgradePopup.UpgradingUnitInfo = upgradingUnit;
            instantUpgradePopup.UnitInfoToUpgrade = m_unitInfo;
            instantUpgradePopup.UnitsScrMgrObj = m_unitsScrMgr;
            instantUpgradePopup.infoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_upgrade_in_progress_info_txt"),upgradingUnit.Name);
            BaseUI.m_menuManager.ShowPopupInQueue(instantUpgradePopup);
            m_deployCallback = null;
            base.CloseDelegate();
            return;
        }
        // Only the upkeep difference between levels counts, multiplied by owned plus injured
        // units. Example: a difference of 2 with 10 owned and 2 injured adds 24 to the total.
        long cashFlow = MyProfile.Instance.UnitMgrObj.TotalUpkeep + (m_unitInfo.NextLevelObj.Upkeep- m_unitInfo.CurrentLevelObj.Upkeep) * (m_unitInfo.OwnedQty + m_unitInfo.InjuredQty);
        if (cashFlow > MyProfile.Instance.StatsObj.TotalIncomePerHour)
        {
            ConfirmPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("low_cash_flow_title"),
                LangaugesTextManager.Instance.GetTextById("low_cash_flow_txt"), string.Empty, ConfirmPopup.eConfirmPopupType.GOTO,
                (ConfirmPopup.eConfirmPopupCallback result) =>
                {
                    if (result == ConfirmPopup.eConfirmPopupCallback.GOTO)
                    {
                        BaseUI.m_menuManager.propertiesScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
                        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.propertiesScr);
                        BaseUI.m_menuManager.propertiesScr.incomeToggleBtn.isOn = true;
                    }
                });
            base.CloseDelegate();
            return;
        }
        // Only cash-priced upgrades are handled. A shortfall opens NotEnoughResourcePopup with
        // UpgradeUsingCash as its completion callback.
        if (m_unitInfo.NextLevelObj.UpgradeCostType == eCurrencyType.Cash)
        {
            if (MyProfile.Instance.CurrencyBalance.BalanceCash >= m_unitInfo.NextLevelObj.UpgradeCost)
            {
                UpgradeUsingCash();
            }
            else
            {
                long deficitAmount = m_unitInfo.NextLevelObj.UpgradeCost - MyProfile.Instance.CurrencyBalance.BalanceCash;
                NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Cash;
                NotEnoughResourcePopup.Instance.Quantity = deficitAmount;
                NotEnoughResourcePopup.Instance.AddListner(UpgradeUsingCash);
                BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
                base.CloseDelegate();
            }
        }
        
    }

    /// <summary>
    /// Deploy mode opens the mission screen without closing this popup. Upgrade mode opens the
    /// facility popup for the property that gates the next level.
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
            FacilityPropertyInfo propertyInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID);
            if (propertyInfo != null)
            {
                BaseUI.m_menuManager.facilityPopup.FacilityPropertyInfoObj = propertyInfo;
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
    /// The price is fixed by m_speedUpTime rather than the time left. Gold is taken before
    /// SkipTime, and the refresh and callback run only when SkipTime returns true; analytics is
    /// logged either way once paid.
    /// </summary>
    public void SpeedUpBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        int cost = Utility.TimeToGold(m_speedUpTime);
        if (MyProfile.Instance.CurrencyBalance.BalanceGold >= cost)
        {
            MyProfile.Instance.CurrencyBalance.SubtrackGold(cost);
            TopPanelManager.Instance.UpdateGoldPanel();
            if (m_unitInfo.SkipTime(m_speedUpTime))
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
                if (m_deployCallback != null)
                {
                    base.CloseDelegate();
                    Action delayedCallback = m_deployCallback;
                    m_deployCallback = null;
                    delayedCallback();
                }
            }
            List<Parameter> parameters = new List<Parameter> ();
            parameters.Add (new Parameter ("UnitID", m_unitInfo.ID));
            parameters.Add (new Parameter ("UnitLevel", m_unitInfo.CurrentLevel));
            parameters.Add (new Parameter ("GoldSpent", cost));
            CustomAnalyticsEvent.LogEvent ("UnitUpgradeSpeedUp", parameters);
        }
        else
        {
            long deficitAmount = cost - MyProfile.Instance.CurrencyBalance.BalanceGold;
            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
            NotEnoughResourcePopup.Instance.Quantity = deficitAmount;
            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
            base.CloseDelegate();
        }
    }
    /// <summary>
    /// The price covers all remaining time. SkipTime's result is ignored, and the full refresh and
    /// callback always follow.
    /// </summary>
    public void InstantBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        long time = m_unitInfo.TimeRemainingToCompleteUpgrade;
        int cost = Utility.TimeToGold(time);
        if (MyProfile.Instance.CurrencyBalance.BalanceGold >= cost)
        {
            MyProfile.Instance.CurrencyBalance.SubtrackGold(cost);
            TopPanelManager.Instance.UpdateGoldPanel();
            m_unitInfo.SkipTime(time);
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
            if (m_deployCallback != null)
            {
                base.CloseDelegate();
                Action delayedCallback = m_deployCallback;
                m_deployCallback = null;
                delayedCallback();
            }
            List<Parameter> parameters = new List<Parameter> ();
            parameters.Add (new Parameter ("UnitID", m_unitInfo.ID));
            parameters.Add (new Parameter ("UnitLevel", m_unitInfo.CurrentLevel));
            parameters.Add (new Parameter ("GoldSpent", cost));
            CustomAnalyticsEvent.LogEvent ("UnitUpgradeInstant", parameters);
        }
        else
        {
            long deficitAmount = cost - MyProfile.Instance.CurrencyBalance.BalanceGold;
            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
            NotEnoughResourcePopup.Instance.Quantity = deficitAmount;
            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
            base.CloseDelegate();
        }
    }

    /// <summary>
    /// Runs when the countdown ends or when a resume finds the upgrade finished, with the same
    /// refresh order as the instant paths, and then fires the stored callback once.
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
        if (m_deployCallback != null)
        {
            base.CloseDelegate();
            Action delayedCallback = m_deployCallback;
            m_deployCallback = null;
            delayedCallback();
        }
    }

    /// <summary>
    /// Ticks once per second by starting a fresh copy of itself. Example: upgrade time 600 with 150
    /// left puts the bar at 450 of 600. Speed-up is disabled while less than m_speedUpTime is left,
    /// and a gold cost of 0 shows the free text.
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
        if (instantCost > 0)
        {
            instantCostTxt.text = string.Format("#GOLD {0}", instantCost);
        }
        else
        {
            instantCostTxt.text = LangaugesTextManager.Instance.GetTextById("free_txt");
        }
        yield return new WaitForSeconds(1f);
        // The restart test uses the time read at the top of this tick, so one more tick runs after
        // the time reaches zero. Deactivating the object stops the chain.
        if (timeRemaining > 0)
        {
            StartCoroutine(UpdateBuildBarAndInstantCost());
        }
    }

    /// <summary>
    /// Manual close also drops the stored callback so it cannot run later, and plays the close
    /// sound. The handlers above call base.CloseDelegate directly, which does neither.
    /// </summary>
    public void CloseDelegate()
    {
        base.CloseDelegate();
        m_deployCallback = null;
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
}
