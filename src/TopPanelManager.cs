/*
 * Drives the header bar: avatar, level and XP, power, population, cash, gold and a cash-flow line,
 * plus buttons that jump to the profile, items and shop screens or the cash popup. A static
 * instance is kept, and a later copy destroys its own GameObject in Awake. Each enable starts a
 * coroutine that waits for the end of a frame, credits pending cash flow and daily payout,
 * refreshes the cash display if either added money, rewrites the cash-flow line, waits a second
 * and starts itself again. SaveRaycastTarget and ResetRaycastTarget work as a pair: the first
 * records and switches off raycast hits on all child Graphics, and the second restores the
 * recorded values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TopPanelManager : BaseUI
{
    /// <summary>
    /// Set by the first instance to wake and returned by Instance.
    /// </summary>
    private static TopPanelManager m_instance = null;

    public UIElementMovementTransition backBtn;
    public Text screenTitle;
    public Text populationTxt;

    public Image profileImg;
    public Text playerLevelTxt;
    public Text playerPowerTxt;
    public Slider xpBar;
    public Text playerXPTxt;
    public Transform populationTooltipAnchor;
    public Transform powerTooltipAnchor;

    public NumberChangeNotification cashTxt;
    public NumberChangeNotification goldTxt;
    public Text cashFlowTxt;

    public PlayerProfileScreenManager playerProfileScrMgr;

    public UIElementMovementTransition playerProfilePanel;

    public CashFlowDetailPopup cashFlowDetailPopup;

    public UserRegisterPopup userRegisterPopup;

    private void Awake()
    {
        base.Awake();

        if (m_instance == null)
        {
            m_instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }

        // Startup values use SetNumber; later changes go through SetNewNumber in UpdateCashPanel
        // and UpdateGoldPanel.
        cashTxt.SetNumber(MyProfile.Instance.CurrencyBalance.BalanceCash);
        goldTxt.SetNumber(MyProfile.Instance.CurrencyBalance.BalanceGold);
    }

    // Use this for initialization
    private void Start()
    {
        base.Start();

        // These fill once at start. After that, callers must invoke the Update methods when level,
        // XP, population or power change.
        UpdateProfileImage();
        UpdateLevelPanel();
        UpdatePopulation();
        UpdatePower();
    }

    // Update is called once per frame
    private void Update()
    {
        base.Update();
    }

    private void OnEnable()
    {
        // Unity stops a MonoBehaviour's coroutines when its GameObject is deactivated, so the
        // cash-flow loop is started again on every enable.
        StartCoroutine(UpdateCashFlow());
    }

    public static TopPanelManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    public void UpdateScreenTitle(string title)
    {
        screenTitle.text = title;

        // The back button slides out when the current screen has no back target, and in otherwise.
        if (m_menuManager.CurrentScreen.backScreenObj == null)
        {
            backBtn.MoveOut();
        }
        else
        {
            backBtn.MoveIn();
        }
    }

    public void UpdateProfileImage()
    {
        // The avatar is loaded from Resources by name; if no texture is found, the previous sprite
        // stays.
        Texture2D img = Resources.Load("images/avatars/" + MyProfile.Instance.AvatarImageName) as Texture2D;
        if (img != null)
        {
            profileImg.sprite = Sprite.Create(img, new Rect(0.0f, 0.0f, img.width, img.height), new Vector2(0.5f, 0.5f));
        }
    }

    public void UpdatePower()
    {
        // Total power is recomputed before it is displayed.
        MyProfile.Instance.UpdateTotalPower();

        playerPowerTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_power_val"), Utility.FormatNumber(MyProfile.Instance.Power, 2));
    }

    public void UpdatePopulation()
    {
        // Capacity comes from the barrack's current level value. It stays 0 when the barrack has
        // no level info, so the text reads as units over 0.
        long totalPopulation = 0;

        if (MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo != null)
        {
            totalPopulation = MyProfile.Instance.PropertiesMgrObj.Barrack.CurrentLevelInfo.InfluecingValue;
        }

        populationTxt.text = string.Format("#POPULATION {0}/{1}", Utility.FormatNumber(MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize(), 2), Utility.FormatNumber(totalPopulation, 2));
    }

    public void UpdateLevelPanel()
    {
        playerLevelTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), PlayerLevelManager.Instance.CurrentPlayerLevel);
        // The maximum is set before the value because Slider clamps value to its range; the other
        // order could clip XP against the old maximum.
        xpBar.maxValue = PlayerLevelManager.Instance.RequiredXP;
        xpBar.value = PlayerLevelManager.Instance.CurrentXP;

        playerXPTxt.text = string.Format("#X#P {0}/{1}", PlayerLevelManager.Instance.CurrentXP, PlayerLevelManager.Instance.RequiredXP);
    }

    public void UpdateCashPanel()
    {
        cashTxt.SetNewNumber(MyProfile.Instance.CurrencyBalance.BalanceCash);
    }

    public void UpdateGoldPanel()
    {
        goldTxt.SetNewNumber(MyProfile.Instance.CurrencyBalance.BalanceGold);
    }

    public void PlayerProfileDelegate()
    {
        // The current screen becomes the profile's back target, so its back button returns here.
        playerProfileScrMgr.backScreenObj = m_menuManager.CurrentScreen;
        m_menuManager.ShowScreen(playerProfileScrMgr);

        // A guest is offered to link the account to an e-mail login.
        if (MyProfile.Instance.AuthType == "Device")
        {
            // The callback is assigned before the popup is queued; on success it switches AuthType
            // to "EmailPassword" and shows a confirmation.
            userRegisterPopup.registerCallback = () =>
            {
                MyProfile.Instance.AuthType = "EmailPassword";
                InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("account_linked_title"), LangaugesTextManager.Instance.GetTextById("account_linked_txt"));
            };
            m_menuManager.ShowPopupInQueue(userRegisterPopup);
        }
    }

    public long TimeRemainingForCashFlowCollection
    {
        get
        {
            return 0;
        }
    }

    private IEnumerator UpdateCashFlow()
    {
        // The first pass waits until the end of the current frame before touching balances.
        yield return new WaitForEndOfFrame();

        bool updateCashPanel = false;

        // The two checks are separate ifs, so the daily payout is still checked when cash flow was
        // added.
        if (MyProfile.Instance.CheckAndAddCashFlowToBalance())
        {
            updateCashPanel = true;
        }

        if (BankSystem.Instance.CheckAndAddDailyPayout())
        {
            updateCashPanel = true;
        }


        if (updateCashPanel)
        {
            UpdateCashPanel();
        }

        // The line is blank when cash flow is zero or negative; otherwise it shows the amount and
        // the time left until collection.
        if (MyProfile.Instance.StatsObj.CashFlow > 0)
        {
            cashFlowTxt.text = string.Format("+{0} in {1}", Utility.FormatNumber(MyProfile.Instance.StatsObj.CashFlow, 1), Utility.FormatTime(MyProfile.Instance.TimeRemainingForCashFlowCollection));
        }
        else
        {
            cashFlowTxt.text = string.Empty;
        }

        yield return new WaitForSeconds(1);

        // Each tick starts a new coroutine rather than looping inside this one.
        StartCoroutine(UpdateCashFlow());
    }

    public void PopulationClickDelegate()
    {
        TopTipsManager.Show(eToolTipsAlignment.TopLeft, populationTooltipAnchor.position, LangaugesTextManager.Instance.GetTextById("population_tt_info_txt"));
    }

    public void PowerClickDelegate()
    {
        TopTipsManager.Show(eToolTipsAlignment.TopRight, powerTooltipAnchor.position, LangaugesTextManager.Instance.GetTextById("power_tt_info_txt"));
    }

    /// <summary>
    /// Both maps are keyed by Unity instance ID: one holds the Graphic, the other its raycastTarget
    /// value from before SaveRaycastTarget.
    /// </summary>
    private Dictionary<int, Graphic> m_allGhaphicItems = new Dictionary<int, Graphic>();
    private Dictionary<int, bool> m_allGhaphicItemsRaycastStatus = new Dictionary<int, bool>();

    public void ShieldPanelDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        m_menuManager.ShowScreen(m_menuManager.itemsScrMgr);

        // Shield tiers are tried from bronze to platinum. Any held shield opens the inventory tab,
        // and holding none opens the store tab.
        if (InventorySystem.Instance.InventoryList.Exists(x => x.ItemType == eInventoryItemType.BronzeShield && x.Quantity > 0))
        {
            m_menuManager.itemsScrMgr.invetoryToggle.isOn = true;
        }
        else if (InventorySystem.Instance.InventoryList.Exists(x => x.ItemType == eInventoryItemType.SilverShield && x.Quantity > 0))
        {
            m_menuManager.itemsScrMgr.invetoryToggle.isOn = true;
        }
        else if (InventorySystem.Instance.InventoryList.Exists(x => x.ItemType == eInventoryItemType.GoldShield && x.Quantity > 0))
        {
            m_menuManager.itemsScrMgr.invetoryToggle.isOn = true;
        }
        else if (InventorySystem.Instance.InventoryList.Exists(x => x.ItemType == eInventoryItemType.PlatinumShield && x.Quantity > 0))
        {
            m_menuManager.itemsScrMgr.invetoryToggle.isOn = true;
        }
        else
        {
            m_menuManager.itemsScrMgr.storeToggle.isOn = true;
        }
    }

    public void SupplyPanelDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        m_menuManager.ShowScreen(m_menuManager.itemsScrMgr);

        if (InventorySystem.Instance.InventoryList.Exists(x => x.ItemType == eInventoryItemType.Supplies && x.Quantity > 0))
        {
            m_menuManager.itemsScrMgr.invetoryToggle.isOn = true;
        }
        else
        {
            m_menuManager.itemsScrMgr.storeToggle.isOn = true;
        }
    }

    public void AmmoPanelDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        m_menuManager.ShowScreen(m_menuManager.itemsScrMgr);

        if (InventorySystem.Instance.InventoryList.Exists(x => x.ItemType == eInventoryItemType.Ammo && x.Quantity > 0))
        {
            m_menuManager.itemsScrMgr.invetoryToggle.isOn = true;
        }
        else
        {
            m_menuManager.itemsScrMgr.storeToggle.isOn = true;
        }
    }

    public void CashPanelDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        // An open popup is closed first so the cash-flow popup is queued behind nothing.
        if (m_menuManager.CurrentPopup != null)
        {
            m_menuManager.CurrentPopup.CloseDelegate();
        }

        m_menuManager.ShowPopupInQueue(cashFlowDetailPopup);
    }

    public void GoldPanelDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        m_menuManager.ShowScreen(m_menuManager.shopScr);
    }

    public void SaveRaycastTarget()
    {
        m_allGhaphicItems.Clear();
        m_allGhaphicItemsRaycastStatus.Clear();

        // Passing true includes inactive children, so hidden elements are also recorded and
        // disabled.
        Graphic[] items = GetComponentsInChildren<Graphic>(true);

        for (int index = 0; index < items.Length; index++)
        {
            m_allGhaphicItems.Add(items[index].GetInstanceID(), items[index]);
            m_allGhaphicItemsRaycastStatus.Add(items[index].GetInstanceID(), items[index].raycastTarget);

            // The original value is saved before being switched off, so ResetRaycastTarget can
            // restore it.
            items[index].raycastTarget = false;
        }
    }

    public void ResetRaycastTarget()
    {
        // Restores what the last SaveRaycastTarget recorded; before any save the maps are empty
        // and nothing changes.
        foreach (KeyValuePair<int, bool> entry in m_allGhaphicItemsRaycastStatus)
        {
            m_allGhaphicItems[entry.Key].raycastTarget = entry.Value;
        }
    }
}
