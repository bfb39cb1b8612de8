/*
 * Offers to finish a running unit, defense or facility upgrade at once for gold. A caller sets
 * InstantUpgradeType and the matching info objects and screen manager before enabling the popup.
 * OnEnable turns the remaining upgrade time into a gold price. If the balance covers that price,
 * InstantBtnDelegate deducts it, skips the remaining time, refreshes the game panels and reopens
 * the popup for the item being upgraded. OnDisable drops most of these references, so they must be
 * set again before each showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstantCompleteUpgradePopup : BasePopup
{
    public enum eInstantUpgradeType
    {
        Facility,
        Unit,
        Defense,
    }

    public Text infoTxt;
    [SerializeField]
    private Text costTxt;

    //-----------------------------------//

    eInstantUpgradeType m_instantUpgradeType;

    /// <summary>
    /// The Upgrading objects are the ones whose timers get skipped; the ToUpgrade objects are
    /// passed to the follow-up popup that opens after an instant completion.
    /// </summary>
    UnitInfo m_upgradingUnitInfo;
    UnitInfo m_unitInfoToUpgrade;
    FacilityPropertyInfo m_upgradingFacilityInfo;
    FacilityPropertyInfo m_facilityInfoToUpgrade;
    PropertiesScreenManager m_propertiesScrMgr;
    UnitsScreenManager m_unitsScrMgr;

    /// <summary>
    /// Price computed in OnEnable and charged unchanged when the button is pressed, even if more
    /// time has passed.
    /// </summary>
    int m_instantCost;

    #region Inherited_Methods

    void Awake()
    {
        base.Awake();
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

    void OnEnable()
    {
        base.OnEnable();

        long timeRemaining = 0;

        // Unit and Defense both read the remaining time from m_upgradingUnitInfo; only Facility
        // uses the facility info.
        if (m_instantUpgradeType == eInstantUpgradeType.Unit)
        {
            timeRemaining = m_upgradingUnitInfo.TimeRemainingToCompleteUpgrade;
        }
        
        if (m_instantUpgradeType == eInstantUpgradeType.Defense)
        {
            timeRemaining = m_upgradingUnitInfo.TimeRemainingToCompleteUpgrade;
        }

        if (m_instantUpgradeType == eInstantUpgradeType.Facility)
        {
            timeRemaining = m_upgradingFacilityInfo.TimeRemainingToCompleteUpgrade;
        }

        // A price of zero is shown as the free text instead of a gold amount, and
        // InstantBtnDelegate then charges 0.
        m_instantCost = Utility.TimeToGold(timeRemaining);

        if (m_instantCost > 0)
        {
            costTxt.text = string.Format("#GOLD {0}", m_instantCost);
        }
        else
        {
            costTxt.text = LangaugesTextManager.Instance.GetTextById("free_txt");
        }
    }

    void OnDisable()
    {
        m_upgradingUnitInfo = null;
        m_unitInfoToUpgrade = null;
        m_upgradingFacilityInfo = null;
        m_propertiesScrMgr = null;
        m_unitsScrMgr = null;
    }

    #endregion

    #region Public_Methods

    public eInstantUpgradeType InstantUpgradeType
    {
        get { return m_instantUpgradeType; }
        set { m_instantUpgradeType = value; }
    }

    public UnitInfo UpgradingUnitInfo
    {
        get { return m_upgradingUnitInfo; }
        set { m_upgradingUnitInfo = value; }
    }

    public UnitInfo UnitInfoToUpgrade
    {
        get { return m_unitInfoToUpgrade; }
        set { m_unitInfoToUpgrade = value; }
    }

    public UnitsScreenManager UnitsScrMgrObj
    {
        get { return m_unitsScrMgr; }
        set { m_unitsScrMgr = value; }
    }

    public FacilityPropertyInfo UpgradingFacilityPropertyInfo
    {
        get { return m_upgradingFacilityInfo; }
        set { m_upgradingFacilityInfo = value; }
    }

    public FacilityPropertyInfo FacilityPropertyInfoToUpgrade
    {
        get { return m_facilityInfoToUpgrade; }
        set { m_facilityInfoToUpgrade = value; }
    }

    public PropertiesScreenManager PropertiesScrMgrObj
    {
        get { return m_propertiesScrMgr; }
        set { m_propertiesScrMgr = value; }
    }

    #endregion

    #region Button_Delegate

    public void InstantBtnDelegate()
    {
        //Complete Upgrading Unit Straight Away
        if (m_instantUpgradeType == eInstantUpgradeType.Unit)
        {
            // With too little gold, nothing is charged or skipped for this type, and the popup
            // still closes at the end of InstantBtnDelegate.
            if (MyProfile.Instance.CurrencyBalance.BalanceGold >= m_instantCost)
            {
                MyProfile.Instance.CurrencyBalance.SubtrackGold(m_instantCost);
                
                TopPanelManager.Instance.UpdateGoldPanel();
                // Skipping exactly the remaining time completes the upgrade, and upkeep and power
                // are refreshed afterwards.
                m_upgradingUnitInfo.SkipTime(m_upgradingUnitInfo.TimeRemainingToCompleteUpgrade);

                MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
                TopPanelManager.Instance.UpdatePower();

                if (m_unitsScrMgr != null)
                {
                    m_unitsScrMgr.UpdateListing();

                    // A missile goes back to its own popup.
                    if (m_unitInfoToUpgrade.UnitCommandType == eUnitCommandType.Missiles)
                    {
                        m_unitsScrMgr.missileDeployPopup.popupType = MissileDeployPopup.eUnitPopupType.UPGRADE;
                        m_unitsScrMgr.missileDeployPopup.UnitInfoObj = m_unitInfoToUpgrade;
                        m_unitsScrMgr.missileDeployPopup.UnitsScrMgrObj = m_unitsScrMgr;
                        BaseUI.m_menuManager.ShowPopupInQueue(m_unitsScrMgr.missileDeployPopup);
                    }
                    else
                    {
                        m_unitsScrMgr.unitDeployPopup.popupType = UnitDeployPopup.eUnitPopupType.UPGRADE;
                        m_unitsScrMgr.unitDeployPopup.UnitInfoObj = m_unitInfoToUpgrade;
                        m_unitsScrMgr.unitDeployPopup.UnitsScrMgrObj = m_unitsScrMgr;
                        BaseUI.m_menuManager.ShowPopupInQueue(m_unitsScrMgr.unitDeployPopup);
                    }
                }
            }
        }

        // Complete Upgrading Defense Straight Away
        if (m_instantUpgradeType == eInstantUpgradeType.Defense)
        {
            if (MyProfile.Instance.CurrencyBalance.BalanceGold >= m_instantCost)
            {
                MyProfile.Instance.CurrencyBalance.SubtrackGold(m_instantCost);

                TopPanelManager.Instance.UpdateGoldPanel();
                m_upgradingUnitInfo.SkipTime(m_upgradingUnitInfo.TimeRemainingToCompleteUpgrade);

                MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
                TopPanelManager.Instance.UpdatePower();

                // Defense upgrades return through the properties screen rather than the units
                // screen, and reopen the defense popup only when a properties screen manager was
                // supplied.
                if (m_propertiesScrMgr != null)
                {
                    m_propertiesScrMgr.UpdateInfo();
                    m_propertiesScrMgr.UpdateListing();

                    m_propertiesScrMgr.defenseDeployPopup.popupType = DefenseDeployPopup.eUnitPopupType.UPGRADE;
                    m_propertiesScrMgr.defenseDeployPopup.UnitInfoObj = m_unitInfoToUpgrade;
                    m_propertiesScrMgr.defenseDeployPopup.PropertiesScrMgrObj = m_propertiesScrMgr;
                    BaseUI.m_menuManager.ShowPopupInQueue(m_propertiesScrMgr.defenseDeployPopup);
                }
            }
        }
        

        //Complete Upgrading Facility Straight Away
        if (m_instantUpgradeType == eInstantUpgradeType.Facility)
        {
            if (MyProfile.Instance.CurrencyBalance.BalanceGold >= m_instantCost)
            {
                MyProfile.Instance.CurrencyBalance.SubtrackGold(m_instantCost);
                
                TopPanelManager.Instance.UpdateGoldPanel();
                m_upgradingFacilityInfo.SkipTime(m_upgradingFacilityInfo.TimeRemainingToCompleteUpgrade);
                TopPanelManager.Instance.UpdatePopulation();

                // CurrentLevel 1 selects the construction-completed notification and any other
                // level the upgrade-completed one. Either is cancelled with IndexOfList + 20 as
                // its identifier, so the scheduled reminder does not fire for an upgrade already
                // finished.
                if (m_upgradingFacilityInfo.CurrentLevel == 1)
                {
                    LocalNotification.CancelNotification(eLocalNotifcationType.FacilityConstructCompleted, m_upgradingFacilityInfo.IndexOfList + 20);
                }
                else
                {
                    LocalNotification.CancelNotification(eLocalNotifcationType.FacilityUpgradeCompleted, m_upgradingFacilityInfo.IndexOfList + 20);
                }

                if (m_propertiesScrMgr != null)
                {
                    m_propertiesScrMgr.UpdateInfo();
                    m_propertiesScrMgr.UpdateListing();

                    m_propertiesScrMgr.facilityPropertyInfoPopup.FacilityPropertyInfoObj = m_facilityInfoToUpgrade;
                    m_propertiesScrMgr.facilityPropertyInfoPopup.PropertiesScrMgr = m_propertiesScrMgr;
                    BaseUI.m_menuManager.ShowPopupInQueue(m_propertiesScrMgr.facilityPropertyInfoPopup);
                }
            }
        }

        // Closing happens for every type, whether or not the gold was enough.
        base.CloseDelegate();
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();

        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }

    #endregion
}
