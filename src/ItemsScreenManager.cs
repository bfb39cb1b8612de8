/*
 * Shows the player's inventory as one panel per item pack. Each time the screen opens or the
 * inventory toggle turns on, it reuses the cached panels and creates new ones only for packs with
 * a positive quantity.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ItemsScreenManager : BaseScreen {

	public Toggle invetoryToggle;
	public Toggle storeToggle;
	public InventoryItemUseFeedbackPanel itemUseFeedbackPanel;
	[SerializeField] private Transform itemsList;
	[SerializeField] private Transform inventoryItemPackPrefab;
	[SerializeField] private GameObject noInventoryItemAvailableTxt;
	public InventoryItemBuyPopup inventoryItemBuyPopup;
	private Dictionary<string, InventoryItemPackPanel> m_itemPackPanelList = new Dictionary<string, InventoryItemPackPanel>();
	
	void Awake() {
		base.Awake();
	}

	// Use this for initialization
	void Start() {
		base.Start();
	}
	
	// Update is called once per frame
	void Update() {
		base.Update();
	}
	
	//Activate screen and add/update the details.
	public override void OnEnable() {
		base.OnEnable();
		// Makes sure the bottom bar's inventory toggle is on when the screen opens by another
		// route.
		if(!m_menuManager.bottomPanelMgr.invertoryItemsToggle.isOn) {
			m_menuManager.bottomPanelMgr.invertoryItemsToggle.isOn = true;
		}
		AddInventoryItems();
	}
	
	// Deactivate screen.
	public override void OnDisable() {
		itemUseFeedbackPanel.gameObject.SetActive(false);
	}

	private void AddInventoryItems() {
		foreach(InventoryItemInfo item in InventorySystem.Instance.InventoryList) {
			// Panels are reused by pack ID; an existing panel is refreshed only while its quantity
			// is above zero.
			if(m_itemPackPanelList.ContainsKey(item.PackId)) {//Panel excist
				if(item.Quantity > 0) {
					m_itemPackPanelList[item.PackId].UpdatePanel();
				}
			} else {//Add panel
				if(item.Quantity > 0) {
					Transform panel = Instantiate(inventoryItemPackPrefab);
					panel.name = item.PackId;
					panel.SetParent(itemsList, false);
					InventoryItemPackPanel panelScript = panel.GetComponent<InventoryItemPackPanel>();
					panelScript.FillDetails(item, this);
					m_itemPackPanelList.Add(item.PackId, panelScript);
				}
			}
		}
		// The count includes every cached panel, so the empty message is hidden once any panel
		// exists.
		if(m_itemPackPanelList.Count > 0) {
			noInventoryItemAvailableTxt.SetActive(false);
		} else {
			noInventoryItemAvailableTxt.SetActive(true);
		}
	}

	public Dictionary<string, InventoryItemPackPanel> ItemPackPanelList {
		get {
			return m_itemPackPanelList;
		}
	}
	
	public void ToggleDelegate() {
		// Rebuilds only when the inventory tab is the one turned on.
		if(invetoryToggle.isOn) {
			AddInventoryItems();
		}
	}

}
