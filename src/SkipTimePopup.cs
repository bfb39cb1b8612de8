/*
 * Asks the player to confirm skipping a wait for a gold cost, and runs the caller's callback once
 * the cost is paid. ShowPopup fills the texts, stores the cost and callback, and queues the popup.
 * SkipNowDelegate charges the gold or, on a shortfall, hands off to NotEnoughResourcePopup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SkipTimePopup : BasePopup 
{
    #region Variables
    [SerializeField]
    private Text popupTitle;
    [SerializeField]
    private Text popupMsg;
    [SerializeField]
    private Text skipBtnTxt;
    [SerializeField]
    private Text costTxt;

    private int m_timeSkipCost;

    private Action m_confirmCallback;
    #endregion

    #region UnityMethods
    // Use this for initialization
	void Awake () 
    {
        base.Awake();	
	}
    void Start()
    {
        base.Start();
    }

	// Update is called once per frame
	void Update () 
    {
        base.Update();
	}

    void OnEnable()
    {
        base.OnEnable();
        // Repeats the cost text logic from ShowPopup, so a cost changed through TimeSkipCost
        // before enabling is still shown; a cost of 0 reads as free.
        if(m_timeSkipCost == 0)
        {
            costTxt.text = LangaugesTextManager.Instance.GetTextById("free_txt");
        }
        else
        {
            costTxt.text = string.Format("#GOLD {0}", Utility.FormatNumber(m_timeSkipCost,2));
        }
    }
    #endregion
  
    #region Properties
    public int TimeSkipCost
    {
        get
        {
            return m_timeSkipCost;
        }
        set
        {
            m_timeSkipCost = value;
        }
    }
    #endregion

    public void ShowPopup( string title, string msg, string btnTxt, int timeSkipGoldCost, Action confirmCallback)
    {
        m_confirmCallback = confirmCallback;
        popupTitle.text = title;
        popupMsg.text = msg;
        skipBtnTxt.text = btnTxt;
        m_timeSkipCost = timeSkipGoldCost;
        if (m_timeSkipCost == 0)
        {
            costTxt.text = LangaugesTextManager.Instance.GetTextById("free_txt");
        }
        else
        {
            costTxt.text = string.Format("#GOLD {0}", Utility.FormatNumber(m_timeSkipCost, 2));
        }
        BaseUI.m_menuManager.ShowPopupInQueue(this);
    }

    public void SkipNowDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        // With a cost of 0 the check passes for any non-negative balance and nothing is deducted,
        // so a free skip runs the callback directly.
        if (MyProfile.Instance.CurrencyBalance.BalanceGold >= m_timeSkipCost)
        {
            MyProfile.Instance.CurrencyBalance.SubtrackGold(m_timeSkipCost);
            TopPanelManager.Instance.UpdateGoldPanel();
            // The callback is invoked without a null check, so ShowPopup must have been given one.
            m_confirmCallback();
            base.CloseDelegate();
        }
        else
        {
            // Example: a cost of 50 with a balance of 30 queues the gold popup asking for 20.
            long _valueNeedToAdd = m_timeSkipCost - MyProfile.Instance.CurrencyBalance.BalanceGold;
            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
            NotEnoughResourcePopup.Instance.Quantity = _valueNeedToAdd;
            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
            base.CloseDelegate();
        }
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
}
