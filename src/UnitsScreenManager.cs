/*
 * Shows the player's units in four tabs (army, navy, air force, missiles), building one
 * UnitInfoPanel per unit from a prefab in Start and keeping the panels in a dictionary keyed by
 * unit ID. Each time the screen is enabled it plays a screen sound, marks the tab holding an
 * upgrading unit, refreshes every panel, and rewrites the command capacity and unit size text for
 * each tab. A caller sets ScrollToUnitId and then calls ActivatePanel, which switches the tab and,
 * 0.1 s later, snaps that unit's panel into view. Disabling clears the scroll target and fades the
 * sound out.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;


public class UnitsScreenManager:BaseScreen {
	public Toggle armyToggle;
	public Toggle navyToggle;
	public Toggle airForceToggle;
	public Toggle missilesToggle;

	[SerializeField] private GameObject armyUpgradingIcon;
	[SerializeField] private GameObject navyUpgradingIcon;
	[SerializeField] private GameObject airForceUpgradingIcon;
	[SerializeField] private GameObject missilesUpgradingIcon;

	[SerializeField] private Text armyTotalCommandingCapacityTxt;
	[SerializeField] private Text armyCurrentUnitSizeTxt;

	[SerializeField] private Text navyTotalCommandingCapacityTxt;
	[SerializeField] private Text navyCurrentUnitSizeTxt;

	[SerializeField] private Text airforceTotalCommandingCapacityTxt;
	[SerializeField] private Text airforceCurrentUnitSizeTxt;

	[SerializeField] private Text missilesTotalCommandingCapacityTxt;
	[SerializeField] private Text missilesCurrentUnitSizeTxt;

	public Transform armyPanel;
	public Transform navyPanel;
	public Transform airForcePanel;
	public Transform missilesPanel;

	public Transform unitInfoPrefab;


	public UnitDeployPopup unitDeployPopup;
	public MissileDeployPopup missileDeployPopup;

	/// <summary>
	/// Unit ID to snap to. It is written through ScrollToUnitId, read by ScrollToItem, and cleared
	/// in OnDisable so an old target is not reused the next time the screen opens.
	/// </summary>
	string m_scrollToUnitId;

	/// <summary>
	/// Filled only by AddUnits. Any ID that ScrollToItem looks up must be a key here, or the
	/// indexer throws KeyNotFoundException.
	/// </summary>
	Dictionary<string, UnitInfoPanel> m_unitPanelList = new Dictionary<string, UnitInfoPanel>();

	/// <summary>
	/// Keeps the source returned by PlayClip so OnDisable can fade that same sound.
	/// </summary>
	AudioSource m_scrAudioSource = null;

	void Awake() {
		base.Awake ();
	}

	// Use this for initialization
	void Start () {
		base.Start();
		AddUnits();
	}

	// Update is called once per frame
	void Update () {
		base.Update();
	}

	void OnEnable() {
		base.OnEnable();
		m_scrAudioSource = SoundController.Instance.PlayClip(eSoundType.UnitScrActive);
		// Unity calls OnEnable before Start the first time, so on the first open the dictionary is
		// still empty and this refreshes no panels. The new panels get their first data from
		// FillDetails in AddUnits.
		UpdateListing();
		UpdateInfo ();
	}

	void OnDisable() {
		m_scrollToUnitId = string.Empty;
		// Skips the fade when no SoundController instance exists at the time of disabling.
		if (SoundController.Instance != null) {
			SoundController.Instance.FadeOutSFX(m_scrAudioSource);
		}
	}

	public void UpdateListing() {
		// All four icons are cleared first. AnyUnitUpgrading yields a single unit, so at most one
		// tab shows the icon afterwards.
		armyUpgradingIcon.SetActive(false);
		navyUpgradingIcon.SetActive(false);
		airForceUpgradingIcon.SetActive(false);
		missilesUpgradingIcon.SetActive(false);

		UnitInfo l_upgradingUnitInfo = MyProfile.Instance.UnitMgrObj.AnyUnitUpgrading;
		if(l_upgradingUnitInfo != null)
		{
			switch (l_upgradingUnitInfo.UnitCommandType) 
			{
			case eUnitCommandType.Army:
				armyUpgradingIcon.SetActive(true);
				break;
			case eUnitCommandType.Navy:
				navyUpgradingIcon.SetActive(true);;
				break;
			case eUnitCommandType.Airforce:
				airForceUpgradingIcon.SetActive(true);;
				break;
			case eUnitCommandType.Missiles:
				missilesUpgradingIcon.SetActive(true);
				break;
			default:
				break;
			}
		}

		  
		// Refreshes every panel that AddUnits created. Units added to UnitList after Start have no
		// entry here.
		foreach (KeyValuePair<string, UnitInfoPanel> entry in m_unitPanelList) {
			entry.Value.UpdatePanel();
		}
	}

	public void UpdateInfo() {
		// The localized format string gets "#POPULATION" as argument {0} and the numeric value as
		// {1}. Which of them appears, and where, depends on that string.
		armyTotalCommandingCapacityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_total_commanding_capacity_txt"), "#POPULATION", MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Army));
		armyCurrentUnitSizeTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_current_unit_size_txt"), "#POPULATION", MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize(eUnitCommandType.Army));

		navyTotalCommandingCapacityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_total_commanding_capacity_txt"), "#POPULATION", MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Navy));
		navyCurrentUnitSizeTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_current_unit_size_txt"), "#POPULATION", MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize(eUnitCommandType.Navy));

		airforceTotalCommandingCapacityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_total_commanding_capacity_txt"), "#POPULATION", MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Airforce));
		airforceCurrentUnitSizeTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_current_unit_size_txt"), "#POPULATION", MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize(eUnitCommandType.Airforce));

		missilesTotalCommandingCapacityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_total_commanding_capacity_txt"), "#POPULATION", MyProfile.Instance.CaptainsMgrObj.GetCommandCapacity(eUnitCommandType.Missiles));
		missilesCurrentUnitSizeTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_current_unit_size_txt"), "#POPULATION", MyProfile.Instance.UnitMgrObj.GetTotalUnitsSize(eUnitCommandType.Missiles));
	}

	/// <summary>
	/// Called only from Start, so the panels match UnitList as it was at that moment. Each of the
	/// four blocks filters by one command type and parents its panels under the matching tab.
	/// </summary>
	void AddUnits()
	{
		//Army
		List<UnitInfo> l_armyUnits = MyProfile.Instance.UnitMgrObj.UnitList.FindAll(delegate(UnitInfo x) {
			return x.UnitCommandType == eUnitCommandType.Army;
		});

		foreach(UnitInfo unit in l_armyUnits)
		{
			Transform l_panelTransform = Instantiate(unitInfoPrefab);
			l_panelTransform.name = unit.ID;
			// Passing false keeps the prefab's local layout values instead of preserving its world
			// position under the new parent.
			l_panelTransform.SetParent(armyPanel,false);
			UnitInfoPanel l_panel = l_panelTransform.GetComponent<UnitInfoPanel>();
			// The panel receives this screen as a back reference along with the unit.
			l_panel.FillDetails(unit, this);
			// Dictionary.Add throws ArgumentException if two units share an ID, which stops the
			// remaining panels from being built.
			m_unitPanelList.Add(unit.ID, l_panel);
		}
		//Navy
		List<UnitInfo> l_navyUnits = MyProfile.Instance.UnitMgrObj.UnitList.FindAll(delegate(UnitInfo x) {
			return x.UnitCommandType == eUnitCommandType.Navy;
		});
		foreach(UnitInfo unit in l_navyUnits)
		{
			Transform l_panelTransform = Instantiate(unitInfoPrefab);
			l_panelTransform.name = unit.ID;
			l_panelTransform.SetParent(navyPanel,false);
			UnitInfoPanel l_panel = l_panelTransform.GetComponent<UnitInfoPanel>();
			l_panel.FillDetails(unit, this);
			m_unitPanelList.Add(unit.ID, l_panel);
		}
		//AirForce
		List<UnitInfo> l_airforceUnits = MyProfile.Instance.UnitMgrObj.UnitList.FindAll(delegate(UnitInfo x) {
			return x.UnitCommandType == eUnitCommandType.Airforce;
		});
		foreach(UnitInfo unit in l_airforceUnits)
		{
			Transform l_panelTransform = Instantiate(unitInfoPrefab);
			l_panelTransform.name = unit.ID;
			l_panelTransform.SetParent(airForcePanel, false);
			UnitInfoPanel l_panel = l_panelTransform.GetComponent<UnitInfoPanel>();
			l_panel.FillDetails(unit, this);
			m_unitPanelList.Add(unit.ID, l_panel);
		}
		//Missiles
		List<UnitInfo> l_missileUnits = MyProfile.Instance.UnitMgrObj.UnitList.FindAll(delegate(UnitInfo x) {
			return x.UnitCommandType == eUnitCommandType.Missiles;
		});
		foreach(UnitInfo unit in l_missileUnits)
		{
			Transform l_panelTransform = Instantiate(unitInfoPrefab);
			l_panelTransform.name = unit.ID;
			l_panelTransform.SetParent(missilesPanel, false);
			UnitInfoPanel l_panel = l_panelTransform.GetComponent<UnitInfoPanel>();
			l_panel.FillDetails(unit, this);
			m_unitPanelList.Add(unit.ID, l_panel);
		}	

	}

	public void ActivatePanel(eUnitCommandType commandType)
	{
		// Any value other than the four listed cases leaves the toggles unchanged, but the scroll
		// is still scheduled.
		switch(commandType)
		{
		case eUnitCommandType.Army:
			armyToggle.isOn = true;
			break;
		case eUnitCommandType.Navy:
			navyToggle.isOn = true;
			break;
		case eUnitCommandType.Airforce:
			airForceToggle.isOn = true;
			break;
		case eUnitCommandType.Missiles:
			missilesToggle.isOn = true;
			break;
		}
		// The snap runs 0.1 s later through a name-based Invoke, so renaming ScrollToItem would
		// silently stop this call.
		Invoke("ScrollToItem", 0.1f);
	}

	void ScrollToItem() {
		// A null or empty ID means no scroll was requested. The panel's MakeMeVisibleInScroll
		// component is optional.
		if (!string.IsNullOrEmpty (m_scrollToUnitId)) {
			MakeMeVisibleInScroll l_make = m_unitPanelList[m_scrollToUnitId].GetComponent<MakeMeVisibleInScroll> ();
			if (l_make != null) {
				l_make.SnapMe();
			}
		}
	}

	/// <summary>
	/// Must be set before ActivatePanel, because ScrollToItem reads it only when the delayed call
	/// fires.
	/// </summary>
	public string ScrollToUnitId {
		get {
			return m_scrollToUnitId;
		}
		set {
			m_scrollToUnitId = value;
		}
	}

	public void MissilesToggleChangeDelegate() {
		// Acts only when the missiles toggle has been turned on and passes a fixed ID to the FTUE
		// manager. Turning the toggle off does nothing.
		if (missilesToggle.isOn) {
			BaseUI.m_menuManager.ftueMgr.TriggerFTUE(271);
		}
	}
	
}
