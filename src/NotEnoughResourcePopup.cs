/*
 * A single shared popup that tells the player they lack cash or gold. Callers set ResourceType and
 * Quantity on Instance and then queue it. OnEnable reads both to choose between a buy-cash panel
 * with a gold price and a shop button. Buying cash spends gold, credits the cash, runs a one-shot
 * confirm callback and logs an analytics event. If gold is short too, the same popup is switched
 * to gold mode with the gold shortfall and queued again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Firebase.Analytics;
using System.Collections.Generic;

public class NotEnoughResourcePopup : BasePopup 
{
    public enum eResourceType
    {
        Cash,
        Gold,
    }

    #region Variables
    private static NotEnoughResourcePopup m_instance = null;

    public Text titleTxt;
    public Text infoTxt1;
    public Text requiredResourceTxt;
    public Text costTxt;
    public GameObject buyCashPanel;
    public GameObject shopBtn;

    private eResourceType m_type;
    private long m_quantity;
    private long m_cashRate;
    private long m_costOfCash;

    private Action m_confirmCallback;
    #endregion

    #region UnityMethods
    void Awake()
    {
        base.Awake();
        // The first instance to wake becomes the shared one, and any later copy destroys its own
        // GameObject at once, so Instance names the surviving popup.
        if (m_instance == null)
        {
            m_instance = this;
            m_cashRate = GameConfigDataManager.Instance.ConfigDataList["gold_to_cash_rate"];
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    // Use this for initialization
    void Start () {
        base.Start();
    }

	// Update is called once per frame
	void Update () {
        base.Update();
	}
    #endregion

    public static NotEnoughResourcePopup Instance
    {
        get
        {
            return m_instance;
        }
    }

    public void Show()
    {
        BaseUI.m_menuManager.ShowPopupInQueue(this);
    }

    void OnEnable()
    {
        base.OnEnable();
        // ResourceType and Quantity must be set before enabling, because the texts and
        // m_costOfCash are computed only here.
        switch (m_type)
        {
            case eResourceType.Cash:
                buyCashPanel.SetActive(true);
                shopBtn.SetActive(false);
                titleTxt.text = LangaugesTextManager.Instance.GetTextById("not_enough_cash_txt");
                infoTxt1.text = LangaugesTextManager.Instance.GetTextById("not_enough_cash_info_txt");
                requiredResourceTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_required_resource_txt"), "#CASH",Utility.FormatNumber(m_quantity, 2));
                // m_costOfCash is the gold price of the missing cash quantity; BuyBtnDelegate both
                // checks and charges this amount.
                m_costOfCash = Utility.CashToGold(m_quantity);
                costTxt.text = string.Format("#GOLD {0}",m_costOfCash);
                break;
            case eResourceType.Gold:
                buyCashPanel.SetActive(false);
                shopBtn.SetActive(true);
                titleTxt.text = LangaugesTextManager.Instance.GetTextById("not_enough_gold_txt");
                infoTxt1.text = LangaugesTextManager.Instance.GetTextById("not_enough_gold_info_txt");
                requiredResourceTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_required_resource_txt"), "#GOLD", Utility.FormatNumber(m_quantity,2));
                costTxt.text = string.Empty;
                break;
        }
    }

    #region Properties
    public eResourceType ResourceType
    {
        get
        {
            return m_type;
        }
        set
        {
            m_type = value;
        }
    }

    public long Quantity
    {
        get
        {
            return m_quantity;
        }
        set
        {
            m_quantity = value;
        }
    }
    #endregion

    public void ShopBtnDelegate()
    {
        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.shopScr);
        base.CloseDelegate();
    }

    public void AddListner(Action confirmCallback)
    {
        m_confirmCallback = confirmCallback;
    }

    public void BuyBtnDelegate()
    {
        // Relies on OnEnable having computed m_costOfCash for the current quantity in cash mode.
        if(MyProfile.Instance.CurrencyBalance.BalanceGold >= m_costOfCash)
        {
            MyProfile.Instance.CurrencyBalance.SubtrackGold(m_costOfCash);
            TopPanelManager.Instance.UpdateGoldPanel();
            MyProfile.Instance.CurrencyBalance.AddCash(m_quantity);
            TopPanelManager.Instance.UpdateCashPanel();
            if (m_confirmCallback != null)
            {
                // The callback runs once and is then dropped, so a later purchase does not repeat
                // it.
                m_confirmCallback();
                m_confirmCallback = null;
            }
            base.CloseDelegate();
            List<Parameter> _paramObjList = new List<Parameter>();
            _paramObjList.Add(new Parameter("GoldSpent", m_costOfCash));
            _paramObjList.Add(new Parameter("CashEarned", m_quantity));
            CustomAnalyticsEvent.LogEvent("GoldToCash", _paramObjList);
        }
        else
        {
            // The gold still missing: with a cost of 500 gold and a balance of 320, the popup is
            // queued again asking for 180 gold.
            long quantity = m_costOfCash - MyProfile.Instance.CurrencyBalance.BalanceGold;
            // Because duplicates are destroyed in Awake, Instance is this popup, so these lines
            // rewrite its own mode and quantity before it is queued again.
            Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
            Instance.Quantity = quantity;
            BaseUI.m_menuManager.ShowPopupInQueue(Instance);
            base.CloseDelegate();
        }
    }

    public void ItemsBtnDelegate()
    {
        // Stores the current screen as the items screen's back target before switching to it.
        BaseUI.m_menuManager.itemsScrMgr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.itemsScrMgr);
        BaseUI.m_menuManager.itemsScrMgr.invetoryToggle.isOn = true;       
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
}
