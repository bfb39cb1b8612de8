/*
 * Shows the player's skill points and current supply, ammo and bonus stats, and lets them spend
 * points on one of five upgrades. Awake reads each upgrade's cost once from the game config and
 * writes the localized cost labels. OnEnable refreshes the value labels each time the panel is
 * shown. Each upgrade handler checks the balance, spends the points, applies the upgrade through
 * the profile or energy managers, and refreshes the labels it affects. It then calls UpdatePanel
 * so every button's interactable state matches the new balance, and logs an analytics event.
 * OnDisable syncs the profile to the server when the panel closes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Firebase.Analytics;

public class SkillsPanel : BaseUI
{
	/// <summary>
	/// Value labels: OnEnable fills all of them, and each upgrade handler refreshes only the skill
	/// points label and the one label its upgrade changes.
	/// </summary>
	public Text skillPointsValTxt;
	public Text maxSupplyValTxt;
	public Text maxAmmoValTxt;
	public Text maxHealthValTxt;
	public Text attackBonusValTxt;
	public Text defenseBonusValTxt;
	public Text healthBonusValTxt;
	/// <summary>
	/// One button per upgrade; UpdatePanel enables each only while SkillPoints covers that
	/// upgrade's cost.
	/// </summary>
	public Button supplyUpgradeBtn;
	public Button ammoUpgradeBtn;
	public Button attackUpgradeBtn;
	public Button defenseUpgradeBtn;
	public Button healthUpgradeBtn;
	public Text supplyUpgradeCostTxt;
	public Text ammoUpgradeCostTxt;
	public Text attackUpgradeCostTxt;
	public Text defenseUpgradeCostTxt;
	public Text healthUpgradeCostTxt;
	/// <summary>
	/// Costs in skill points, read from config only in Awake and then fixed for the panel's
	/// lifetime, so a config change made after Awake is not reflected here.
	/// </summary>
	int m_supplyUpgradeSkillCost;
	int m_ammoUpgradeSkillCost;
	int m_attackUpgradeSkillCost;
	int m_defenseUpgradeSkillCost;
	int m_healthUpgradeSkillCost;

	/// <summary>
	/// Must run before UpdatePanel or any upgrade handler, since until then all five costs hold the
	/// int default of zero.
	/// </summary>
	void Awake()
	{
		// Unity invokes only this Awake, so BaseUI's setup runs only through this explicit call;
		// the same holds for Start and Update below.
		base.Awake();

		// Each config value is cast to int, so the cost shown on the label and the cost checked
		// and spent by the handlers are the same whole number.
		m_supplyUpgradeSkillCost = (int)GameConfigDataManager.Instance.ConfigDataList["supply_upgrade_skill_cost"];
		m_ammoUpgradeSkillCost = (int)GameConfigDataManager.Instance.ConfigDataList["ammo_upgrade_skill_cost"];
		m_attackUpgradeSkillCost = (int)GameConfigDataManager.Instance.ConfigDataList["attack_upgrade_skill_cost"];
		m_defenseUpgradeSkillCost = (int)GameConfigDataManager.Instance.ConfigDataList["defense_upgrade_skill_cost"];
		m_healthUpgradeSkillCost = (int)GameConfigDataManager.Instance.ConfigDataList["health_upgrade_skill_cost"];

		// One localized template formats all five cost labels, with each cost passed as format
		// argument 0.
		supplyUpgradeCostTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_skill_upgrade_cost"), m_supplyUpgradeSkillCost);
		ammoUpgradeCostTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_skill_upgrade_cost"), m_ammoUpgradeSkillCost);
		attackUpgradeCostTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_skill_upgrade_cost"), m_attackUpgradeSkillCost);
		defenseUpgradeCostTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_skill_upgrade_cost"), m_defenseUpgradeSkillCost);
		healthUpgradeCostTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_skill_upgrade_cost"), m_healthUpgradeSkillCost);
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
	/// Runs every time the panel becomes active, so points or stats changed while it was hidden are
	/// shown before the buttons are re-evaluated.
	/// </summary>
	void OnEnable()
	{
		skillPointsValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_skill_points_val"), MyProfile.Instance.SkillPoints);
		// Max supply and ammo show as plain counts, while the three bonuses get a percent sign
		// appended.
		maxSupplyValTxt.text = string.Format("{0}", EnergyManager.Instance.SupplyObj.MaxEnergyCount);
		maxAmmoValTxt.text = string.Format("{0}", EnergyManager.Instance.AmmoObj.MaxEnergyCount);
		attackBonusValTxt.text = string.Format("{0}%", MyProfile.Instance.StatsObj.AttackBonus);
		defenseBonusValTxt.text = string.Format("{0}%", MyProfile.Instance.StatsObj.DefenseBonus);
		healthBonusValTxt.text = string.Format("{0}%", MyProfile.Instance.StatsObj.HealthBonus);

		UpdatePanel();

		// TriggerFTUESteps is scheduled by name to run 0.2 seconds later rather than called
		// directly; because Invoke takes the method name as a string, renaming the method would
		// stop the trigger without a compile error.
		Invoke("TriggerFTUESteps", 0.2f);
	}

	/// <summary>
	/// Sends the skills-tab trigger to the menu manager's ftueMgr.
	/// </summary>
	void TriggerFTUESteps()
	{
		m_menuManager.ftueMgr.TriggerFTUE(FTUEManager.eFTUETriggers.ON_SKILLS_TAB_ENABLE_TRIGGER);
	}

	/// <summary>
	/// When the balance is under 20 the stored callout count is set to 20. The profile JSON is
	/// synced on every disable, whatever the balance.
	/// </summary>
	void OnDisable()
	{
		if(MyProfile.Instance.SkillPoints < 20)
		{
			ServerPlayerPref.SetInt("SkillPointsUpgradeCalloutCount", 20);
		}

		ServerUpdates.SyncProfileJSONData();
	}

	/// <summary>
	/// Enables each upgrade button exactly when SkillPoints is at least its cost. For example, with
	/// 15 points and costs of 10 and 20, the first button is enabled and the second disabled. A
	/// balance equal to the cost counts as affordable, matching the &gt;= checks in the handlers.
	/// </summary>
	void UpdatePanel()
	{
		if(MyProfile.Instance.SkillPoints < m_supplyUpgradeSkillCost)
		{
			supplyUpgradeBtn.interactable = false;
		}
		else
		{
			supplyUpgradeBtn.interactable = true;
		}

		if(MyProfile.Instance.SkillPoints < m_ammoUpgradeSkillCost)
		{
			ammoUpgradeBtn.interactable = false;
		}
		else
		{
			ammoUpgradeBtn.interactable = true;
		}

		if(MyProfile.Instance.SkillPoints < m_attackUpgradeSkillCost)
		{
			attackUpgradeBtn.interactable = false;
		}
		else
		{
			attackUpgradeBtn.interactable = true;
		}

		if(MyProfile.Instance.SkillPoints < m_defenseUpgradeSkillCost)
		{
			defenseUpgradeBtn.interactable = false;
		}
		else
		{
			defenseUpgradeBtn.interactable = true;
		}

		if(MyProfile.Instance.SkillPoints < m_healthUpgradeSkillCost)
		{
			healthUpgradeBtn.interactable = false;
		}
		else
		{
			healthUpgradeBtn.interactable = true;
		}
	}

	/// <summary>
	/// The balance is checked again here even though the button is disabled when unaffordable, so a
	/// press while the button state is out of date spends nothing.
	/// </summary>
	public void SupplyUpgradeDelegate()
	{
		if(MyProfile.Instance.SkillPoints >= m_supplyUpgradeSkillCost)
		{
			//Subtrack skill points
			MyProfile.Instance.SubtrackSkillPoints(m_supplyUpgradeSkillCost);

			//Update power, max supply count
			EnergyPanelManager.Instance.UpgradeSupply();
			// Labels are written after the upgrade calls so they show the reduced balance and the
			// raised maximum.
			skillPointsValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_skill_points_val"), MyProfile.Instance.SkillPoints);
			maxSupplyValTxt.text = string.Format("{0}", EnergyManager.Instance.SupplyObj.MaxEnergyCount);
		}

		// Runs after the spend because the lower balance may now disable this and other buttons.
		UpdatePanel();

		// Logs SkillPointUsed with the skill name and the configured cost; this sits outside the
		// balance check, so it runs on every press.
		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("Skill", "SupplyUpgrade"));
		parameters.Add(new Parameter("SkillPointsSpent", m_supplyUpgradeSkillCost));
		CustomAnalyticsEvent.LogEvent("SkillPointUsed", parameters);
	}

	/// <summary>
	/// Same flow as the supply handler, applied to ammo capacity.
	/// </summary>
	public void AmmoUpgradeDelegate()
	{
		if(MyProfile.Instance.SkillPoints >= m_ammoUpgradeSkillCost)
		{
			//Subtrack skill points
			MyProfile.Instance.SubtrackSkillPoints(m_ammoUpgradeSkillCost);
			
			//Update power, max ammo count
			EnergyPanelManager.Instance.UpgradeAmmo();
			skillPointsValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_skill_points_val"), MyProfile.Instance.SkillPoints);
			maxAmmoValTxt.text = string.Format("{0}", EnergyManager.Instance.AmmoObj.MaxEnergyCount);
		}

		UpdatePanel();

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("Skill", "AmmoUpgrade"));
		parameters.Add(new Parameter("SkillPointsSpent", m_ammoUpgradeSkillCost));
		CustomAnalyticsEvent.LogEvent("SkillPointUsed", parameters);
	}

	/// <summary>
	/// The attack, defense and health handlers share a longer flow. After the stat upgrade, the
	/// unit manager gets all three current bonuses plus the captains, mercenaries and military
	/// drills managers, and the top panel recomputes power. The upgrade must come first so
	/// SetupInfluencingPercetage reads the already-raised bonus.
	/// </summary>
	public void AttackBonusUpgradeDelegate()
	{
		if(MyProfile.Instance.SkillPoints >= m_attackUpgradeSkillCost)
		{
			//Subtrack skill points
			MyProfile.Instance.SubtrackSkillPoints(m_attackUpgradeSkillCost);

			//Update power, Attack bonus
			MyProfile.Instance.UpgradeAttackBonus();

			//Setup influencing percentage
			MyProfile.Instance.UnitMgrObj.SetupInfluencingPercetage(MyProfile.Instance.CaptainsMgrObj,
			                                                        MyProfile.Instance.MercenariesMgrObj,
			                                                        MyProfile.Instance.StatsObj.AttackBonus, 
			                                                        MyProfile.Instance.StatsObj.DefenseBonus, 
			                                                        MyProfile.Instance.StatsObj.HealthBonus,
			                                                        MyProfile.Instance.MilitaryDrillsMgrObj);

			//Update top panel power
			TopPanelManager.Instance.UpdatePower();

			skillPointsValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_skill_points_val"), MyProfile.Instance.SkillPoints);
			attackBonusValTxt.text = string.Format("{0}%", MyProfile.Instance.StatsObj.AttackBonus);
		}

		UpdatePanel();

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("Skill", "AttackBonusUpgrade"));
		parameters.Add(new Parameter("SkillPointsSpent", m_attackUpgradeSkillCost));
		CustomAnalyticsEvent.LogEvent("SkillPointUsed", parameters);
	}

	/// <summary>
	/// Same flow as the attack handler, raising the defense bonus.
	/// </summary>
	public void DefenseBonusUpgradeDelegate()
	{
		if(MyProfile.Instance.SkillPoints >= m_defenseUpgradeSkillCost)
		{
			//Subtrack skill points
			MyProfile.Instance.SubtrackSkillPoints(m_defenseUpgradeSkillCost);
			
			//Update power, Defense bonus
			MyProfile.Instance.UpgradeDefenseBonus();
			
			//Setup influencing percentage
			MyProfile.Instance.UnitMgrObj.SetupInfluencingPercetage(MyProfile.Instance.CaptainsMgrObj,
			                                                        MyProfile.Instance.MercenariesMgrObj,
			                                                        MyProfile.Instance.StatsObj.AttackBonus, 
			                                                        MyProfile.Instance.StatsObj.DefenseBonus, 
			                                                        MyProfile.Instance.StatsObj.HealthBonus,
			                                                        MyProfile.Instance.MilitaryDrillsMgrObj);
			
			//Update top panel power
			TopPanelManager.Instance.UpdatePower();

			skillPointsValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_skill_points_val"), MyProfile.Instance.SkillPoints);
			defenseBonusValTxt.text = string.Format("{0}%", MyProfile.Instance.StatsObj.DefenseBonus);
		}

		UpdatePanel();

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("Skill", "DefenseBonusUpgrade"));
		parameters.Add(new Parameter("SkillPointsSpent", m_defenseUpgradeSkillCost));
		CustomAnalyticsEvent.LogEvent("SkillPointUsed", parameters);
	}

	/// <summary>
	/// Same flow as the attack handler, raising the health bonus.
	/// </summary>
	public void HealthBonusUpgradeDelegate()
	{
		if(MyProfile.Instance.SkillPoints >= m_healthUpgradeSkillCost)
		{
			//Subtrack skill points
			MyProfile.Instance.SubtrackSkillPoints(m_healthUpgradeSkillCost);
			
			//Update power, Health bonus
			MyProfile.Instance.UpgradeHealthBonus();
			
			//Setup influencing percentage
			MyProfile.Instance.UnitMgrObj.SetupInfluencingPercetage(MyProfile.Instance.CaptainsMgrObj,
			                                                        MyProfile.Instance.MercenariesMgrObj,
			                                                        MyProfile.Instance.StatsObj.AttackBonus, 
			                                                        MyProfile.Instance.StatsObj.DefenseBonus, 
			                                                        MyProfile.Instance.StatsObj.HealthBonus,
			                                                        MyProfile.Instance.MilitaryDrillsMgrObj);
			
			//Update top panel power
			TopPanelManager.Instance.UpdatePower();
			
			skillPointsValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_skill_points_val"), MyProfile.Instance.SkillPoints);
			healthBonusValTxt.text = string.Format("{0}%", MyProfile.Instance.StatsObj.HealthBonus);
		}

		UpdatePanel();

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("Skill", "HealthBonusUpgrade"));
		parameters.Add(new Parameter("SkillPointsSpent", m_healthUpgradeSkillCost));
		CustomAnalyticsEvent.LogEvent("SkillPointUsed", parameters);
	}

	/// <summary>
	/// The info handlers only open an OK-type popup with a localized title and body and a null
	/// callback; they change no state.
	/// </summary>
	public void SupplyInfoDelegate()
	{
		InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("max_supply_txt"), 
			LangaugesTextManager.Instance.GetTextById("max_supply_info_txt"), 
		                                                 InfoPopup.eInfoPopupType.OK, null);
	}

	public void AmmoInfoDelegate()
	{
		InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("max_ammo_txt"), 
			LangaugesTextManager.Instance.GetTextById("max_ammo_info_txt"), 
		                                                 InfoPopup.eInfoPopupType.OK, null);
	}

	public void AttackInfoDelegate()
	{
		InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("attack_bonus_txt"), 
			LangaugesTextManager.Instance.GetTextById("attack_bonus_info_txt"), 
		                                                 InfoPopup.eInfoPopupType.OK, null);
	}

	public void DefenseInfoDelegate()
	{
		InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("defense_bonus_txt"), 
			LangaugesTextManager.Instance.GetTextById("defense_bonus_info_txt"), 
		                                                 InfoPopup.eInfoPopupType.OK, null);
	}

	public void HealthInfoDelegate()
	{
		InfoPopup.Instance.Show(LangaugesTextManager.Instance.GetTextById("health_bonus_txt"), 
			LangaugesTextManager.Instance.GetTextById("health_bonus_info_txt"), 
		                                                 InfoPopup.eInfoPopupType.OK, null);
	}
}
