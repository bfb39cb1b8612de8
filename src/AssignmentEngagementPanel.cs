/*
 * Shows one captain's current assignment (name, number, image, required units, countdown, rewards,
 * ammo cost and engagement progress) and lets the player engage it. FillDetails must run first,
 * since it stores the CaptainInfo, parent panel and screen manager that every other method reads,
 * then fills the view and starts the timer. Each attack press passes CheckAttackRequirements, then
 * an ammo check, then CaptainInfo.EngageToAssignment; a true result applies completion effects and
 * returns to the assignments list. When the timer fires, or is found expired on resume,
 * AttackingTimeUpCallback closes the panel unless an attack is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Firebase.Analytics;


public class AssignmentEngagementPanel : BasePanel
{   
	[SerializeField]
	private Text captainNameTxt;

	[SerializeField]
	private Text assignmentNumberTxt;
	
	[SerializeField]
	private Image assignmentImg;
	
	[SerializeField]
	private Transform[] units;

	[SerializeField]
	private CountDownTimer timeToCompleteTimer;

	[SerializeField]
	private Text xpRewardVal;
	
	[SerializeField]	
	private Text cashRewardVal;
	
	[SerializeField]	
	private Text goldRewardVal;
	
	[SerializeField]	
	private Text skillRewardVal;
	
	[SerializeField]
	private Text ammoRequiredVal;

	[SerializeField]
	private Slider enegagementbar;

	[SerializeField]
	private Text engagementPercVal;
	
	private CaptainInfo m_captainInfo;
	private CaptainAssignmentPanel m_captainAssignmentPanel;
		
	private CaptainsAssignmentsScreenManager m_CAScrMgr;

	/// <summary>
	/// Rebuilt on every FillRequiredUnitDetails call so entry i belongs to unit slot i;
	/// ShowUnitDeployPopup reads it by that same index.
	/// </summary>
	private List<UnitInfo> m_unitInfoList = new List<UnitInfo>();
	
	private  void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	private void Start ()
	{
		base.Start();
	}
	
	// Update is called once per frame
	private void Update ()
	{
		base.Update();
	}

	void OnApplicationPause(bool pause)
	{
    	// On resume, the countdown is reset from m_captainInfo.TimeRemaining. At zero or below,
    	// the timer is stopped and the time-up handling runs instead.
    	if(!pause)
		{
			// Only a running timer is reset; an inactive one is left untouched.
			if(timeToCompleteTimer.IsActive)
			{
				long timeRemaining = m_captainInfo.TimeRemaining;

				if(timeRemaining > 0)
				{
					timeToCompleteTimer.SetTime(timeRemaining);
				}
				else
				{
					timeToCompleteTimer.IsActive = false;
					// Invoke finds the method by its string name, so renaming
					// AttackingTimeUpCallback would make this delayed call do nothing.
					Invoke("AttackingTimeUpCallback", 0.1f);
				}
			}
		}
    }
	
	/// <summary>
	/// A refresh redraws only the unit slots (owned quantities and their colours); the texts and
	/// timer keep what FillDetails set.
	/// </summary>
	public override void UpdatePanel()
	{
		FillRequiredUnitDetails();
	}
	
	public void FillDetails(CaptainInfo capInfo, CaptainAssignmentPanel capanel, CaptainsAssignmentsScreenManager scrMgr)
	{
		m_captainInfo = capInfo;
		m_captainAssignmentPanel = capanel;
		m_CAScrMgr = scrMgr;

		captainNameTxt.text = m_captainInfo.CaptainName;
		// The localized text is a format string whose {0} receives the assignment number.
		assignmentNumberTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_assignment_number"), m_captainInfo.CurrentAssignmentNumber);

        // Set assignment image 
		Texture2D imageTexture = Resources.Load("images/task_bg/" + m_captainInfo.AssignmentImageName) as Texture2D;
		// If no texture is found, the previous sprite stays in place.
		if(imageTexture !=null)
		{
			assignmentImg.sprite = Sprite.Create(imageTexture, new Rect(0, 0, imageTexture.width, imageTexture.height), new Vector2(0.5f, 0.5f));
		}

		// The bar runs from 0 to 100, so the percentage is used directly; e.g. 42.56 fills a
		// little under half the bar and the label shows 42.6%.
		enegagementbar.maxValue = 100.00f;
		enegagementbar.value = m_captainInfo.CurrentEngagementPercentage;
		engagementPercVal.text = string.Format("{0:0.0}%", m_captainInfo.CurrentEngagementPercentage);

		FillRequiredUnitDetails();

		// The listener is attached before SetTime starts the countdown from the captain's
		// remaining time.
		timeToCompleteTimer.AddListner(AttackingTimeUpCallback);
		timeToCompleteTimer.SetTime(m_captainInfo.TimeRemaining);

		// The #XP, #CASH, #GOLD, #SKILL and #AMMO tags are literal text; only cash and gold go
		// through Utility.FormatNumber.
		xpRewardVal.text = string.Format("#XP {0}", m_captainInfo.CurrentAssignmentInfo.XPReward);
		cashRewardVal.text = string.Format("#CASH {0}", Utility.FormatNumber(m_captainInfo.CurrentAssignmentInfo.CashReward));
		goldRewardVal.text = string.Format("#GOLD {0}", Utility.FormatNumber(m_captainInfo.CurrentAssignmentInfo.GoldReward));
		skillRewardVal.text = string.Format("#SKILL {0}",m_captainInfo.CurrentAssignmentInfo.SkillPointsReward);
		ammoRequiredVal.text = string.Format("#AMMO {0}", m_captainInfo.CurrentAssignmentInfo.AmmoRequired);
	}
	
	private void FillRequiredUnitDetails()
	{
		m_unitInfoList.Clear();
		
		// The index i is shared by both loops: the first fills slots while both units and
		// RequiredUnitList have entries, the second hides the rest. E.g. 6 slots and 4 required
		// units fill slots 0 to 3 and hide 4 and 5.
		int i = 0;
		for(; i < units.Length; i++)
		{
			if(i >= m_captainInfo.CurrentAssignmentInfo.RequiredUnitList.Count)
			{
				break;
			}
			units[i].gameObject.SetActive(true);
			units[i].Find("level_number").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[i].RequiredLevel);
			units[i].Find("qty").GetComponent<Text>().text = string.Format("{0}", m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[i].RequiredQty);
			
			// AllUnitList is indexed by the required entry's UnitID to get the player's own record
			// for that unit, which supplies the owned quantity and the image name.
			UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[i].UnitID]; 
			m_unitInfoList.Add(unitInfo);
			
			// The quantity turns NEGATIVE_COLOR when fewer are owned than required, e.g. 5
			// required and 3 owned; equal or greater counts use NATURAL_COLOR.
			if(m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[i].RequiredQty > unitInfo.OwnedQty)
			{
				units[i].Find("qty").GetComponent<Text>().color = Utility.NEGATIVE_COLOR;
			}
			else
			{
				units[i].Find("qty").GetComponent<Text>().color = Utility.NATURAL_COLOR;
			}
			
			Texture2D imageTexture = Resources.Load("images/units/listing/" + unitInfo.ImageName) as Texture2D;
			if(imageTexture != null)
			{
				units[i].Find("img").GetComponent<Image>().sprite = Sprite.Create(imageTexture, new Rect(0, 0, imageTexture.width, imageTexture.height), new Vector2(0.5f, 0.5f));
			}
		}
		for(; i < units.Length; i++)
		{
			units[i].gameObject.SetActive(false);
		}
	}

	private void AttackingTimeUpCallback()
	{
		// While an attack is active the panel stays open; otherwise it is swapped for the
		// assignments list.
		if(!m_captainInfo.IsAttackActive)
		{
			m_CAScrMgr.assignmentEngagementPanel.SetActive(false);
			m_CAScrMgr.assignmentsList.SetActive(true);
		}
	}
	
	public void AttackBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.AttackBtn);

		// A shortfall in units stops the attack here, after the more-units popup has been queued.
		if(!CheckAttackRequirements())
		{
			return;
		}
		
		if(EnergyManager.Instance.AmmoObj.CurrentEnergyCount >= m_captainInfo.CurrentAssignmentInfo.AmmoRequired)
		{		
			SoundController.Instance.PlayClip(eSoundType.AttackSfx);
			// The start event is logged only when engagement is exactly 0, so only before the
			// first engagement; it carries a captain-and-assignment ID plus the ID and quantity of
			// each required unit, numbered from 1.
			if(m_captainInfo.CurrentEngagementPercentage == 0.0f)
			{
				List<Parameter> eventValues = new List<Parameter>();
				eventValues.Add(new Parameter("CaptainAssignmentID", string.Format("{0}Assignment{1}", m_captainInfo.CaptainID, m_captainInfo.CurrentAssignmentNumber)));
				for(int i = 0; i < m_captainInfo.CurrentAssignmentInfo.RequiredUnitList.Count; i++)
				{
					eventValues.Add(new Parameter(string.Format("ReqUnit{0}ID", i+1), m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[i].UnitID));
					eventValues.Add(new Parameter(string.Format("ReqUnit{0}Quantity", i+1), m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[i].RequiredQty));
				}
				
				CustomAnalyticsEvent.LogEvent("CaptainAssignmentStarted", eventValues);
			}
			
			// Ammo is consumed for every engagement, before a completion moves on to the next
			// assignment and its AmmoRequired.
			EnergyPanelManager.Instance.ConsumeAmmo(m_captainInfo.CurrentAssignmentInfo.AmmoRequired);
			// EngageToAssignment returns true when the assignment completes; the bar and label are
			// refreshed in either case.
			bool result = m_captainInfo.EngageToAssignment();
			enegagementbar.value = m_captainInfo.CurrentEngagementPercentage;
			engagementPercVal.text = string.Format("{0:0.0}%", m_captainInfo.CurrentEngagementPercentage);
			
			if(result)
			{
				// On completion, unit influence percentages are recomputed from captains,
				// mercenaries, stat bonuses and drills before the top panel's power is refreshed.
				MyProfile.Instance.UnitMgrObj.SetupInfluencingPercetage(MyProfile.Instance.CaptainsMgrObj, MyProfile.Instance.MercenariesMgrObj, 
				                                                        MyProfile.Instance.StatsObj.AttackBonus, MyProfile.Instance.StatsObj.DefenseBonus, 
				                                                        MyProfile.Instance.StatsObj.HealthBonus, MyProfile.Instance.MilitaryDrillsMgrObj);
				TopPanelManager.Instance.UpdatePower();
				MyProfile.Instance.StatsObj.AssignmentCompleted++;
				
				// The fighter honor gains 1, and a notification is added only when
				// IncreaseHonorValue reports true.
				if(MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.fighter].IncreaseHonorValue(1))
				{
					NotificationSystem.Instance.AddNotification(MyProfile.Instance.HonorsMgrObj.HonorsList[eHonorIDs.fighter]);
					BaseUI.m_menuManager.bottomPanelMgr.UpdateNotificationsIndicator();
				}

				// The list is shown and updated before the reward popup is queued with this
				// captain.
				m_CAScrMgr.assignmentEngagementPanel.SetActive(false);
				m_CAScrMgr.assignmentsList.SetActive(true);
				m_CAScrMgr.UpdateList();
				m_CAScrMgr.assignmentRewardPopup.CaptainInfoObj = m_captainInfo;
				BaseUI.m_menuManager.ShowPopupInQueue(m_CAScrMgr.assignmentRewardPopup);
				
				LocalNotification.CancelNotification(eLocalNotifcationType.AssignmentFailed, 0);

				// While the first-time flow is unfinished, a completed assignment advances it and
				// saves the next primary step.
				if(!FTUEConfigManager.Instance.IsFTUECompleted)
				{
					BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
					FTUEConfigManager.Instance.SaveFTUENextPrimaryStep();
				}
			}
		}
		else
		{
			// Without enough ammo, the refill popup is queued only if one is assigned; otherwise
			// the press does nothing further.
			if(EnergyPanelManager.Instance.ammoRefillPopup != null)
			{
				BaseUI.m_menuManager.ShowPopupInQueue(EnergyPanelManager.Instance.ammoRefillPopup);
			}
		}
	}
	
	private void ShowUnitDeployPopup(int unitIndex)
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		// Indices beyond the filled slots do nothing, since m_unitInfoList holds entries only for
		// shown slots. The suggested count is the shortfall, at least 1: 5 required and 3 owned
		// gives 2, 5 required and 7 owned gives 1.
		if(m_unitInfoList.Count > unitIndex)
		{
			int unitCount = m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[unitIndex].RequiredQty - m_unitInfoList[unitIndex].OwnedQty;
			if(unitCount <=0)
			{
				unitCount = 1;
			}
			
			m_CAScrMgr.moreUnitsPopup.unitDeployPopup.popupType = UnitDeployPopup.eUnitPopupType.DEPLOY;
			m_CAScrMgr.moreUnitsPopup.unitDeployPopup.UnitInfoObj = m_unitInfoList[unitIndex];
			m_CAScrMgr.moreUnitsPopup.unitDeployPopup.ParentPanelObj = this;
			m_CAScrMgr.moreUnitsPopup.unitDeployPopup.UnitCount = unitCount;
			m_CAScrMgr.moreUnitsPopup.unitDeployPopup.AddListner(null);
			
			BaseUI.m_menuManager.ShowPopupInQueue(m_CAScrMgr.moreUnitsPopup.unitDeployPopup);
		}
	}
	
	/// <summary>
	/// Button hooks for the six unit slots, each passing its zero-based slot index.
	/// </summary>
	public void Unit1Delegate() 
	{
		ShowUnitDeployPopup(0);
	}

	public void Unit2Delegate()
	{
		ShowUnitDeployPopup(1);
	}
	
	public void Unit3Delegate()
	{
		ShowUnitDeployPopup(2);
	}
	
	public void Unit4Delegate()
	{
		ShowUnitDeployPopup(3);
	}

	public void Unit5Delegate()
	{
		ShowUnitDeployPopup(4);
	}

	public void Unit6Delegate()
	{
		ShowUnitDeployPopup(5);
	}

	private bool CheckAttackRequirements()
	{
		// Check if all the required units are available. Otherwise, show MoreUnitsPopup
		bool result = true;
		
		// The popup's two lists are cleared, then filled in parallel with each short unit and how
		// many more it needs; e.g. 5 required and 3 owned adds 2.
		m_CAScrMgr.moreUnitsPopup.UnitInfoListObj.Clear();
		m_CAScrMgr.moreUnitsPopup.UnitQtyList.Clear();
		
		for(int i = 0; i < m_captainInfo.CurrentAssignmentInfo.RequiredUnitList.Count; i++)
		{
			UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[i].UnitID]; 
			
			if(m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[i].RequiredQty > unitInfo.OwnedQty)
			{
				m_CAScrMgr.moreUnitsPopup.UnitInfoListObj.Add(unitInfo);
				m_CAScrMgr.moreUnitsPopup.UnitQtyList.Add(m_captainInfo.CurrentAssignmentInfo.RequiredUnitList[i].RequiredQty - unitInfo.OwnedQty);
				result = false;
			}
		}
		
		// The popup is queued only if at least one unit is short, and the false result then stops
		// the attack.
		if(!result)
		{
			m_CAScrMgr.moreUnitsPopup.ParentPanelObj = this;
			BaseUI.m_menuManager.ShowPopupInQueue(m_CAScrMgr.moreUnitsPopup);
		}
		
		return result;
	}
}
