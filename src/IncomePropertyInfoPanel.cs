/*
 * Shows one income property in a list. FillDetails stores the property data, the screen manager
 * and the info popup, fills in the name and listing image, and then chooses between the buy view
 * and a locked view. ShowActivatePanel makes that choice, and UpdatePanel and OnEnable run it
 * again, so the panel follows the current headquarter and facility levels each time it is
 * refreshed or shown again. The buy view shows income, inflation and a cost compounded over the
 * owned count. Its buttons queue popups: the property's info popup, or the popup of the facility
 * that gates the purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class IncomePropertyInfoPanel : BasePanel
{
    public Image panelImg;
    public Image headerImg;
    public Image skyImg;

    public GameObject detailPanel;
    public GameObject lockPanel;

    public Text nameTxt;
    public Image propertyImg;

    public Text propertyOwnedTxt;
    public Text incomeRateTxt;
    public Text inflationRateTxt;
    public Text costTxt;
    public Text unlockTxt;

    private IncomePropertyInfo m_propertyInfo;
    private PropertiesScreenManager m_propertiesScrMgr;
    private IncomePropertyInfoPopup m_infoPopup;

    #region Monobehaviour_Functions

    /// <summary>
    /// Unity calls only this class's Awake, so BasePanel's setup runs only because it is forwarded
    /// here; Start and Update forward the same way.
    /// </summary>
    private void Awake()
    {
        base.Awake();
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

    private void OnEnable()
    {
        // Before FillDetails there is no property data, so enabling a panel that has not been
        // filled does nothing.
        if (m_propertyInfo != null)
        {
            ShowActivatePanel();
        }
    }

    #endregion

    #region Class_Functions

    /// <summary>
    /// Runs the base refresh first, then checks the lock and buy state again against the current
    /// levels.
    /// </summary>
    public override void UpdatePanel()
    {
        base.UpdatePanel();
        ShowActivatePanel();
    }

    //Call to fill panel with data
    public void FillDetails(IncomePropertyInfo propertyInfo, PropertiesScreenManager scrMgr, IncomePropertyInfoPopup infoPopup)
    {
        m_propertyInfo = propertyInfo;
        m_propertiesScrMgr = scrMgr;
        m_infoPopup = infoPopup;

        nameTxt.text = m_propertyInfo.PropertyName;

        // The texture is loaded from Resources by the property's image name; if nothing loads, the
        // sprite already on the image stays.
        Texture2D texture = Resources.Load("images/properties/income/listing/" + m_propertyInfo.PropertyImage) as Texture2D;
        if (texture != null)
        {
            propertyImg.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        //Show actiavate or buy panel
        ShowActivatePanel();
    }

    private void ShowActivatePanel()
    {
        //Set current label on bottom
        int level = MyProfile.Instance.PropertiesMgrObj.Headquarter.CurrentLevel - 1;
        // Quantity limits are indexed by headquarter level minus one, so level 1 reads
        // MaxQtyLimits[0]. A level below 1 clears the owned label.
        if (level >= 0)
        {
            propertyOwnedTxt.text = string.Format("{0}/{1}", m_propertyInfo.OwnedQty, m_propertyInfo.MaxQtyLimits[level]);
        }
        else
        {
            propertyOwnedTxt.text = string.Empty;
        }

        // Only a property with none owned can be locked; once at least one is owned, the buy view
        // always shows.
        if (m_propertyInfo.OwnedQty == 0)
        {
            // The gating facility is the one whose PropertyID equals UnlockLevelOfPropertyID. The
            // same lookup is done in GotoBtnDelegate. Without one (no or unknown id) nothing gates
            // the purchase.
            FacilityPropertyInfo facilityPropertyInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == m_propertyInfo.UnlockLevelOfPropertyID);
            if (facilityPropertyInfo == null)
            {
                Debug.Log(string.Format("Unlock ID {0} of {1} is not correct",m_propertyInfo.UnlockLevelOfPropertyID,m_propertyInfo.PropertyName));
            }

            // Example: with UnlockPropertyLevel 3, a gating facility at level 3 or above opens the
            // buy view, while level 2 shows the lock text naming that facility and level 3.
            if (facilityPropertyInfo == null || facilityPropertyInfo.CurrentLevel >= m_propertyInfo.UnlockPropertyLevel)
            {
                ShowBuyPanel();
            }
            else
            {
                //Show unlock
                unlockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_property_buy_requirement_txt"), facilityPropertyInfo.PropertyName,m_propertyInfo.UnlockPropertyLevel);
                ShowLockPanel();
            }
        }
        else
        {
            ShowBuyPanel();
        }
    }

    private void ShowLockPanel()
    {
        lockPanel.SetActive(true);
        detailPanel.SetActive(false);
    }

    private void ShowBuyPanel()
    {
        lockPanel.SetActive(false);
        detailPanel.SetActive(true);
        // Setting these materials to null makes the four images draw with Unity UI's default
        // material.
        panelImg.material = null;
        headerImg.material = null;
        skyImg.material = null;
        propertyImg.material = null;

        incomeRateTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_income_rate"), Utility.FormatNumber(m_propertyInfo.IncomePerHour, 2));
        inflationRateTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_inflation_rate_txt"),m_propertyInfo.InflationPercentage);
        costTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(GetCurrentCost(), 2));
    }

    private long GetCurrentCost()
    {
        // Each unit counted in TotalOwnedQty raises the price by InflationPercentage of the
        // running cost, and Convert.ToInt64 rounds each step. Example: BaseCost 1000 at 10 percent
        // with two owned gives 1000 + 100 = 1100, then 1100 + 110 = 1210. With none owned the
        // result is BaseCost.
        long cost = m_propertyInfo.BaseCost;

        for (int i = 0; i < m_propertyInfo.TotalOwnedQty; i++)
        {
            cost += System.Convert.ToInt64(cost * m_propertyInfo.InflationPercentage / 100.0f);
        }

        return cost;
    }

    public void BuyBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        // This button does not buy anything itself: it opens the info popup, and while the
        // first-time tutorial is unfinished it also moves the tutorial to its next step.
        InfoBtnDelegate();
        if (!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            m_menuManager.ftueMgr.NextFTUEStep();
        }
    }

    public void GotoBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        // Uses the same gating-facility lookup as ShowActivatePanel. The facility popup gets its
        // data and screen manager before it is queued, so it opens on that facility.
        FacilityPropertyInfo facilityPropertyInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == m_propertyInfo.UnlockLevelOfPropertyID);
        if (facilityPropertyInfo != null)
        {
            m_propertiesScrMgr.facilityPropertyInfoPopup.FacilityPropertyInfoObj = facilityPropertyInfo;
            m_propertiesScrMgr.facilityPropertyInfoPopup.PropertiesScrMgr = m_propertiesScrMgr;
            m_menuManager.ShowPopupInQueue(m_propertiesScrMgr.facilityPropertyInfoPopup);

        }
        else
        {
            Debug.Log(string.Format("Unlock ID {0} of {1} is not correct", m_propertyInfo.UnlockLevelOfPropertyID, m_propertyInfo.PropertyName));
        }
    }

    public void InfoBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        // The popup's data is set before it is queued, so it opens on this property.
        m_infoPopup.IncomePropertyInfoObj = m_propertyInfo;
        m_infoPopup.PropertiesScrMgr = m_propertiesScrMgr;
        BaseUI.m_menuManager.ShowPopupInQueue(m_infoPopup);
    }

    #endregion

    #region Class_Properties

    /// <summary>
    /// Null until FillDetails has run.
    /// </summary>
    public PropertiesScreenManager PropertiesScreenManagerObj
    {
        get { return m_propertiesScrMgr; }
    }

    #endregion
}
