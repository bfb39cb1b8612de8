/*
 * Builds and refreshes a task screen for one sub-mission. For each sector it creates a toggle
 * under m_sectors and a hidden content panel under m_panels, fills the panel with task panels, and
 * joins the toggles in a ToggleGroup so that switching sectors swaps the visible panel. OnEnable
 * compares the current sub-mission with the one built last time. On a change it destroys and
 * rebuilds everything; otherwise it only swaps newly unlocked placeholders and refreshes the
 * panels it already has. The three dictionaries link sectors and task IDs to the created UI
 * objects and are cleared together with the destroyed children. The last visited sector ID is kept
 * through ServerPlayerPref so that sector opens again on the next rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TasksScreenManager : BaseScreen
{
    public Image missionImg;
    public Text missinSubMissionTxt;
    public Text missinCompletedPercTxt;
    /// <summary>
    /// m_sectors holds the sector toggles and m_panels the matching content panels, one of each per
    /// sector; both are emptied on a rebuild.
    /// </summary>
    public Transform m_sectors, m_panels;
    public Transform sectorTogglePrefab, sectorPanelPrefab, taskPanelPrefab, taskLockedPanelPrefab;
    public TaskEngagementPanel taskEngagementPanel;
    public TaskEngageRewardPopup taskEngageRewardPopup;
    public TaskCompletedPopup taskCompletedPopup;
    public SectorCompletedPopup sectorCompletedPopup;
    public UpgradeUnitsPopup upgradeUnitsPopup;
    public MoreUnitsPopup moreUnitsPopup;
    private string m_screenTitle, m_screenSubTitle;
    /// <summary>
    /// m_lastSubMissionInfo is the sub-mission whose UI currently exists, so OnEnable can tell
    /// whether a rebuild is needed.
    /// </summary>
    SubMissionInfo m_subMissionInfo, m_lastSubMissionInfo;
    private ToggleGroup m_tg;
    /// <summary>
    /// Maps each sector to its toggle; UpdateScreenSubPanel finds the phase label through this
    /// entry.
    /// </summary>
    private Dictionary<SectorInfo, Transform> m_sectorsToggleButtonList = new Dictionary<SectorInfo, Transform>();
    /// <summary>
    /// Unlocked task panels per sector, the ones UpdateInfo is called on; locked tasks join these
    /// lists only when UpdateUnlockedMissions replaces their placeholders.
    /// </summary>
    private Dictionary<SectorInfo, List<TaskInfoPanel>> m_sectorsMissionsPanelList = new Dictionary<SectorInfo, List<TaskInfoPanel>>();
    /// <summary>
    /// Locked placeholders keyed by task ID, removed as tasks unlock; task IDs must be unique
    /// across all sectors, since a repeated ID makes Add throw.
    /// </summary>
    private Dictionary<string, Transform> m_lockedMissionsList = new Dictionary<string, Transform>();
    void Awake()
    {
        base.Awake();
    }
    // Use this for initialization
    void Start()
    {
        base.Start();
        m_tg = (m_sectors.parent).GetComponent<ToggleGroup>();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }

    new void OnEnable()
    {
        base.OnEnable();
        // In the first-time flow, when no sub-mission was set through SubMissionInfoObj, the one
        // named by the current FTUE step parameter is used, and the titles come from it and its
        // parent mission.
        if(!FTUEConfigManager.Instance.IsFTUECompleted && m_subMissionInfo == null)
        {
            m_subMissionInfo = MissionSystemManager.Instance.GetSubMission(FTUEConfigManager.Instance.FTUEStepObj.Parameter);
            m_screenTitle = m_subMissionInfo.ParentMission.Name;
            m_screenSubTitle = m_subMissionInfo.Name;
        }
        // The first enable with a sub-mission set, or any new sub-mission, rebuilds; the same
        // sub-mission only refreshes in place.
        if (m_subMissionInfo != m_lastSubMissionInfo)
        {
            m_sectorsToggleButtonList.Clear();
            m_sectorsMissionsPanelList.Clear();
            m_lockedMissionsList.Clear();
            // Destroy is deferred to the end of the frame, so childCount and GetChild(k) stay
            // stable while this loop runs.
            int count = m_sectors.childCount;
            for (int k = 0; k < count; k++)
            {
                Destroy((m_sectors.GetChild(k)).gameObject);
            }
            count = m_panels.childCount;
            for (int k = 0; k < count; k++)
            {
                Destroy((m_panels.GetChild(k)).gameObject);
            }

            missinSubMissionTxt.text = string.Format("{0} > {1}", m_screenTitle, m_screenSubTitle);
            // Parent mission completion with one decimal. For example, 3 of 8 tasks gives 3 / 8 *
            // 100 = 37.5, shown as "37.5" in the localized template; the float cast stops the
            // integer division from truncating to 0.
            missinCompletedPercTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_completed_perc_txt"), string.Format("{0:0.0}", ((float)m_subMissionInfo.ParentMission.NoOfCompletedTasks / m_subMissionInfo.ParentMission.NoOfTasks) * 100f));

            AddSectorsToggleAndPanel();
        }
        else
        {
            UpdateUnlockedMissions();
            UpdateMissions();
        }
        m_lastSubMissionInfo = m_subMissionInfo;
    }
    void OnDisable()
    {
        // Hides the engagement panel so it is not still open when the screen next appears.
        taskEngagementPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes one sector's phase label and its task panels. The sector must be one added by
    /// AddSectorsToggleAndPanel, or the dictionary lookup throws.
    /// </summary>
    public void UpdateScreenSubPanel(SectorInfo sector)
    {
        m_sectorsToggleButtonList[sector].Find("current_phase_txt").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_current_phase_txt"), sector.UnlockPhase, sector.MAX_PHASE);
        foreach (TaskInfoPanel panel in m_sectorsMissionsPanelList[sector])
        {
            panel.UpdateInfo();
        }
    }
    /// <summary>
    /// Swaps each placeholder whose unlock level the player now meets for a full task panel at the
    /// same sibling index, so the task keeps its place in the sector list. Tasks that were never
    /// locked fail the ContainsKey check and are skipped.
    /// </summary>
    public void UpdateUnlockedMissions()
    {
        foreach (var sector in m_subMissionInfo.SectorsList)
        {
            foreach (var task in sector.TasksList)
            {
                if (task.UnlockPlayerLvl <= PlayerLevelManager.Instance.CurrentPlayerLevel && m_lockedMissionsList.ContainsKey(task.ID))
                {
                    var lockedPanel = m_lockedMissionsList[task.ID];
                    var newSiblingIndex = lockedPanel.GetSiblingIndex();
                    Transform child = Instantiate(taskPanelPrefab);
                    child.name = task.ID;
                    child.SetParent(lockedPanel.parent, false);
                    // Set after SetParent so the index applies inside the placeholder's parent;
                    // the placeholder moves down one place until it is destroyed below.
                    child.SetSiblingIndex(newSiblingIndex);
                    TaskInfoPanel taskPanel = child.GetComponent<TaskInfoPanel>();
                    taskPanel.FillDetail(task, this);
                    m_sectorsMissionsPanelList[sector].Add(taskPanel);
                    m_lockedMissionsList.Remove(task.ID);
                    // DestroyImmediate removes the placeholder now rather than at frame end, so it
                    // is no longer a child when later placeholders' sibling indices are read.
                    DestroyImmediate(lockedPanel.gameObject);
                }
            }
        }
    }
    /// <summary>
    /// Calls UpdateInfo on every unlocked panel of every sector, then recomputes the completion
    /// text as a rebuild does. Each sector must already have a list entry, which only
    /// AddSectorsToggleAndPanel creates.
    /// </summary>
    public void UpdateMissions()
    {
        foreach (var sector in m_subMissionInfo.SectorsList)
        {
            foreach (TaskInfoPanel panel in m_sectorsMissionsPanelList[sector])
            {
                panel.UpdateInfo();
            }
        }
        missinCompletedPercTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_completed_perc_txt"), string.Format("{0:0.0}", ((float)m_subMissionInfo.ParentMission.NoOfCompletedTasks / m_subMissionInfo.ParentMission.NoOfTasks) * 100f));
    }
    /// <summary>
    /// Creates one toggle and one hidden panel per sector with toggles laid out left to right, then
    /// turns on the last visited sector's toggle, or the first one the dictionary enumerates if
    /// none matched.
    /// </summary>
    void AddSectorsToggleAndPanel()
    {
        ToggleGroup tg = m_sectors.GetComponent<ToggleGroup>();
        int k = 0;
        Transform defaultSectorToggle = null;
        foreach (var sector in m_subMissionInfo.SectorsList)
        {
            Transform child = Instantiate(sectorTogglePrefab);
            child.name = sector.Name;
            child.Find("sector_name").GetComponent<Text>().text = sector.Name;
            child.Find("current_phase_txt").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_current_phase_txt"), sector.UnlockPhase, sector.MAX_PHASE);
            child.SetParent(m_sectors, false);
            RectTransform rtChild = child.GetComponent<RectTransform>();
            // The k-th toggle sits k widths plus 4 units per gap from the left edge; a width of
            // 200 gives offsets 0, 204 and 408.
            rtChild.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, (rtChild.rect.width * k) + (k * 4), rtChild.rect.width);
            rtChild.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, rtChild.rect.height);
            rtChild.localScale = Vector3.one;

            Transform sectorPanel = Instantiate(sectorPanelPrefab);
            sectorPanel.name = sector.ID;
            sectorPanel.SetParent(m_panels, false);
            sectorPanel.gameObject.SetActive(false);
            Toggle toggle = child.GetComponent<Toggle>();
            toggle.group = tg;
            // The lambda captures this iteration's sectorPanel and sector, so each toggle shows
            // its own panel and saves its own sector ID when turned on.
            toggle.onValueChanged.AddListener((isOn) =>
            {
                sectorPanel.gameObject.SetActive(isOn);
                if (isOn)
                {
                    ServerPlayerPref.SetString("LastSectorVisitedID", sector.ID);
                }
            });

            if (ServerPlayerPref.HasKey("LastSectorVisitedID") && (sector.ID == ServerPlayerPref.GetString("LastSectorVisitedID", string.Empty)))
                defaultSectorToggle = child;
            m_sectorsToggleButtonList.Add(sector, child);
            m_sectorsMissionsPanelList.Add(sector, new List<TaskInfoPanel>());
            AddMissions(sector, sectorPanel);
            k++;
        }
        if (defaultSectorToggle == null)
        {
            var enumerator = m_sectorsToggleButtonList.GetEnumerator();
            enumerator.MoveNext();
            defaultSectorToggle = enumerator.Current.Value;
        }
        // Setting isOn fires onValueChanged, which activates that sector's panel and stores its ID
        // as the last visited one.
        defaultSectorToggle.GetComponent<Toggle>().isOn = true;

    }

    /// <summary>
    /// Adds a sector's tasks in four passes, which fixes the on-screen order: unlocked tasks in
    /// progress (above 0 and below 100 percent), then unlocked tasks not started, then unlocked
    /// completed tasks, then locked placeholders. An unlocked task whose percentage falls outside 0
    /// to 100 gets no panel.
    /// </summary>
    void AddMissions(SectorInfo sector, Transform content)
    {
        foreach (var task in sector.TasksList)
        {
            if (task.UnlockPlayerLvl <= PlayerLevelManager.Instance.CurrentPlayerLevel && task.AccompliedPercentage > 0 && task.AccompliedPercentage < 100)
            {
                Transform child = Instantiate(taskPanelPrefab);
                child.name = task.ID;
                child.SetParent(content, false);
                TaskInfoPanel taskPanel = child.GetComponent<TaskInfoPanel>();
                taskPanel.FillDetail(task, this);
                m_sectorsMissionsPanelList[sector].Add(taskPanel);
            }
        }
        foreach (var task in sector.TasksList)
        {
            if (task.UnlockPlayerLvl <= PlayerLevelManager.Instance.CurrentPlayerLevel && task.AccompliedPercentage == 0)
            {
                Transform child = Instantiate(taskPanelPrefab);
                child.name = task.ID;
                child.SetParent(content, false);
                TaskInfoPanel taskPanel = child.GetComponent<TaskInfoPanel>();
                taskPanel.FillDetail(task, this);
                m_sectorsMissionsPanelList[sector].Add(taskPanel);
            }
        }
        foreach (var task in sector.TasksList)
        {
             if (task.UnlockPlayerLvl <= PlayerLevelManager.Instance.CurrentPlayerLevel && task.AccompliedPercentage == 100)
            {
                Transform child = Instantiate(taskPanelPrefab);
                child.name = task.ID;
                child.SetParent(content, false);
                TaskInfoPanel taskPanel = child.GetComponent<TaskInfoPanel>();
                taskPanel.FillDetail(task, this);
                m_sectorsMissionsPanelList[sector].Add(taskPanel);
            }
        }

        // A placeholder shows only the name and unlock-level text. It goes into
        // m_lockedMissionsList, not the panel list, so UpdateInfo never runs on it.
        foreach (var task in sector.TasksList)
        {
            if (task.UnlockPlayerLvl > PlayerLevelManager.Instance.CurrentPlayerLevel)
            {
                Transform child = Instantiate(taskLockedPanelPrefab);
                child.name = task.ID;
                child.SetParent(content, false);
                child.Find("name").GetComponent<Text>().text = task.Name;
                child.Find("unlock_txt").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unlock_at_player_level"), task.UnlockPlayerLvl);
                m_lockedMissionsList.Add(task.ID, child);
            }
        }
    }

    public string ScreenTitle
    {
        get { return m_screenTitle; }
        set { m_screenTitle = value; }
    }
    public string ScreenSubTitle
    {
        get { return m_screenSubTitle; }
        set { m_screenSubTitle = value; }
    }

    /// <summary>
    /// Setting this before the screen is enabled chooses what OnEnable builds. Outside the
    /// first-time flow the header text comes only from ScreenTitle and ScreenSubTitle, so they are
    /// set separately.
    /// </summary>
    public SubMissionInfo SubMissionInfoObj
    {
        get { return m_subMissionInfo; }
        set { m_subMissionInfo = value; }
    }
}
