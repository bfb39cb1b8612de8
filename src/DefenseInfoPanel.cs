/*
 * Shows one defense unit's details on the properties screen and drives its deploy and upgrade
 * actions. FillDetails stores the unit and its PropertiesScreenManager, sets the fixed fields and
 * calls UpdateInfo. OnEnable and UpdatePanel also call UpdateInfo to refresh the stats and the
 * lock, upgrade or maxed state. While an upgrade runs, a coroutine moves the progress bar each
 * second and asks the screen manager to refresh when the time is up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DefenseInfoPanel : BasePanel
{
    public Image panelImg;
    public Image headerImg;
    public GameObject detailPanel;
    public GameObject lockPanel;
    public Image defenseImg;
    public Image defenseBG;
    public Text nameTxt;
    public Text levelTxt;
    public Text quantityTxt;
    public Text powerVal;
    public Text costTxt;
    public Text healthPerVal;
    public Text unlockTxt;
    public GameObject upgradeLockBtn;
    public GameObject upgradeBtn;
    public GameObject maxedTxt;
    public GameObject upgradingPanel;
    public Slider upgradingBar;
    private UnitInfo m_unitInfo;
    private PropertiesScreenManager m_propertiesScrMgr;

    #region MonoBehaviour CALLBACKS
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

    private void OnEnable()
    {
        // UpdateInfo needs the unit from FillDetails, so an enable before the first FillDetails
        // does nothing.
        if (m_unitInfo != null)
        {
            UpdateInfo();
        }
    }
    #endregion


    #region CUSTOM_CALLBACKS
    public override void UpdatePanel()
    {
        UpdateInfo();
    }

    public void FillDetails(UnitInfo unitInfo, PropertiesScreenManager scrMgr)
    {
        m_unitInfo = unitInfo;
        m_propertiesScrMgr = scrMgr;

        nameTxt.text = m_unitInfo.Name;
        Texture2D tex = Resources.Load("images/properties/defense/listing/" + m_unitInfo.ImageName) as Texture2D;
        if (tex != null)
            defenseImg.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

        // Cash costs go through Utility.FormatNumber, while gold costs print the raw number. Any
        // other cost type leaves costTxt as it was.
        if ((int)m_unitInfo.CurrentLevelObj.CostType == (int)eCurrencyType.Cash)
            costTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.BuyCost));
        if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Gold)
            costTxt.text = string.Format("#GOLD {0}", m_unitInfo.CurrentLevelObj.BuyCost);

        UpdateInfo();
    }

    private void UpdateInfo()
    {
        levelTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), m_unitInfo.CurrentLevel);
        quantityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_owned_txt"), m_unitInfo.OwnedQty);

        powerVal.text = string.Format("{0}", m_unitInfo.CurrentPower);
        // Health percent is current health over the level's health stat. Full health, such as 500
        // of 500, reads 100.0% in the natural colour, and anything lower uses the negative colour.
        // With no units owned, it shows 100.0%.
        if (m_unitInfo.OwnedQty > 0)
        {
            float healthPerFloat = (m_unitInfo.CurrentHealth / m_unitInfo.CurrentLevelObj.HealthStat) * 100.0f;
            healthPerVal.text = string.Format("{0:0.0}%", healthPerFloat);
            if (healthPerFloat < 100.0f)
                healthPerVal.color = Utility.NEGATIVE_COLOR;
            else
                healthPerVal.color = Utility.NATURAL_COLOR;
        }
        else
        {
            healthPerVal.text = string.Format("{0:0.0}%", 100);
            healthPerVal.color = Utility.NATURAL_COLOR;
        }

        // Below the unlock level, only the lock panel and its unlock text are shown. From that
        // level on, the grey materials are cleared and one of the upgrade states is chosen.
        if (PlayerLevelManager.Instance.CurrentPlayerLevel >= m_unitInfo.UnlockLevel)
        {
            detailPanel.SetActive(true);
            lockPanel.SetActive(false);
            panelImg.material = null;
            headerImg.material = null;
            defenseBG.material = null;
            defenseImg.material = null;
            maxedTxt.SetActive(false);
            if (m_unitInfo.IsMaxLevel)
            {
                upgradeLockBtn.SetActive(false);
                upgradeBtn.SetActive(false);
                upgradingPanel.SetActive(false);
                maxedTxt.SetActive(true);
            }
            else
            {
                // Upgrading also needs a facility property, named by the current level object, to
                // reach a set level. When that property is missing, the method logs and returns,
                // leaving the upgrade buttons as they were.
                FacilityPropertyInfo facilityPropertyInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID);
                if (facilityPropertyInfo == null)
                {
                    Debug.Log(string.Format("Unlock ID {0} is not correct", m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID));
                    return;
                }
                if (facilityPropertyInfo.CurrentLevel >= m_unitInfo.CurrentLevelObj.UnlockPropertyLevel)
                {
                    long timeRemaining = m_unitInfo.TimeRemainingToCompleteUpgrade;
                    if (timeRemaining > 0)
                    {
                        upgradeLockBtn.SetActive(false);
                        upgradeBtn.SetActive(false);
                        upgradingPanel.SetActive(true);
                        // The bar shows elapsed time: with an upgrade time of 600 and 150
                        // remaining, it sits at 450 of 600.
                        upgradingBar.maxValue = m_unitInfo.NextLevelObj.UpgradeTime;
                        upgradingBar.value = m_unitInfo.NextLevelObj.UpgradeTime - timeRemaining;
                        // Unity cannot start a coroutine on an inactive object. OnEnable calls
                        // UpdateInfo again when the panel becomes active. A running bar loop is
                        // stopped first, so only one refreshes the screen when the upgrade ends.
                        StopAllCoroutines();
                        if (gameObject.activeInHierarchy)
                            StartCoroutine(UpdateUpgradeBar());
                    }
                    else
                    {
                        upgradeLockBtn.SetActive(false);
                        upgradeBtn.SetActive(true);
                        upgradingPanel.SetActive(false);
                    }
                }
                else
                {
                    upgradeLockBtn.SetActive(true);
                    upgradeBtn.SetActive(false);
                    upgradingPanel.SetActive(false);
                }
            }
        }
        else
        {
            detailPanel.SetActive(false);
            lockPanel.SetActive(true);
            unlockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unlock_at_player_level"), m_unitInfo.UnlockLevel);
        }
    }

    public void DeployUnitDelegate()
    {
        // Deploy and upgrade share one popup, so its mode, unit and screen manager are set every
        // time before it is queued.
        m_propertiesScrMgr.defenseDeployPopup.popupType = DefenseDeployPopup.eUnitPopupType.DEPLOY;
        m_propertiesScrMgr.defenseDeployPopup.UnitInfoObj = m_unitInfo;
        m_propertiesScrMgr.defenseDeployPopup.PropertiesScrMgrObj = m_propertiesScrMgr;
        m_menuManager.ShowPopupInQueue(m_propertiesScrMgr.defenseDeployPopup);
    }

    public void UpgradeUnitDelegate()
    {
        m_propertiesScrMgr.defenseDeployPopup.popupType = DefenseDeployPopup.eUnitPopupType.UPGRADE;
        m_propertiesScrMgr.defenseDeployPopup.UnitInfoObj = m_unitInfo;
        m_propertiesScrMgr.defenseDeployPopup.PropertiesScrMgrObj = m_propertiesScrMgr;
        m_menuManager.ShowPopupInQueue(m_propertiesScrMgr.defenseDeployPopup);
    }

    public void GotoBtnDelegate()
    {
        // Sets the mission screen's back target so that leaving it returns to the properties
        // screen.
        m_menuManager.missionScr.backScreenObj = m_propertiesScrMgr;
        m_menuManager.ShowScreen(m_menuManager.missionScr);
    }

    public void InfoDelegate()
    {
        DeployUnitDelegate();
    }

    /// <summary>
    /// Each pass reads the remaining time, moves the bar, waits a second, and starts a new pass if
    /// the value read before the wait was above zero. Once it reads zero or less, the screen
    /// manager refreshes its info and listing instead of looping.
    /// </summary>
    IEnumerator UpdateUpgradeBar()
    {
        long timeRemaining = m_unitInfo.TimeRemainingToCompleteUpgrade;
        upgradingBar.value = m_unitInfo.NextLevelObj.UpgradeTime - timeRemaining;
        yield return new WaitForSeconds(1.0f);
        if (timeRemaining > 0)
        {
            StartCoroutine(UpdateUpgradeBar());
        }
        else
        {
            m_propertiesScrMgr.UpdateInfo();
            m_propertiesScrMgr.UpdateListing();
        }
    }
    #endregion
}
