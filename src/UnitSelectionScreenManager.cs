/*
 * Lets the player pick owned units for an attack from four groups: army, navy, airforce and
 * missiles. Each enable resets the selection. It zeroes SelectedQty on the profile's selected
 * units, clears that dictionary, shows each group's command capacity, destroys the old panels and
 * creates one selection panel per owned unit. Each selection panel receives this manager in
 * FillDetails. UpdateSelectedUnitGrid keeps the summary grid and
 * MyProfile.Instance.SelectedUnitList in step, and the public count, power and loot properties
 * hold the running tallies. AttackDelegate then requires a non-empty selection and enough ammo
 * before it shows the battle screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitSelectionScreenManager : BaseScreen
{
    public Text armyCommandingCapacityTxt, navyCommandingCapacityTxt, airforceCommandingCapacityTxt, missilesCommandingCapacityTxt;
    public Transform selectedUnitGrid;
    public Text selectedUnitsPowerTxt;
    public Text selectedUnitsLootCapacityTxt;

    [SerializeField]
    GameObject armyCaptainNotAvailableTxt, navyCaptainNotAvailableTxt, airforceCaptainNotAvailableTxt, missilesCaptainNotAvailableTxt;
    [SerializeField]
    GameObject armyUnitsNotAvailableTxt, navyUnitsNotAvailableTxt, airforceUnitsNotAvailableTxt, missilesUnitsNotAvailableTxt;

    /// <summary>
    /// Parents of each group's selection panels; they are emptied and refilled on every enable.
    /// </summary>
    public Transform armySelectionList, navySelectionList, airforceSelectionList, missilesSelectionList;
    public Transform selectedUnitPanelPrefab, unitSelectionPanelPrefab;
    public BattleScreenManager battleScrMgr;
    /// <summary>
    /// Selection panels for all four groups keyed by unit ID; the same ID appearing twice among
    /// owned units makes Add throw.
    /// </summary>
    private Dictionary<string, UnitSelectionPanel> m_unitSelectionPanelList = new Dictionary<string, UnitSelectionPanel>();
    /// <summary>
    /// Summary panels in selectedUnitGrid keyed by unit ID; an entry exists only while that unit's
    /// selected quantity is above zero.
    /// </summary>
    private Dictionary<string, SelectedUnitPanel> m_selectedUnitPanelList = new Dictionary<string, SelectedUnitPanel>();
    /// <summary>
    /// Per-group and total selection tallies. Here they are only reset in OnEnable; other changes
    /// go through the public properties.
    /// </summary>
    private int m_selectedArmyUnitsCount, m_selectedNavyUnitsCount, m_selectedAirforceUnitsCount, m_selectedMissilesCount;
    private long m_selectedUnitsPower, m_selectedUnitsLootCapacity;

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

    new void OnEnable()
    {
        base.OnEnable();
        m_selectedArmyUnitsCount = 0;
        m_selectedNavyUnitsCount = 0;
        m_selectedAirforceUnitsCount = 0;
        m_selectedMissilesCount = 0;
        m_selectedUnitsPower = 0;
        m_selectedUnitsLootCapacity = 0;
        // SelectedQty is zeroed before the clear because the entries are shared UnitInfo objects
        // that would otherwise keep the previous visit's quantity.
        foreach (var entry in MyProfile.Instance.SelectedUnitList)
        {
            entry.Value.SelectedQty = 0;
        }
        MyProfile.Instance.SelectedUnitList.Clear();
        // The same pattern repeats for all four command types: the label reads 0 used out of the
        // captains' capacity, and a capacity of 0 shows that group's captain-not-available text.
        int commandCapacity = MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Army);
        armyCommandingCapacityTxt.text = string.Format("#POPULATION {0}/{1}", 0, Utility.FormatNumber(commandCapacity, 2));
        if (commandCapacity == 0)
        {
            armyCaptainNotAvailableTxt.SetActive(true);
        }
        else
        {
            armyCaptainNotAvailableTxt.SetActive(false);
        }
        commandCapacity = MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Navy);
        navyCommandingCapacityTxt.text = string.Format("#POPULATION {0}/{1}", 0, Utility.FormatNumber(commandCapacity, 2));
        if (commandCapacity == 0)
        {
            navyCaptainNotAvailableTxt.SetActive(true);
        }
        else
        {
            navyCaptainNotAvailableTxt.SetActive(false);
        }
        commandCapacity = MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Airforce);
        airforceCommandingCapacityTxt.text = string.Format("#POPULATION {0}/{1}", 0, Utility.FormatNumber(commandCapacity, 2));
        if (commandCapacity == 0)
        {
            airforceCaptainNotAvailableTxt.SetActive(true);
        }
        else
        {
            airforceCaptainNotAvailableTxt.SetActive(false);
        }
        commandCapacity = MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Missiles);
        missilesCommandingCapacityTxt.text = string.Format("#POPULATION {0}/{1}", 0, Utility.FormatNumber(commandCapacity, 2));
        if (commandCapacity == 0)
        {
            missilesCaptainNotAvailableTxt.SetActive(true);
        }
        else
        {
            missilesCaptainNotAvailableTxt.SetActive(false);
        }

        // Both values are zero here because the fields were just reset above.
        selectedUnitsPowerTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_selected_units_power_txt"), m_selectedUnitsPower);
        selectedUnitsLootCapacityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_selected_units_loot_capacity_txt"), m_selectedUnitsLootCapacity);

        // Destroy is deferred, so iterating the Transform's children is not disturbed by the
        // removals, and the panels AddUnits creates sit beside the old ones until the frame ends.
        m_selectedUnitPanelList.Clear();
        foreach (Transform child in selectedUnitGrid)
        {
            Destroy(child.gameObject);
        }
        m_unitSelectionPanelList.Clear();
        foreach (Transform child in armySelectionList)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in navySelectionList)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in airforceSelectionList)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in missilesSelectionList)
        {
            Destroy(child.gameObject);
        }
        AddUnits();

        if (!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            // Invoke looks the method up by its name string after 0.2 seconds, so the string must
            // match ShowToolTipsInFTUE.
            Invoke("ShowToolTipsInFTUE", 0.2f);
        }
    }
    private void ShowToolTipsInFTUE()
    {
        TopTipsManager.Show(eToolTipsAlignment.TopLeft, armyCommandingCapacityTxt.transform.position, LangaugesTextManager.Instance.GetTextById("battle_commanding_capacity_tt_txt"));
    }

    /// <summary>
    /// Builds one selection panel per unit with OwnedQty above zero, split by command type into the
    /// four lists. A group with no such units shows its units-not-available text, and unowned units
    /// never get a panel.
    /// </summary>
    void AddUnits()
    {
        List<UnitInfo> armyUnits = MyProfile.Instance.UnitMgrObj.UnitList.FindAll(x => x.UnitCommandType == eUnitCommandType.Army && x.OwnedQty > 0);
        if (armyUnits.Count == 0)
        {
            armyUnitsNotAvailableTxt.SetActive(true);
        }
        else
        {
            armyUnitsNotAvailableTxt.SetActive(false);
        }
        foreach (UnitInfo info in armyUnits)
        {
            Transform child = Instantiate(unitSelectionPanelPrefab);
            // The "SelectionPanel" suffix keeps these object names apart from the "SelectedPanel"
            // summary objects of the same unit.
            child.name = info.ID + "SelectionPanel";
            child.SetParent(armySelectionList, false);
            UnitSelectionPanel panel = child.GetComponent<UnitSelectionPanel>();
            panel.FillDetails(info, this);
            m_unitSelectionPanelList.Add(info.ID, panel);
        }

        List<UnitInfo> navyUnits = MyProfile.Instance.UnitMgrObj.UnitList.FindAll(x => x.UnitCommandType == eUnitCommandType.Navy && x.OwnedQty > 0);
        if (navyUnits.Count == 0)
        {
            navyUnitsNotAvailableTxt.SetActive(true);
        }
        else
        {
            navyUnitsNotAvailableTxt.SetActive(false);
        }
        foreach (UnitInfo info in navyUnits)
        {
            Transform child = Instantiate(unitSelectionPanelPrefab);
            child.name = info.ID + "SelectionPanel";
            child.SetParent(navySelectionList, false);
            UnitSelectionPanel panel = child.GetComponent<UnitSelectionPanel>();
            panel.FillDetails(info, this);
            m_unitSelectionPanelList.Add(info.ID, panel);
        }

        List<UnitInfo> airforceUnits = MyProfile.Instance.UnitMgrObj.UnitList.FindAll(x => x.UnitCommandType == eUnitCommandType.Airforce && x.OwnedQty > 0);
        if (airforceUnits.Count == 0)
        {
            airforceUnitsNotAvailableTxt.SetActive(true);
        }
        else
        {
            airforceUnitsNotAvailableTxt.SetActive(false);
        }
        foreach (UnitInfo info in airforceUnits)
        {
            Transform child = Instantiate(unitSelectionPanelPrefab);
            child.name = info.ID + "SelectionPanel";
            child.SetParent(airforceSelectionList, false);
            UnitSelectionPanel panel = child.GetComponent<UnitSelectionPanel>();
            panel.FillDetails(info, this);
            m_unitSelectionPanelList.Add(info.ID, panel);
        }

        List<UnitInfo> missileUnits = MyProfile.Instance.UnitMgrObj.UnitList.FindAll(x => x.UnitCommandType == eUnitCommandType.Missiles && x.OwnedQty > 0);
        if (missileUnits.Count == 0)
        {
            missilesUnitsNotAvailableTxt.SetActive(true);
        }
        else
        {
            missilesUnitsNotAvailableTxt.SetActive(false);
        }
        foreach (UnitInfo info in missileUnits)
        {
            Transform child = Instantiate(unitSelectionPanelPrefab);
            child.name = info.ID + "SelectionPanel";
            child.SetParent(missilesSelectionList, false);
            UnitSelectionPanel panel = child.GetComponent<UnitSelectionPanel>();
            panel.FillDetails(info, this);
            m_unitSelectionPanelList.Add(info.ID, panel);
        }
    }

    public int SelectedArmyUnitsCount
    {
        get
        {
            return m_selectedArmyUnitsCount;
        }
        set
        {
            m_selectedArmyUnitsCount = value;
        }
    }
    public int SelectedNavyUnitsCount
    {
        get
        {
            return m_selectedNavyUnitsCount;
        }
        set
        {
            m_selectedNavyUnitsCount = value;
        }
    }
    public int SelectedAirforceUnitsCount
    {
        get
        {
            return m_selectedAirforceUnitsCount;
        }
        set
        {
            m_selectedAirforceUnitsCount = value;
        }
    }
    public int SelectedMissilesCount
    {
        get
        {
            return m_selectedMissilesCount;
        }
        set
        {
            m_selectedMissilesCount = value;
        }
    }
    public long SelectedUnitsPower
    {
        get
        {
            return m_selectedUnitsPower;
        }
        set
        {
            m_selectedUnitsPower = value;
        }
    }
    public long SelectedUnitsLootCapacity
    {
        get
        {
            return m_selectedUnitsLootCapacity;
        }
        set
        {
            m_selectedUnitsLootCapacity = value;
        }
    }
    /// <summary>
    /// Applies a unit's new selected quantity to both the summary grid and the profile selection.
    /// With qty 3 and then 0: the first call creates a panel and adds the entry with SelectedQty 3;
    /// the second destroys the panel, sets SelectedQty to 0 and removes the entry. A zero or
    /// negative qty for a unit not yet in the grid changes nothing.
    /// </summary>
    public void UpdateSelectedUnitGrid(UnitInfo unitInfo, int qty)
    {
        if (m_selectedUnitPanelList.ContainsKey(unitInfo.ID))
        {
            if (qty > 0)
            {
                m_selectedUnitPanelList[unitInfo.ID].UpdateQty(qty);
            }
            else
            {
                Destroy(m_selectedUnitPanelList[unitInfo.ID].gameObject);
                m_selectedUnitPanelList.Remove(unitInfo.ID);
            }
        }
        else
        {
            if (qty > 0)
            {
                Transform child = Instantiate(selectedUnitPanelPrefab);
                child.name = unitInfo.ID + "SelectedPanel";
                child.SetParent(selectedUnitGrid, false);
                SelectedUnitPanel panel = child.GetComponent<SelectedUnitPanel>();
                panel.FillDetails(unitInfo, qty);
                m_selectedUnitPanelList.Add(unitInfo.ID, panel);
            }
        }
        if (qty > 0)
        {
            if (!MyProfile.Instance.SelectedUnitList.ContainsKey(unitInfo.ID))
            {
                MyProfile.Instance.SelectedUnitList.Add(unitInfo.ID, unitInfo);
            }
            // Written through the dictionary entry, which after the Add above is the passed
            // unitInfo.
            MyProfile.Instance.SelectedUnitList[unitInfo.ID].SelectedQty = qty;
        }
        else
        {
            if (MyProfile.Instance.SelectedUnitList.ContainsKey(unitInfo.ID))
            {
                // Reset before removal so the shared UnitInfo no longer carries a quantity once it
                // leaves the selection.
                MyProfile.Instance.SelectedUnitList[unitInfo.ID].SelectedQty = 0;
                MyProfile.Instance.SelectedUnitList.Remove(unitInfo.ID);
            }
        }
    }
    public void QueueMaxDelegate()
    {
    }
    /// <summary>
    /// Rejects an empty selection with an info popup. Otherwise it spends the level's PvP ammo cost
    /// and opens the battle screen, or, short of ammo, queues the refill popup with this method as
    /// its listener.
    /// </summary>
    public void AttackDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.AttackBtn);
        if (MyProfile.Instance.SelectedUnitList.Count == 0)
        {
            InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("select_units_error_title"), LangaugesTextManager.Instance.GetTextById("select_units_for_attack_msg"));
            return;
        }

        // The check is inclusive: holding exactly the required amount, such as 5 of 5, lets the
        // attack go ahead, and the ammo is spent before the battle screen opens.
        if (EnergyManager.Instance.AmmoObj.CurrentEnergyCount >= PlayerLevelManager.Instance.PlayerLevelDataObj.PvPBattleAmmoRequired)
        {
            EnergyPanelManager.Instance.ConsumeAmmo(PlayerLevelManager.Instance.PlayerLevelDataObj.PvPBattleAmmoRequired);
            BaseUI.m_menuManager.ShowScreen(battleScrMgr);
        }
        else
        {
            // With no refill popup assigned, nothing happens in this branch beyond the sound
            // already played.
            if (EnergyPanelManager.Instance.ammoRefillPopup != null)
            {
                EnergyPanelManager.Instance.ammoRefillPopup.AddListner(AttackDelegate);
                BaseUI.m_menuManager.ShowPopupInQueue(EnergyPanelManager.Instance.ammoRefillPopup);
            }
        }
        // Runs after both ammo branches, so in the first-time flow the tip is hidden and the step
        // advances even when the refill popup was queued instead of the battle.
        if (!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            TopTipsManager.Hide();
            BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
        }
    }
}
