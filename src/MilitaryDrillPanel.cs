/*
 * Displays one military drill and lets the player conduct it, spending supply and ammo to raise
 * the drill's engagement. MilitaryDrillInfoObj must be set before UpdatePanel runs. UpdatePanel
 * shows either a lock panel below UnlockPlayerLevel, or the drill's costs, its engagement bar and
 * its current influence. ConductDelegate checks supply and then ammo, and opens a refill popup if
 * either falls short. Otherwise it spends both, raises engagement, recomputes the profile's unit
 * influence, refreshes power and this panel, and logs a Firebase Analytics event.
 */
using Firebase.Analytics;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MilitaryDrillPanel : BasePanel
{
	/// <summary>
	/// Engagement uses a 0 to 100 scale, and 100 means the drill is fully engaged.
	/// </summary>
	private const float PERCENTAGE = 100f;

	public Image panelImg = null;

	public Image headerImg = null;

	public Image bottomImg = null;

	public Image bgImg = null;

	public GameObject detailPanel = null;

	public GameObject lockPanel = null;

	public Text increaseStatsTxt = null;

	public Text supplyRequiredTxt = null;

	public Text ammoRequiredTxt = null;

	public Text depleteDrillInfoTxt = null;

	public Text engagePercentageTxt = null;

	public Slider engageBar = null;

	public Text currentInfluencingTxt = null;

	public Button conductBtn = null;

	public Text unlockTxt = null;

	private MilitaryDrillInfo m_militaryDrillInfo = null;

	public MilitaryDrillInfo MilitaryDrillInfoObj
	{
		get
		{
			return this.m_militaryDrillInfo;
		}
		set
		{
			this.m_militaryDrillInfo = value;
		}
	}

	public MilitaryDrillPanel()
	{
	}

	private void Awake()
	{
		base.Awake();
	}

	private void Start()
	{
		base.Start();
	}

	private void Update()
	{
		base.Update();
	}

	public override void UpdatePanel()
	{
		if (this.m_militaryDrillInfo.UnlockPlayerLevel <= PlayerLevelManager.Instance.CurrentPlayerLevel)
		{
			this.panelImg.material = null;
			this.headerImg.material = null;
			this.bottomImg.material = null;
			this.bgImg.material = null;
			this.lockPanel.SetActive(false);
			this.detailPanel.SetActive(true);
			// The localization key is built from the DrillType name, and the resulting template
			// receives InfluencePercentage as {0}.
			this.increaseStatsTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById(string.Format("custom_increase_{0}_stats_txt", this.m_militaryDrillInfo.DrillType.ToString())), this.m_militaryDrillInfo.InfluencePercentage);
			this.supplyRequiredTxt.text = string.Format("#SUPPLY {0}", this.m_militaryDrillInfo.SupplyRequired);
			this.ammoRequiredTxt.text = string.Format("#AMMO {0}", this.m_militaryDrillInfo.AmmoRequired);
			this.depleteDrillInfoTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_deplete_info_txt"), this.m_militaryDrillInfo.DepletePercentage, Utility.FormatTime(this.m_militaryDrillInfo.DepleteTime));
			this.engagePercentageTxt.text = string.Format("{0}%", this.m_militaryDrillInfo.CurrentEngagementPercentage);
			// The slider is given the raw percentage on the 0 to 100 scale.
			this.engageBar.value = m_militaryDrillInfo.CurrentEngagementPercentage;
			this.currentInfluencingTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_current_stats_influence_with_drill"), this.m_militaryDrillInfo.CurrentInfluencePercentage);
			// Uses an exact float comparison, so the button is disabled only when engagement
			// equals 100 exactly.
			if (this.m_militaryDrillInfo.CurrentEngagementPercentage == PERCENTAGE)
			{
				this.conductBtn.interactable = false;
			}
			else
			{
				this.conductBtn.interactable = true;
			}
		}
		else
		{
			this.unlockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unlock_at_player_level"), this.m_militaryDrillInfo.UnlockPlayerLevel);
			this.lockPanel.SetActive(true);
			this.detailPanel.SetActive(false);
		}
	}

	public void ConductDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);

		// Supply is checked before ammo. When supply is short, ConductDelegate is added as a
		// listener on the refill popup. The method returns here whether or not that popup exists.
		if (EnergyManager.Instance.SupplyObj.CurrentEnergyCount < this.m_militaryDrillInfo.SupplyRequired)
		{
			if (EnergyPanelManager.Instance.supplyRefillPopup != null)
			{
				EnergyPanelManager.Instance.supplyRefillPopup.AddListner(new Action(this.ConductDelegate));
				BaseUI.m_menuManager.ShowPopupInQueue(EnergyPanelManager.Instance.supplyRefillPopup);
			}
			return;
		}

		// Unlike the supply popup, the ammo refill popup is queued without registering
		// ConductDelegate as a listener.
		if (EnergyManager.Instance.AmmoObj.CurrentEnergyCount < this.m_militaryDrillInfo.AmmoRequired)
		{
			if (EnergyPanelManager.Instance.ammoRefillPopup != null)
			{
				BaseUI.m_menuManager.ShowPopupInQueue(EnergyPanelManager.Instance.ammoRefillPopup);
			}
			return;
		}

		// Once engagement is at 100, a click plays the sound but spends nothing and logs nothing.
		if (this.m_militaryDrillInfo.CurrentEngagementPercentage < PERCENTAGE)
		{
			EnergyPanelManager.Instance.ConsumeSupply(this.m_militaryDrillInfo.SupplyRequired);
			EnergyPanelManager.Instance.ConsumeAmmo(this.m_militaryDrillInfo.AmmoRequired);

			m_militaryDrillInfo.IncreaseEngagementPercentage();
			// Unit influence is recomputed from captains, mercenaries, stat bonuses and drills, so
			// the raised engagement is included before UpdatePower runs.
			MyProfile.Instance.UnitMgrObj.SetupInfluencingPercetage(MyProfile.Instance.CaptainsMgrObj, MyProfile.Instance.MercenariesMgrObj, MyProfile.Instance.StatsObj.AttackBonus, MyProfile.Instance.StatsObj.DefenseBonus, MyProfile.Instance.StatsObj.HealthBonus, MyProfile.Instance.MilitaryDrillsMgrObj);

			TopPanelManager.Instance.UpdatePower();
			// Refreshing the panel here also disables the conduct button if engagement has now
			// reached 100.
			this.UpdatePanel();

            //Analytics
            List<Parameter> analyticsParams = new List<Parameter>();
            analyticsParams.Add(new Parameter("MilitaryDrillType", this.m_militaryDrillInfo.DrillType.ToString()));
            analyticsParams.Add(new Parameter("SupplyRequired", this.m_militaryDrillInfo.SupplyRequired));
            analyticsParams.Add(new Parameter("AmmoRequired", this.m_militaryDrillInfo.AmmoRequired));
            // This logs EngagementPercentage, which is a different property from the
            // CurrentEngagementPercentage checked above.
            analyticsParams.Add(new Parameter("EngagementPercentage", this.m_militaryDrillInfo.EngagementPercentage));
            CustomAnalyticsEvent.LogEvent("MilitaryDrillConducted", analyticsParams);
        }
	}

	public void InfluencingInfoDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);

		// Both the title key and the body key are built from the DrillType name, and the body is
		// formatted with InfluencePercentage.
		InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById(string.Format("{0}_drill_name_txt", this.m_militaryDrillInfo.DrillType.ToString())), string.Format(LangaugesTextManager.Instance.GetTextById(string.Format("{0}_drill_info_txt", this.m_militaryDrillInfo.DrillType.ToString())), this.m_militaryDrillInfo.InfluencePercentage), InfoPopup.eInfoPopupType.OK, null);
	}

	public void GotoBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);

		// The current screen is recorded as the mission screen's backScreenObj before the screen
		// switches.
		BaseUI.m_menuManager.missionScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
		BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.missionScr);
	}
}
