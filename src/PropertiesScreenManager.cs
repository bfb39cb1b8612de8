/*
 * Builds a card once, in Start, for every facility, every income property and every Defense unit
 * of the own profile, each under its tab's panel. Every card goes into one list of base panels.
 * Each showing refreshes the header and then every card. The three toggles act as one group
 * through ShowTab, which also switches the panels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The base screen: one card per facility, income property and defense in three tabs, and a header
/// with the income, the properties owned and the defenses deployed against their caps. The cards
/// are built once, in Start; UpdateListing refreshes them and UpdateInfo the header.
/// </summary>
public class PropertiesScreenManager : BaseScreen
{
	public Toggle facilityToggleBtn;
	public Toggle incomeToggleBtn;
	public Toggle defenseToggleBtn;

	public Transform facilityPanel;
	public Transform incomePanel;
	public Transform defensePanel;

	public Transform facilityPropertyInfoPrefab;
	public Transform incomePropertyInfoPrefab;
	public Transform defenseInfoPrefab;

	public Text totalIncomeTxt;
	public Text propertiesOwnedTxt;
	public Text defensesTxt;

	public FacilityPropertyInfoPopup facilityPropertyInfoPopup;
	public IncomePropertyInfoPopup incomePropertyInfoPopup;
	public DefenseDeployPopup defenseDeployPopup;

	/// <summary>
	/// Holds all three card types so UpdateListing can refresh them alike. Only AddCards fills it.
	/// </summary>
	private List<BasePanel> m_panelList = new List<BasePanel>();

	void Awake()
	{
		base.Awake();
		// A tab turned on shows its cards and turns the other tabs off.
		facilityToggleBtn.onValueChanged.AddListener((bool isOn) => { ShowTab(facilityToggleBtn); });
		incomeToggleBtn.onValueChanged.AddListener((bool isOn) => { ShowTab(incomeToggleBtn); });
		defenseToggleBtn.onValueChanged.AddListener((bool isOn) => { ShowTab(defenseToggleBtn); });
		// Setting isOn fires the listener only when the value changes, so ShowTab is also called
		// directly. That way the facility panel shows and the others hide even if the toggle was
		// already on.
		facilityToggleBtn.isOn = true;
		ShowTab(facilityToggleBtn);
	}

	void Start()
	{
		base.Start();
		AddCards();
	}

	/// <summary>
	/// Unity runs OnEnable before Start, so on the first showing there are no cards yet. Those
	/// cards get their details from FillDetails instead.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		UpdateInfo();
		UpdateListing();
	}

	void ShowTab(Toggle tab)
	{
		// Turning one tab on switches the others off. That fires their listeners with isOn false,
		// and they return here.
		if (!tab.isOn)
			return;
		facilityToggleBtn.isOn = tab == facilityToggleBtn;
		incomeToggleBtn.isOn = tab == incomeToggleBtn;
		defenseToggleBtn.isOn = tab == defenseToggleBtn;
		facilityPanel.gameObject.SetActive(tab == facilityToggleBtn);
		incomePanel.gameObject.SetActive(tab == incomeToggleBtn);
		defensePanel.gameObject.SetActive(tab == defenseToggleBtn);
	}

	void AddCards()
	{
		foreach (FacilityPropertyInfo property in MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList)
		{
			FacilityPropertyInfoPanel panel = AddCard(facilityPropertyInfoPrefab, facilityPanel, property.PropertyID).GetComponent<FacilityPropertyInfoPanel>();
			panel.FillDetails(property, this, facilityPropertyInfoPopup);
			m_panelList.Add(panel);
		}
		foreach (IncomePropertyInfo property in MyProfile.Instance.PropertiesMgrObj.IncomePropertyInfoList)
		{
			IncomePropertyInfoPanel panel = AddCard(incomePropertyInfoPrefab, incomePanel, property.PropertyID).GetComponent<IncomePropertyInfoPanel>();
			panel.FillDetails(property, this, incomePropertyInfoPopup);
			m_panelList.Add(panel);
		}
		// The lists are read only once, so anything added later gets no card. UpdateListing only
		// refreshes existing cards.
		foreach (UnitInfo unit in MyProfile.Instance.UnitMgrObj.UnitList.FindAll(x => x.UnitCommandType == eUnitCommandType.Defense))
		{
			DefenseInfoPanel panel = AddCard(defenseInfoPrefab, defensePanel, unit.ID).GetComponent<DefenseInfoPanel>();
			panel.FillDetails(unit, this);
			m_panelList.Add(panel);
		}
	}

	Transform AddCard(Transform prefab, Transform parent, string id)
	{
		Transform card = Instantiate(prefab);
		card.name = id;
		card.SetParent(parent, false);
		return card;
	}

	public void UpdateListing()
	{
		foreach (BasePanel panel in m_panelList)
		{
			panel.UpdatePanel();
		}
	}

	/// <summary>
	/// Both caps come from the headquarters' current level, e.g. 3 properties owned under a cap of
	/// 10 reads "3/10".
	/// </summary>
	public void UpdateInfo()
	{
		FacilityPropertyInfo headquarter = MyProfile.Instance.PropertiesMgrObj.Headquarter;
		totalIncomeTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(MyProfile.Instance.StatsObj.TotalIncomePerHour, 2));
		propertiesOwnedTxt.text = string.Format("{0}/{1}", MyProfile.Instance.StatsObj.PropertiesOwned, headquarter.CurrentLevelInfo.InfluecingValue);
		defensesTxt.text = string.Format("{0}/{1}", MyProfile.Instance.UnitMgrObj.GetTotalUnits(eUnitCommandType.Defense), headquarter.CurrentLevelInfo.InfluecingValueEx);
	}
}
