/*
 * Drives the attack view of one special operation. FillDetails binds the view to an SpOpsInfo, its
 * list panel and the screen manager, shows the name, image, progress and required units, and
 * starts the countdown. Each attack press first checks that enough of every required unit is
 * owned, then spends supply and adds the engage percentage to the progress, queuing the reward
 * popup at exactly 100. Unit slot buttons open a deploy popup for the missing quantity. The
 * time-up callback, also run on resume past the deadline, may send the screen back to the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Firebase.Analytics;
using Parameter = Firebase.Analytics.Parameter;

public class SpOpsAttackPanel : BasePanel
{
	public Text spOpsNameTxt;
	public Image spOpsImg;
	public Transform[] units;
	public CountDownTimer timeToCompleteTimer;
	public Slider completionbar;
	public Text completionPercentage;

	/// <summary>
	/// Set only by FillDetails, and the other methods dereference them, so FillDetails must run
	/// before UpdatePanel, the timer callback or any button handler.
	/// </summary>
	private SpOpsInfo m_spOpsInfo;
	private SpOpsPanel m_spOpsPanel;
	private SpOpsScreenManager m_spOpsScrMgr;
	/// <summary>
	/// Owned-unit records in slot order, rebuilt by FillRequiredUnitDetails; ShowUnitDeployPopup
	/// indexes it by slot.
	/// </summary>
	private List<UnitInfo> m_unitInfoList = new List<UnitInfo>();

	void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	void Start ()
	{
		base.Start();
	}
	
	// Update is called once per frame
	void Update ()
	{
		base.Update();
	}

	/// <summary>
	/// On resume, the stored remaining time is pushed back into an active timer. If no time
	/// remains, the timer is switched off and the time-up callback runs directly.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if(!pause && timeToCompleteTimer.IsActive)
		{
			long timeRemaining = m_spOpsInfo.TimeRemaining;
			if(timeRemaining > 0)
			{
				timeToCompleteTimer.SetTime(timeRemaining);
			}
			else
			{
				timeToCompleteTimer.IsActive = false;
				AttackingTimeUpCallback();
			}
		}
	}

	public override void UpdatePanel()
	{
		FillRequiredUnitDetails();
	}

	public void FillDetails(SpOpsInfo spOpsInfo, SpOpsPanel spOpsPanel, SpOpsScreenManager scrMgr)
	{
		m_spOpsInfo = spOpsInfo;
		m_spOpsPanel = spOpsPanel;
		m_spOpsScrMgr = scrMgr;
		spOpsNameTxt.text = m_spOpsInfo.SpOpsName;
		// If the resource is not found, the as cast yields null and the current sprite is kept.
		Texture2D tex = Resources.Load("images/missions/sp_ops_attack_bg/"+m_spOpsInfo.SpOpsImage) as Texture2D;
		if(tex != null)
		{
			spOpsImg.sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0.5f, 0.5f));
		}

		// Progress is kept on a 0 to 100 scale while the slider takes 0 to 1, so 45 shows as a bar
		// value of 0.45 and a label of 45.0%.
		completionbar.value = m_spOpsInfo.AccompliedPercentage/100f;
		completionPercentage.text = string.Format("{0:0.0}%", m_spOpsInfo.AccompliedPercentage);

		FillRequiredUnitDetails();

		// The listener is registered before SetTime starts the countdown.
		timeToCompleteTimer.AddListner(AttackingTimeUpCallback);
		timeToCompleteTimer.SetTime(m_spOpsInfo.TimeRemaining);
	}

	void FillRequiredUnitDetails()
	{
		// The list is rebuilt in the same order as RequiredUnitList, so index ctr matches the unit
		// slot and the deploy button. Every slot is hidden first, so slots past the list stay hidden.
		m_unitInfoList.Clear();
		foreach(Transform unit in units)
			unit.gameObject.SetActive(false);
		for(int ctr = 0; ctr < m_spOpsInfo.RequiredUnitList.Count; ctr++)
		{
			units[ctr].gameObject.SetActive(true);
			units[ctr].Find("level_number").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), 
			                                                                           m_spOpsInfo.RequiredUnitList[ctr].RequiredLevel);
			units[ctr].Find("qty").GetComponent<Text>().text = string.Format("{0}", m_spOpsInfo.RequiredUnitList[ctr].RequiredQty);
			
			// The owned record is looked up by the requirement's UnitID. The quantity label turns
			// NEGATIVE_COLOR when fewer are owned than required, otherwise NATURAL_COLOR.
			UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[m_spOpsInfo.RequiredUnitList[ctr].UnitID];
			m_unitInfoList.Add(unitInfo);
			if(m_spOpsInfo.RequiredUnitList[ctr].RequiredQty > unitInfo.OwnedQty)
			{
				units[ctr].Find("qty").GetComponent<Text>().color = Utility.NEGATIVE_COLOR;
			}
			else
			{
				units[ctr].Find("qty").GetComponent<Text>().color = Utility.NATURAL_COLOR;
			}

			Texture2D tex = Resources.Load("images/units/listing/"+unitInfo.ImageName) as Texture2D;
			if(tex != null)
			{
				units[ctr].Find("img").GetComponent<Image>().sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0.5f, 0.5f));
			}
		}
	}

	void AttackingTimeUpCallback()
	{
		if(!m_spOpsInfo.IsAttackActive)
		{
			// The time ran out: the screen shows the list again, with the progress the attack lost.
			m_spOpsScrMgr.UpdateList();
		}
	}

	/// <summary>
	/// Units are checked before supply, so a unit shortfall opens the more-units popup and spends
	/// nothing. The start event is logged only on the first engagement, while progress is still 0.
	/// </summary>
	public void AttackBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.AttackBtn);
		if(!CheckAttackRequirements())
		{
			return;
		}

		if(EnergyManager.Instance.SupplyObj.CurrentEnergyCount >= m_spOpsInfo.SupplyRequired)
		{
			SoundController.Instance.PlayClip(eSoundType.AttackSfx);
			if(m_spOpsInfo.AccompliedPercentage == 0)
			{
				List<Parameter> parameters = new List<Parameter>();
				// Requirement parameters are numbered from 1, so the first requirement logs
				// ReqUnit1ID and ReqUnit1Quantity.
				parameters.Add(new Parameter("SpSpsID", m_spOpsInfo.ID));
				for(int i=0; i<m_spOpsInfo.RequiredUnitList.Count; i++)
				{
					parameters.Add(new Parameter(string.Format("ReqUnit{0}ID", i+1), m_spOpsInfo.RequiredUnitList[i].UnitID));
					parameters.Add(new Parameter(string.Format("ReqUnit{0}Quantity", i+1), m_spOpsInfo.RequiredUnitList[i].RequiredQty));
				}
				CustomAnalyticsEvent.LogEvent("SpOpsStarted", parameters);
			}

			// Supply is consumed before progress rises. For example, 40 plus an engage percentage
			// of 20 gives 60, and the bar then shows 0.6.
			EnergyPanelManager.Instance.ConsumeSupply(m_spOpsInfo.SupplyRequired);
			m_spOpsInfo.AccompliedPercentage += m_spOpsInfo.EngagePercentage;
			// Only an exact 100 hides this view, shows the list, refreshes the list panel and
			// queues the reward popup for this operation.
			if(m_spOpsInfo.AccompliedPercentage == 100)
			{
				m_spOpsScrMgr.spOpsAttackPanel.gameObject.SetActive(false);
				m_spOpsScrMgr.spOpsList.gameObject.SetActive(true);
				m_spOpsPanel.UpdatePanel();
				m_spOpsScrMgr.spOpsRewardPopup.SpOpsInfoObj = m_spOpsInfo;
				m_menuManager.ShowPopupInQueue(m_spOpsScrMgr.spOpsRewardPopup);
			}
			completionbar.value = m_spOpsInfo.AccompliedPercentage/100f;
			completionPercentage.text = string.Format("{0:0.0}%", m_spOpsInfo.AccompliedPercentage);
		}
		else
		{
			// Without enough supply, the refill popup is queued if one is assigned; otherwise the
			// press has no further effect.
			if(EnergyPanelManager.Instance.supplyRefillPopup != null)
			{
				m_menuManager.ShowPopupInQueue(EnergyPanelManager.Instance.supplyRefillPopup);
			}
		}
	}

	public void InfoBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
	}

	/// <summary>
	/// Opens the deploy popup for a slot's unit, preset to the shortfall. For example, 10 required
	/// and 7 owned gives 3, and a slot already satisfied defaults to 1. A slot index past the
	/// filled list is ignored.
	/// </summary>
	void ShowUnitDeployPopup(int unitIndex)
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		if(m_unitInfoList.Count > unitIndex)
		{
			int diffQty = m_spOpsInfo.RequiredUnitList[unitIndex].RequiredQty - m_unitInfoList[unitIndex].OwnedQty;
			if(diffQty <= 0)
			{
				diffQty = 1;
			}
			
			m_spOpsScrMgr.moreUnitsPopup.unitDeployPopup.popupType = UnitDeployPopup.eUnitPopupType.DEPLOY;
			m_spOpsScrMgr.moreUnitsPopup.unitDeployPopup.UnitInfoObj = m_unitInfoList[unitIndex];
			m_spOpsScrMgr.moreUnitsPopup.unitDeployPopup.ParentPanelObj = this;
			m_spOpsScrMgr.moreUnitsPopup.unitDeployPopup.UnitCount = diffQty;
			m_spOpsScrMgr.moreUnitsPopup.unitDeployPopup.AddListner(null);
			m_menuManager.ShowPopupInQueue(m_spOpsScrMgr.moreUnitsPopup.unitDeployPopup);
		}
	}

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

	/// <summary>
	/// Refills the more-units popup's lists, in requirement order, with each unit that is short and
	/// the amount missing. If any unit is short, the popup is queued and false is returned, so
	/// AttackBtnDelegate stops before spending supply.
	/// </summary>
	private bool CheckAttackRequirements()
	{
		bool hasRequiredUnits = true;
		m_spOpsScrMgr.moreUnitsPopup.UnitInfoListObj.Clear();
		m_spOpsScrMgr.moreUnitsPopup.UnitQtyList.Clear();
		for(int ctr = 0; ctr < m_spOpsInfo.RequiredUnitList.Count; ctr++)
		{
			UnitInfo unitInfo = MyProfile.Instance.UnitMgrObj.AllUnitList[m_spOpsInfo.RequiredUnitList[ctr].UnitID];
			if(m_spOpsInfo.RequiredUnitList[ctr].RequiredQty > unitInfo.OwnedQty)
			{
				m_spOpsScrMgr.moreUnitsPopup.UnitInfoListObj.Add(unitInfo);
				m_spOpsScrMgr.moreUnitsPopup.UnitQtyList.Add(m_spOpsInfo.RequiredUnitList[ctr].RequiredQty - unitInfo.OwnedQty);
				hasRequiredUnits = false;
			}
		}

		if(!hasRequiredUnits)
		{
			m_spOpsScrMgr.moreUnitsPopup.ParentPanelObj = this;
			m_menuManager.ShowPopupInQueue(m_spOpsScrMgr.moreUnitsPopup);
		}

		return hasRequiredUnits;
	}
}
