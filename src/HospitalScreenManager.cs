/*
 * Drives the hospital screen, which shows one of two views depending on whether the hospital still
 * has healing time left. With no heal running, it lists injured units in reusable selection
 * panels; with one running, it lists the healing units in the selected grid and shows the timer,
 * progress bar and gold options. UpdateSelectedUnitGrid keeps the grid panels and the hospital's
 * SelectedUnitList in step. Setting TotalHealCost fixes the cash cost and heal time that
 * StartHealing later spends. Every action that starts or ends a heal calls ShowActiveInfo
 * afterwards so the screen switches to the matching view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;

public class HospitalScreenManager : BaseScreen {

	public Transform scrollContents;
	public Text hospitalCapacityValTxt;
	public Text injuredValTxt;
	public GameObject selectedUnitsPanelObj;
	public GameObject selectUnitsPanelObj;
	public GameObject healingPanelObj;
	public Transform selectedUnitGrid;
	public Transform selectionPanel;
	public GameObject noUnitsInjuredObj;
	public GameObject healPanel;
	public Text selectedValTxt;
	public Text healCostTxt;
	public Text healTimeTxt;
	public CountDownTimer healingTimer;
	public Slider healingTimerBar;
	public Text speedUpCostTxt;
	public Text instantCostTxt;
	public Text speedUpDetailTxt;
	public Button speedUpBtn;
	public Transform selectedUnitPanelPrefab;
	public Transform injuredUnitSelectionPanelPrefab;

	/// <summary>
	/// Selection panels are keyed by unit ID and kept across visits so they can be reused; they are
	/// only destroyed when the healing view is shown.
	/// </summary>
	private Dictionary<string, InjuredUnitSelectionPanel> m_unitSelectionPanelList = new Dictionary<string, InjuredUnitSelectionPanel>();
	/// <summary>
	/// Grid panels for units chosen for healing, keyed by unit ID; both views destroy and rebuild
	/// this set.
	/// </summary>
	private Dictionary<string, SelectedUnitPanel> m_selectedUnitPanelList = new Dictionary<string, SelectedUnitPanel>();
	/// <summary>
	/// Total population being healed: each unit's quantity times its size.
	/// </summary>
	private long m_selectedUnitsCount = 0;
	private long m_totalHealCost = 0;
	/// <summary>
	/// Always derived from m_totalHealCost in the TotalHealCost setter, never set on its own.
	/// </summary>
	private long m_totalHealTime = 0;
	/// <summary>
	/// Fixed amount of time one speed-up removes, read once from config in Awake.
	/// </summary>
	private long m_speedUpTime = 0;
	private AudioSource m_scrAudioSource;


	void Awake() {
		base.Awake();
		m_speedUpTime = GameConfigDataManager.Instance.ConfigDataList["speed_up_time"];
	}

	// Use this for initialization
	void Start() {
		base.Start();
		// The countdown calls HealingTimeUp when it reaches zero.
		healingTimer.AddListner(HealingTimeUp);
	}

	// Update is called once per frame
	void Update () {
		base.Update();
	}

	//Called when the application is resumed.
	void OnApplicationPause(bool pause) {
		// On resume the timer is resynced from the hospital's stored remaining time, because the
		// countdown may not have advanced while the app was paused.
		if(!pause) {//Resume
			if(healingTimer.IsActive) {
				long timeRemaining = MyProfile.Instance.PropertiesMgrObj.HospitalObj.TimeRemaining;
				if(timeRemaining > 0) {
					healingTimer.SetTime(timeRemaining);
				} else {
					// The heal ran out while paused, so the timer is switched off and completion
					// runs at once.
					healingTimer.IsActive = false;
					HealingTimeUp();
				}
			}
		}
	}

	//Activate screen and add/update the details.
	public override void OnEnable() {
		base.OnEnable();
		// The returned source is kept so OnDisable can fade out this clip.
		m_scrAudioSource = SoundController.Instance.PlayClip(eSoundType.HospitalScrActive);
		hospitalCapacityValTxt.text = string.Format("#POPULATION {0}", Utility.FormatNumber(MyProfile.Instance.PropertiesMgrObj.HospitalObj.CurrentLevelInfo.InfluecingValue, 2));
		ShowActiveInfo();
	}

	// Deactivate screen..
	public override void OnDisable() {
		if(SoundController.Instance != null) {
			SoundController.Instance.FadeOutSFX(m_scrAudioSource);
		}
	}

	//Update the screen with current hospital status.
	private void ShowActiveInfo() {
		// Any remaining healing time means a heal is in progress, so the healing view is shown
		// instead of the selection view.
		if(MyProfile.Instance.PropertiesMgrObj.HospitalObj.TimeRemaining > 0) {//Healing is in progress for selected units.
			AddHealingUnits();
		} else {//No healing is in progress.
			AddInjuredUnits();
		}
		injuredValTxt.text = string.Format("#POPULATION {0}", Utility.FormatNumber(MyProfile.Instance.UnitMgrObj.GetTotalInjuredUnitsSize(), 2));
		// m_selectedUnitsCount has just been set by whichever Add method ran: zero for the
		// selection view, the healing total for the healing view.
		selectedValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_selected_txt"), "#POPULATION", m_selectedUnitsCount);
	}

	// Display screen when there is no healing in progress.
	private void AddInjuredUnits() {
		// A new selection starts empty, so the count, cost and time are cleared before the panels
		// are rebuilt.
		m_selectedUnitsCount = 0;
		m_totalHealCost = 0;
		m_totalHealTime = 0;
		selectUnitsPanelObj.SetActive(true);
		healingPanelObj.SetActive(false);
		// Grid panels left from an earlier heal or selection are destroyed.
		if(m_selectedUnitPanelList.Count > 0) {//Destroy selected unit panels
			foreach(KeyValuePair<string, SelectedUnitPanel> item in m_selectedUnitPanelList) {
				Destroy(item.Value.gameObject);
			}
			m_selectedUnitPanelList.Clear();
		}
		List<UnitInfo> listOfInjuredUnits = MyProfile.Instance.UnitMgrObj.UnitList.FindAll(x => x.InjuredQty > 0);
		if(listOfInjuredUnits.Count > 0) {//We have injuerd units
			noUnitsInjuredObj.SetActive(false);
			selectedUnitsPanelObj.SetActive(true);
			foreach(UnitInfo unitInfo in listOfInjuredUnits) {
				// An existing panel is refreshed in place rather than rebuilt.
				if(m_unitSelectionPanelList.ContainsKey(unitInfo.ID)) {//Selection panel excist.
					m_unitSelectionPanelList[unitInfo.ID].UpdatePanel();
				} else {//Create selection panel.
					Transform panel = Instantiate(injuredUnitSelectionPanelPrefab);
					panel.name = unitInfo.ID + "SelectionPanel";
					panel.SetParent(selectionPanel, false);
					InjuredUnitSelectionPanel panelScript = panel.GetComponent<InjuredUnitSelectionPanel>();
					// The panel receives this screen as a reference along with its unit.
					panelScript.FillDetails(unitInfo, this);
					m_unitSelectionPanelList.Add(unitInfo.ID, panelScript);
				}
			}
			healPanel.SetActive(true);
		} else {//We dont have Injuered units.
			noUnitsInjuredObj.SetActive(true);
			selectedUnitsPanelObj.SetActive(false);
			healPanel.SetActive(false);
		}
	}

	// Display screen when hospital is healing units.
	private void AddHealingUnits() {
		m_selectedUnitsCount = 0;
		selectedUnitsPanelObj.SetActive(true);
		selectUnitsPanelObj.SetActive(false);
		healingPanelObj.SetActive(true);
		// Selection panels are not needed while a heal runs, so they are destroyed and dropped
		// from the cache.
		if(m_unitSelectionPanelList.Count > 0) {//Destroy seelction panel list
			foreach(KeyValuePair<string, InjuredUnitSelectionPanel> item in m_unitSelectionPanelList) {
				Destroy(item.Value.gameObject);
			}
			m_unitSelectionPanelList.Clear();
		}
		if(m_selectedUnitPanelList.Count > 0) {//Clear selected panel list if any.
			foreach(KeyValuePair<string, SelectedUnitPanel> item in m_selectedUnitPanelList) {
				Destroy(item.Value.gameObject);
			}
			m_selectedUnitPanelList.Clear();
		}
		List<UnitInfo> listOfHealingUnits = MyProfile.Instance.UnitMgrObj.UnitList.FindAll(x => x.HealingQty > 0);
		if(listOfHealingUnits.Count > 0) {//We have injuerd units
			foreach(UnitInfo unitInfo in listOfHealingUnits) {
				// Building each grid panel through this method also writes the unit's HealingQty
				// back into the hospital's SelectedUnitList.
				UpdateSelectedUnitGrid(unitInfo, unitInfo.HealingQty);
				// Example: 10 healing units of size 3 plus 4 of size 5 give 30 + 20 = 50.
				m_selectedUnitsCount += unitInfo.HealingQty * unitInfo.UnitSize;
			}
			selectedValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_selected_txt"), "#POPULATION", m_selectedUnitsCount);
			speedUpCostTxt.text = string.Format("#GOLD {0}", Utility.TimeToGold(m_speedUpTime));
			// The speed-up time is divided by 60 for display: 300 shows as 5.
			speedUpDetailTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_speedup_detail_txt"), (m_speedUpTime/60));
		}
		healingTimer.SetTime(MyProfile.Instance.PropertiesMgrObj.HospitalObj.TimeRemaining);
		// Starts the once-per-second refresh of the bar and instant cost.
		StartCoroutine(UpdateHealingBarAndInstantCost());
	}

	/// <summary>
	/// Sets how many of a unit are chosen: a positive qty creates or updates its grid panel and
	/// selection entry, while zero or less removes both.
	/// </summary>
	public void UpdateSelectedUnitGrid(UnitInfo unitInfo, int qty) {
		if(m_selectedUnitPanelList.ContainsKey(unitInfo.ID)) {//Selected panel excist
			if(qty > 0) {//Update qty
				m_selectedUnitPanelList[unitInfo.ID].UpdateQty(qty);
			} else {//Remove Panel
				Destroy(m_selectedUnitPanelList[unitInfo.ID].gameObject);
				m_selectedUnitPanelList.Remove(unitInfo.ID);
			}
		} else {//Selected panel does not exist.
			if(qty > 0) {//Qty above 0 then create panel
				Transform panel = Instantiate(selectedUnitPanelPrefab);
				panel.name = unitInfo.ID + "SelectedPanel";
				panel.SetParent(selectedUnitGrid, false);
				SelectedUnitPanel panelScript = panel.GetComponent<SelectedUnitPanel>();
				panelScript.FillDetails(unitInfo, qty);
				m_selectedUnitPanelList.Add(unitInfo.ID, panelScript);
			}
		}
		if(qty > 0) {//Update selected unit list
			// The hospital's selection list gets the UnitInfo only once; after that only its
			// HealingQty is updated.
			if(!MyProfile.Instance.PropertiesMgrObj.HospitalObj.SelectedUnitList.ContainsKey(unitInfo.ID)) {//Add to selected list
				MyProfile.Instance.PropertiesMgrObj.HospitalObj.SelectedUnitList.Add(unitInfo.ID, unitInfo);
			}
			MyProfile.Instance.PropertiesMgrObj.HospitalObj.SelectedUnitList[unitInfo.ID].HealingQty = qty;
		} else {//Remove from selected list
			if(MyProfile.Instance.PropertiesMgrObj.HospitalObj.SelectedUnitList.ContainsKey(unitInfo.ID)) {
				// HealingQty is set to zero on the stored entry before it is removed from the
				// selection.
				MyProfile.Instance.PropertiesMgrObj.HospitalObj.SelectedUnitList[unitInfo.ID].HealingQty = 0;
				MyProfile.Instance.PropertiesMgrObj.HospitalObj.SelectedUnitList.Remove(unitInfo.ID);
			}
		}
	}

	public long SelectedUnitsCount {
		get {
			return m_selectedUnitsCount;
		}
		// Only stores the value; the on-screen selected text is refreshed by ShowActiveInfo, not
		// here.
		set {
			m_selectedUnitsCount = value;
		}
	}

	public long TotalHealCost {
		get {
			return m_totalHealCost;
		}
		// Setting the cost also recomputes and shows the heal time, so cost and time never drift
		// apart.
		set {
			m_totalHealCost = value;
			healCostTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(m_totalHealCost, 1));
			m_totalHealTime = Utility.CashCostToTime(m_totalHealCost);
			healTimeTxt.text = string.Format("{0}", Utility.FormatTime(m_totalHealTime));
		}
	}
	
	//Begin healing process.
	private void StartHealing() {
		// Cash is spent before the hospital starts, then ShowActiveInfo sees the new remaining
		// time and switches to the healing view.
		MyProfile.Instance.CurrencyBalance.SubtrackCash(m_totalHealCost);
		TopPanelManager.Instance.UpdateCashPanel();
		MyProfile.Instance.PropertiesMgrObj.HospitalObj.StartHealing(m_totalHealTime);
		ShowActiveInfo();
		// Scheduled one second past the heal time so it fires after the countdown ends.
		LocalNotification.ScheduleNotification(eLocalNotifcationType.UnitsHealed, m_totalHealTime + 1, string.Empty, 0);
		//Analytics
		Dictionary<string, UnitInfo> selectedUnits = MyProfile.Instance.PropertiesMgrObj.HospitalObj.SelectedUnitList;
		List<Parameter> parameters = new List<Parameter>();
		// Parameters are numbered from 1 per selected unit, so two units give Unit1ID,
		// HealedUnit1Qauntity, Unit2ID, HealedUnit2Qauntity, plus CashSpent.
		int i = 1;
		foreach(KeyValuePair<string, UnitInfo> item in selectedUnits) {
			parameters.Add(new Parameter(string.Format("Unit{0}ID", i), item.Key));
			parameters.Add(new Parameter(string.Format("HealedUnit{0}Qauntity", i), item.Value.HealingQty));
			i++;
		}
		parameters.Add(new Parameter("CashSpent", m_totalHealCost));
		CustomAnalyticsEvent.LogEvent("UnitsHealed", parameters);
	}

	public void HealBtnDelegate() { 
		// Healing with an empty selection is refused with an info popup.
		if(MyProfile.Instance.PropertiesMgrObj.HospitalObj.SelectedUnitList.Count == 0) {
			InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("select_units_error_title"), LangaugesTextManager.Instance.GetTextById("select_units_for_heal_msg"));
			return;
		}
		if(MyProfile.Instance.CurrencyBalance.BalanceCash >= m_totalHealCost) {
			StartHealing();
			// While the first-time tutorial is unfinished, a successful heal advances and saves
			// its step.
			if(!FTUEConfigManager.Instance.IsFTUECompleted) {
				m_menuManager.ftueMgr.NextFTUEStep();
				FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
			}
		} else {
			// Example: a cost of 500 with 320 cash asks for 180 more; StartHealing is registered
			// as the popup's listener.
			long reqdCash = m_totalHealCost - MyProfile.Instance.CurrencyBalance.BalanceCash;
			NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Cash;
			NotEnoughResourcePopup.Instance.Quantity = reqdCash;
			NotEnoughResourcePopup.Instance.AddListner(StartHealing);
			m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
		}
	}

	//Action to be performed when healing period is over.
	private void HealingTimeUp() {
		// HealCompleted's return value is added to the healed-units stat; upkeep and power are
		// then refreshed, and ShowActiveInfo returns to the selection view.
		MyProfile.Instance.StatsObj.UnitHealed += MyProfile.Instance.PropertiesMgrObj.HospitalObj.HealCompleted();
		MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
		TopPanelManager.Instance.UpdatePower();
		ShowActiveInfo();
		LocalNotification.CancelNotification(eLocalNotifcationType.UnitsHealed, 0);
		if(!FTUEConfigManager.Instance.IsFTUECompleted) {
			m_menuManager.ftueMgr.NextFTUEStep();
			FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
		}
	}

	public void SpeedUpBtnDelegate() {
		// The price is based on the fixed speed-up time, not on the time still remaining.
		int goldReqd = Utility.TimeToGold(m_speedUpTime);
		if(MyProfile.Instance.CurrencyBalance.BalanceGold >= goldReqd) {
			MyProfile.Instance.CurrencyBalance.SubtrackGold(goldReqd);
			TopPanelManager.Instance.UpdateGoldPanel();
			//Analytics
			Dictionary<string, UnitInfo> selectedUnits = MyProfile.Instance.PropertiesMgrObj.HospitalObj.SelectedUnitList;
			List<Parameter> parameters = new List<Parameter>();
			int i = 1;
			foreach(KeyValuePair<string, UnitInfo> item in selectedUnits) {
				parameters.Add(new Parameter(string.Format("Unit{0}ID", i), item.Key));
				parameters.Add(new Parameter(string.Format("HealedUnit{0}Qauntity", i), item.Value.HealingQty));
				i++;
			}
			MyProfile.Instance.PropertiesMgrObj.HospitalObj.SkipTime(m_speedUpTime);
			long timeLeft = MyProfile.Instance.PropertiesMgrObj.HospitalObj.TimeRemaining;
			// If the skip uses up all remaining time, completion is handled here rather than
			// through HealingTimeUp, so no tutorial step is advanced.
			if(timeLeft <= 0) {
				MyProfile.Instance.StatsObj.UnitHealed += MyProfile.Instance.PropertiesMgrObj.HospitalObj.HealCompleted();
				// The heal is over, so its countdown must not run HealingTimeUp later.
				healingTimer.SetTime(0);
				healingTimer.IsActive = false;
				MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
				TopPanelManager.Instance.UpdatePower();
				LocalNotification.CancelNotification(eLocalNotifcationType.UnitsHealed, 0);
			} else {
				// Some time is left, so the notification is rescheduled for the shorter remaining
				// time.
				LocalNotification.ScheduleNotification(eLocalNotifcationType.UnitsHealed, timeLeft + 1, string.Empty, 0);
			}
			// Stops the running refresh loop first, because ShowActiveInfo may start a new one
			// through AddHealingUnits.
			StopAllCoroutines();
			ShowActiveInfo();
			//Analytics
			parameters.Add(new Parameter("GoldSpent", goldReqd));
			CustomAnalyticsEvent.LogEvent("UnitsHealedSpeedup", parameters);
		} else {
			// Example: a cost of 40 gold with 25 gold asks for 15 more; unlike healing, no
			// listener is added to the popup.
			long reqdGold = goldReqd - MyProfile.Instance.CurrencyBalance.BalanceGold;
			NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
			NotEnoughResourcePopup.Instance.Quantity = reqdGold;
			m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
		}
	}

	public void InstantBtnDelegate() {
		long remTime = MyProfile.Instance.PropertiesMgrObj.HospitalObj.TimeRemaining;
		// The instant price is based on the full time still remaining.
		int goldReqd = Utility.TimeToGold(remTime);
		if(MyProfile.Instance.CurrencyBalance.BalanceGold >= goldReqd) {
			MyProfile.Instance.CurrencyBalance.SubtrackGold(goldReqd);
			TopPanelManager.Instance.UpdateGoldPanel();
			//Analytics
			Dictionary<string, UnitInfo> selectedUnits = MyProfile.Instance.PropertiesMgrObj.HospitalObj.SelectedUnitList;
			List<Parameter> parameters = new List<Parameter>();
			int i = 1;
			foreach(KeyValuePair<string, UnitInfo> item in selectedUnits) {
				parameters.Add(new Parameter(string.Format("Unit{0}ID", i), item.Key));
				parameters.Add(new Parameter(string.Format("HealedUnit{0}Qauntity", i), item.Value.HealingQty));
				i++;
			}
			// Completes the heal immediately, with the same stat, upkeep and power updates as
			// HealingTimeUp.
			MyProfile.Instance.StatsObj.UnitHealed += MyProfile.Instance.PropertiesMgrObj.HospitalObj.HealCompleted();
			// The heal is over, so its countdown must not run HealingTimeUp later.
			healingTimer.SetTime(0);
			healingTimer.IsActive = false;
			MyProfile.Instance.UnitMgrObj.UpdateUpkeep();
			TopPanelManager.Instance.UpdatePower();
			ShowActiveInfo();
			LocalNotification.CancelNotification(eLocalNotifcationType.UnitsHealed, 0);
			if(!FTUEConfigManager.Instance.IsFTUECompleted) {
				m_menuManager.ftueMgr.NextFTUEStep();
				FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
			}
			//Analytics
			parameters.Add(new Parameter("GoldSpent", goldReqd));
			CustomAnalyticsEvent.LogEvent("UnitsHealedInstant", parameters);
		} else {
			long reqdGold = goldReqd - MyProfile.Instance.CurrencyBalance.BalanceGold;
			NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
			NotEnoughResourcePopup.Instance.Quantity = reqdGold;
			m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
		}
	}

	//Update healing timer bar and instant time option.
	private IEnumerator UpdateHealingBarAndInstantCost() {
		// The remaining time is read once per pass and used for both the bar and the buttons.
		long timeRemaining = MyProfile.Instance.PropertiesMgrObj.HospitalObj.TimeRemaining;
		healingTimerBar.maxValue = MyProfile.Instance.PropertiesMgrObj.HospitalObj.HealingTime;
		// Example: a heal time of 600 with 150 left puts the bar at 450 out of 600.
		healingTimerBar.value = MyProfile.Instance.PropertiesMgrObj.HospitalObj.HealingTime - timeRemaining;
		// Speed-up is disabled when less time remains than one speed-up would skip.
		if(timeRemaining < m_speedUpTime) {
			speedUpBtn.interactable = false;
		} else {
			speedUpBtn.interactable = true;
		}
		int instantCost = Utility.TimeToGold(timeRemaining);
		if(instantCost > 0) {
			instantCostTxt.text = string.Format("#GOLD {0}", instantCost);
		} else {
			// A cost of zero or less shows the localized free text instead of a gold amount.
			instantCostTxt.text = LangaugesTextManager.Instance.GetTextById("free_txt");
		}
		yield return new WaitForSeconds(1);
		// The loop restarts itself only while time was left at the start of this pass, so it stops
		// one second after it sees zero.
		if(timeRemaining > 0) {
			StartCoroutine(UpdateHealingBarAndInstantCost());
		}
	}
}
