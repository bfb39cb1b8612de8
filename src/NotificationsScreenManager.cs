/*
 * Builds the alerts screen from server notifications and turns each one into a clickable row that
 * opens the related game screen. Each time the screen is enabled, OnEnable turns on the bottom
 * panel's alert toggle and defers selecting the stored tab. It then requests notifications and,
 * when data comes back, loads it into NotificationSystem and calls AddNotifications.
 * AddNotifications walks the full NotificationItemList: it builds a row for each ID not yet shown
 * and only refreshes the elapsed-time label on rows it built before. The ID-to-row dictionary
 * lasts across enables, and that is what stops rows being duplicated. Clicking a row marks its
 * item read, greys its text and shows another screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen component derived from BaseScreen. Its toggles, list parents, row prefabs and target
/// screens are serialized fields hidden from the Inspector, and AddNotifications does all row
/// building.
/// </summary>
public class NotificationsScreenManager : BaseScreen
{
	/// <summary>
	/// Unity sends Awake, Start and Update to the methods declared on this class, so each one calls
	/// the BaseScreen version explicitly to keep the base behaviour running.
	/// </summary>
	void Awake () {
		base.Awake ();
	}
	void Start () {
	    base.Start ();
	}
	
	void Update () {
	    base.Update ();
	}

    /// <summary>
    /// Runs on every enable, not only the first. The steps before the request (alert toggle,
    /// deferred tab selection, connecting indicator) happen at once, and the rows are filled later
    /// in the server callback.
    /// </summary>
    void OnEnable()
    {
        base.OnEnable();

        // Keeps the bottom panel's alert toggle on while this screen is enabled, and writes it
        // only when it is currently off.
        if (!BaseUI.m_menuManager.bottomPanelMgr.alertToggle.isOn)
        {
            BaseUI.m_menuManager.bottomPanelMgr.alertToggle.isOn = true;
        }

        // A zero-delay Invoke defers ActivateSelectedTab until after OnEnable returns instead of
        // running it inline. Invoke finds the method by its name string, so renaming
        // ActivateSelectedTab breaks this call without a compile error.
        Invoke("ActivateSelectedTab", 0);

        // The connecting indicator is shown before the request and hidden only inside the
        // callback's non-null branch. A null response skips loading, row building and hiding
        // alike.
        BaseUI.m_menuManager.ShowConnectingStatus();
        // The request carries NotificationSystem's LastRetrieveDT. The callback gets the response
        // as data, which it passes to LoadData and does not read itself.
        ServerUpdates.GetNotifications(NotificationSystem.Instance.LastRetrieveDT, data =>
        {
            if (data != null)
            {
                // LoadData must run before AddNotifications, because AddNotifications reads
                // NotificationSystem.Instance.NotificationItemList and never sees the callback
                // data directly.
                NotificationSystem.Instance.LoadData(data);
                AddNotifications();
                BaseUI.m_menuManager.HideConnectingStatus();
            }
        });
    }

    /// <summary>
    /// Nothing is torn down on disable, so built rows and the ID map stay in place for the next
    /// OnEnable to refresh.
    /// </summary>
    void OnDisable()
    {
    }

    /// <summary>
    /// Turns on the toggle that matches m_notiSection, which other code can set through
    /// NotificationSection before enabling the screen. It only sets one toggle to true and never
    /// turns the other off here.
    /// </summary>
    void ActivateSelectedTab()
    {
        switch (m_notiSection)
        {
            case eNotificationSection.Notification:
                notificationToggle.isOn = true;
                break;

            case eNotificationSection.StateChat:
                stateChatToggle.isOn = true;
                break;
        }
    }

    /// <summary>
    /// Syncs the row list with NotificationItemList in list order. Known IDs get a time refresh,
    /// and new IDs get a freshly built row placed at their list position. Example: the list is [A,
    /// B, C], and A and C were shown before at sibling indices 0 and 1. B is new, is placed at
    /// index 1 and pushes C to 2, so screen order matches list order again.
    /// </summary>
    void AddNotifications()
    {
        // Tracks each item's position in NotificationItemList and becomes the sibling index for
        // newly built rows. It advances for every item, shown or new.
        int notiSiblingIdx = 0;
        foreach (NotificationItemInfo itemInfo in NotificationSystem.Instance.NotificationItemList)
        {
            // Rows already built are not rebuilt or moved. Only their elapsed-time label is
            // recomputed, so text, read colour and click handler stay as first set.
            if (m_notifictaionTransList.ContainsKey(itemInfo.ID))
            {
                // TimeTick is read as DateTime ticks and subtracted from UtcNow, so it is taken as
                // a UTC time. TotalSeconds is truncated toward zero by the Int64 cast. Example: an
                // item 90.7 minutes old gives 5442.0 seconds, so 5442 is passed to SetTime with
                // the localized time format text.
                Int64 time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                m_notifictaionTransList[itemInfo.ID].Find("notification_time_txt").GetComponent<CountUpTimer>().SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));
            }
            else
            {
                // These locals are declared inside the loop body, so each row's click handler
                // closes over its own title, detail and timer. Rows without a detail text (Attack,
                // ShieldActivated) leave detailObj null.
                Transform notificationRow = null;
                Text titleObj = null;
                Text detailObj = null;
                CountUpTimer timer = null;
                
                Int64 time = 0;
                
                // Each case follows one pattern. It picks a prefab, finds its text and timer
                // children by name, fills localized text, sets the elapsed time, parents the row
                // under notificationList, greys it if already read, and adds a click handler that
                // marks it read and navigates.
                switch (itemInfo.NotificationType)
                {
                    case eNotificationType.MissionUnlocked:
                        {
                            // Looks up the mission by the mission_id entry in the item's Data. The
                            // mission's Name fills the detail text.
                            MissionInfo missionInfo = MissionSystemManager.Instance.GetMission(itemInfo.Data["mission_id"]);
                            // Instantiate clones the prefab Transform along with its whole
                            // hierarchy. The child lookups below run on the clone.
                            notificationRow = Instantiate(unlockPanelPrefab);
                            // Transform.Find returns null when no child has that name, so
                            // GetComponent here throws if the prefab's child names change. The
                            // unlock prefab must have unlock_noti_title_txt,
                            // unlock_noti_detail_txt and notification_time_txt.
                            titleObj = notificationRow.Find("unlock_noti_title_txt").GetComponent<Text>();
                            detailObj = notificationRow.Find("unlock_noti_detail_txt").GetComponent<Text>();
                            timer = notificationRow.Find("notification_time_txt").GetComponent<CountUpTimer>();

                            titleObj.text = LangaugesTextManager.Instance.GetTextById("mission_unlocked_txt");
                            // The localized string is a format pattern whose {0} gets the mission
                            // name.
                            detailObj.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_mission_unlocked_detail_txt"), missionInfo.Name);
                            time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                            timer.SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));


                            // Passing false keeps the prefab's local position, rotation and scale
                            // instead of preserving its world placement, as UI rows under a layout
                            // parent need.
                            notificationRow.SetParent(notificationList, false);

                            // Items already read are greyed when the row is built. Unread rows
                            // keep the prefab's own colours until clicked.
                            if (itemInfo.IsReaded)
                            {
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;
                            }

                            // Marking the item read and greying happen before navigation on every
                            // click. IsReaded is changed on the in-memory NotificationItemInfo
                            // object.
                            notificationRow.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                itemInfo.IsReaded = true;
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;

                                // Setting backScreenObj to this screen before ShowScreen records
                                // where the mission screen returns to.
                                missionScrMgr.backScreenObj = this;
                                BaseUI.m_menuManager.ShowScreen(missionScrMgr);
                            });
                        }
                        break;

                    case eNotificationType.SubMissionUnlocked:
                        {
                            // Same layout and navigation as MissionUnlocked, but it looks up a
                            // sub-mission by submission_id and uses the sub-mission text ids.
                            // Clicking still opens the mission screen.
                            SubMissionInfo subMissionInfo = MissionSystemManager.Instance.GetSubMission(itemInfo.Data["submission_id"]);
                            notificationRow = Instantiate(unlockPanelPrefab);
                            titleObj = notificationRow.Find("unlock_noti_title_txt").GetComponent<Text>();
                            detailObj = notificationRow.Find("unlock_noti_detail_txt").GetComponent<Text>();
                            timer = notificationRow.Find("notification_time_txt").GetComponent<CountUpTimer>();

                            titleObj.text = LangaugesTextManager.Instance.GetTextById("submission_unlocked_txt");
                            detailObj.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_submission_unlocked_detail_txt"), subMissionInfo.Name);
                            time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                            timer.SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));


                            notificationRow.SetParent(notificationList, false);

                            if (itemInfo.IsReaded)
                            {
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;
                            }

                            notificationRow.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                itemInfo.IsReaded = true;
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;

                                missionScrMgr.backScreenObj = this;
                                BaseUI.m_menuManager.ShowScreen(missionScrMgr);
                            });
                        }
                        break;

                    case eNotificationType.UnitUnlocked:
                        {
                            // The unit comes from AllUnitList indexed by the unit_id string in
                            // Data. Its UnitCommandType picks both the text and the click
                            // destination.
                            UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[itemInfo.Data["unit_id"]];
                            notificationRow = Instantiate(unlockPanelPrefab);
                            titleObj = notificationRow.Find("unlock_noti_title_txt").GetComponent<Text>();
                            detailObj = notificationRow.Find("unlock_noti_detail_txt").GetComponent<Text>();
                            timer = notificationRow.Find("notification_time_txt").GetComponent<CountUpTimer>();

                            // Defense units get the defense text ids. Every other command type
                            // shares the unit text ids.
                            if (unitInfo.UnitCommandType == eUnitCommandType.Defense)
                            {
                                titleObj.text = LangaugesTextManager.Instance.GetTextById("defense_unlocked_txt");
                                detailObj.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_defense_unlocked_detail_txt"), unitInfo.Name);
                            }
                            else
                            {
                                titleObj.text = LangaugesTextManager.Instance.GetTextById("unit_unlocked_txt");
                                detailObj.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_unlocked_detail_txt"), unitInfo.Name);
                            }
                            time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                            timer.SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));


                            notificationRow.SetParent(notificationList, false);

                            if (itemInfo.IsReaded)
                            {
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;
                            }

                            notificationRow.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                itemInfo.IsReaded = true;
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;


                                // The same Defense split as the text. Defense opens the properties
                                // screen on its defense tab, and any other type opens the units
                                // screen on that type's panel.
                                switch (unitInfo.UnitCommandType)
	                            {
		                            case eUnitCommandType.Defense:
                                        // This path records MenuManager's CurrentScreen at click
                                        // time as the way back rather than this screen directly.
                                        BaseUI.m_menuManager.propertiesScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
                                        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.propertiesScr);
                                        // The defense toggle is switched on after ShowScreen has
                                        // shown the properties screen.
                                        BaseUI.m_menuManager.propertiesScr.defenseToggleBtn.isOn = true;
                                    break;

                                    default:
                                        unitsScrMgr.backScreenObj = this;
                                        BaseUI.m_menuManager.ShowScreen(unitsScrMgr);
                                        // ScrollToUnitId is set after ShowScreen but before
                                        // ActivatePanel, which receives the unit's command type.
                                        unitsScrMgr.ScrollToUnitId = unitInfo.ID;
                                        unitsScrMgr.ActivatePanel(unitInfo.UnitCommandType);
                                    break;
	                            }  

                            });
                        }
                        break;


                    case eNotificationType.UnitUpgradeCompleted:
                        {
                            UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[itemInfo.Data["unit_id"]];
                            // Upgrade rows use their own prefab, whose text children are named
                            // upgrade_noti_title_txt and upgrade_noti_detail_txt. The shared timer
                            // child is still notification_time_txt.
                            notificationRow = Instantiate(upgradePanelPrefab);
                            titleObj = notificationRow.Find("upgrade_noti_title_txt").GetComponent<Text>();
                            detailObj = notificationRow.Find("upgrade_noti_detail_txt").GetComponent<Text>();
                            timer = notificationRow.Find("notification_time_txt").GetComponent<CountUpTimer>();

                            if (unitInfo.UnitCommandType == eUnitCommandType.Defense)
                            {
                                titleObj.text = LangaugesTextManager.Instance.GetTextById("defense_upgrade_completed_txt");
                                // Two placeholders: {0} gets the unit name and {1} gets the raw
                                // level string from Data, inserted as-is. Example: name "Tank"
                                // with level "5" fills both into the localized pattern.
                                detailObj.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_defense_upgrade_completed_detail_txt"), unitInfo.Name, itemInfo.Data["level"]);
                            }
                            else
                            {
                                titleObj.text = LangaugesTextManager.Instance.GetTextById("unit_upgrade_completed_txt");
                                detailObj.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_unit_upgrade_completed_detail_txt"), unitInfo.Name, itemInfo.Data["level"]);
                            }
                            time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                            timer.SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));


                            notificationRow.SetParent(notificationList, false);

                            if (itemInfo.IsReaded)
                            {
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;
                            }

                            notificationRow.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                itemInfo.IsReaded = true;
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;

                                // The same Defense-versus-other navigation as UnitUnlocked,
                                // written as an if/else instead of a switch.
                                if (unitInfo.UnitCommandType == eUnitCommandType.Defense)
                                {
                                    BaseUI.m_menuManager.propertiesScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
                                    BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.propertiesScr);
                                    BaseUI.m_menuManager.propertiesScr.defenseToggleBtn.isOn = true;
                                }
                                else
                                {
                                    unitsScrMgr.backScreenObj = this;
                                    BaseUI.m_menuManager.ShowScreen(unitsScrMgr);
                                    unitsScrMgr.ScrollToUnitId = unitInfo.ID;
                                    unitsScrMgr.ActivatePanel(unitInfo.UnitCommandType);
                                }
                            });
                        }
                        break;




                    case eNotificationType.SpOpsUnlocked:
                        {
                            // Finds the special-ops entry whose ID equals the spops_id string in
                            // Data.
                            SpOpsInfo spOpsInfo = SpOpsManager.Instance.SpOpsList.Find(x => x.ID == itemInfo.Data["spops_id"]);
                            notificationRow = Instantiate(unlockPanelPrefab);
                            // This row is renamed to the special-ops ID. Rows from most other
                            // cases keep Unity's default clone name, the prefab name plus
                            // "(Clone)".
                            notificationRow.name = spOpsInfo.ID;
                            titleObj = notificationRow.Find("unlock_noti_title_txt").GetComponent<Text>();
                            detailObj = notificationRow.Find("unlock_noti_detail_txt").GetComponent<Text>();
                            timer = notificationRow.Find("notification_time_txt").GetComponent<CountUpTimer>();

                            titleObj.text = LangaugesTextManager.Instance.GetTextById("sp_ops_unlocked_txt");
                            detailObj.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_sp_ops_unlocked_detail_txt"), spOpsInfo.SpOpsName);
                            time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                            timer.SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));


                            notificationRow.SetParent(notificationList, false);

                            if (itemInfo.IsReaded)
                            {
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;
                            }

                            notificationRow.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                itemInfo.IsReaded = true;
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;

                                spOpsScrMgr.backScreenObj = this;
                                BaseUI.m_menuManager.ShowScreen(spOpsScrMgr);

                                // While the first-time-user flow is not complete, this click also
                                // advances it one step and saves the primary step, in that order.
                                if (!FTUEConfigManager.Instance.IsFTUECompleted)
                                {
                                    BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
                                    FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
                                }
                            });
                        }
                        break;



                    case eNotificationType.AssignmentUnlocked:
                        {
                            // Finds the captain whose CaptainID matches captain_id. As with
                            // special ops, the row is renamed to that ID.
                            CaptainInfo captainInfo = MyProfile.Instance.CaptainsMgrObj.CaptainsList.Find(x => x.CaptainID == itemInfo.Data["captain_id"]);
                            notificationRow = Instantiate(unlockPanelPrefab);
                            notificationRow.name = captainInfo.CaptainID;
                            titleObj = notificationRow.Find("unlock_noti_title_txt").GetComponent<Text>();
                            detailObj = notificationRow.Find("unlock_noti_detail_txt").GetComponent<Text>();
                            timer = notificationRow.Find("notification_time_txt").GetComponent<CountUpTimer>();

                            titleObj.text = LangaugesTextManager.Instance.GetTextById("assignment_unlocked_txt");
                            detailObj.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_assignment_unlocked_detail_txt"), captainInfo.CaptainName);
                            time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                            timer.SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));


                            notificationRow.SetParent(notificationList, false);

                            if (itemInfo.IsReaded)
                            {
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;
                            }

                            notificationRow.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                itemInfo.IsReaded = true;
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;

                                capAssignmentsScrMgr.backScreenObj = this;
                                // Here the scroll target is set before ShowScreen, unlike the
                                // units path where it is set after.
                                capAssignmentsScrMgr.ScrollToCaptainId = captainInfo.CaptainID;
                                BaseUI.m_menuManager.ShowScreen(capAssignmentsScrMgr);

                                if (!FTUEConfigManager.Instance.IsFTUECompleted)
                                {
                                    BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
                                    FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
                                }
                            });
                        }
                        break;


                    case eNotificationType.CaptainUnlocked:
                        {
                            // Same captain lookup as AssignmentUnlocked, but the row keeps its
                            // clone name and the click opens the leaders screen on its captains
                            // tab.
                            CaptainInfo captainInfo = MyProfile.Instance.CaptainsMgrObj.CaptainsList.Find(x => x.CaptainID == itemInfo.Data["captain_id"]);
                            notificationRow = Instantiate(unlockPanelPrefab);
                            titleObj = notificationRow.Find("unlock_noti_title_txt").GetComponent<Text>();
                            detailObj = notificationRow.Find("unlock_noti_detail_txt").GetComponent<Text>();
                            timer = notificationRow.Find("notification_time_txt").GetComponent<CountUpTimer>();

                            titleObj.text = LangaugesTextManager.Instance.GetTextById("captain_unlocked_txt");
                            detailObj.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_captain_unlocked_detail_txt"), captainInfo.CaptainName);
                            time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                            timer.SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));


                            notificationRow.SetParent(notificationList, false);

                            if (itemInfo.IsReaded)
                            {
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;
                            }

                            notificationRow.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                itemInfo.IsReaded = true;
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;

                                leadersScrMgr.backScreenObj = this;
                                // The scroll target goes on the captains listing panel before the
                                // screen is shown. The captains toggle is switched on after
                                // ShowScreen.
                                leadersScrMgr.captainsListingPanel.ScrollToCaptainId = captainInfo.CaptainID;
                                BaseUI.m_menuManager.ShowScreen(leadersScrMgr);
                                leadersScrMgr.captainsToggle.isOn = true;
                            });
                        }
                        break;


                    case eNotificationType.MercenaryUnlocked:
                        {
                            // Finds the mercenary whose MercenaryID matches mercenary_id. The
                            // mercenary's name fills the detail text.
                            MercenaryInfo merc = MyProfile.Instance.MercenariesMgrObj.MercenariesList.Find(x => x.MercenaryID == itemInfo.Data["mercenary_id"]);
                            notificationRow = Instantiate(unlockPanelPrefab);
                            titleObj = notificationRow.Find("unlock_noti_title_txt").GetComponent<Text>();
                            detailObj = notificationRow.Find("unlock_noti_detail_txt").GetComponent<Text>();
                            timer = notificationRow.Find("notification_time_txt").GetComponent<CountUpTimer>();

                            titleObj.text = LangaugesTextManager.Instance.GetTextById("merc_unlocked_txt");
                            detailObj.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_merc_unlocked_detail_txt"), merc.MercenaryName);
                            time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                            timer.SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));


                            notificationRow.SetParent(notificationList, false);

                            if (itemInfo.IsReaded)
                            {
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;
                            }

                            notificationRow.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                itemInfo.IsReaded = true;
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;

                                leadersScrMgr.backScreenObj = this;
                                // This mirrors the captain case but uses the mercenaries listing
                                // panel, ScrollToMercId and the mercenaries toggle.
                                leadersScrMgr.mercenariesListingPanel.ScrollToMercId = merc.MercenaryID;
                                BaseUI.m_menuManager.ShowScreen(leadersScrMgr);
                                leadersScrMgr.mercenariesToggle.isOn = true;
                            });
                        }
                        break;



                    // Attack rows use a separate prefab with a single text, attack_detail_txt. The
                    // whole message goes into titleObj, and no detail text exists.
                    case eNotificationType.Attack:
                        {
                            notificationRow = Instantiate(attackPanelPrefab);
                            // Wraps the opponent name in a Unity rich-text colour tag. Example:
                            // opponent "Rex" becomes "<color=lightblue>Rex</color>" before being
                            // formatted into the defend line.
                            String startTag = string.Format("<color={0}>", "lightblue");
                            String endTag = string.Format("</color>");
                            string playerName = startTag + itemInfo.Data["opponentName"] + endTag;
                            string result = itemInfo.Data["result"];

                            // The message is the formatted defend line, then one space, then the
                            // won or lost line, joined in this order.
                            System.Text.StringBuilder notiLogBuilder = new System.Text.StringBuilder(string.Format(LangaugesTextManager.Instance.GetTextById("cust_you_defend_battle_log_txt"), playerName));

                            notiLogBuilder.Append(" ");

                            // An exact, case-sensitive match on "LOST" selects the lost text. Any
                            // other result value shows the won text.
                            if (result == "LOST")
                            {
                                notiLogBuilder.Append(LangaugesTextManager.Instance.GetTextById("you_lost_battle_log_txt"));
                            }
                            else
                            {
                                notiLogBuilder.Append(LangaugesTextManager.Instance.GetTextById("you_won_battle_log_txt"));
                            }

                            titleObj = notificationRow.Find("attack_detail_txt").GetComponent<Text>();
                            timer = notificationRow.Find("notification_time_txt").GetComponent<CountUpTimer>();

                            titleObj.text = notiLogBuilder.ToString();
                            time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                            timer.SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));


                            notificationRow.SetParent(notificationList, false);

                            // Only the title and timer are greyed, since this prefab has no detail
                            // text.
                            if (itemInfo.IsReaded)
                            {
                                titleObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;
                            }

                            notificationRow.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                itemInfo.IsReaded = true;
                                titleObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;

                                battleGroundScrMgr.backScreenObj = this;
                                BaseUI.m_menuManager.ShowScreen(battleGroundScrMgr);
                                // The battle log toggle is switched on after the battleground
                                // screen is shown.
                                battleGroundScrMgr.battleLogToggle.isOn = true;
                            });
                        }
                        break;

                    case eNotificationType.HonorAchieved:
                        {
                            // Enum.Parse turns the honor_id string into eHonorIDs. It is
                            // case-sensitive here, throws ArgumentException for an unknown name,
                            // and also accepts numeric strings.
                            eHonorIDs honorID = (eHonorIDs)Enum.Parse(typeof(eHonorIDs), itemInfo.Data["honor_id"]);
                            HonorInfo honorInfo = MyProfile.Instance.HonorsMgrObj.HonorsList[honorID];
                            notificationRow = Instantiate(unlockPanelPrefab);
                            titleObj = notificationRow.Find("unlock_noti_title_txt").GetComponent<Text>();
                            detailObj = notificationRow.Find("unlock_noti_detail_txt").GetComponent<Text>();
                            timer = notificationRow.Find("notification_time_txt").GetComponent<CountUpTimer>();

                            titleObj.text = LangaugesTextManager.Instance.GetTextById("honor_achieved_txt");
                            // The second placeholder gets LevelAchieved + 1, so a stored
                            // LevelAchieved of 2 shows as 3. The honor name is itself a localized
                            // text looked up by HonorNameId.
                            detailObj.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_honor_achieved_detail_txt"), LangaugesTextManager.Instance.GetTextById(honorInfo.HonorNameId), honorInfo.LevelAchieved + 1);
                            time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                            timer.SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));


                            notificationRow.SetParent(notificationList, false);

                            if (itemInfo.IsReaded)
                            {
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;
                            }

                            notificationRow.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                itemInfo.IsReaded = true;
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;

                                profileScrMgr.backScreenObj = this;
                                // The target section and honor scroll id are set on the profile
                                // screen before ShowScreen is called.
                                profileScrMgr.PlayerProfileSectionObj = PlayerProfileScreenManager.ePlayerProfileSection.Honors;
                                profileScrMgr.honorPanel.ScrollToHonorId = honorID;
                                BaseUI.m_menuManager.ShowScreen(profileScrMgr);
                            });

                        }
                        break;

                    case eNotificationType.ShieldActivated:
                        {
                            // The shield row has only one text child plus the timer. Its text is a
                            // fixed localized message with no Data fields.
                            notificationRow = Instantiate(shieldActivatedPanelPrefab);
                            titleObj = notificationRow.Find("shield_activated_detail_txt").GetComponent<Text>();
                            timer = notificationRow.Find("notification_time_txt").GetComponent<CountUpTimer>();

                            titleObj.text = LangaugesTextManager.Instance.GetTextById("auto_shield_activated_txt");
                            time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                            timer.SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));


                            notificationRow.SetParent(notificationList, false);

                            if (itemInfo.IsReaded)
                            {
                                titleObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;
                            }

                            notificationRow.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                itemInfo.IsReaded = true;
                                titleObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;

                                // This click shows the home screen and does not set any
                                // backScreenObj.
                                BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.homeScr);

                            });

                        }
                        break;

                    case eNotificationType.DailyRewardAvailable:
                        {
                            // The generic Instantiate<Transform> returns the same Transform clone
                            // as the untyped calls in the other cases.
                            notificationRow = Instantiate<Transform>(dailyRewardPanelPrefab);
                            titleObj = notificationRow.Find("daily_reward_title_txt").GetComponent<Text>();
                            detailObj = notificationRow.Find("daily_reward_detail_txt").GetComponent<Text>();
                            timer = notificationRow.Find("notification_time_txt").GetComponent<CountUpTimer>();

                            titleObj.text = LangaugesTextManager.Instance.GetTextById("daily_reward_available_txt");
                            detailObj.text = LangaugesTextManager.Instance.GetTextById("daily_reward_available_detail_txt");
                            time = (Int64)(DateTime.UtcNow.Subtract(new DateTime(itemInfo.TimeTick))).TotalSeconds;
                            timer.SetTime(time, LangaugesTextManager.Instance.GetTextById("custom_log_time_txt"));


                            notificationRow.SetParent(notificationList, false);

                            if (itemInfo.IsReaded)
                            {
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;
                            }

                            notificationRow.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                itemInfo.IsReaded = true;
                                titleObj.color = readedNotiColor;
                                detailObj.color = readedNotiColor;
                                timer.timerTxt.color = readedNotiColor;

                                // The rewards screen gets this screen as its back target before it
                                // is shown.
                                rewardsScr.backScreenObj = this;
                                BaseUI.m_menuManager.ShowScreen(rewardsScr);
                            });

                        }
                        break;
                }
                // Only the cases above set notificationRow, so every NotificationType that
                // reaches this method needs its own case; any other type leaves it null and this
                // call throws.
                notificationRow.SetSiblingIndex(notiSiblingIdx);
                // Records the new row under its notification ID. Later calls, including the next
                // OnEnable, then take the refresh branch for that ID. A duplicate ID later in the
                // same list also takes the refresh branch, so Add is never reached twice for one
                // key.
                m_notifictaionTransList.Add(itemInfo.ID, notificationRow);

            }
            
            // Advances for refreshed and newly built items alike, so a new row's index is its
            // position in the full list.
            ++notiSiblingIdx;
        }
    }

    #region Accessor_Methods
    /// <summary>
    /// Chooses which tab ActivateSelectedTab turns on. Set it before the screen is enabled, because
    /// the deferred tab selection reads it once per OnEnable.
    /// </summary>
    public eNotificationSection NotificationSection
    {
        get { return m_notiSection; }
        set { m_notiSection = value; }
    }
    #endregion

    #region Private_Members
    /// <summary>
    /// Tab toggles turned on by ActivateSelectedTab. HideInInspector keeps these fields serialized
    /// but hides them from the Inspector.
    /// </summary>
    [HideInInspector]
    public Toggle notificationToggle;
    [HideInInspector]
    public Toggle stateChatToggle;

    /// <summary>
    /// Parent transform that every built notification row is attached to. Sibling indices set in
    /// AddNotifications are positions under this transform.
    /// </summary>
    [HideInInspector]
    public Transform notificationList;
    [HideInInspector]
    public Transform stateChatList;

    /// <summary>
    /// Row prefabs, one per layout. Each must have the child object names that the matching case in
    /// AddNotifications looks up.
    /// </summary>
    [HideInInspector]
    public Transform unlockPanelPrefab;
    [HideInInspector]
    public Transform attackPanelPrefab;
    [HideInInspector]
    public Transform upgradePanelPrefab;
    [HideInInspector]
    public Transform shieldActivatedPanelPrefab;
    [HideInInspector]
    public Transform dailyRewardPanelPrefab;
    [HideInInspector]
    public Transform chatPanelPrefab;
    /// <summary>
    /// Target screens that row clicks navigate to. Each is passed to MenuManager.ShowScreen, mostly
    /// with this screen set as its back screen.
    /// </summary>
    [HideInInspector]
    public MissionsScreenManager missionScrMgr;
    [HideInInspector]
    public UnitsScreenManager unitsScrMgr;
    [HideInInspector]
    public BattleGroundScreenManager battleGroundScrMgr;
    [HideInInspector]
    public PlayerProfileScreenManager profileScrMgr;
    [HideInInspector]
    public SpOpsScreenManager spOpsScrMgr;
    [HideInInspector]
    public CaptainsAssignmentsScreenManager capAssignmentsScrMgr;
    [HideInInspector]
    public LeadersScreenManager leadersScrMgr;
    [HideInInspector]
    public RewardsScreenManager rewardsScr;
    /// <summary>
    /// Defaults to the Notification tab until NotificationSection is set.
    /// </summary>
    private eNotificationSection m_notiSection = eNotificationSection.Notification;

    /// <summary>
    /// Maps notification ID to its built row. Nothing in this class clears it, so rows are reused
    /// across enables and only their times are refreshed.
    /// </summary>
    private Dictionary<string, Transform> m_notifictaionTransList = new Dictionary<string, Transform>();

    /// <summary>
    /// Grey used for read notifications. The three-argument Color constructor sets alpha to 1.
    /// </summary>
    private Color readedNotiColor = new Color(0.4f, 0.4f, 0.4f);
    #endregion

    #region Public_Enum
    /// <summary>
    /// The two tabs ActivateSelectedTab can select.
    /// </summary>
    public enum eNotificationSection
    {
        Notification,
        StateChat
    }
    #endregion
}
