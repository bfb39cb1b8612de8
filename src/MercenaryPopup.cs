/*
 * Shows one mercenary's details and lets the player hire them with gold or cash, or see the
 * remaining contract time once hired. The caller sets MercenaryInfoObj and BasePanelObj before
 * enabling; OnEnable fills the image and name, and UpdateInfo picks one of three layouts: locked
 * below the unlock level, hire, or extend with a running countdown. A successful hire spends the
 * currency, calls Contract on the mercenary, recomputes unit influence percentages, refreshes
 * power and the owning panel and schedules two local notifications. Two config values read in
 * Awake set the warning offset for those notifications and the cap that hides the extend button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Firebase.Analytics;

public class MercenaryPopup : BasePopup
{
    [SerializeField] private Image mercImage;
    [SerializeField] private Text mercNameTxt;
    [SerializeField] private Text influencingDetailTxt;
    [SerializeField] private Text contractTimeTxt;
    [SerializeField] private Text costTxt;
    [SerializeField] private Text inflationRateTxt;
    [SerializeField] private GameObject hirePanel;
    [SerializeField] private GameObject extendPanel;
    [SerializeField] private GameObject unlockPanel;
    [SerializeField] private CountDownTimer contractRemaining;
    [SerializeField] private Text unlockTxt;
    [SerializeField] private GameObject extendBtnObj;
    [SerializeField] private GameObject maxTimeObj;
    
    private MercenaryInfo m_mercenaryInfo;
    private BasePanel m_basePanel;

    /// <summary>
    /// Subtracted from the remaining contract time to schedule the about-to-expire notification.
    /// </summary>
    private long m_mercAboutToExpireNotiOffsetTime;
    /// <summary>
    /// Cap on remaining time after an extension; UpdateInfo hides the extend button when it would
    /// be exceeded.
    /// </summary>
    private long maxContractTime;

    #region Methods in Monobehaviour
    void Awake()
    {
        base.Awake();
        // Both values are read once here, so later config changes are not seen by this instance.
        m_mercAboutToExpireNotiOffsetTime = GameConfigDataManager.Instance.ConfigDataList["merc_about_to_expire_noti_offset_time"];
        maxContractTime= GameConfigDataManager.Instance.ConfigDataList["merc_max_contract_time"];
    }

        // Use this for initialization
        void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }

    void OnApplicationPause(bool pause)
    {
        // On resume the countdown is resynced from the mercenary's stored remaining time, since it
        // may have run out while the app was paused.
        if (!pause && contractRemaining.IsActive)
        {
            long timeLeft = m_mercenaryInfo.TimeRemaining;
            if (timeLeft > 0)
            {
                contractRemaining.SetTime(timeLeft, LangaugesTextManager.Instance.GetTextById("cust_time_remaining"));
            }
            else
            {
                // If the contract expired during the pause, the countdown is stopped and
                // ContractEnd is invoked after 0.1 seconds.
                contractRemaining.IsActive = false;
                Invoke("ContractEnd", 0.1f);
            }
        }
    }

    void OnEnable()
    {
        base.OnEnable();

        // A missing image leaves the previous sprite; the name and all layout state are refreshed
        // on every enable.
        Texture2D texture = Resources.Load("images/mercenaries/popup/" + m_mercenaryInfo.ImageName) as Texture2D;

        if (texture != null)
        {
            mercImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        mercNameTxt.text = m_mercenaryInfo.MercenaryName;

        UpdateInfo();
    }

    void UpdateInfo()
    {
        // The localized template receives the percentage, the influenced stat and the unit type as
        // arguments 0, 1 and 2.
        influencingDetailTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_influencing_detail_txt"), 
            m_mercenaryInfo.InfluencingPercentage, m_mercenaryInfo.InfluencingFactor.InflueningStat.ToString(),
        m_mercenaryInfo.InfluencingFactor.InfluencingUnitType.ToString());

        contractTimeTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_contract_time"), Utility.FormatTime(m_mercenaryInfo.ContractTime));

        if (m_mercenaryInfo.CostType == eCurrencyType.Gold)
        {
            costTxt.text = string.Format("#GOLD {0}", Utility.FormatNumber(m_mercenaryInfo.HireCost));
        }
        else
        {
            costTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(m_mercenaryInfo.HireCost));
        }

        // A zero or negative inflation percentage shows no text at all.
        if (m_mercenaryInfo.InflationPercentage > 0)
        {
            inflationRateTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_inflation_rate_txt"), m_mercenaryInfo.InflationPercentage);
        }
        else
        {
            inflationRateTxt.text = string.Empty;
        }

        // Locked state: only the unlock panel shows, with cost and inflation hidden, whatever the
        // hire state is.
        if (m_mercenaryInfo.UnlockLevel > PlayerLevelManager.Instance.CurrentPlayerLevel)
        {
            unlockPanel.SetActive(true);
            hirePanel.SetActive(false);
            extendPanel.SetActive(false);
            costTxt.gameObject.SetActive(false);
            inflationRateTxt.gameObject.SetActive(false);
            unlockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unlock_at_player_level"), m_mercenaryInfo.UnlockLevel);
        }
        else
        {
            unlockPanel.SetActive(false);
            // Cost and inflation are shown again here, before the hired check that may hide them
            // once more.
            costTxt.gameObject.SetActive(true);
            inflationRateTxt.gameObject.SetActive(true);
            if (m_mercenaryInfo.IsHired)
            {
                hirePanel.SetActive(false);
                extendPanel.SetActive(true);
                // ContractEnd is registered with the countdown, which is then started from the
                // remaining contract time.
                contractRemaining.AddListner(ContractEnd);
                contractRemaining.SetTime(m_mercenaryInfo.TimeRemaining, LangaugesTextManager.Instance.GetTextById("cust_time_remaining"));

                // Extension check, e.g. 3600 remaining plus a 7200 contract gives 10800; with a
                // cap of 10000 the max-time marker replaces the extend button and the cost texts
                // are hidden.
                var remainingAfterExtension = m_mercenaryInfo.TimeRemaining + m_mercenaryInfo.ContractTime;
                if (remainingAfterExtension > maxContractTime)
                {
                    maxTimeObj.SetActive(true);
                    extendBtnObj.SetActive(false);
                    costTxt.gameObject.SetActive(false);
                    inflationRateTxt.gameObject.SetActive(false);
                }
                else
                {
                    maxTimeObj.SetActive(false);
                    extendBtnObj.SetActive(true);
                }
            }
            else
            {
                // Not hired yet: only the hire panel is shown.
                hirePanel.SetActive(true);
                extendPanel.SetActive(false);
            }
        }
    }
    #endregion

    #region Public properties
    public MercenaryInfo MercenaryInfoObj
    {
        get { return m_mercenaryInfo; }
        set { m_mercenaryInfo = value; }
    }

    public BasePanel BasePanelObj
    {
        get { return m_basePanel; }
        set { m_basePanel = value; }
    }
    #endregion

    #region Delegate methods
    /// <summary>
    /// Runs the cash hire steps; HireDelegate calls it once the cash balance covers the cost and
    /// also registers it as NotEnoughResourcePopup's listener in the cash shortfall branch.
    /// </summary>
    void HireUsingCash()
    {
        MyProfile.Instance.CurrencyBalance.SubtrackCash(m_mercenaryInfo.HireCost);
        TopPanelManager.Instance.UpdateCashPanel();

        m_mercenaryInfo.Contract();

        // Influence percentages are recomputed from captains, mercenaries, stat bonuses and drills
        // so the new hire counts in unit stats before power is refreshed.
        MyProfile.Instance.UnitMgrObj.SetupInfluencingPercetage(MyProfile.Instance.CaptainsMgrObj, MyProfile.Instance.MercenariesMgrObj, MyProfile.Instance.StatsObj.AttackBonus, MyProfile.Instance.StatsObj.DefenseBonus, MyProfile.Instance.StatsObj.HealthBonus, MyProfile.Instance.MilitaryDrillsMgrObj);

        TopPanelManager.Instance.UpdatePower();
        m_basePanel.UpdatePanel();

        // Notification times, e.g. 86400 remaining with an offset of 3600 schedules the warning at
        // 82800 and the expiry at 86401; both calls pass the same IndexOfList + 30 argument.
        LocalNotification.ScheduleNotification(eLocalNotifcationType.MercAboutToExpire, m_mercenaryInfo.TimeRemaining - m_mercAboutToExpireNotiOffsetTime, m_mercenaryInfo.MercenaryName, m_mercenaryInfo.IndexOfList + 30);
        LocalNotification.ScheduleNotification(eLocalNotifcationType.MercExpired, m_mercenaryInfo.TimeRemaining + 1L, m_mercenaryInfo.MercenaryName, m_mercenaryInfo.IndexOfList + 30);

        // Unlike the gold path, the popup stays open and is refreshed through UpdateInfo.
        UpdateInfo();
    }

    public void HireDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        // The gold branch repeats the HireUsingCash steps inline, then closes the popup and logs
        // GoldSpent; the cash branch calls HireUsingCash and logs CashSpent.
        if (m_mercenaryInfo.CostType == eCurrencyType.Gold)
        {
            if (MyProfile.Instance.CurrencyBalance.BalanceGold >= m_mercenaryInfo.HireCost)
            {
                MyProfile.Instance.CurrencyBalance.SubtrackGold(m_mercenaryInfo.HireCost);
                TopPanelManager.Instance.UpdateGoldPanel();

                m_mercenaryInfo.Contract();

                MyProfile.Instance.UnitMgrObj.SetupInfluencingPercetage(MyProfile.Instance.CaptainsMgrObj, MyProfile.Instance.MercenariesMgrObj, MyProfile.Instance.StatsObj.AttackBonus, MyProfile.Instance.StatsObj.DefenseBonus, MyProfile.Instance.StatsObj.HealthBonus, MyProfile.Instance.MilitaryDrillsMgrObj);

                TopPanelManager.Instance.UpdatePower();
                m_basePanel.UpdatePanel();

                LocalNotification.ScheduleNotification(eLocalNotifcationType.MercAboutToExpire, m_mercenaryInfo.TimeRemaining - m_mercAboutToExpireNotiOffsetTime, m_mercenaryInfo.MercenaryName, m_mercenaryInfo.IndexOfList + 30);
                LocalNotification.ScheduleNotification(eLocalNotifcationType.MercExpired, m_mercenaryInfo.TimeRemaining + 1L, m_mercenaryInfo.MercenaryName, m_mercenaryInfo.IndexOfList + 30);

                base.CloseDelegate();

                List<Parameter> parameters = new List<Parameter>();
                parameters.Add(new Parameter("MercenaryID", m_mercenaryInfo.MercenaryID));
                parameters.Add(new Parameter("GoldSpent", m_mercenaryInfo.HireCost));

                CustomAnalyticsEvent.LogEvent("MercenaryHired", parameters);
            }
            else
            {
                // Gold shortfall, e.g. cost 500 with 320 in balance requests 180; this popup
                // closes without hiring.
                long requiredQuantity = m_mercenaryInfo.HireCost - MyProfile.Instance.CurrencyBalance.BalanceGold;
                NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
                NotEnoughResourcePopup.Instance.Quantity = requiredQuantity;
                BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);

                base.CloseDelegate();
            }
        }
        else
        {
            if (MyProfile.Instance.CurrencyBalance.BalanceCash >= m_mercenaryInfo.HireCost)
            {
                HireUsingCash();

                List<Parameter> parameters = new List<Parameter>();
                parameters.Add(new Parameter("MercenaryID", m_mercenaryInfo.MercenaryID));
                parameters.Add(new Parameter("CashSpent", m_mercenaryInfo.HireCost));

                CustomAnalyticsEvent.LogEvent("MercenaryHired", parameters);
            }
            else
            {
                long requiredQuantity = m_mercenaryInfo.HireCost - MyProfile.Instance.CurrencyBalance.BalanceCash;
                NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Cash;
                NotEnoughResourcePopup.Instance.Quantity = requiredQuantity;
                // Only the cash shortfall registers HireUsingCash with NotEnoughResourcePopup; the
                // gold shortfall registers nothing.
                NotEnoughResourcePopup.Instance.AddListner(HireUsingCash);
                BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);

                base.CloseDelegate();
            }
        }
    }

    void ContractEnd()
    {
        // Switches back to the hire layout only when the mercenary is no longer hired; otherwise
        // the layout is left as is.
        if (!m_mercenaryInfo.IsHired)
        {
            hirePanel.SetActive(true);
            extendPanel.SetActive(false);
        }

    }

    public void GotoBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        // The current screen is stored as the mission screen's back target before switching, and
        // this popup is not closed here.
        BaseUI.m_menuManager.missionScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.missionScr);
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
    #endregion
}
