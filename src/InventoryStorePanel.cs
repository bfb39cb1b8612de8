/*
 * Shows one purchasable inventory pack and hands it to the items screen's buy popup. Awake uses
 * the serialized itemType to pick both the pack's gold cost from the config data and its matching
 * entry from the inventory list. OnEnable fills the name, owned count and cost text from those two
 * values, and UpdatePanel refreshes only the owned count. BuyBtnDelegate gives the popup the same
 * item, the cost and this panel before queueing it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryStorePanel : BasePanel
{
    [SerializeField]
    private eInventoryItemType itemType;

    [SerializeField]
    private Text packNameTxt = null;

    [SerializeField]
    private Text costTxt = null;

    [SerializeField]
    private Text currentOwnTxt = null;

    /// <summary>
    /// Set once in Awake from a config key, and stays 0 when itemType matches none of the six
    /// cases.
    /// </summary>
    private long m_cost;
    private int m_ownCount;

    [SerializeField]
    private ItemsScreenManager itemsScrMgr = null;

    /// <summary>
    /// Assigned only in Awake. OnEnable and UpdatePanel read its fields, so they depend on Awake
    /// having found a matching PackId.
    /// </summary>
    private InventoryItemInfo m_inventoryItem;

    public InventoryStorePanel()
    {
    }

    public void BuyBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        // The popup belongs to the items screen, so all three fields are overwritten before each
        // queueing to point it at this pack.
        this.itemsScrMgr.inventoryItemBuyPopup.InventoryItemInfoObj = this.m_inventoryItem;
        this.itemsScrMgr.inventoryItemBuyPopup.Cost = this.m_cost;
        this.itemsScrMgr.inventoryItemBuyPopup.BasePanelObj = this;
        BaseUI.m_menuManager.ShowPopupInQueue(this.itemsScrMgr.inventoryItemBuyPopup);
    }

    private void Awake()
    {
        base.Awake();
        // Each case pairs one config cost key with one PackId. Any other itemType leaves both
        // m_cost and m_inventoryItem unassigned.
        switch (this.itemType)
        {
            case eInventoryItemType.Supplies:
                this.m_cost = GameConfigDataManager.Instance.ConfigDataList["supply_pack_cost"];
                // List.Find returns the first entry whose PackId matches, or the type's default
                // when none does.
                this.m_inventoryItem = InventorySystem.Instance.InventoryList.Find(x => x.PackId == "supplies_pack1");
                break;
            case eInventoryItemType.Ammo:
                this.m_cost = GameConfigDataManager.Instance.ConfigDataList["ammo_pack_cost"];
                this.m_inventoryItem = InventorySystem.Instance.InventoryList.Find(x => x.PackId == "ammo_pack1");
                break;
            case eInventoryItemType.BronzeShield:
                this.m_cost = GameConfigDataManager.Instance.ConfigDataList["eight_hrs_shield_cost"];
                this.m_inventoryItem = InventorySystem.Instance.InventoryList.Find(x => x.PackId == "shield_pack1");
                break;
            case eInventoryItemType.SilverShield:
                this.m_cost = GameConfigDataManager.Instance.ConfigDataList["one_day_shield_cost"];
                this.m_inventoryItem = InventorySystem.Instance.InventoryList.Find(x => x.PackId == "shield_pack2");
                break;
            case eInventoryItemType.GoldShield:
                this.m_cost = GameConfigDataManager.Instance.ConfigDataList["three_days_shield_cost"];
                this.m_inventoryItem = InventorySystem.Instance.InventoryList.Find(x => x.PackId == "shield_pack3");
                break;
            case eInventoryItemType.PlatinumShield:
                this.m_cost = GameConfigDataManager.Instance.ConfigDataList["seven_days_shield_cost"];
                this.m_inventoryItem = InventorySystem.Instance.InventoryList.Find(x => x.PackId == "shield_pack4");
                break;
        }
        Debug.Log(this.m_inventoryItem);
    }

    private void OnEnable()
    {
        this.packNameTxt.text = this.m_inventoryItem.PackName;
        // The localized template receives the pack's Quantity as its {0} argument.
        this.currentOwnTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_shield_owned_txt"), this.m_inventoryItem.Quantity);
        // A cost of 250 produces the text "#GOLD 250".
        this.costTxt.text = string.Format("#GOLD {0}", this.m_cost);
    }

    public override void UpdatePanel()
    {
        // Name and cost are fixed once Awake has run, so only the owned count can change here.
        this.currentOwnTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_shield_owned_txt"), this.m_inventoryItem.Quantity);
    }

    private void Start()
    {
        base.Start();
    }

    private void Update()
    {
        base.Update();
    }
}
