/*
 * Shows the cost of topping supplies back up to the maximum and carries out the refill. OnEnable
 * sets the missing quantity and the price each time the popup appears, and RefillBtnDelegate later
 * uses both. If gold covers the price, the gold is taken and the supplies refilled; otherwise a
 * not-enough-gold popup is queued. The callback set with AddListner runs only after a successful
 * refill.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using Firebase.Analytics;
public class SupplyRefillPopup : BasePopup
{
    public Text refillCostTxt;
    int m_supplyRate;
    int m_qty;
    int m_refillCost;
    int m_freeSupplyRefill;
    System.Action m_refillCallback;

    //======================================
    #region MONOBEHAVIOUR_METHODS
    //======================================
    void Awake()
    {
        base.Awake();

        // Missing supplies divided by this rate give the gold price.
        m_supplyRate = (int)GameConfigDataManager.Instance.ConfigDataList["supply_refill_rate"];
    }

    void Start()
    {
        base.Start();
    }

    void Update()
    {
        base.Update();
    }

    void OnEnable()
    {
        base.OnEnable();

        // Recomputed on every showing, so the price follows the supply count at that moment.
        m_qty = EnergyManager.Instance.SupplyObj.MaxEnergyCount - EnergyManager.Instance.SupplyObj.CurrentEnergyCount;
        // Integer division truncates, e.g. max 50, current 20, rate 10 gives qty 30 and cost 3,
        // while qty 25 gives cost 2.
        m_refillCost = m_qty / m_supplyRate;

        // Counts the refills taken at zero cost.
        m_freeSupplyRefill = ServerPlayerPref.GetInt("FreeSupplyRefill", 0);
        // While fewer than three have been used (counts 0, 1, 2), the refill is free whatever is
        // missing.
        if (m_freeSupplyRefill < 3)
        {
            m_refillCost = 0;
        }

        // Zero can also come from truncation, e.g. qty 5 with rate 10, which is shown as free too.
        if (m_refillCost == 0)
        {
            refillCostTxt.text = LangaugesTextManager.Instance.GetTextById("free_txt");
        }
        else
        {
            refillCostTxt.text = string.Format("#GOLD {0}", m_refillCost);
        }
    }

    void OnDisable()
    {
        // However the popup is hidden (closed, refilled, or by a screen change), the callback goes
        // with it, so a later showing without AddListner never runs another screen's action.
        m_refillCallback = null;
    }
    #endregion
    //======================================


    //======================================
    #region PUBLIC_METHODS
    //======================================
    public void AddListner(System.Action refillCallback)
    {
        m_refillCallback = refillCallback;
    }
    #endregion
    //======================================


    //======================================
    #region UI_CALLBACKS
    //======================================
    public void RefillBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        if (MyProfile.Instance.CurrencyBalance.BalanceGold >= m_refillCost)
        {
            MyProfile.Instance.CurrencyBalance.SubtrackGold(m_refillCost);
            TopPanelManager.Instance.UpdateGoldPanel();
            EnergyPanelManager.Instance.FullRechargeSupply();

            // Kept in a local before closing, because hiding runs OnDisable, which clears the
            // field.
            System.Action refillCallback = m_refillCallback;
            base.CloseDelegate();

            // The counter grows on any zero-cost refill, including ones that are free only through
            // truncation.
            if (m_refillCost == 0)
            {
                m_freeSupplyRefill++;
                ServerPlayerPref.SetInt("FreeSupplyRefill", m_freeSupplyRefill);
            }

            if (refillCallback != null)
            {
                refillCallback();
            }

            List<Parameter> parameters = new List<Parameter>();
            // Source reflects only the price, not which rule made it zero.
            if (m_refillCost > 0)
                parameters.Add(new Parameter("Source", "GOLD"));
            else
                parameters.Add(new Parameter("Source", "FREE"));

            parameters.Add(new Parameter("GoldSpent", m_refillCost));
            parameters.Add(new Parameter("SuppliesEarned", m_qty));
            CustomAnalyticsEvent.LogEvent("RefillSupplies", parameters);
        }
        else
        {
            // The shortfall, e.g. cost 3 with balance 1 asks for 2 more gold.
            long resourceQty = m_refillCost - MyProfile.Instance.CurrencyBalance.BalanceGold;
            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
            NotEnoughResourcePopup.Instance.Quantity = resourceQty;
            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);

            base.CloseDelegate();
        }
    }

    public void ItemsBtnDelegate()
    {
        // Set before ShowScreen so the items screen can return to the screen that was current.
        BaseUI.m_menuManager.itemsScrMgr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.itemsScrMgr);
        BaseUI.m_menuManager.itemsScrMgr.invetoryToggle.isOn = true;
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();

        m_refillCallback = null;
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
    #endregion
    //======================================
}
