/*
 * Builds two lists of unit result rows, one for the player's units and one for the opponent's,
 * when the object is enabled. It destroys them when disabled, so each enable rebuilds from the
 * current lists. Both lists keep only units with a selected quantity above zero that are neither
 * missiles nor defenses. The opponent list is replaced by a lock message while the intelligence
 * center feature level is below 2, and either side shows its empty text when no row was added.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BattleResultUnitsPanel : BaseUI
{
    [SerializeField]
    private Transform playerUnitListPanel;
    [SerializeField]
    private Transform opponentUnitListPanel;
    [SerializeField]
    private Transform resultUnitPanelPrefab;

    [SerializeField]
    private GameObject headerObj;
    [SerializeField]
    private Text unitsLockInfoTxt;

    [SerializeField]
    private GameObject noPlayerUnitTxtObj;
    [SerializeField]
    private GameObject noOpponentUnitTxtObj;

    /// <summary>
    /// Both lists must be assigned before enabling; the player list is read on every enable, the
    /// opponent list only when unlocked.
    /// </summary>
    private List<UnitInfo> m_playerUnitList;
    private List<UnitInfo> m_opponentUnitList;
    public List<UnitInfo> PlayerUnitList
    {
        get { return m_playerUnitList; }
        set { m_playerUnitList = value; }
    }
    public List<UnitInfo> OpponentUnitList
    {
        get { return m_opponentUnitList; }
        set { m_opponentUnitList = value; }
    }

    void Awake()
    {
        base.Awake();
    }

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
        AddPlayerUnits();
        AddOpponentUnits();
    }
    void OnDisable()
    {
        foreach (Transform child in playerUnitListPanel)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in opponentUnitListPanel)
        {
            Destroy(child.gameObject);
        }
    }
    void AddPlayerUnits()
    {
        // For example, a unit with SelectedQty 0, or any missile or defense entry, produces no row
        // here.
        List<UnitInfo> playerList = m_playerUnitList.FindAll(x => x.SelectedQty > 0 && x.UnitCommandType != eUnitCommandType.Missiles && x.UnitCommandType != eUnitCommandType.Defense);
        foreach (UnitInfo unitInfo in playerList)
        {
            Transform unitInfoPanelObj = Instantiate(resultUnitPanelPrefab);
            BattleResultUnitInfoPanel unitInfoPanel = unitInfoPanelObj.GetComponent<BattleResultUnitInfoPanel>();
            unitInfoPanel.FillDetails(unitInfo);
            unitInfoPanelObj.SetParent(playerUnitListPanel, false);
        }
        if (playerUnitListPanel.childCount > 0)
        {
            noPlayerUnitTxtObj.SetActive(false);
        }
        else
        {
            noPlayerUnitTxtObj.SetActive(true);
        }
    }

    void AddOpponentUnits()
    {
        // The 2 is both the threshold and the level printed in the lock message; the early return
        // leaves the opponent panel empty and hides its empty text.
        if (MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures < 2)
        {
            headerObj.SetActive(false);
            unitsLockInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_intel_level_required_txt"), 2);
            noOpponentUnitTxtObj.SetActive(false);
            return;
        }
        else
        {
            headerObj.SetActive(true);
            // The lock text is hidden only here; the locked branch above sets its text without
            // changing whether it is active.
            unitsLockInfoTxt.gameObject.SetActive(false);
        }

        List<UnitInfo> opponentList = m_opponentUnitList.FindAll(x => x.SelectedQty > 0 && x.UnitCommandType != eUnitCommandType.Missiles && x.UnitCommandType != eUnitCommandType.Defense);
        foreach (UnitInfo unitInfo in opponentList)
        {
            Transform unitInfoPanelObj = Instantiate(resultUnitPanelPrefab);
            BattleResultUnitInfoPanel unitInfoPanel = unitInfoPanelObj.GetComponent<BattleResultUnitInfoPanel>();
            unitInfoPanel.FillDetails(unitInfo);
            unitInfoPanelObj.SetParent(opponentUnitListPanel, false);
        }
        if (opponentUnitListPanel.childCount > 0)
        {
            noOpponentUnitTxtObj.SetActive(false);
        }
        else
        {
            noOpponentUnitTxtObj.SetActive(true);
        }
    }
}
