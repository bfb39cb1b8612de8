/*
 * Shows one facility's build or upgrade popup. OnEnable chooses the property, taking it from the
 * current tutorial step when the tutorial is unfinished and none is set, then loads its image.
 * ShowActivatePanel then picks one of three panels: progress while an upgrade is running, detail
 * with cost and time once both unlock requirements hold, or lock with the unmet requirements.
 * Button handlers spend cash or gold to start, shorten or finish upgrades, schedule or cancel
 * local notifications, refresh the properties screen and log analytics. A countdown timer and a
 * one-second coroutine keep the progress bar and instant cost current while the popup is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;

public class FacilityPropertyInfoPopup : BasePopup
{
	//	public member(s)
	public GameObject detailPanel;
	public GameObject lockPanel;
	public GameObject progressPanel;
	
	public Text nameTxt;
	public Image propertyImg;
	public Text propertyDescTxt;
	public Text costTxt;
	public Text timeTxt;
	
	public GameObject buildBtn;
	public GameObject upgradeBtn;
	
	public Text speedUpCostTxt;
	public Text instantCostTxt;
	public Text speedUpDetailTxt;
	public Button speedUpBtn;
	
	public Text unlockTxt;

	public CountDownTimer buildTimer;
		
	public Slider buildBar;

	public InstantCompleteUpgradePopup instantUpgradePopup;
	
	//	private member(s)
	FacilityPropertyInfo m_propertyInfo;
	/// <summary>
	/// This may be null. Every refresh of the properties screen checks for that first.
	/// </summary>
	PropertiesScreenManager m_propertiesScrMgr;

	/// <summary>
	/// This is the amount of time one speed-up purchase skips. The detail text shows it divided by
	/// 60, so 900 is shown as 15.
	/// </summary>
	long m_speedUpTime;
	
	//	function(s)
	
	//method to initialize object
	void Awake()
	{
		base.Awake();
		m_speedUpTime = GameConfigDataManager.Instance.ConfigDataList["speed_up_time"];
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

	void OnApplicationPause(bool pause)
	{
		// After a pause the timer can be stale, so on resume it is reset from the model's
		// remaining time. If that time is already used up, the timer is stopped and TimeUpCallBack
		// runs 0.1 s later by name.
		if(!pause)
		{
			if(buildTimer.IsActive)
			{
				long remainingTime = m_propertyInfo.TimeRemainingToCompleteUpgrade;
				if(remainingTime > 0)
				{
					buildTimer.SetTime(remainingTime);
				}
				else
				{
					buildTimer.IsActive = false;
                    Invoke("TimeUpCallBack",0.1f);
				}
			}
		}
	}
	
	//method which is called when script is enabled
	void OnEnable()
	{
		base.OnEnable();

		// Outside the tutorial, callers must set FacilityPropertyInfoObj before showing the popup.
		// Otherwise m_propertyInfo stays null and nothing below is filled in.
		if(!FTUEConfigManager.Instance.IsFTUECompleted && m_propertyInfo == null)
		{
			m_propertyInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == FTUEConfigManager.Instance.FTUEStepObj.Parameter);
			m_propertiesScrMgr = BaseUI.m_menuManager.propertiesScr;
		}

		if(m_propertyInfo != null)
		{
			Texture2D tex = Resources.Load("images/properties/facility/popup/" + m_propertyInfo.PropertyImage) as Texture2D;
			
			// If the image is missing, the sprite from the last facility shown stays in place.
			if(tex != null)
			{
				propertyImg.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			}
			
			ShowActivatePanel();
		}
    }
	
	void ShowActivatePanel()
	{
		// The level is shown inside a smaller size-42 rich-text span after the name.
		nameTxt.text = string.Format("{0} <size=42>({1})</size>", m_propertyInfo.PropertyName, string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), m_propertyInfo.CurrentLevel));
		
		long remainingTime = m_propertyInfo.TimeRemainingToCompleteUpgrade;

		// A null CurrentLevelInfo means the facility is not built yet. The construct text key is
		// then built from the id, e.g. "property_contruct_hq".
		if(m_propertyInfo.CurrentLevelInfo == null)
		{
			propertyDescTxt.text = LangaugesTextManager.Instance.GetTextById(string.Format("property_contruct_{0}", m_propertyInfo.PropertyID));
		}
		else
		{
			// Format arguments depend on the facility. "hq" takes four values: the current and
			// next InfluecingValue, then the current and next InfluecingValueEx. Barrack and
			// hospital put a "#POPULATION" token before each value. All others take two values.
			// Every branch reads NextLevelInfo, so it must be set while CurrentLevelInfo is.
			switch(m_propertyInfo.PropertyID)
			{
			case "hq":
				propertyDescTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById(string.Format("property_upgrade_{0}", m_propertyInfo.PropertyID)), m_propertyInfo.CurrentLevelInfo.InfluecingValue, m_propertyInfo.NextLevelInfo.InfluecingValue, m_propertyInfo.CurrentLevelInfo.InfluecingValueEx, m_propertyInfo.NextLevelInfo.InfluecingValueEx);
				break;
			case "barrack":
			case "hospital":
				propertyDescTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById(string.Format("property_upgrade_{0}", m_propertyInfo.PropertyID)), "#POPULATION", m_propertyInfo.CurrentLevelInfo.InfluecingValue, "#POPULATION", m_propertyInfo.NextLevelInfo.InfluecingValue);
				break;
			default:
				propertyDescTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById(string.Format("property_upgrade_{0}", m_propertyInfo.PropertyID)), m_propertyInfo.CurrentLevelInfo.InfluecingValue, m_propertyInfo.NextLevelInfo.InfluecingValue);
				break;
			}
		}
		
		// A positive remaining time means an upgrade is running, so only the progress panel is
		// shown.
		if(remainingTime > 0)
		{
			progressPanel.SetActive(true);
			detailPanel.SetActive(false);
			lockPanel.SetActive(false);

			buildTimer.AddListner(TimeUpCallBack);
			speedUpCostTxt.text = string.Format("#GOLD {0}", Utility.TimeToGold(m_speedUpTime));
			speedUpDetailTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_speedup_detail_txt"), m_speedUpTime/60);
			// Coroutines cannot start on an inactive object, so the timer and bar loop wait. When
			// the popup is enabled later, OnEnable calls this method again and starts them.
			if(gameObject.activeInHierarchy)
			{
				buildTimer.SetTime(remainingTime);
				StartCoroutine(UpdateBuildBarAndInstantCost());
			}
		}
		else
		{
			// Both flags must become true for the detail panel. Each unmet requirement adds its
			// own message to lockString.
			bool playerLevelUnlock = false;
			bool facilityLevelUnlock = false;
			string lockString = string.Empty;
			
			if(PlayerLevelManager.Instance.CurrentPlayerLevel >= m_propertyInfo.NextLevelInfo.UnlockPlayerLevel)
			{
				playerLevelUnlock = true;
			}
			else
			{
				// At level 0 the construct wording is used; at any other level the upgrade wording
				// is used.
				if(m_propertyInfo.CurrentLevel == 0)
				{
					lockString = string.Format(LangaugesTextManager.Instance.GetTextById("cust_property_construct_at_player_level"), m_propertyInfo.NextLevelInfo.UnlockPlayerLevel);
				}
				else
				{
					lockString = string.Format(LangaugesTextManager.Instance.GetTextById("cust_property_upgrade_at_player_level"), m_propertyInfo.NextLevelInfo.UnlockPlayerLevel);
				}
			}

			// An empty id means there is no facility requirement; an id that matches no facility
			// keeps the level locked.
			if(!string.IsNullOrEmpty(m_propertyInfo.NextLevelInfo.UnlockLevelOfPropertyID))
			{
				FacilityPropertyInfo facilityReqInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == m_propertyInfo.NextLevelInfo.UnlockLevelOfPropertyID);

				// An id that matches no facility is only logged, so facilityLevelUnlock stays
				// false and the lock panel shows.
				if(facilityReqInfo == null)
				{
					Debug.Log(string.Format("Unlock ID {0} of {1} is not correct", m_propertyInfo.NextLevelInfo.UnlockLevelOfPropertyID, m_propertyInfo.PropertyName));
				}
				else if(facilityReqInfo.CurrentLevel >= m_propertyInfo.NextLevelInfo.UnlockPropertyLevel)
				{
					facilityLevelUnlock = true;
				}
				else
				{
					// This newline separates the facility message from the player-level one. When
					// the player-level requirement is met, the text starts with this newline.
					lockString += "\n";

					if(m_propertyInfo.CurrentLevel == 0)
					{
						lockString += string.Format(LangaugesTextManager.Instance.GetTextById("cust_property_construct_requirement_txt"), facilityReqInfo.PropertyName, m_propertyInfo.NextLevelInfo.UnlockPropertyLevel);
					}
					else
					{
						lockString += string.Format(LangaugesTextManager.Instance.GetTextById("cust_property_upgrade_requirement_txt"), facilityReqInfo.PropertyName, m_propertyInfo.NextLevelInfo.UnlockPropertyLevel);
					}
				}
			}
			else
			{
				facilityLevelUnlock = true;
			}
			
			if(playerLevelUnlock && facilityLevelUnlock)
			{
				ShowBuildAndUpdatePanel();
			}
			else
			{
				ShowLockPanel(lockString);
			}
		}
	}
	
	void ShowLockPanel(string lockString)
	{
		lockPanel.SetActive(true);
		detailPanel.SetActive(false);
		progressPanel.SetActive(false);
		
		unlockTxt.text = lockString;
	}
	
	void ShowBuildAndUpdatePanel()
	{
		detailPanel.SetActive(true);
		progressPanel.SetActive(false);
		lockPanel.SetActive(false);
		
		// A cost of 0 shows the localized free text instead of a cash amount.
		if(m_propertyInfo.NextLevelInfo.Cost > 0)
		{
			costTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(m_propertyInfo.NextLevelInfo.Cost, 2));
		}
		else
		{
			costTxt.text = LangaugesTextManager.Instance.GetTextById("free_txt");
		}
		
		timeTxt.text = string.Format("{0}", Utility.FormatTime(m_propertyInfo.NextLevelInfo.Time));


		// Level 0 shows only Build. Above level 0, Upgrade shows only below MaxLevel, so at max
		// level neither button is visible.
		if(m_propertyInfo.CurrentLevel == 0)
		{
			buildBtn.SetActive(true);
			upgradeBtn.SetActive(false);
		}
		else
		{
			buildBtn.SetActive(false);
			upgradeBtn.SetActive(m_propertyInfo.CurrentLevel < m_propertyInfo.MaxLevel);
		}
	}
	
	/// <summary>
	/// Other popups set this before showing this one, as GotoBtnDelegate does on the shared
	/// facilityPopup.
	/// </summary>
	public FacilityPropertyInfo FacilityPropertyInfoObj
	{
		get
		{
			return m_propertyInfo;
		}
		set
		{
			m_propertyInfo = value;
		}
	}

	public PropertiesScreenManager PropertiesScrMgr
	{
		get
		{
			return m_propertiesScrMgr;
		}
		set
		{
			m_propertiesScrMgr = value;
		}
	}
	
	/// <summary>
	/// The order matters: cash is charged, the upgrade starts, and the redraw then finds a positive
	/// remaining time and shows the progress panel. The notification fires one unit after the
	/// remaining time, under id IndexOfList + 20, the same id the speed-up and instant handlers
	/// cancel.
	/// </summary>
	void UpgradeFacility()
	{
		SoundController.Instance.PlayClip(eSoundType.FacilityConstructAndUpgrade);
		
		MyProfile.Instance.CurrencyBalance.SubtrackCash(m_propertyInfo.NextLevelInfo.Cost);
		
		TopPanelManager.Instance.UpdateCashPanel();
		
		m_propertyInfo.StartUpgrade();
		ShowActivatePanel();

		// CurrentLevel is read after StartUpgrade. Level 0 selects the construct-completed
		// notification type.
		if(m_propertyInfo.CurrentLevel == 0)
		{
			LocalNotification.ScheduleNotification(eLocalNotifcationType.FacilityConstructCompleted, m_propertyInfo.TimeRemainingToCompleteUpgrade + 1, m_propertyInfo.PropertyName, (m_propertyInfo.IndexOfList + 20));
		}
		else
		{
			LocalNotification.ScheduleNotification(eLocalNotifcationType.FacilityUpgradeCompleted, m_propertyInfo.TimeRemainingToCompleteUpgrade + 1, m_propertyInfo.PropertyName, (m_propertyInfo.IndexOfList + 20));
		}
		
		if(m_propertiesScrMgr != null)
		{
			m_propertiesScrMgr.UpdateInfo();
			m_propertiesScrMgr.UpdateListing();
		}
		
		List<Parameter> parameters = new List<Parameter>();
		
		parameters.Add(new Parameter("FacilityID", m_propertyInfo.PropertyID));
		// This logs CurrentLevel + 1, e.g. 3 while upgrading from level 2.
		parameters.Add(new Parameter("FacilityLevel", m_propertyInfo.CurrentLevel+1));
		parameters.Add(new Parameter("CashSpent", m_propertyInfo.NextLevelInfo.Cost));

		CustomAnalyticsEvent.LogEvent("FacilityUpgraded", parameters);
	}
	
	/// <summary>
	/// This runs only when no other facility is upgrading. During the tutorial, a successful spend
	/// advances the tutorial step and saves it.
	/// </summary>
	void BuildOrUpgrade()
	{
		if(MyProfile.Instance.CurrencyBalance.BalanceCash >= m_propertyInfo.NextLevelInfo.Cost)
		{
			UpgradeFacility();
			if(!FTUEConfigManager.Instance.IsFTUECompleted)
			{
				BaseUI.m_menuManager.ftueMgr.NextFTUEStep();				
				FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
			}
		}
		else
		{
			// With a cost of 500 and a balance of 320, the popup is asked for 180 cash.
			long cashNeeded = m_propertyInfo.NextLevelInfo.Cost - MyProfile.Instance.CurrencyBalance.BalanceCash;
			
			NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Cash;
			NotEnoughResourcePopup.Instance.Quantity = cashNeeded;
			// UpgradeFacility is handed over as the listener so the not-enough popup can run the
			// upgrade later. UpgradeFacility charges the cash itself.
			NotEnoughResourcePopup.Instance.AddListner(UpgradeFacility);
			
			BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
			base.CloseDelegate();

		}
	}
	
	//	button delegate(s)
	public void BulidBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		
		// When any facility is already upgrading, the instant-complete popup is shown instead. It
		// is given both the running facility and this one, and this popup closes.
		FacilityPropertyInfo upgradingFacility = MyProfile.Instance.PropertiesMgrObj.AnyFacilityUpgrading;
		if(upgradingFacility != null)
		{
			instantUpgradePopup.InstantUpgradeType = InstantCompleteUpgradePopup.eInstantUpgradeType.Facility;
			instantUpgradePopup.UpgradingFacilityPropertyInfo = upgradingFacility;
			instantUpgradePopup.FacilityPropertyInfoToUpgrade = m_propertyInfo;
			instantUpgradePopup.PropertiesScrMgrObj = m_propertiesScrMgr;
			instantUpgradePopup.infoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_upgrade_in_progress_info_txt"), upgradingFacility.PropertyName);
			BaseUI.m_menuManager.ShowPopupInQueue(instantUpgradePopup);
			base.CloseDelegate();
		}
		else
		{
			BuildOrUpgrade();
		}
	}
	
	/// <summary>
	/// This follows the same flow as BulidBtnDelegate and is wired to the upgrade button.
	/// </summary>
	public void UpgradeBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		
		FacilityPropertyInfo upgradingFacility = MyProfile.Instance.PropertiesMgrObj.AnyFacilityUpgrading;
		if(upgradingFacility != null)
		{
			instantUpgradePopup.InstantUpgradeType = InstantCompleteUpgradePopup.eInstantUpgradeType.Facility;
			instantUpgradePopup.UpgradingFacilityPropertyInfo = upgradingFacility;
			instantUpgradePopup.FacilityPropertyInfoToUpgrade = m_propertyInfo;
			instantUpgradePopup.PropertiesScrMgrObj = m_propertiesScrMgr;
			instantUpgradePopup.infoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_upgrade_in_progress_info_txt"), upgradingFacility.PropertyName);
			BaseUI.m_menuManager.ShowPopupInQueue(instantUpgradePopup);
			base.CloseDelegate();
		}
		else
		{
			BuildOrUpgrade();
		}
	}

	public void GotoBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		// A shortfall in player level opens the missions screen. Otherwise the required facility's
		// popup is shown in place of this one.
		if(PlayerLevelManager.Instance.CurrentPlayerLevel < m_propertyInfo.NextLevelInfo.UnlockPlayerLevel)
		{
			BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.missionScr);
		}
		else
		{
			FacilityPropertyInfo facilityReqInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == m_propertyInfo.NextLevelInfo.UnlockLevelOfPropertyID);
			if(facilityReqInfo != null)
			{
				BaseUI.m_menuManager.facilityPopup.FacilityPropertyInfoObj = facilityReqInfo;
				BaseUI.m_menuManager.facilityPopup.PropertiesScrMgr = m_propertiesScrMgr;
				BaseUI.m_menuManager.ShowPopupInQueue(BaseUI.m_menuManager.facilityPopup);
				base.CloseDelegate();
			}
			else
			{
				Debug.Log(string.Format("Unlock ID {0} of {1} is not correct", m_propertyInfo.NextLevelInfo.UnlockLevelOfPropertyID, m_propertyInfo.PropertyName));
			}
		}
	}
	
	public void SpeedUpBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		
		// The gold price depends only on the fixed speed-up time, not on the time left.
		int speedUpGold = Utility.TimeToGold(m_speedUpTime);

		if(MyProfile.Instance.CurrencyBalance.BalanceGold >= speedUpGold)
		{
			MyProfile.Instance.CurrencyBalance.SubtrackGold(speedUpGold);
			TopPanelManager.Instance.UpdateGoldPanel();
			
			m_propertyInfo.SkipTime(m_speedUpTime);
			TopPanelManager.Instance.UpdatePopulation();
			ShowActivatePanel();
			
			long remainingTime = m_propertyInfo.TimeRemainingToCompleteUpgrade;

			// When the skip finishes the upgrade, the pending notification is cancelled. A level
			// of 1 at that point selects the construct type.
			if(remainingTime <=0)
			{
					if(m_propertyInfo.CurrentLevel == 1)
					{
						LocalNotification.CancelNotification(eLocalNotifcationType.FacilityConstructCompleted, (m_propertyInfo.IndexOfList + 20));
					}
					else
					{
						LocalNotification.CancelNotification(eLocalNotifcationType.FacilityUpgradeCompleted, (m_propertyInfo.IndexOfList + 20));
					}
			}

			if(m_propertiesScrMgr != null)
			{
				m_propertiesScrMgr.UpdateInfo();
				m_propertiesScrMgr.UpdateListing();
			}
			
			List<Parameter> parameters = new List<Parameter>();
			
			parameters.Add(new Parameter("FacilityID", m_propertyInfo.PropertyID));
			parameters.Add(new Parameter("FacilityLevel", m_propertyInfo.CurrentLevel));
			parameters.Add(new Parameter("GoldSpent", speedUpGold));

			CustomAnalyticsEvent.LogEvent("FacilityUpgradedSpeedUp", parameters);
		}
		else
		{
			// Unlike the cash path, no listener is attached, so gold bought there does not resume
			// the speed-up.
			long goldNeeded = speedUpGold - MyProfile.Instance.CurrencyBalance.BalanceGold;
			
			NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
			NotEnoughResourcePopup.Instance.Quantity = goldNeeded;
			BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
			base.CloseDelegate();

		}
	}
	
	public void InstantBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);

		long remainingTime = m_propertyInfo.TimeRemainingToCompleteUpgrade;
		
		// The price covers the whole remaining time, so the skip below always finishes the
		// upgrade. For that reason the notification is cancelled without checking the time again.
		int instantGold = Utility.TimeToGold(remainingTime);
		
		if(MyProfile.Instance.CurrencyBalance.BalanceGold >= instantGold)
		{
			MyProfile.Instance.CurrencyBalance.SubtrackGold(instantGold);
			TopPanelManager.Instance.UpdateGoldPanel();
			
			m_propertyInfo.SkipTime(remainingTime);
			TopPanelManager.Instance.UpdatePopulation();
			ShowActivatePanel();
			
			if(m_propertyInfo.CurrentLevel == 1)
			{
				LocalNotification.CancelNotification(eLocalNotifcationType.FacilityConstructCompleted, (m_propertyInfo.IndexOfList + 20));
			}
			else
			{
				LocalNotification.CancelNotification(eLocalNotifcationType.FacilityUpgradeCompleted, (m_propertyInfo.IndexOfList + 20));
			}

			if(m_propertiesScrMgr != null)
			{
				m_propertiesScrMgr.UpdateInfo();
				m_propertiesScrMgr.UpdateListing();
			}
			
			// During the tutorial, the popup closes before the tutorial step advances.
			if(!FTUEConfigManager.Instance.IsFTUECompleted)
			{
				base.CloseDelegate();
				BaseUI.m_menuManager.ftueMgr.NextFTUEStep();				
				FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
			}
			
			List<Parameter> parameters = new List<Parameter>();
			
			parameters.Add(new Parameter("FacilityID", m_propertyInfo.PropertyID));
			parameters.Add(new Parameter("FacilityLevel", m_propertyInfo.CurrentLevel));
			parameters.Add(new Parameter("GoldSpent", instantGold));

			CustomAnalyticsEvent.LogEvent("FacilityUpgradedInstant", parameters);
		}
		else
		{
			long goldNeeded = instantGold - MyProfile.Instance.CurrencyBalance.BalanceGold;
			
			NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
			NotEnoughResourcePopup.Instance.Quantity = goldNeeded;
			BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
			base.CloseDelegate();
		}
		
	}
	
	/// <summary>
	/// The timer calls this when it runs out, and so does the resume path. The redraw now finds no
	/// remaining time and shows the detail or lock panel.
	/// </summary>
	public void TimeUpCallBack()
	{
		ShowActivatePanel();

		if(m_propertiesScrMgr != null)
		{
			m_propertiesScrMgr.UpdateInfo();
			m_propertiesScrMgr.UpdateListing();
		}
	}
	
	/// <summary>
	/// Remaining time is read once per pass. It sets the bar, e.g. Time 3600 with 1000 remaining
	/// gives value 2600, and the instant cost. After one second the coroutine restarts itself only
	/// if that snapshot was positive, so the last pass runs once the time is used up and then
	/// stops.
	/// </summary>
	IEnumerator UpdateBuildBarAndInstantCost()
	{
		long timeRemaining = m_propertyInfo.TimeRemainingToCompleteUpgrade;
		
		buildBar.maxValue = m_propertyInfo.NextLevelInfo.Time;
		buildBar.value = m_propertyInfo.NextLevelInfo.Time - timeRemaining;
		
		// With 600 remaining and a speed-up of 900, the speed-up button is disabled.
		if(timeRemaining < m_speedUpTime)
		{
			speedUpBtn.interactable = false;
		}
		else
		{
			speedUpBtn.interactable = true;
		}
		
		int instantCost = Utility.TimeToGold(timeRemaining);
		if(instantCost > 0)
		{
			instantCostTxt.text = string.Format("#GOLD {0}", instantCost);
		}
		else
		{
			instantCostTxt.text = LangaugesTextManager.Instance.GetTextById("free_txt");
		}

		yield return new WaitForSeconds(1);
		if(timeRemaining > 0)
		{
			StartCoroutine(UpdateBuildBarAndInstantCost());
		}
	}
    
    /// <summary>
    /// This hides the base method to add the close sound. Internal closes call base.CloseDelegate
    /// directly, so they play no close sound.
    /// </summary>
    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
}
