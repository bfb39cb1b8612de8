/*
 * Shows one inventory pack with its image, name and remaining quantity, and applies the pack's
 * content when the player uses it. UseBtnDelegate branches on item type. Cash, gold, XP and skill
 * points are applied at once and then pass to a shared tail. Supplies, ammo and the four shield
 * types go to helpers that may ask for confirmation first and then run the same tail themselves.
 * That tail shows the screen's feedback panel, consumes one pack, refreshes the count and, at
 * zero, removes the pack from the screen manager's list and destroys this panel. A declined
 * confirmation, or a supply or ammo bar that is already full, consumes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Facebook.Unity;
using Firebase.Analytics;

public class InventoryItemPackPanel : BasePanel
{
    [SerializeField]
    private Image itemImg;

    [SerializeField]
    private Text itemNameTxt;
    [SerializeField]
    private Text itemQtyTxt;

    [SerializeField]
    private Button useBtn;


    private InventoryItemInfo m_inventoryItemInfo;
    private ItemsScreenManager m_itemsScrMgr;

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
    }

    #endregion

    #region Class_Functions

    /// <summary>
    /// After a use only the quantity changes, so this is all that UpdatePanel refreshes.
    /// FillDetails calls it to show the first value.
    /// </summary>
    public override void UpdatePanel()
    {
        itemQtyTxt.text = string.Format("{0}", m_inventoryItemInfo.Quantity);
    }

    public void FillDetails(InventoryItemInfo itemInfo, ItemsScreenManager itemsScrMgr)
    {
        m_inventoryItemInfo = itemInfo;
        m_itemsScrMgr = itemsScrMgr;


        // The pack image is loaded from Resources by PackImage; if nothing loads, the sprite
        // already on the image stays.
        Texture2D texture = Resources.Load("images/inventory/" + m_inventoryItemInfo.PackImage) as Texture2D;
        if (texture != null)
        {
            itemImg.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        itemNameTxt.text = string.Format("{0}", m_inventoryItemInfo.PackName);

        UpdatePanel();
    }

    public void UseBtnDelegate()
    {
        // A pack with no quantity left does nothing when used.
        if (m_inventoryItemInfo.Quantity > 0)
        {
            switch (m_inventoryItemInfo.ItemType)
            {
                case eInventoryItemType.Cash:
                    // Cash, gold, XP and skill points add ContentQuantity directly and break to
                    // the shared tail after the switch. The top bar is refreshed for cash, gold
                    // and XP.
                    MyProfile.Instance.CurrencyBalance.AddCash(m_inventoryItemInfo.ContentQuantity);
                    TopPanelManager.Instance.UpdateCashPanel();
                    break;

                case eInventoryItemType.Gold:
                    MyProfile.Instance.CurrencyBalance.AddGold(m_inventoryItemInfo.ContentQuantity);
                    TopPanelManager.Instance.UpdateGoldPanel();
                    break;

                case eInventoryItemType.XP:
                    // ContentQuantity is cast to int here. When AddXP returns true, the level-up
                    // popup is queued with the new level data; the level bar is refreshed either
                    // way.
                    if(PlayerLevelManager.Instance.AddXP((int)m_inventoryItemInfo.ContentQuantity))
                    {
                        LevelUpPopup.Instance.PlayerLevelDataObj = PlayerLevelManager.Instance.PlayerLevelDataObj;
                        m_menuManager.ShowPopupInQueue(LevelUpPopup.Instance);
                    }
                    TopPanelManager.Instance.UpdateLevelPanel();
                    break;

                case eInventoryItemType.SkillPoints:
                    MyProfile.Instance.AddSkillPoints((int)m_inventoryItemInfo.ContentQuantity);
                    break;

                // Supplies, ammo and shields return instead of breaking because their helpers, or
                // the confirmation callbacks, consume the pack themselves. This keeps a declined
                // or refused use from consuming a pack.
                case eInventoryItemType.Supplies:
                    UseSupplies();
                    return;

                case eInventoryItemType.Ammo:
                    UseAmmo();
                    return;

                case eInventoryItemType.BronzeShield:
                    // Replacing an active shield needs a YES in the confirm popup; any other
                    // answer keeps the pack. With no active shield, the eight-hour shield starts
                    // at once.
                    if(ShieldManager.Instance.IsShieldActive)
                    {
                        ConfirmPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("eight_hrs_shield_title"), LangaugesTextManager.Instance.GetTextById("shield_replace_info_txt"), LangaugesTextManager.Instance.GetTextById("confirmation_txt"), ConfirmPopup.eConfirmPopupType.CONFIRM, (ConfirmPopup.eConfirmPopupCallback reVal) => {
                            if (reVal == ConfirmPopup.eConfirmPopupCallback.YES)
                            {
                                // The old type is read before UseShield replaces it, so the
                                // deactivation event names the shield being dropped. Expiry
                                // notification 0 is cancelled because UseShield schedules the new
                                // one under the same id.
                                eShieldType currentActiveShieldType = ShieldManager.Instance.CurrentActiveShieldType;

                                LocalNotification.CancelNotification(eLocalNotifcationType.ShieldExpired, 0);
                                List<Parameter> parameters = new List<Parameter>();
                                parameters.Add(new Parameter("ShieldType", currentActiveShieldType.ToString()));
                                CustomAnalyticsEvent.LogEvent("ShieldDeactivated", parameters);

                                UseShield(eShieldType.EightHrs);

                            }
                        });
                    }
                    else
                    {
                        UseShield(eShieldType.EightHrs);
                    }
                    return;

                // Same flow as the bronze pack, with the one-day shield.
                case eInventoryItemType.SilverShield:
                    if (ShieldManager.Instance.IsShieldActive)
                    {
                        ConfirmPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("one_day_shield_txt"), LangaugesTextManager.Instance.GetTextById("shield_replace_info_txt"), LangaugesTextManager.Instance.GetTextById("confirmation_txt"), ConfirmPopup.eConfirmPopupType.CONFIRM, (ConfirmPopup.eConfirmPopupCallback reVal) => {
                            if (reVal == ConfirmPopup.eConfirmPopupCallback.YES)
                            {
                                eShieldType currentActiveShieldType = ShieldManager.Instance.CurrentActiveShieldType;

                                LocalNotification.CancelNotification(eLocalNotifcationType.ShieldExpired, 0);
                                List<Parameter> parameters = new List<Parameter>();
                                parameters.Add(new Parameter("ShieldType", currentActiveShieldType.ToString()));
                                CustomAnalyticsEvent.LogEvent("ShieldDeactivated", parameters);
                                UseShield(eShieldType.OneDay);
                            }
                        });
                    }
                    else
                    {
                        UseShield(eShieldType.OneDay);
                    }
                    return;

                // Same flow as the bronze pack, with the three-day shield.
                case eInventoryItemType.GoldShield:
                    if (ShieldManager.Instance.IsShieldActive)
                    {
                        ConfirmPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("three_days_shield_txt"), LangaugesTextManager.Instance.GetTextById("shield_replace_info_txt"), LangaugesTextManager.Instance.GetTextById("confirmation_txt"), ConfirmPopup.eConfirmPopupType.CONFIRM, (ConfirmPopup.eConfirmPopupCallback reVal) => {
                            if (reVal == ConfirmPopup.eConfirmPopupCallback.YES)
                            {
                                eShieldType currentActiveShieldType = ShieldManager.Instance.CurrentActiveShieldType;

                                LocalNotification.CancelNotification(eLocalNotifcationType.ShieldExpired, 0);
                                List<Parameter> parameters = new List<Parameter>();
                                parameters.Add(new Parameter("ShieldType", currentActiveShieldType.ToString()));
                                CustomAnalyticsEvent.LogEvent("ShieldDeactivated", parameters);

                                UseShield(eShieldType.ThreeDays);
                            }
                        });
                    }
                    else
                    {
                        UseShield(eShieldType.ThreeDays);
                    }
                    return;

                // Same flow as the bronze pack, with the seven-day shield.
                case eInventoryItemType.PlatinumShield:
                    if (ShieldManager.Instance.IsShieldActive)
                    {
                        ConfirmPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("seven_days_shield_txt"), LangaugesTextManager.Instance.GetTextById("shield_replace_info_txt"), LangaugesTextManager.Instance.GetTextById("confirmation_txt"), ConfirmPopup.eConfirmPopupType.CONFIRM, (ConfirmPopup.eConfirmPopupCallback reVal) => {
                            if (reVal == ConfirmPopup.eConfirmPopupCallback.YES)
                            {
                                eShieldType currentActiveShieldType = ShieldManager.Instance.CurrentActiveShieldType;

                                LocalNotification.CancelNotification(eLocalNotifcationType.ShieldExpired, 0);
                                List<Parameter> parameters = new List<Parameter>();
                                parameters.Add(new Parameter("ShieldType", currentActiveShieldType.ToString()));
                                CustomAnalyticsEvent.LogEvent("ShieldDeactivated", parameters);
                                UseShield(eShieldType.SevenDays);
                            }
                        });
                    }
                    else
                    {
                        UseShield(eShieldType.SevenDays);
                    }
                    return;

            }
            // Shared tail for the types applied at once. A type not listed in the switch also
            // reaches it, which consumes one pack with no other change.
            m_itemsScrMgr.itemUseFeedbackPanel.Show(m_inventoryItemInfo);
            m_inventoryItemInfo.ConsumeQuantity(1);
            UpdatePanel();

            if (m_inventoryItemInfo.Quantity <= 0)
            {
                // The entry is removed from the manager's list before Destroy. Unity finishes
                // destroying at the end of the frame, so the rest of this call still runs.
                m_itemsScrMgr.ItemPackPanelList.Remove(m_inventoryItemInfo.PackId);
                Destroy(this.gameObject);
            }
        }
    }

    private void UseSupplies()
    {
        // A full bar shows an info popup and keeps the pack.
        if(EnergyManager.Instance.SupplyObj.IsFull)
        {
            InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("supply_title"), LangaugesTextManager.Instance.GetTextById("full_supply_info"));
            return;
        }

        int energyCnt = (int)m_inventoryItemInfo.ContentQuantity;
        // If the whole pack would overflow the bar, the player is asked to accept a partial fill.
        // Example: 45 of 50 with a pack of 20 gives diff 5; on YES only 5 are added and the whole
        // pack is still consumed.
        if(EnergyManager.Instance.SupplyObj.CurrentEnergyCount + energyCnt > EnergyManager.Instance.SupplyObj.MaxEnergyCount)
        {
            int diff = EnergyManager.Instance.SupplyObj.MaxEnergyCount - EnergyManager.Instance.SupplyObj.CurrentEnergyCount;

            ConfirmPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("supply_title"), string.Format(LangaugesTextManager.Instance.GetTextById("custom_supplies_add_info_txt"),diff,energyCnt), LangaugesTextManager.Instance.GetTextById("confirmation_txt"), ConfirmPopup.eConfirmPopupType.CONFIRM, (ConfirmPopup.eConfirmPopupCallback reVal) => {
                if (reVal == ConfirmPopup.eConfirmPopupCallback.YES)
                {
                    // Recomputed when YES arrives, so the fill matches the bar at that moment and
                    // not when the popup opened.
                    diff = EnergyManager.Instance.SupplyObj.MaxEnergyCount - EnergyManager.Instance.SupplyObj.CurrentEnergyCount;
                    EnergyPanelManager.Instance.AddSupply(diff);

                   m_itemsScrMgr.itemUseFeedbackPanel.Show(m_inventoryItemInfo);
                    m_inventoryItemInfo.ConsumeQuantity(1);
                    UpdatePanel();

                    if (m_inventoryItemInfo.Quantity <= 0)
                    {
                        m_itemsScrMgr.ItemPackPanelList.Remove(m_inventoryItemInfo.PackId);
                        Destroy(this.gameObject);
                    }
                }
            });
        }
        else
        {
            // The pack fits, so its full content is added without a prompt.
            EnergyPanelManager.Instance.AddSupply(energyCnt);

            m_itemsScrMgr.itemUseFeedbackPanel.Show(m_inventoryItemInfo);
            m_inventoryItemInfo.ConsumeQuantity(1);
            UpdatePanel();

            if (m_inventoryItemInfo.Quantity <= 0)
            {
                m_itemsScrMgr.ItemPackPanelList.Remove(m_inventoryItemInfo.PackId);
                Destroy(this.gameObject);
            }
        }
    }

    private void UseAmmo()
    {
        // Ammo follows the same rules as UseSupplies: a full bar keeps the pack, an overflow asks
        // before a partial fill, and otherwise the whole content is added.
        if (EnergyManager.Instance.AmmoObj.IsFull)
        {
            InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("ammo_title"), LangaugesTextManager.Instance.GetTextById("full_ammo_info"));
            return;
        }

        int energyCnt = (int)m_inventoryItemInfo.ContentQuantity;
        if (EnergyManager.Instance.AmmoObj.CurrentEnergyCount + energyCnt > EnergyManager.Instance.AmmoObj.MaxEnergyCount)
        {
            int diff = EnergyManager.Instance.AmmoObj.MaxEnergyCount - EnergyManager.Instance.AmmoObj.CurrentEnergyCount;
            ConfirmPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("ammo_title"), string.Format(LangaugesTextManager.Instance.GetTextById("custom_ammo_add_info_txt"), diff, energyCnt), LangaugesTextManager.Instance.GetTextById("confirmation_txt"), ConfirmPopup.eConfirmPopupType.CONFIRM, (ConfirmPopup.eConfirmPopupCallback reVal) => {
                if (reVal == ConfirmPopup.eConfirmPopupCallback.YES)
                {
                    // Recomputed when YES arrives, as in UseSupplies.
                    diff = EnergyManager.Instance.AmmoObj.MaxEnergyCount - EnergyManager.Instance.AmmoObj.CurrentEnergyCount;
                    EnergyPanelManager.Instance.AddAmmo(diff);

                    m_itemsScrMgr.itemUseFeedbackPanel.Show(m_inventoryItemInfo);
                    m_inventoryItemInfo.ConsumeQuantity(1);
                    UpdatePanel();

                    if (m_inventoryItemInfo.Quantity <= 0)
                    {
                        m_itemsScrMgr.ItemPackPanelList.Remove(m_inventoryItemInfo.PackId);
                        Destroy(this.gameObject);
                    }
                }
            });
        }
        else
        {
            EnergyPanelManager.Instance.AddAmmo(energyCnt);

            m_itemsScrMgr.itemUseFeedbackPanel.Show(m_inventoryItemInfo);
            m_inventoryItemInfo.ConsumeQuantity(1);
            UpdatePanel();

            if (m_inventoryItemInfo.Quantity <= 0)
            {
                m_itemsScrMgr.ItemPackPanelList.Remove(m_inventoryItemInfo.PackId);
                Destroy(this.gameObject);
            }
        }
    }

    private void UseShield(eShieldType shieldType)
    {
        // After the new shield is activated, its expiry notification is scheduled for
        // TimeRemaining under id 0, the same id the replacement path cancels.
        ShieldManager.Instance.Activate(shieldType);
        EnergyPanelManager.Instance.UpdateShieldPanel();

        LocalNotification.ScheduleNotification(eLocalNotifcationType.ShieldExpired, ShieldManager.Instance.TimeRemaining, string.Empty, 0);

        m_itemsScrMgr.itemUseFeedbackPanel.Show(m_inventoryItemInfo);
        m_inventoryItemInfo.ConsumeQuantity(1);
        UpdatePanel();

        if (m_inventoryItemInfo.Quantity <= 0)
        {
            m_itemsScrMgr.ItemPackPanelList.Remove(m_inventoryItemInfo.PackId);
            Destroy(this.gameObject);
        }


        // The activation event is logged after the consume step. Destroy is deferred by Unity, so
        // this still runs when the last pack is used.
        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("ShieldType", shieldType.ToString()));
        CustomAnalyticsEvent.LogEvent("ShieldActivated", parameters);
    }

    #endregion
}
