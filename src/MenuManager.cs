using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using System.Runtime.CompilerServices;

/// <summary>
/// Drives screen switching, a single visible popup backed by a FIFO queue, the back key, a 0.1 s
/// global check loop and the connection-status timeouts.
/// </summary>
public class MenuManager : MonoBehaviour 
{
	/// <summary>
	/// Once GS.DurableQueueCount reaches this many pending requests, the poor-connection panel is
	/// shown.
	/// </summary>
	private const int MAX_DURABLE_QUEUE = 10;

	//All screen&popup managers
	public GameObject connectingStatusPanel;
	public NotificationPanelManager notificationPanelMgr;
	public BottomPanelManager bottomPanelMgr;
	public BaseScreen homeScr;
	public BaseScreen missionScr;
	public LeadersScreenManager leadersScr;
	public ShopScreenManager shopScr;
	public PropertiesScreenManager propertiesScr;
	public ItemsScreenManager itemsScrMgr;
	public FacilityPropertyInfoPopup facilityPopup;
	public FTUEManager ftueMgr;
	public IAPManager iapMgr;
	public ConnectionLostPopup connectionLostPopup;

	private BaseScreen m_currentScreen;
	private BasePopup m_currentPopup;

	private int m_timer;
	private Coroutine m_timerCoroutine;

	private Queue<BasePopup> m_popupQueue = new Queue<BasePopup>();

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start() 
	{
		// Hiding the panel also stops any running connection timeout coroutine.
		HideConnectingStatus();

		//show home screen after loading
		ShowScreen(homeScr);

		//Start global clock for global task checking
		StartCoroutine(GlobalTimer());

		//After loading, need to check whether is FTUE completed yet.
		if(FTUEConfigManager.Instance.IsFTUECompleted == false)
		{
			//safe guard if app had been killed just before user can selected the create your empire screen
			if (FTUEConfigManager.Instance.CurrentStep == 242 || FTUEConfigManager.Instance.CurrentStep == 243) {
				// Steps 242 and 243 are moved to 245 and saved, and StartFTUEStep is not called on
				// this path.
				FTUEConfigManager.Instance.CurrentStep = 245;
				FTUEConfigManager.Instance.SaveFTUEPrimaryStep ();
			} else {
				ftueMgr.StartFTUEStep();
			}
		}
		else
		{
			//If FTUE is completed, schedule a reminder in case the player stays offline
			long notificationUpTime = GameConfigDataManager.Instance.ConfigDataList["inactive_noti_after_ftue_time"];

			LocalNotification.ScheduleNotification(eLocalNotifcationType.InacticeAfterFTUE, notificationUpTime);


			//Check DailyReward
			if(DailyRewardSystem.Instance.IsRewardAvaibleToCollect == false)
			{
				// Fetching the info can set IsRewardAvaibleToCollect, so it is checked again
				// straight after.
				DailyRewardSystem.Instance.GetCurrentDailyRewardInfo(PlayerLevelManager.Instance.CurrentPlayerLevel);;
				if(DailyRewardSystem.Instance.IsRewardAvaibleToCollect)
				{
					NotificationSystem.Instance.AddNotification(eNotificationType.DailyRewardAvailable);
					bottomPanelMgr.UpdateNotificationsIndicator();
				}
			}
		}
	}

