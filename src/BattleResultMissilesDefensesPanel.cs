/*
 * Fills a battle result view with one row per missile and per defense from two assigned lists, or
 * shows a lock message instead of one section when the intelligence center feature level is below
 * 4. OnEnable builds both grids, then moves the attacker header and grid to the top or the bottom
 * of their parent depending on the log side. OnDisable destroys every built row, so the next
 * enable starts from empty grids. BattleLogType and both lists must be set before the object is
 * enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BattleResultMissilesDefensesPanel : BaseUI
{
    [SerializeField]
    private Transform attackerHeaderPanel;
    [SerializeField]
    private Transform attackerGridPanel;
    [SerializeField]
    private GameObject missileHeaderObj;
    [SerializeField]
    private GameObject defenseHeaderObj;
    [SerializeField]
    private Text missileLockInfoTxt;
    [SerializeField]
    private Text defenseLockInfoTxt;
    [SerializeField]
    private GameObject noMissilesTxtObj;
    [SerializeField]
    private GameObject noDefenseTxtObj;

    [SerializeField]
    private Transform missilesGrid;
    [SerializeField]
    private Transform defensesGrid;
    [SerializeField]
    private Transform resultMissilePanelPrefab;
    [SerializeField]
    private Transform resultDefensePanelPrefab;
    /// <summary>
    /// Decides which section can be locked: a Defender log gates the missiles section, and an
    /// Attacker log gates the defenses section.
    /// </summary>
    private eBattleLogType m_battleLogType;
    private List<UnitInfo> m_missilesList;
    private List<UnitInfo> m_defensesList;
    public eBattleLogType BattleLogType
    {
        get { return m_battleLogType; }
        set { m_battleLogType = value; }
    }
    public List<UnitInfo> MissilesList
    {
        get { return m_missilesList; }
        set { m_missilesList = value; }
    }
    public List<UnitInfo> DefensesList
    {
        get { return m_defensesList; }
        set { m_defensesList = value; }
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
        AddMissiles();
        AddDefenses();
        if (m_battleLogType == eBattleLogType.Attacker)
        {
            // Each SetAsFirstSibling pushes the earlier-moved object down one place, so moving the
            // grid first and the header second leaves the header at index 0 and the grid at index
            // 1; reversing the calls would put the grid above its header.
            attackerGridPanel.SetAsFirstSibling();
            attackerHeaderPanel.SetAsFirstSibling();
        }
        else
        {
            // Here the header is sent to the end first and then the grid, so the pair ends at the
            // bottom with the header still directly above the grid.
            attackerHeaderPanel.SetAsLastSibling();
            attackerGridPanel.SetAsLastSibling();
        }
    }
    void OnDisable()
    {
        // Rows are removed here rather than before each build, so without this every enable would
        // add a second copy of each row.
        foreach (Transform child in missilesGrid)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in defensesGrid)
        {
            Destroy(child.gameObject);
        }
    }

    private void AddMissiles()
    {
        // The same 4 is both the threshold and the number inserted into the lock message; the
        // early return skips the loop, so the missile list is not read in this case.
        if (m_battleLogType == eBattleLogType.Defender && MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures < 4)
        {
            missileHeaderObj.SetActive(false);
            missileLockInfoTxt.gameObject.SetActive(true);
            missileLockInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_intel_level_required_txt"), 4);
            noMissilesTxtObj.SetActive(false);
            return;
        }
        else
            missileLockInfoTxt.gameObject.SetActive(false);

        foreach (UnitInfo missileInfo in m_missilesList)
        {
            Transform missileInfoPanelObj = Instantiate(resultMissilePanelPrefab);
            BattleResultMissileInfoPanel missileInfoPanel = missileInfoPanelObj.GetComponent<BattleResultMissileInfoPanel>();
            missileInfoPanel.FillDetails(missileInfo);
            // Passing false keeps the prefab's local position and scale instead of preserving its
            // world placement under the grid.
            missileInfoPanelObj.SetParent(missilesGrid, false);
        }
        // The header and the empty-list text are mutually exclusive, so an empty list shows only
        // the empty text.
        if (missilesGrid.childCount > 0)
        {
            noMissilesTxtObj.SetActive(false);
            missileHeaderObj.SetActive(true);
        }
        else
        {
            noMissilesTxtObj.SetActive(true);
            missileHeaderObj.SetActive(false);
        }
    }

    private void AddDefenses()
    {
        // Mirrors AddMissiles with the sides swapped: an Attacker log with features below 4 locks
        // the defenses section and leaves the defense list unread.
        if (m_battleLogType == eBattleLogType.Attacker && MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures < 4)
        {
            defenseHeaderObj.SetActive(false);
            defenseLockInfoTxt.gameObject.SetActive(true);
            defenseLockInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_intel_level_required_txt"), 4);
            noDefenseTxtObj.SetActive(false);
            return;
        }
        else
            defenseLockInfoTxt.gameObject.SetActive(false);

        foreach (UnitInfo defenseInfo in m_defensesList)
        {
            Transform defenseInfoPanelObj = Instantiate(resultDefensePanelPrefab);
            BattleResultDefenseInfoPanel defenseInfoPanel = defenseInfoPanelObj.GetComponent<BattleResultDefenseInfoPanel>();
            defenseInfoPanel.FillDetails(defenseInfo);
            defenseInfoPanelObj.SetParent(defensesGrid, false);
        }
        if (defensesGrid.childCount > 0)
        {
            noDefenseTxtObj.SetActive(false);
            defenseHeaderObj.SetActive(true);
        }
        else
        {
            noDefenseTxtObj.SetActive(true);
            defenseHeaderObj.SetActive(false);
        }
    }
}
