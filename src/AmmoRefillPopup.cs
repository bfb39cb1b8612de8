/*
 * Shows the cost of refilling ammo to full and performs the refill. On enable it computes the
 * missing ammo and its gold price, which is free for the first three refills, and takes a one-shot
 * callback through AddListner. When the refill button is tapped it either charges gold, refills,
 * runs the callback and logs analytics, or queues a not-enough-gold popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Firebase.Analytics;

public class AmmoRefillPopup : BasePopup {

	public Text refillCostTxt;

	/// <summary>
	/// Ammo units bought per gold coin, read once from remote config in Awake.
	/// </summary>
	int m_ammoRate;
	int m_refillCost;
	int m_qty;
	int m_freeAmmoRefill;
	System.Action m_refillCallback;

	#region UNITY_CALLBACKS
	private void Awake() {
		base.Awake();

		m_ammoRate = (int)GameConfigDataManager.Instance.ConfigDataList["ammo_refill_rate"];
	}

	private void Start() {
		base.Start();
	}

	private void Update() {
		base.Update();
	}

	private void OnEnable() {
		base.OnEnable();

		m_qty = EnergyManager.Instance.AmmoObj.MaxEnergyCount - EnergyManager.Instance.AmmoObj.CurrentEnergyCount;
		// Integer division rounds down: 25 missing at a rate of 10 costs 2 gold, and fewer missing
		// than the rate costs 0.
		m_refillCost = m_qty / m_ammoRate;
		m_freeAmmoRefill = ServerPlayerPref.GetInt("FreeAmmoRefill", 0);
		// The server-stored counter grants three free refills before gold is charged.
		if(m_freeAmmoRefill < 3) {
			m_refillCost = 0;
		}
		if(m_refillCost == 0) {
			refillCostTxt.text = LangaugesTextManager.Instance.GetTextById ("free_txt");
		}else {
			refillCostTxt.text = string.Format ("#GOLD {0}", m_refillCost);
		}
	}

	private void OnDisable() {
		// However the popup is hidden (closed, refilled, or by a screen change), the callback goes
		// with it, so it runs at most once per AddListner and never for another screen.
		m_refillCallback = null;
	}
	#endregion

	#region PUBLIC_METHODS
	public void AddListner(System.Action refillCallback) {
		m_refillCallback = refillCallback;
	}
	#endregion

	#region UI_CALLBACKS
	public void RefillBtnDelegate() {
		SoundController.Instance.PlayClip(eSoundType.Click);
		if(MyProfile.Instance.CurrencyBalance.BalanceGold >= m_refillCost) {
			MyProfile.Instance.CurrencyBalance.SubtrackGold(m_refillCost);
			TopPanelManager.Instance.UpdateGoldPanel();

			EnergyPanelManager.Instance.FullRechargeAmmo();
			// The callback is copied first because closing the popup runs OnDisable, which clears
			// the field.
			System.Action refillCallback = m_refillCallback;
			base.CloseDelegate();
			// The free counter also goes up when the missing ammo is below one coin's worth, even
			// after the three granted refills.
			if(m_refillCost == 0) {
				m_freeAmmoRefill ++;
				ServerPlayerPref.SetInt("FreeAmmoRefill", m_freeAmmoRefill);
			}
			if(null != refillCallback) {
				refillCallback();
			}

			//FireBase
			List<Parameter> parameter = new List<Parameter>();
			if(m_refillCost > 0) {
				parameter.Add(new Parameter("Source", "GOLD"));
			}else {
				parameter.Add(new Parameter("Source", "FREE"));
			}
			parameter.Add(new Parameter("GoldSpent", m_refillCost));
			parameter.Add(new Parameter("AmmoEarned", m_qty));
			CustomAnalyticsEvent.LogEvent("RefillAmmo", parameter);
		}else {
			// Shortfall passed to the not-enough popup, e.g. cost 5 with 3 gold gives 2.
			long quantity = m_refillCost - MyProfile.Instance.CurrencyBalance.BalanceGold;
			NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
			NotEnoughResourcePopup.Instance.Quantity = quantity;
			BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
			base.CloseDelegate();
		}
	}

	public void ItemsBtnDelegate() {
		// The current screen is stored as the back target before switching, so the items screen
		// can return to it.
		BaseUI.m_menuManager.itemsScrMgr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
		BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.itemsScrMgr);
		BaseUI.m_menuManager.itemsScrMgr.invetoryToggle.isOn = true;
	}

	public void CloseDelegate() {
		base.CloseDelegate();
		// Clearing here drops a pending callback when the player backs out without refilling.
		m_refillCallback = null;
		SoundController.Instance.PlayClip(eSoundType.BackOrClose);
	}
	#endregion
}