	void Update()
	{
		
		// During FTUE taps leave tips alone; after FTUE any held left button or touch hides them.
		if(FTUEConfigManager.Instance.IsFTUECompleted == true && Input.GetMouseButton(0) == true)
		{
			if(TopTipsManager.IsVisible == true)
			{
				TopTipsManager.Hide();
			}
		}
			
		//For back key of Android and Back button for iOS, step back to previous screen. 
		//If no more scene to go back, then show quit game confirmation popup.
		if(Input.GetKeyDown(KeyCode.Escape)) 
		{
			// The back key does nothing while the connection-lost popup is showing.
			if(connectionLostPopup.gameObject.activeSelf)
				return;

			// During FTUE the back key never changes screens; it only closes the popup and toggles
			// the quit prompt, pausing FTUE while the prompt is up.
			if(FTUEConfigManager.Instance.IsFTUECompleted == false)
			{
				if(m_currentPopup != null)
				{
					//close active popup
					m_currentPopup.CloseDelegate();
				}

				// If the current popup is the quit prompt itself, this press dismisses it and
				// resumes FTUE instead of opening it again.
				if(m_currentPopup != InfoPopup.Instance)
				{
					SoundController.Instance.PlayClip(eSoundType.BackOrClose);
					InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("app_quit_title"), LangaugesTextManager.Instance.GetTextById("app_quit_msg_txt"), InfoPopup.eInfoPopupType.YESNO,
						(InfoPopup.eInfoPopupCallback result)=>
						{
							if(result == InfoPopup.eInfoPopupCallback.YES)
							{
								Application.Quit();
							}
							else	//Resume FTUE when popup closed
							{
								ftueMgr.ResumeFTUE();
							}
						});

					// FTUE stays paused until the prompt is answered; the NO branch resumes it.
					ftueMgr.PauseFTUE();
				}
				else	//Quit popup is on display, then close it and resume FTUE
				{
					ftueMgr.ResumeFTUE();
				}

				return;
			}

			//When back button is pressed, hide tips if visible
			if(TopTipsManager.IsVisible == true)
			{
				TopTipsManager.Hide();
			}

			if(m_currentPopup != null)
			{
				//close active popup
				m_currentPopup.CloseDelegate();
			}
			else 
			{
				// A null backScreenObj marks a top-level screen, so back asks to quit instead of
				// navigating.
				if (m_currentScreen.backScreenObj != null) 
				{
					BackScreenDelegate();
				} 
				else 
				{
					SoundController.Instance.PlayClip(eSoundType.BackOrClose);
					InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("app_quit_title"), LangaugesTextManager.Instance.GetTextById("app_quit_msg_txt"), InfoPopup.eInfoPopupType.YESNO,
						(InfoPopup.eInfoPopupCallback result)=>
						{
							if(result == InfoPopup.eInfoPopupCallback.YES)
							{
								Application.Quit();
							}
						});
				}
			}
		}
	}

	void OnEnable()
	{
	}

	/// <summary>
	/// Global timer, checks every 0.1 second
	/// </summary>
	IEnumerator GlobalTimer() 
	{
		// Runs every 0.1 s until this object is deactivated.
		while(this.gameObject.activeSelf)
		{
			//Check hospital healing time and finish the healing if it is ready
			if(MyProfile.Instance.PropertiesMgrObj.HospitalObj.IsHealingActive == true && 
				MyProfile.Instance.PropertiesMgrObj.HospitalObj.TimeRemaining <= 0) 
			{
				// The count returned by HealCompleted is added to the healed stat before upkeep is
				// recomputed.
				MyProfile.Instance.StatsObj.UnitHealed += MyProfile.Instance.PropertiesMgrObj.HospitalObj.HealCompleted();

				MyProfile.Instance.UnitMgrObj.UpdateUpkeep();

				//Remove healing complete notification is scheduled
				LocalNotification.CancelNotification(eLocalNotifcationType.UnitsHealed);

				Debug.Log("Unit Healing Completed");
			}


			//Check construtct or upgrade time
			FacilityPropertyInfo facilityUpgraded = 
				MyProfile.Instance.PropertiesMgrObj.CheckConstructAndUpgradeCompleted();

			if(facilityUpgraded != null)
			{
				Debug.LogFormat ("GlobalTimer {0}", facilityUpgraded.PropertyName);
				// Level 1 means the facility was just constructed; a higher level means it was
				// upgraded.
				if(facilityUpgraded.CurrentLevel == 1)
				{
					// Both notification kinds use id IndexOfList + 20, e.g. index 3 gives id 23.
					LocalNotification.CancelNotification(eLocalNotifcationType.FacilityConstructCompleted, facilityUpgraded.IndexOfList + 20);
				}
				else
				{
					LocalNotification.CancelNotification(eLocalNotifcationType.FacilityUpgradeCompleted, facilityUpgraded.IndexOfList + 20);
				}

				//If Barracks is upgraded, need also to update the population cap
				if(facilityUpgraded.PropertyID == MyProfile.Instance.PropertiesMgrObj.Barrack.PropertyID)
				{
					TopPanelManager.Instance.UpdatePopulation();
				}

				//If FTUE is not completed yet, then continue with next step for against back key handle
				if(FTUEConfigManager.Instance.IsFTUECompleted == false)
				{
					// The open popup is closed before FTUE moves to its next step.
					if(m_currentPopup != null) {
						//close active popup
						m_currentPopup.CloseDelegate();
					}

					ftueMgr.NextFTUEStep();
					FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
				}
			}
			//Check military training time
			UnitInfo unitUpgraded = MyProfile.Instance.UnitMgrObj.CheckUpgradeCompleted();

			if(unitUpgraded != null)
			{
				MyProfile.Instance.UnitMgrObj.UpdateUpkeep();

				//update unit upkeep cost and power
				TopPanelManager.Instance.UpdatePower();

				//If unlock new unit, need also to update the population cap
				TopPanelManager.Instance.UpdatePopulation();

				NotificationSystem.Instance.AddNotification(unitUpgraded);

				//Update notification indicator
				bottomPanelMgr.UpdateNotificationsIndicator();
			}

			//Check milityary Drill time to depletion, stop earning
			//After stop earning, plz reconfigure the percentage influcing
			if(MyProfile.Instance.MilitaryDrillsMgrObj.CheckDepletePercentage()) 
			{
				// Drill depletion and mercenary expiry both rebuild the influencing percentages
				// from every bonus source, then refresh power.
				MyProfile.Instance.UnitMgrObj.SetupInfluencingPercetage( MyProfile.Instance.CaptainsMgrObj , MyProfile.Instance.MercenariesMgrObj
					, MyProfile.Instance.StatsObj.AttackBonus , MyProfile.Instance.StatsObj.DefenseBonus , MyProfile.Instance.StatsObj.HealthBonus , MyProfile.Instance.MilitaryDrillsMgrObj 
				 );

				//update unit upkeep cost and power
				TopPanelManager.Instance.UpdatePower();
			}

			//Check whether have merc contract expired , update if have.
			if(MyProfile.Instance.MercenariesMgrObj.CheckContractExpire()) 
			{
				MyProfile.Instance.UnitMgrObj.SetupInfluencingPercetage( MyProfile.Instance.CaptainsMgrObj , MyProfile.Instance.MercenariesMgrObj
					, MyProfile.Instance.StatsObj.AttackBonus , MyProfile.Instance.StatsObj.DefenseBonus , MyProfile.Instance.StatsObj.HealthBonus , MyProfile.Instance.MilitaryDrillsMgrObj 
					);

				//update unit upkeep cost and power
				TopPanelManager.Instance.UpdatePower();
			}


			// The queue check follows the wait and is skipped while the panel is already shown, so
			// its timer coroutine is not restarted.
			yield return new WaitForSeconds(0.1f);

			//Show poor connection status when too many requests are queued
			if(GS.DurableQueueCount >= MAX_DURABLE_QUEUE && connectingStatusPanel.activeSelf == false) 
			{
                Debug.Log("DurableQueueCount " + GS.DurableQueueCount);
                ShowPoorConnectingStatus();
			}
		}
	}


	#region screen & popup func

	public BaseScreen CurrentScreen 
	{ 
		get { return m_currentScreen; }
	}

	public BasePopup CurrentPopup
	{
		get { return m_currentPopup;}
	}

	/// <summary>
	/// Shows the screen.
	/// </summary>
	/// <param name="screen">Screen.</param>
	public void ShowScreen(BaseScreen screen) 
	{
		//To hide any opening popup if available
		if (m_currentPopup != null) {
			// The popup is hidden without CloseDelegate and the queue is not advanced; queued
			// popups wait for the next ClosePopup.
			m_currentPopup.gameObject.SetActive (false);
			m_currentPopup = null;
		}

		//To hide currently active screen
		if (m_currentScreen != null) {
			m_currentScreen.gameObject.SetActive (false);
		}

		//Active next screen 
		m_currentScreen = screen;
		m_currentScreen.gameObject.SetActive (true);

		// The screen's GameObject name is used as the text id for its title.
		TopPanelManager.Instance.UpdateScreenTitle(LangaugesTextManager.Instance.GetTextById(m_currentScreen.name));

		MusicController.Instance.Play(eMusicType.MainBG);
	}

	/// <summary>
	/// Backs the screen delegate.
	/// </summary>
	public void BackScreenDelegate() 
	{
		SoundController.Instance.PlayClip(eSoundType.BackOrClose);
		ClosePopup ();

		if (m_currentScreen.backScreenObj != null) 
		{
			// Returning home flips the bottom panel's home toggle instead of calling ShowScreen
			// here; when that toggle is already on, ShowScreen is called directly.
			if (m_currentScreen.backScreenObj == homeScr && bottomPanelMgr.homeToggle.isOn == false)
			{
				//Only do this logic for other screen, but currently not on HomeScreen because already switched
				bottomPanelMgr.homeToggle.isOn = true;
			} 
			else
			{
				ShowScreen (m_currentScreen.backScreenObj);
			}
		}
	}

	/// <summary>
	/// Shows the popup.
	/// </summary>
	/// <param name="popup">Popup.</param>
	private void ShowPopup(BasePopup popup) 
	{
		if(m_currentPopup != null) 
		{
			// The replaced popup is hidden, not put back in the queue.
			m_currentPopup.gameObject.SetActive(false);
		}

		m_currentPopup = popup;
		m_currentPopup.gameObject.SetActive(true);
	}

	/// <summary>
	/// Closes the popup.
	/// </summary>
	public void ClosePopup() 
	{
		// A popup still playing its hide animation is left alone, and the queue is not advanced
		// until a later call.
		if(m_currentPopup != null && m_currentPopup.IsInHideAnim == false) 
		{
			m_currentPopup.gameObject.SetActive(false);
			m_currentPopup = null;

			//Show next popup in queue if has
			if(m_popupQueue.Count > 0) 
			{
				ShowPopup(m_popupQueue.Dequeue());
			}
		}
	}

	/// <summary>
	/// Shows the popup in queue.
	/// </summary>
	/// <param name="popup">Popup.</param>
	public void ShowPopupInQueue(BasePopup popup)
	{
		// A popup already waiting in the queue is not added twice.
		if(m_popupQueue.Contains(popup) == true)
			return;
		
		if(m_currentPopup == null) 
		{
			ShowPopup(popup);
		} 
		else 
		{
			m_popupQueue.Enqueue(popup);
		}
	}
	#endregion


	#region resend or reconnect gamesparks
	public void ShowConnectingStatus() 
	{
		connectingStatusPanel.SetActive(true);

		m_timer = 0;
		// m_timer is reset and the handle kept so HideConnectingStatus can stop this coroutine.
		m_timerCoroutine = StartCoroutine("WaitingForResult");
	}

	IEnumerator WaitingForResult()
	{
		// Counts whole seconds; at 20 it disconnects, shows the lost popup and deactivates the
		// panel, which ends the loop.
		while(connectingStatusPanel.activeSelf) 
		{
			yield return new WaitForSeconds(1.0f);

			m_timer++;
			if(m_timer >= Utility.CONNECTION_TIMEOUT) 
			{
				//after 20 seconds, consider it a connection issue and disconnect gamesparks
				GameSparks.Core.GS.Disconnect();

				connectionLostPopup.gameObject.SetActive(true);
				HideConnectingStatus();
			}
		}
	}



	public void ShowConnectingStatusOnResume()
	{
		connectingStatusPanel.SetActive(true);

		m_timer = 0;
		m_timerCoroutine = StartCoroutine("CheckConnection");
	}

	IEnumerator CheckConnection()
	{
		// Ends once GameSparks reports available; the panel is hidden either way.
		while(GameSparks.Core.GS.Available == false)
		{
			yield return new WaitForSeconds(1.0f);

			m_timer++;
			if(m_timer >= Utility.CONNECTION_TIMEOUT) 
			{
				GameSparks.Core.GS.Disconnect();

				connectionLostPopup.gameObject.SetActive(true);
				HideConnectingStatus();
			}
		}

		HideConnectingStatus();
	}


	public void ShowPoorConnectingStatus() 
	{
		connectingStatusPanel.SetActive(true);

		m_timer = 0;
		m_timerCoroutine = StartCoroutine("CheckDurableQueueCount");
	}

	IEnumerator CheckDurableQueueCount()
	{
		// Waits until the queue is fully drained, not just below MAX_DURABLE_QUEUE.
		while(GameSparks.Core.GS.DurableQueueCount > 0)
		{
            Debug.Log("DurableQueueCount " + GameSparks.Core.GS.DurableQueueCount);

			yield return new WaitForSeconds(1.0f);

			m_timer++;
			if(m_timer >= Utility.CONNECTION_TIMEOUT) 
			{
				GameSparks.Core.GS.Disconnect();

				connectionLostPopup.gameObject.SetActive(true);
				HideConnectingStatus();
			}
		}

		HideConnectingStatus();
	}

	public void HideConnectingStatus() 
	{
		connectingStatusPanel.SetActive(false);

		// The panel goes inactive first, which also ends the WaitingForResult loop.
		if(m_timerCoroutine != null) 
		{
			StopCoroutine(m_timerCoroutine);
			m_timerCoroutine = null;
		}
	}
	#endregion
}
