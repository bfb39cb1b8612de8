/*
 * Shows one captain's current assignment as a list entry: captain and assignment images, required
 * units, time limit, rewards, and whichever of the engage, wait-timer, defeated or lock panels
 * applies. FillDetails must run first, because it stores the captain data and screen manager that
 * UpdatePanel, the button handlers and the timer callback all read. UpdatePanel later refreshes
 * the same texts and panel states without reloading the two images. The engage button checks unit
 * levels first and then unit quantities, and on a shortfall it opens an upgrade or more-units
 * popup that calls the engage handler again. When both checks pass and energy remains, it opens
 * the engagement panel and schedules two local notifications.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class CaptainAssignmentPanel : BasePanel
{
	public Image panelImg, headerImg, bottomPanelImg,captainImg,assignmentImg,vsImg;
	public Text captainNameTxt, rankValTxt, assignmentNumberTxt;
	public GameObject engagePanel,nextAssignmentTimerPanel, lockPanel, defeatedPanel;
	[SerializeField]
	private Transform[] units;
	[SerializeField]
	private Text timeToCompleteTxt, xpRewardVal, cashRewardVal, goldRewardVal, skillRewardVal;
	public CountDownTimer nextAssignmentTimer;
	/// <summary>
	/// Set only by FillDetails. Every other member dereferences it, so none of them may run before
	/// FillDetails.
	/// </summary>
	private CaptainInfo m_captainInfo;
	/// <summary>
	/// Holds the player's UnitInfo for each required unit, in requirement order. It is rebuilt by
	/// FillRequiredUnitDetails, and ShowUnitDeployPopup indexes it by slot number.
	/// </summary>
	private List<UnitInfo> m_unitInfoList = new List<UnitInfo>();
	private CaptainsAssignmentsScreenManager m_CAScrMgr;
	/// <summary>
	/// Subtracted from the assignment's remaining time to get the delay of the about-to-expire
	/// notification. It is read once in Awake, so a config change later in the session does not
	/// reach this panel.
	/// </summary>
	private long m_assignmentAboutToExpireNotiOffsetTime;
	void Awake () 
	{
		base.Awake ();
		m_assignmentAboutToExpireNotiOffsetTime = GameConfigDataManager.Instance.ConfigDataList["assignment_about_to_expire_noti_offset_time"];
	}

	// Use this for initialization
	void Start () 
	{
		base.Start ();
	}

	// Update is called once per frame
	void Update () 
	{
		base.Update ();
	}

	/// <summary>
	/// Time keeps passing while the app is paused, so on resume a running wait timer is set again
	/// from the captain's current remaining wait. If no wait remains, the timer is stopped and
	/// NextAssignmentWaitTimeUp is invoked by name after 0.1 s, so renaming that method breaks the
	/// call without a compile error.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			if(nextAssignmentTimer.IsActive)
			{
				long nextAssignmetTime = m_captainInfo.NextAssignmentWaitTime;
				if(nextAssignmetTime > 0)
				{
					nextAssignmentTimer.SetTime(nextAssignmetTime,LangaugesTextManager.Instance.GetTextById("custom_next_assignment_time_txt"));
				}
				else
				{
					nextAssignmentTimer.IsActive = false;
					Invoke("NextAssignmentWaitTimeUp",0.1f);
				}
			}
		}
	}


	/// <summary>
	/// Unlike FillDetails, this does not hide engagePanel and lockPanel first and has no branch for
	/// a captain the player does not own. In that case those two panels keep whatever state they
	/// already had.
	/// </summary>
	public override void UpdatePanel()
	{
		FillRequiredUnitDetails();
		assignmentNumberTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_assignment_number"), m_captainInfo.CurrentAssignmentNumber);
		timeToCompleteTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_time_limit_txt"), Utility.FormatTime(m_captainInfo.CurrentAssignmentInfo.TimeToComplete));
		xpRewardVal.text = string.Format("#XP {0}", m_captainInfo.CurrentAssignmentInfo.XPReward);
		cashRewardVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_captainInfo.CurrentAssignmentInfo.CashReward, 2));
		goldRewardVal.text = string.Format("#GOLD {0}", Utility.FormatNumber(m_captainInfo.CurrentAssignmentInfo.GoldReward, 2));
		skillRewardVal.text = string.Format("#SKILL {0}", m_captainInfo.CurrentAssignmentInfo.SkillPointsReward);
		rankValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), m_captainInfo.CurrentRank);
		defeatedPanel.SetActive (false);
		nextAssignmentTimerPanel.SetActive (false);

		if(m_captainInfo.IsOwn)
		{
			engagePanel.SetActive (true);
			lockPanel.SetActive (false);
			panelImg.material = null;
			headerImg.material = null;
			bottomPanelImg.material = null;
			captainImg.material = null;
			assignmentImg.material = null;
			vsImg.material = null;

			// The max-rank check comes after the wait check, so max rank wins. Even when a wait is
			// active, only defeatedPanel stays visible.
			if(m_captainInfo.IsNextAssignmentWaitActive)
			{
				engagePanel.SetActive (false);
				nextAssignmentTimerPanel.SetActive (true);
				nextAssignmentTimer.AddListner (NextAssignmentWaitTimeUp);
				nextAssignmentTimer.SetTime(m_captainInfo.NextAssignmentWaitTime,LangaugesTextManager.Instance.GetTextById("custom_next_assignment_time_txt"));
			}

			if(m_captainInfo.IsMaxRank)
			{
				defeatedPanel.SetActive (true);
				engagePanel.SetActive (false);
				nextAssignmentTimerPanel.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Binds the panel to a captain and its screen manager. All four state panels are hidden first,
	/// and then one is chosen: the lock panel for a captain the player does not own; otherwise the
	/// engage panel, the wait timer or the defeated panel, by the same rules as UpdatePanel.
	/// </summary>
	public void FillDetails(CaptainInfo capInfo, CaptainsAssignmentsScreenManager scrMgr)
	{
		m_captainInfo = capInfo;
		m_CAScrMgr = scrMgr;
		captainNameTxt.text = string.Format("{0}",m_captainInfo.CaptainName);
		assignmentNumberTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_assignment_number"), m_captainInfo.CurrentAssignmentNumber);
		// If the asset is missing, the cast yields null and the image keeps its current sprite.
		Texture2D img = Resources.Load("images/captains/listing/" + m_captainInfo.CaptainImageName) as Texture2D;
		if(img != null)
		{
			// The sprite covers the whole texture, with its pivot at the centre.
			captainImg.sprite = Sprite.Create(img, new Rect(0,0,img.width,img.height), new Vector2(0.5f,0.5f));
		}

		img = Resources.Load("images/task_bg/assignment_list/" + m_captainInfo.AssignmentImageName) as Texture2D;
		if(img != null)
		{
			assignmentImg.sprite = Sprite.Create(img, new Rect(0,0,img.width,img.height), new Vector2(0.5f,0.5f));
		}
		FillRequiredUnitDetails();

		timeToCompleteTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_time_limit_txt"), Utility.FormatTime(m_captainInfo.CurrentAssignmentInfo.TimeToComplete));
		xpRewardVal.text = string.Format("#XP {0}", m_captainInfo.CurrentAssignmentInfo.XPReward);
		cashRewardVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_captainInfo.CurrentAssignmentInfo.CashReward, 2));
		goldRewardVal.text = string.Format("#GOLD {0}", Utility.FormatNumber(m_captainInfo.CurrentAssignmentInfo.GoldReward, 2));
		skillRewardVal.text = string.Format("#SKILL {0}", m_captainInfo.CurrentAssignmentInfo.SkillPointsReward);
		engagePanel.SetActive (false);
		lockPanel.SetActive (false);
		defeatedPanel.SetActive (false);
		nextAssignmentTimerPanel.SetActive (false);

		if(m_captainInfo.IsOwn)
		{
			engagePanel.SetActive (true);
			panelImg.material = null;
			headerImg.material = null;
			bottomPanelImg.material = null;
			captainImg.material = null;
			assignmentImg.material = null;
			vsImg.material = null;

			if(m_captainInfo.IsNextAssignmentWaitActive)
			{
				engagePanel.SetActive (false);
				nextAssignmentTimerPanel.SetActive (true);
				nextAssignmentTimer.AddListner (NextAssignmentWaitTimeUp);
				nextAssignmentTimer.SetTime(m_captainInfo.NextAssignmentWaitTime,LangaugesTextManager.Instance.GetTextById("custom_next_assignment_time_txt"));
			}

			if(m_captainInfo.IsMaxRank)
			{
				defeatedPanel.SetActive (true);
				engagePanel.SetActive (false);
				nextAssignmentTimerPanel.SetActive (false);
			}

		}
		else
		{
			lockPanel.SetActive (true);
			// Looks up the child named "unlock_txt" by name. If the prefab lacks that child, Find
			// returns null and this line throws.
			lockPanel.transform.Find("unlock_txt").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_captain_assignment_unlock_txt"),m_captainInfo.CaptainName);
		}


	}

	private void FillRequiredUnitDetails()
	{
		// Requirement ctr fills units[ctr], so a list longer than the units array throws. Every
		// slot is hidden first, so slots past the list's count stay hidden and the rest are filled
		// afresh for the current assignment.
		m_unitInfoList.Clear();
		foreach (Transform unit in units)
			unit.gameObject.SetActive(false);
		for (int ctr=0; ctr<m_captainInfo.CurrentAssignmentInfo.RequiredUnitList.Count; ctr++) 
		{
			// The player's unit record is looked up by the requirement's UnitID in AllUnitList.
			UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].UnitID];
			m_unitInfoList.Add(unitInfo);
			// An active slot is taken as already filled, so only its colours are refreshed. As every
			// slot is hidden above, each one is activated and gets its text and image below.
			if(units[ctr].gameObject.activeSelf)
			{
				if(m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].RequiredLevel > unitInfo.CurrentLevel)
				{
					units[ctr].Find("level_number").GetComponent<Text>().color = Utility.NEGATIVE_COLOR;
				}
				else
				{
					units[ctr].Find("level_number").GetComponent<Text>().color = Utility.NATURAL_COLOR;
				}

				if(m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].RequiredQty > unitInfo.OwnedQty)
				{
					units[ctr].Find("qty").GetComponent<Text>().color = Utility.NEGATIVE_COLOR;
				}
				else
				{
					units[ctr].Find("qty").GetComponent<Text>().color = Utility.NATURAL_COLOR;
				}
			}
			else 
			{
				units[ctr].gameObject.SetActive(true);
				units[ctr].Find("level_number").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].RequiredLevel);
				units[ctr].Find("qty").GetComponent<Text>().text = string.Format("{0}", m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].RequiredQty);

				// Level text turns NEGATIVE_COLOR only when the required level is above the unit's
				// current level. For example, required 4 with current 3 shows red, while required
				// 4 with current 4 shows NATURAL_COLOR. Quantity text follows the same rule with
				// RequiredQty against OwnedQty.
				if(m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].RequiredLevel > unitInfo.CurrentLevel)
				{
					units[ctr].Find("level_number").GetComponent<Text>().color = Utility.NEGATIVE_COLOR;
				}
				else
				{
					units[ctr].Find("level_number").GetComponent<Text>().color = Utility.NATURAL_COLOR;
				}
				
				if(m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].RequiredQty > unitInfo.OwnedQty)
				{
					units[ctr].Find("qty").GetComponent<Text>().color = Utility.NEGATIVE_COLOR;
				}
				else
				{
					units[ctr].Find("qty").GetComponent<Text>().color = Utility.NATURAL_COLOR;
				}


				// The slot keeps its previous sprite when no image is found under the unit's
				// ImageName.
				Texture2D img = Resources.Load("images/units/listing/" + unitInfo.ImageName) as Texture2D;
				if(img != null)
				{
					units[ctr].Find("img").GetComponent<Image>().sprite = Sprite.Create(img, new Rect(0,0,img.width,img.height), new Vector2(0.5f,0.5f));
				}
			}
		}
	}

	/// <summary>
	/// Timer callback. It checks the captain's own wait flag again instead of relying on the timer,
	/// so if the wait is still reported active, the timer panel stays up.
	/// </summary>
	private void NextAssignmentWaitTimeUp()
	{
		if(m_captainInfo.IsNextAssignmentWaitActive ==  false)
		{
			engagePanel.SetActive (true);
			nextAssignmentTimerPanel.SetActive (false);
		}
	}

	/// <summary>
	/// Also registered as the listener of the upgrade, more-units and ammo refill popups, so it
	/// runs the full requirement check again after those popups. When requirements fail during the
	/// tutorial, the tutorial still moves one step forward.
	/// </summary>
	public void EngageBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		bool reqMet = CheckAttackRequirements();
		if(reqMet == false)
		{
			if(FTUEConfigManager.Instance.IsFTUECompleted == false)
				BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
			return;
		}
		
		// if energy count = 0 then show info popup to refill energy
		if(EnergyManager.Instance.AmmoObj.CurrentEnergyCount > 0)
		{
			// The attack flag is set before the engagement panel receives this captain's data.
			m_captainInfo.IsAttackActive = true;
			m_CAScrMgr.assignmentEngagementPanel.gameObject.SetActive(true);
			m_CAScrMgr.assignmentEngagementPanel.GetComponent<AssignmentEngagementPanel>().FillDetails(m_captainInfo, this, m_CAScrMgr);
			m_CAScrMgr.assignmentsList.SetActive(false);
			// Fires one unit of time after the remaining time runs out. For example, with
			// TimeRemaining 3600 it is scheduled at 3601.
			LocalNotification.ScheduleNotification(eLocalNotifcationType.AssignmentFailed, m_captainInfo.TimeRemaining + 1, string.Format(LangaugesTextManager.Instance.GetTextById("custom_assignment_number"), m_captainInfo.CurrentAssignmentNumber), 0);

			// For example, with TimeRemaining 3600 and an offset of 300, the warning is scheduled
			// at 3300.
			long aboutToExpireNotiDelay = m_captainInfo.TimeRemaining - m_assignmentAboutToExpireNotiOffsetTime;
			LocalNotification.ScheduleNotification(eLocalNotifcationType.AssignmentAboutToExpire, aboutToExpireNotiDelay, string.Empty, 0);

			if(FTUEConfigManager.Instance.IsFTUECompleted == false)
			{
				BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
				FTUEConfigManager.Instance.SaveFTUEPrimaryStep(); 
			}
		}
		else if(EnergyPanelManager.Instance.ammoRefillPopup!=null)
		{
			// Engage is registered again as the popup's listener so that it is retried after a
			// refill. If there is no refill popup, the button does nothing.
			EnergyPanelManager.Instance.ammoRefillPopup.AddListner(EngageBtnDelegate);
			BaseUI.m_menuManager.ShowPopupInQueue(EnergyPanelManager.Instance.ammoRefillPopup);
		}
	}
	
	/// <summary>
	/// Opens the leaders screen with this screen manager as its back target. The listing's scroll
	/// target is set to this captain before ShowScreen, so it is already stored when that screen
	/// opens.
	/// </summary>
	public void GotoBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		BaseUI.m_menuManager.leadersScr.backScreenObj = m_CAScrMgr;
		BaseUI.m_menuManager.leadersScr.captainsListingPanel.ScrollToCaptainId = m_captainInfo.CaptainID;
		BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.leadersScr);
	}

	/// <summary>
	/// ctr is a slot index. It is ignored when it is beyond the current requirement count, as for a
	/// slot with no requirement. The count offered is the quantity shortfall, at least 1. For
	/// example, need 10 and own 4 gives 6, while need 3 and own 5 gives -2, which becomes 1.
	/// </summary>
	private void ShowUnitDeployPopup(int ctr)
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		if (m_unitInfoList.Count > ctr) 
		{
			int unitCount = m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].RequiredQty - m_unitInfoList[ctr].OwnedQty;
			if(unitCount <= 0)
				unitCount = 1;

			m_CAScrMgr.moreUnitsPopup.unitDeployPopup.popupType = UnitDeployPopup.eUnitPopupType.DEPLOY;
			m_CAScrMgr.moreUnitsPopup.unitDeployPopup.UnitInfoObj = m_unitInfoList[ctr];
			m_CAScrMgr.moreUnitsPopup.unitDeployPopup.ParentPanelObj = this;
			m_CAScrMgr.moreUnitsPopup.unitDeployPopup.UnitCount = unitCount;
			m_CAScrMgr.moreUnitsPopup.unitDeployPopup.AddListner (null);
			BaseUI.m_menuManager.ShowPopupInQueue(m_CAScrMgr.moreUnitsPopup.unitDeployPopup);
		}
	}

	/// <summary>
	/// Handlers for unit slot buttons 1 to 6, which map to indices 0 to 5.
	/// </summary>
	public void Unit1Delegate()
	{
		ShowUnitDeployPopup (0);
	}

	public void Unit2Delegate()
	{
		ShowUnitDeployPopup (1);
	}

	public void Unit3Delegate()
	{
		ShowUnitDeployPopup (2);
	}

	public void Unit4Delegate()
	{
		ShowUnitDeployPopup (3);
	}

	public void Unit5Delegate()
	{
		ShowUnitDeployPopup (4);
	}

	public void Unit6Delegate()
	{
		ShowUnitDeployPopup (5);
	}

	/// <summary>
	/// Works in two passes. If any required unit's level is too low, the upgrade popup is queued
	/// and false is returned before quantities are checked. Otherwise quantity shortfalls fill the
	/// more-units popup. An empty requirement list returns true.
	/// </summary>
	private bool CheckAttackRequirements()
	{
		bool enoughReq = true;
		
		// These popups belong to the screen manager and are shared by every assignment panel, so
		// their lists are cleared before this panel fills them.
		m_CAScrMgr.upgradeUnitsPopup.UnitInfoListObj.Clear();
		m_CAScrMgr.upgradeUnitsPopup.UnitLevelList.Clear();
		for (int ctr=0; ctr<m_captainInfo.CurrentAssignmentInfo.RequiredUnitList.Count; ctr++) 
		{
			UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].UnitID];
			
			if(m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].RequiredLevel > unitInfo.CurrentLevel)
			{
				m_CAScrMgr.upgradeUnitsPopup.UnitInfoListObj.Add(unitInfo);
				m_CAScrMgr.upgradeUnitsPopup.UnitLevelList.Add(m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].RequiredLevel);
				enoughReq = false;
			}
		}
		
		if(enoughReq == false)
		{
			m_CAScrMgr.upgradeUnitsPopup.ParentPanelObj = this;
			m_CAScrMgr.upgradeUnitsPopup.AddListner (EngageBtnDelegate);
			BaseUI.m_menuManager.ShowPopupInQueue(m_CAScrMgr.upgradeUnitsPopup);
			
			return enoughReq;
		}
		
		m_CAScrMgr.moreUnitsPopup.UnitInfoListObj.Clear();
		m_CAScrMgr.moreUnitsPopup.UnitQtyList.Clear();
		
		for (int ctr=0; ctr<m_captainInfo.CurrentAssignmentInfo.RequiredUnitList.Count; ctr++) 
		{
			UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].UnitID];
			if(m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].RequiredQty > unitInfo.OwnedQty)
			{
				m_CAScrMgr.moreUnitsPopup.UnitInfoListObj.Add(unitInfo);
				// The popup receives the shortfall, not the full requirement. For example, need 8
				// and own 3 adds 5.
				m_CAScrMgr.moreUnitsPopup.UnitQtyList.Add(m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[ctr].RequiredQty - unitInfo.OwnedQty);
				enoughReq = false;
			}
		}
		
		if(enoughReq == false)
		{
			m_CAScrMgr.moreUnitsPopup.ParentPanelObj = this;
			m_CAScrMgr.moreUnitsPopup.AddListner (EngageBtnDelegate);
			BaseUI.m_menuManager.ShowPopupInQueue(m_CAScrMgr.moreUnitsPopup);
		}
		
		return enoughReq;
	}
}
