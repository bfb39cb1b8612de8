/*
 * Shows one income property in a popup where the player buys or sells it in adjustable quantities.
 * When none are owned and the unlocking facility is too low, it shows a lock panel that links to
 * that facility instead. A caller sets IncomePropertyInfoObj, and usually PropertiesScrMgr, before
 * the popup is enabled; OnEnable then fills the texts and picks the panel. The panel code and the
 * button handlers share m_buyCount, m_sellCount and m_totalCost: every buy-count change recomputes
 * m_totalCost, and BuyProperty spends exactly that stored value. Each purchase or sale updates
 * cash and holdings, refreshes the top panel and properties screen, and logs an analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

public class IncomePropertyInfoPopup : BasePopup
{
    public GameObject detailPanel;
    public GameObject lockPanel;

    public Text nameTxt;
    public NumberChangeNotification propertyOwnedTxt;
    public Image propertyImg;
    public Text incomeRateTxt;
    public Text inflationRateTxt;
    public Text costTxt;

    public Text totalSellCostVal;
    public Text sellCountTxt;

    public Text totalCostVal;
    public Text buyCountTxt;

    public Button sellBtn;
    public Text unlockTxt;

    public LimitReachedPopup limitPopup;

    IncomePropertyInfo m_propertyInfo;
    PropertiesScreenManager m_propertiesScrMgr;

    /// <summary>
    /// Quantities chosen on the sell and buy steppers; Awake sets both to 1, and they keep their
    /// values while the same instance is reopened.
    /// </summary>
    int m_sellCount;
    int m_buyCount;
    /// <summary>
    /// Cash cost of buying m_buyCount units, last set by CalcTotalCost and deducted as-is by
    /// BuyProperty.
    /// </summary>
    long m_totalCost;

    /// <summary>
    /// Headquarter level minus one, used as a zero-based index into MaxQtyLimits, so headquarter
    /// level 1 reads index 0.
    /// </summary>
    int m_mainFacilityLevel;

    #region Inherited_Methods

    void Awake()
    {
        base.Awake();

        m_sellCount = 1;
        m_buyCount = 1;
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

        // Nothing is filled in until a property has been assigned, so IncomePropertyInfoObj must
        // be set before the popup is enabled.
        if (m_propertyInfo != null)
        {
            m_mainFacilityLevel = MyProfile.Instance.PropertiesMgrObj.Headquarter.CurrentLevel - 1;

            nameTxt.text = m_propertyInfo.PropertyName;
            incomeRateTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_income_rate"), Utility.FormatNumber(m_propertyInfo.IncomePerHour, 2));
            inflationRateTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_inflation_rate_txt"), m_propertyInfo.InflationPercentage);
            costTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_current_property_cost_txt"), "#CASH", Utility.FormatNumber(GetCurrentCost(), 2));
            // Passing the literal "{0}" as the first format argument leaves a {0} placeholder in
            // the produced text, with only the per-property maximum filled in; SetNumber receives
            // the owned quantity alongside that text.
            propertyOwnedTxt.SetNumber(m_propertyInfo.OwnedQty, string.Format(LangaugesTextManager.Instance.GetTextById("custom_properties_owned_txt"), "{0}", m_propertyInfo.MaxQtyLimits[m_mainFacilityLevel]));

            // Resources.Load returns null for a missing image, and in that case the previous
            // sprite stays on screen.
            Texture2D propertyTexture = Resources.Load("images/properties/income/popup/" + m_propertyInfo.PropertyImage) as Texture2D;

            if (propertyTexture != null)
            {
                // The sprite covers the whole texture, with its pivot at the centre.
                propertyImg.sprite = Sprite.Create(propertyTexture, new Rect(0, 0, propertyTexture.width, propertyTexture.height), new Vector2(0.5f, 0.5f));
            }
            
            ShowActivatePanel();
        }
    }

    #endregion

    #region Operation

    /// <summary>
    /// Price of the next single unit: BaseCost is compounded by InflationPercentage once for each
    /// unit in TotalOwnedQty, and each step is rounded to a whole number through Convert.ToInt64.
    /// Example: BaseCost 1000, 10 percent and 2 owned gives 1000, then 1100, then 1210.
    /// </summary>
    long GetCurrentCost()
    {
        long cost = m_propertyInfo.BaseCost;

        for (int i = 0; i < m_propertyInfo.TotalOwnedQty; i++)
            cost += System.Convert.ToInt64((cost * m_propertyInfo.InflationPercentage) / 100.0f);

        return cost;
    }

    /// <summary>
    /// Sums qtyToBuy units, starting from GetCurrentCost, where each unit costs the previous one
    /// plus inflation. Example with a current cost of 1210 and 10 percent: the units cost 1210,
    /// 1331 and 1464 (133.1 rounds to 133), so buying 3 stores 4005. A qtyToBuy of zero or less
    /// leaves m_totalCost at 0.
    /// </summary>
    void CalcTotalCost(int qtyToBuy)
    {
        long unitCost = GetCurrentCost();
        m_totalCost = 0;

        for (int i = 0; i < qtyToBuy; i++)
        {
            m_totalCost += unitCost;
            unitCost += System.Convert.ToInt64((unitCost * m_propertyInfo.InflationPercentage) / 100.0f);
        }
    }

    /// <summary>
    /// The lock panel appears only when none are owned and the unlocking facility is below the
    /// required level; with no or an unknown unlock id nothing gates buying. Once any are owned,
    /// buying stays open whatever the facility level.
    /// </summary>
    void ShowActivatePanel()
    {
        if (m_propertyInfo.OwnedQty == 0)
        {
            //From unlockable Id to Facility name and with that check if user can buy or not.
            FacilityPropertyInfo unlockFacility = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == m_propertyInfo.UnlockLevelOfPropertyID);
            if (unlockFacility == null)
                Debug.Log(string.Format("Unlock ID {0} of {1} is not correct", m_propertyInfo.UnlockLevelOfPropertyID, m_propertyInfo.PropertyName));

            if (unlockFacility == null || unlockFacility.CurrentLevel >= m_propertyInfo.UnlockPropertyLevel)
            {
                ShowBuyPanel();
            }
            else
            {
                // unlockFacility cannot be null in this branch, because a null match takes the buy
                // path above.
                unlockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_property_buy_requirement_txt"), unlockFacility.PropertyName, m_propertyInfo.UnlockPropertyLevel);
                ShowLockPanel();
            }
        }
        else
        {
            ShowBuyPanel();
        }
    }

    void ShowLockPanel()
    {
        lockPanel.SetActive(true);
        detailPanel.SetActive(false);
    }

    /// <summary>
    /// Shows the buy panel, refreshes the buy total for the current count and keeps the sell count
    /// within what is owned.
    /// </summary>
    void ShowBuyPanel()
    {
        lockPanel.SetActive(false);
        detailPanel.SetActive(true);

        CalcTotalCost(m_buyCount);
        totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_totalCost, 2));

        // With units owned, a sell count of 0 is raised to 1. The clamp below then caps it at
        // OwnedQty, so with nothing owned it drops to 0 and the sell total reads zero. Example: 3
        // owned and a count of 5 gives 3.
        if (m_propertyInfo.OwnedQty > 0)
        {
            sellBtn.interactable = true;
            if (m_sellCount == 0)
            {
                m_sellCount = 1;
            }
        }
        else
        {
            sellBtn.interactable = false;
        }
        
        if(m_sellCount > m_propertyInfo.OwnedQty)
        {
            m_sellCount = m_propertyInfo.OwnedQty;
        }

        sellCountTxt.text = string.Format("{0}", m_sellCount);
        totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_propertyInfo.SellingCost * m_sellCount, 2));
    }

    #endregion

    #region Public_Methods

    public IncomePropertyInfo IncomePropertyInfoObj
    {
        get { return m_propertyInfo; }
        set { m_propertyInfo = value; }
    }

    public PropertiesScreenManager PropertiesScrMgr
    {
        get { return m_propertiesScrMgr; }
        set { m_propertiesScrMgr = value; }
    }

    #endregion

    #region Buttons_Delegate

    /// <summary>
    /// Completes a purchase, either straight from BuyBtnDelegate after its checks pass or later
    /// through the listener handed to NotEnoughResourcePopup. It spends the stored m_totalCost,
    /// adds m_buyCount units and recomputes profile income. It then recomputes the unit-cost and
    /// total-cost texts from the updated property data.
    /// </summary>
    void BuyProperty()
    {
        int mainFacilityLevel = MyProfile.Instance.PropertiesMgrObj.Headquarter.CurrentLevel - 1;

        MyProfile.Instance.CurrencyBalance.SubtrackCash(m_totalCost);
        
        TopPanelManager.Instance.UpdateCashPanel();
        m_propertyInfo.AddOwned(m_buyCount);
        MyProfile.Instance.PropertiesMgrObj.UpdateIncomePropertyCountAndIncome();

        TopPanelManager.Instance.UpdatePower();

        if (MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.valuable].SetHonorValue(MyProfile.Instance.StatsObj.CashFlow))
        {
            NotificationSystem.Instance.AddNotification(MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.valuable]);
            BaseUI.m_menuManager.bottomPanelMgr.UpdateNotificationsIndicator();
        }

        propertyOwnedTxt.SetNewNumber(m_propertyInfo.OwnedQty);
        costTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_current_property_cost_txt"), "#CASH", Utility.FormatNumber(GetCurrentCost(), 2));

        CalcTotalCost(m_buyCount);
        totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_totalCost, 2));

        // A disabled sell button means nothing was owned before this purchase; since units were
        // just added, the sell count is reset to 1 and selling is enabled.
        if (!sellBtn.interactable)
        {
            m_sellCount = 1;
            sellCountTxt.text = string.Format("{0}", m_sellCount);
            totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_propertyInfo.SellingCost * m_sellCount, 2));
            sellBtn.interactable = true;
        }

        if (m_propertiesScrMgr != null)
        {
            m_propertiesScrMgr.UpdateInfo();
            m_propertiesScrMgr.UpdateListing();
        }

        // The accertion honor grows by the number of units bought in this purchase.
        if (MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.accertion].IncreaseHonorValue(m_buyCount, true))
        {
            NotificationSystem.Instance.AddNotification(MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.accertion]);
            BaseUI.m_menuManager.bottomPanelMgr.UpdateNotificationsIndicator();
        }
    }

    /// <summary>
    /// The checks run in order: the overall property cap from the headquarter level, then this
    /// property's own cap, then cash. Each failing check fills and queues a popup and closes this
    /// one, so one press shows only one outcome.
    /// </summary>
    public void BuyBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        
        // Example: 48 properties owned overall, a buy count of 5 and an influencing value of 50
        // gives 53 > 50, so the limit popup opens.
        if(MyProfile.Instance.StatsObj.PropertiesOwned + m_buyCount > MyProfile.Instance.PropertiesMgrObj.Headquarter.CurrentLevelInfo.InfluecingValue)
        {
            limitPopup.titleTxt.text = LangaugesTextManager.Instance.GetTextById("income_properties_txt");
            limitPopup.infoTxt1.text = LangaugesTextManager.Instance.GetTextById("limit_reached_txt");
            limitPopup.infoTxt2.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_total_properties_limit_txt"), MyProfile.Instance.StatsObj.PropertiesOwned, MyProfile.Instance.PropertiesMgrObj.Headquarter.CurrentLevelInfo.InfluecingValue);
            limitPopup.infoTxt3.text = LangaugesTextManager.Instance.GetTextById("total_income_properties_limit_info_txt");
            limitPopup.LimitType = eLimitType.Property;

            BaseUI.m_menuManager.ShowPopupInQueue(limitPopup);
            base.CloseDelegate();
            return;
        }
        
        int mainFacilityLevel = MyProfile.Instance.PropertiesMgrObj.Headquarter.CurrentLevel - 1;

        // Uses the same zero-based headquarter index as OnEnable; OwnedQty plus the buy count must
        // not exceed this property's limit for that level.
        if (m_propertyInfo.OwnedQty + m_buyCount > m_propertyInfo.MaxQtyLimits[mainFacilityLevel])
        {
            limitPopup.titleTxt.text = m_propertyInfo.PropertyName;
            limitPopup.infoTxt1.text = LangaugesTextManager.Instance.GetTextById("limit_reached_txt");
            limitPopup.infoTxt2.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_individual_property_mimt_txt"), m_propertyInfo.PropertyName, m_propertyInfo.OwnedQty, m_propertyInfo.MaxQtyLimits[mainFacilityLevel]);
            limitPopup.infoTxt3.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_income_properties_limit_info_txt"), m_propertyInfo.PropertyName);
            limitPopup.LimitType = eLimitType.Property;

            BaseUI.m_menuManager.ShowPopupInQueue(limitPopup);
            base.CloseDelegate();
            return;
        }

        if (MyProfile.Instance.CurrencyBalance.BalanceCash >= m_totalCost)
        {
            BuyProperty();

            // During the first-time tutorial, a purchase also closes the popup, then advances and
            // saves the tutorial step.
            if(!FTUEConfigManager.Instance.IsFTUECompleted)
            {
                base.CloseDelegate();
                BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
                FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
            }

            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("PropertyID", m_propertyInfo.PropertyID));
            parameters.Add(new Parameter("PropertiesBought", m_buyCount));
            parameters.Add(new Parameter("CashSpent", m_totalCost));
            
            CustomAnalyticsEvent.LogEvent("PropertyBought", parameters);
        }
        else
        {
            // Shortfall handed to the resource popup: a total of 4005 against a balance of 3000
            // asks for 1005. BuyProperty is registered as its listener so the purchase can
            // complete from there.
            long quantity = m_totalCost - MyProfile.Instance.CurrencyBalance.BalanceCash;

            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Cash;
            NotEnoughResourcePopup.Instance.Quantity = quantity;
            NotEnoughResourcePopup.Instance.AddListner(BuyProperty);

            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);

            base.CloseDelegate();
        }
    }

    /// <summary>
    /// Stepping down from 1 wraps to BuyMaxLimit, and the plus button wraps from BuyMaxLimit back
    /// to 1, so the count cycles through 1..BuyMaxLimit.
    /// </summary>
    public void BuyMinusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        
        m_buyCount--;

        if (m_buyCount < 1)
        {
            m_buyCount = m_propertyInfo.BuyMaxLimit;
        }

        buyCountTxt.text = string.Format("{0}", m_buyCount);

        CalcTotalCost(m_buyCount);
        totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_totalCost, 2));
    }

    public void BuyPlusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        
        m_buyCount++;

        if (m_buyCount > m_propertyInfo.BuyMaxLimit)
        {
            m_buyCount = 1;
        }

        buyCountTxt.text = string.Format("{0}", m_buyCount);
        
        CalcTotalCost(m_buyCount);
        totalCostVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_totalCost, 2));
    }

    /// <summary>
    /// Stepping down from 1 wraps to OwnedQty; with nothing owned, that sets the count to 0.
    /// </summary>
    public void SellMinusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        
        m_sellCount--;

        if (m_sellCount < 1)
        {
            m_sellCount = m_propertyInfo.OwnedQty;
        }

        sellCountTxt.text = string.Format("{0}", m_sellCount);
        totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_propertyInfo.SellingCost * m_sellCount, 2));
    }

    /// <summary>
    /// Stepping past OwnedQty wraps to 1, or to 0 when nothing is owned, so the count cycles
    /// through 1..OwnedQty.
    /// </summary>
    public void SellPlusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        
        m_sellCount++;

        if (m_sellCount > m_propertyInfo.OwnedQty)
        {
            if (m_propertyInfo.OwnedQty > 0)
            {
                m_sellCount = 1;
            }
            else
            {
                m_sellCount = 0;
            }
        }

        sellCountTxt.text = string.Format("{0}", m_sellCount);
        totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_propertyInfo.SellingCost * m_sellCount, 2));
    }

    /// <summary>
    /// Finds the unlocking facility the same way ShowActivatePanel does and opens its popup in
    /// place of this one. When the lookup fails, it only writes a log line and this popup stays
    /// open.
    /// </summary>
    public void GotoBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        //From unlockable Id to Facility name and from that facility name if facility popup opens.
        FacilityPropertyInfo facilityInfoObj = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == m_propertyInfo.UnlockLevelOfPropertyID);
        if (facilityInfoObj != null)
        {
            m_propertiesScrMgr.facilityPropertyInfoPopup.FacilityPropertyInfoObj = facilityInfoObj;
            m_propertiesScrMgr.facilityPropertyInfoPopup.PropertiesScrMgr = m_propertiesScrMgr;
            BaseUI.m_menuManager.ShowPopupInQueue(m_propertiesScrMgr.facilityPropertyInfoPopup);
            base.CloseDelegate();
        }
        else
        {
            Debug.Log(string.Format("Unlock ID {0} of {1} is not correct", m_propertyInfo.UnlockLevelOfPropertyID, m_propertyInfo.PropertyName));
        }
    }

    /// <summary>
    /// Selling is refused when unit upkeep exceeds total hourly income minus one unit's
    /// IncomePerHour. Example: upkeep 500, income 550 and property income 100 gives 500 &gt; 450,
    /// so an info popup explains and this one closes.
    /// </summary>
    public void SellBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        if (MyProfile.Instance.UnitMgrObj.TotalUpkeep > MyProfile.Instance.StatsObj.TotalIncomePerHour - m_propertyInfo.IncomePerHour)
        {
            InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("low_cash_flow_title"), LangaugesTextManager.Instance.GetTextById("unable_to_sell_properties_info_txt"));
            base.CloseDelegate();
            return;
        }

        // Price and count are captured before the sell count can be clamped below, so the
        // analytics event reports what was actually sold.
        long soldPrice = m_propertyInfo.SellingCost * m_sellCount;
        int soldCount = m_sellCount;
        MyProfile.Instance.CurrencyBalance.AddCash(soldPrice);

        TopPanelManager.Instance.UpdateCashPanel();
        m_propertyInfo.SubtrackOwned(m_sellCount);
        MyProfile.Instance.PropertiesMgrObj.UpdateIncomePropertyCountAndIncome();

        TopPanelManager.Instance.UpdatePower();
        propertyOwnedTxt.SetNewNumber(m_propertyInfo.OwnedQty);

        if (m_propertiesScrMgr != null)
        {
            m_propertiesScrMgr.UpdateInfo();
            m_propertiesScrMgr.UpdateListing();
        }

        // After the sale, the count is capped at what remains: selling 2 of 2 leaves 0, sets the
        // count to 0 and disables the sell button.
        if (m_propertyInfo.OwnedQty < m_sellCount)
        {
            m_sellCount = m_propertyInfo.OwnedQty;
            sellCountTxt.text = string.Format("{0}", m_sellCount);
            totalSellCostVal.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_sell_cost"), "#CASH", Utility.FormatNumber(m_propertyInfo.SellingCost * m_sellCount, 2));
        }
        if (m_propertyInfo.OwnedQty <= 0)
        {
            sellBtn.interactable = false;
        }

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("PropertyID", m_propertyInfo.PropertyID));
        parameters.Add(new Parameter("PropertiesSold", soldCount));
        parameters.Add(new Parameter("CashEarned", soldPrice));
        
        CustomAnalyticsEvent.LogEvent("PropertySold", parameters);
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();

        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }

    #endregion

}
