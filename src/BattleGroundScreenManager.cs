/*
 * Runs a PvP screen with two toggled tabs, an opponent list and a battle log. Opponent panels are
 * kept in a dictionary keyed by player id and are rebuilt from PvPSystem.FindOpponents, whose
 * callback stores the profiles and the refresh time in PvPOpponentsManager. UpdateOpponentList
 * then matches the panels against that stored list. Battle log panels are keyed by log id and are
 * added or updated from BattleLogManager after PvPSystem.GetBattleLog returns. Each server call
 * shows the connecting status and hides it in its callback, and refreshing the list while the
 * timer runs costs gold through a skip-time popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using GameSparks.Core;
using GameSparks.Api.Responses;
using Firebase.Analytics;

public class BattleGroundScreenManager : BaseScreen
{
    public GameObject scrollList;
    public Toggle opponentListToggle;
    public Toggle battleLogToggle;
    public Transform opponentListPanel;
    public Transform battleLogListPanel;
    public CountDownTimer refreshRemainingTimeTxt;
    public Text ammoRequiredTxt;
    public Transform opponentPanelPrefab;
    public GameObject noBattleHistoryObj;
    public Transform wonBattleLogPanelPrefab;
    public Transform lostBattleLogPanelPrefab;
    public OpponentInfoScreenManager opponentInfoScrMgr;
    public UnitSelectionScreenManager unitSelectionScrMgr;
    public BattleScreenManager battleScrMgr;
    public BattleResultScreenManager battleResultScrMgr;
    public ShieldDeactivateConfirmPopup shieldDeactivateConfirmPopup;
    public OpponentShieldActiveInfoPopup opponentShieldActiveInfoPopup;
    public SkipTimePopup skipTimePopup;

    /// <summary>
    /// Panels on screen, keyed by opponent player id; UpdateOpponentList checks these keys against
    /// the keys of OpponentProfileList.
    /// </summary>
    private Dictionary<string, OpponentPanel> m_opponentsPanelList = new Dictionary<string, OpponentPanel>();
    /// <summary>
    /// Panels on screen, keyed by battle log id, so a later fetch updates an existing panel instead
    /// of adding a second one.
    /// </summary>
    private Dictionary<string, BattleLogPanel> m_battleLogPanelList = new Dictionary<string, BattleLogPanel>();

    // Use this for initialization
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

    void OnApplicationPause(bool pause)
    {
        // On resume, the countdown is set again from the manager's remaining time; when that is
        // zero or less, the timer is switched off instead.
        if (!pause && refreshRemainingTimeTxt.IsActive)
        {
            long remainingTicks = PvPOpponentsManager.Instance.TimeRemaining;
            if (remainingTicks > 0)
            {
                refreshRemainingTimeTxt.SetTime(remainingTicks, LangaugesTextManager.Instance.GetTextById("cust_refresh_available_time_txt"));
            } else {
                refreshRemainingTimeTxt.IsActive = false;
            }
        }
    }

    void OnEnable()
    {
        base.OnEnable();
        battleResultScrMgr.backScreenObj = this;

        // Both handlers are called, but each does its work only when its own toggle is on.
        OpponentListToggleDelegate();
        BattleLogToggleDelegate();
    }

    private void AddOpponents(bool refresh)
    {
        // Existing panels are destroyed and the dictionary cleared before the request, so the list
        // stays empty while the server answers.
        foreach (KeyValuePair<string, OpponentPanel> item in m_opponentsPanelList)
        {
            Destroy(item.Value.gameObject);
        }
        m_opponentsPanelList.Clear();

        BaseUI.m_menuManager.ShowConnectingStatus();
        PvPSystem.FindOpponents(PlayerLevelManager.Instance.CurrentPlayerLevel, refresh, delegate(Dictionary<string, OpponentProfile> result, long refreshTicks) {
            // An empty result leaves the manager's stored list and refresh time unchanged, and no
            // panels are shown.
            if (result.Count > 0) {
                PvPOpponentsManager.Instance.OpponentProfileList = result;
                PvPOpponentsManager.Instance.RefreshTimeTicks = refreshTicks;
                foreach (KeyValuePair<string, OpponentProfile> item in PvPOpponentsManager.Instance.OpponentProfileList)
                {
                    Transform opponentPanelObj = Instantiate(opponentPanelPrefab);
                    opponentPanelObj.name = item.Value.PlayerId;
                    opponentPanelObj.SetParent(opponentListPanel, false);

                    OpponentPanel opponentPanel = opponentPanelObj.GetComponent<OpponentPanel>();
                    opponentPanel.FillDetails(item.Value, this);

                    m_opponentsPanelList.Add(item.Value.PlayerId, opponentPanel);
                }

                // The countdown restarts from the refresh time just stored.
                refreshRemainingTimeTxt.SetTime(PvPOpponentsManager.Instance.TimeRemaining, LangaugesTextManager.Instance.GetTextById("cust_refresh_available_time_txt"));
            }
            BaseUI.m_menuManager.HideConnectingStatus();
        });
    }

    public void UpdateOpponentList() {
        List<string> opponentsToDelete = new List<string>();
        // Panels whose player id is no longer in the manager's list are destroyed; their keys are
        // removed after the loop, because a dictionary cannot be changed while it is being
        // enumerated.
        foreach (KeyValuePair<string, OpponentPanel> item in m_opponentsPanelList)
        {
            if (PvPOpponentsManager.Instance.OpponentProfileList.ContainsKey(item.Key))
            {
                item.Value.UpdatePanel();
            } else {
                Destroy(item.Value.gameObject);
                opponentsToDelete.Add(item.Key);
            }
        }
        for (int index = 0; index < opponentsToDelete.Count; index++)
        {
            m_opponentsPanelList.Remove(opponentsToDelete[index]);
        }

        refreshRemainingTimeTxt.SetTime(PvPOpponentsManager.Instance.TimeRemaining, LangaugesTextManager.Instance.GetTextById("cust_refresh_available_time_txt"));

        // When no opponents remain, a new list is requested by calling AddOpponents with false as
        // the refresh flag.
        if (PvPOpponentsManager.Instance.OpponentProfileList == null || PvPOpponentsManager.Instance.OpponentProfileList.Count == 0) {
            AddOpponents(false);
        }
    }

    private void AddBattleLog()
    {
        foreach (BattleLogInfo item in BattleLogManager.Instance.BattleLogList)
        {
            // Logs already on screen are updated in place. New ones use the won prefab only when
            // Result is exactly "WON"; any other value gets the lost prefab.
            if (!m_battleLogPanelList.ContainsKey(item.ID)) {
                Transform battleLogPanelObj;
                if (item.Result == "WON")
                {
                    battleLogPanelObj = Instantiate(wonBattleLogPanelPrefab);
                } else {
                    battleLogPanelObj = Instantiate(lostBattleLogPanelPrefab);
                }
                battleLogPanelObj.name = item.ID;
                battleLogPanelObj.SetParent(battleLogListPanel, false);
                // Each new panel is moved to the top, so within one pass, entries later in
                // BattleLogList appear above earlier ones.
                battleLogPanelObj.SetAsFirstSibling();

                BattleLogPanel battleLogPanel = battleLogPanelObj.GetComponent<BattleLogPanel>();
                battleLogPanel.FillDetails(item, this);
                m_battleLogPanelList.Add(item.ID, battleLogPanel);
            } else {
                m_battleLogPanelList[item.ID].UpdatePanel(item);
            }
        }

        // The empty-history placeholder is shown only while no log panel exists.
        if (m_battleLogPanelList.Count > 0) {
            noBattleHistoryObj.SetActive(false);
        } else {
            noBattleHistoryObj.SetActive(true);
        }
    }

    public void OpponentListToggleDelegate()
    {
        if (opponentListToggle.isOn)
        {
            ammoRequiredTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_pvp_ammo_required_txt"), "#AMMO", PlayerLevelManager.Instance.PlayerLevelDataObj.PvPBattleAmmoRequired);
            UpdateOpponentList();
        }
    }

    public void BattleLogToggleDelegate()
    {
        if (battleLogToggle.isOn)
        {
            BaseUI.m_menuManager.ShowConnectingStatus();
            // The request carries BattleLogManager.LastRetrieveDT; a null response adds nothing
            // but still hides the connecting status.
            PvPSystem.GetBattleLog(BattleLogManager.Instance.LastRetrieveDT, delegate(GSData response) {
                if (response != null) {
                    BattleLogManager.Instance.LoadData(response);
                    AddBattleLog();
                }
                BaseUI.m_menuManager.HideConnectingStatus();
            });
        }
    }

    public void RefreshBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        // While the refresh timer runs, refreshing goes through the skip-time popup and the gold
        // event is logged only from its callback; with no time left, the list refreshes at once
        // and nothing is logged.
        if (PvPOpponentsManager.Instance.TimeRemaining > 0)
        {
            // The cost is computed once here, and this same value is logged when the popup's
            // callback runs.
            int timeSkipCost = Utility.TimeToGold(PvPOpponentsManager.Instance.TimeRemaining);
            skipTimePopup.ShowPopup(LangaugesTextManager.Instance.GetTextById("refresh_now_title"), LangaugesTextManager.Instance.GetTextById("skip_refresh_time_txt"), LangaugesTextManager.Instance.GetTextById("refresh_now_txt"), timeSkipCost, delegate
            {
                AddOpponents(true);

                List<Parameter> eventValues = new List<Parameter>();
                eventValues.Add(new Parameter("GoldSpent", timeSkipCost));
                CustomAnalyticsEvent.LogEvent("PvPListRefresh", eventValues);
            });
        } else {
            AddOpponents(true);
        }
    }

    public void InfoBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("list_refresh_title"), LangaugesTextManager.Instance.GetTextById("opponent_refresh_list_info_txt"));
    }
}
