/*
 * Lets the player buy a chosen number of one inventory pack with gold. The caller sets
 * InventoryItemInfoObj, Cost (the unit price) and BasePanelObj before the popup is enabled,
 * because OnEnable reads the item and a purchase refreshes the panel. The plus and minus buttons
 * move m_count between 1 and m_maxLimit and recompute m_totalCost and its label. BuyBtnDelegate
 * either spends that total and adds the count to the item, or hands the shortfall to
 * NotEnoughResourcePopup, and it closes the popup in both cases.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Firebase.Analytics;

public class InventoryItemBuyPopup : BasePopup
{
    [SerializeField] private Text titleTxt;
    [SerializeField] private Image packItemImg;
    [SerializeField] private Text packNameTxt;
    [SerializeField] private Text itemCount;
    [SerializeField] private Text costTxt;

    /// <summary>
    /// Chosen quantity, kept within 1..m_maxLimit by the minus and plus buttons.
    /// </summary>
    private int m_count;
    private long m_cost;
    private long m_maxLimit;
    /// <summary>
    /// m_count * m_cost, recomputed whenever the count changes; BuyBtnDelegate charges this value.
    /// </summary>
    private long m_totalCost;

    private InventoryItemInfo m_inventoryItem;
    private BasePanel m_basePanel;

    #region Methods in Monobehaviour
    new void Awake()
    {
        base.Awake();
        // Set only in Awake, so a popup instance that is shown again keeps the count chosen last
        // time rather than restarting at 1.
        m_count = 1;
        m_maxLimit = 10;
    }

    // Use this for initialization
    new void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    new void Update()
    {
        base.Update();
    }

    new void OnEnable()
    {
        base.OnEnable();

        // Item types not listed here leave the title text as it was.
        switch (m_inventoryItem.ItemType)
        {
            case eInventoryItemType.Ammo:
                titleTxt.text = LangaugesTextManager.Instance.GetTextById("ammo_title");
                break;
            case eInventoryItemType.Supplies:
                titleTxt.text = LangaugesTextManager.Instance.GetTextById("supply_title");
                break;
            case eInventoryItemType.BronzeShield:
            case eInventoryItemType.SilverShield:
            case eInventoryItemType.GoldShield:
            case eInventoryItemType.PlatinumShield:
                titleTxt.text = LangaugesTextManager.Instance.GetTextById("shield_activate_title");
                break;
        }

        Texture2D texture = Resources.Load("images/inventory/" + m_inventoryItem.PackImage) as Texture2D;

        // When the image is missing from Resources, the previous sprite stays in place.
        if (texture != null)
        {
            packItemImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        packNameTxt.text = m_inventoryItem.PackName;

        itemCount.text = string.Format("{0}", m_count);

        // The int count is widened to long before multiplying, e.g. 3 packs at 250 gold give 750.
        m_totalCost = m_count * m_cost;

        costTxt.text = string.Format("#GOLD {0}", Utility.FormatNumber(m_totalCost));
    }
    #endregion

    #region Public properties
    public long Cost
    {
        get { return m_cost; }
        set { m_cost = value; }
    }

    public InventoryItemInfo InventoryItemInfoObj
    {
        get { return m_inventoryItem; }
        set { m_inventoryItem = value; }
    }

    public BasePanel BasePanelObj
    {
        get { return m_basePanel; }
        set { m_basePanel = value; }
    }
    #endregion

    #region Delegate methods
    public void BuyBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        if (MyProfile.Instance.CurrencyBalance.BalanceGold >= m_totalCost)
        {
            MyProfile.Instance.CurrencyBalance.SubtrackGold(m_totalCost);
            TopPanelManager.Instance.UpdateGoldPanel();

            m_inventoryItem.AddQuantity(m_count);

            m_basePanel.UpdatePanel();
            base.CloseDelegate();

            List<Parameter> parameters = new List<Parameter>();
            parameters.Add(new Parameter("PackId", m_inventoryItem.PackId));
            // GoldSpent logs the unit price m_cost; the total follows from it together with
            // PackQuantity.
            parameters.Add(new Parameter("GoldSpent", m_cost));
            parameters.Add(new Parameter("PackQuantity", m_count));

            CustomAnalyticsEvent.LogEvent("InventoryPackBought", parameters);
        }
        else
        {
            // Shortfall passed to NotEnoughResourcePopup, e.g. a total of 750 with 500 gold in
            // balance asks for 250 more.
            long requiredQuantity = m_totalCost - MyProfile.Instance.CurrencyBalance.BalanceGold;
            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
            NotEnoughResourcePopup.Instance.Quantity = requiredQuantity;
            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);

            // Closes after queuing the resource popup, so no gold or quantity changes in this
            // branch.
            base.CloseDelegate();
        }
    }

    public void MinusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        // Lower bound of 1: pressing minus at 1 only plays the click.
        if (m_count > 1)
        {
            m_count--;
            itemCount.text = string.Format("{0}", m_count);

            m_totalCost = m_count * m_cost;
            costTxt.text = string.Format("#GOLD {0}", Utility.FormatNumber(m_totalCost));
        }
    }

    public void PlusBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        // Upper bound m_maxLimit (10 from Awake): at 10 a press only plays the click.
        if (m_count < m_maxLimit)
        {
            m_count++;
            itemCount.text = string.Format("{0}", m_count);

            m_totalCost = m_count * m_cost;
            costTxt.text = string.Format("#GOLD {0}", Utility.FormatNumber(m_totalCost));
        }
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
    #endregion
}
