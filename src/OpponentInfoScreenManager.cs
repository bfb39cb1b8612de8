/*
 * Builds a scouting screen for one opponent: an upper bar with level, name, avatar, power and
 * attack button, then loot, total units, captains, units, mercenaries, defenses, player bonuses
 * and drill bonuses. Each section past the upper bar is shown only when the local player's
 * intelligence center unlock level reaches that section's enum threshold; otherwise it shows a
 * required-level message. Every time the screen is enabled, thumbnails from the previous showing
 * are destroyed through four tracking lists and rebuilt from the profile, so OpponentProfile must
 * be assigned before enabling. Unit counts pass through a random multiplier picked once in Awake,
 * making them estimates. The attack button runs shield checks before the unit selection screen
 * opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Screen controller whose OnEnable does all of the population; the Add methods assume the matching
/// Remove methods have already emptied their lists.
/// </summary>
public class OpponentInfoScreenManager : BaseScreen {
	public Transform scrollContents;

	[SerializeField]
	private Transform headerTxt;

	//UpperBar
	[SerializeField]
	private Image opponentThumbnail;
	[SerializeField]
	private Text opponentPlayerLevel;
	[SerializeField]
	private Text opponentName;
	[SerializeField]
	private Text opponentPower;
	[SerializeField]
	private GameObject attackBtnObj;

	//Basic Info
	[SerializeField]
	private Text lootAvailableTxt;
	[SerializeField]
	private Text totalUnitsValTxt;

	//Captains
	[SerializeField]
	private Transform captainThumbnailPrefab;
	[SerializeField]
	private Transform armyCommandingList;
	[SerializeField]
	private Transform navyCommandingList;
	[SerializeField]
	private Transform airforecCommandingList;
	/// <summary>
	/// Owns every captain thumbnail created by AddCaptains across all three commanding lists, so
	/// RemoveCaptains can destroy them on the next enable.
	/// </summary>
	List<Transform> m_captainsList = new List<Transform>();

	//Units
	[SerializeField]
	private Transform unitThumbnailPrefab;
	[SerializeField]
	private Transform armyUnitsGrid;
	[SerializeField]
	private Transform navyUnitsGrid;
	[SerializeField]
	private Transform airforecUnitsGrid;
	/// <summary>
	/// Holds unit thumbnails from all three unit grids; defense thumbnails are kept separately in
	/// m_defenseList even though they use the same prefab.
	/// </summary>
	List<Transform> m_unitsList = new List<Transform>();
	[SerializeField]
	private GameObject noArmyUnitsTxtObj;
	[SerializeField]
	private GameObject noNavyUnitsTxtObj;
	[SerializeField]
	private GameObject noAirforceUnitsTxtObj;

	//Defense
	[SerializeField]
	private Transform defenseGrid;
	[SerializeField]
	private GameObject noDefenseTxtObj;
	/// <summary>
	/// Tracks defense thumbnails so RemoveDefenseBuildings can clear only the defense grid.
	/// </summary>
	List<Transform> m_defenseList = new List<Transform>();

	//Mercenaries
	[SerializeField]
	private Transform mercenaryThumbnailPrefab;
	[SerializeField]
	private Transform mercenariesGrid;
	[SerializeField]
	private GameObject noMercTxtObj;
	/// <summary>
	/// Tracks mercenary thumbnails for RemoveMercenaries.
	/// </summary>
	List<Transform> m_mercList = new List<Transform>();

	//Military Drills
	public GameObject militaryDrillPanelObj;
	public Text armyDrillBonusValTxt;
	public Text navyDrillBonusValTxt;
	public Text airforceDrillBonusValTxt;
	public Text defensesDrillBonusValTxt;

	//Player Bonuses
	public GameObject playerBonusesPanelObj;
	public Text attackBonusValTxt;
	public Text defenseBonusValTxt;
	public Text healthBonusValTxt;

	public UnitSelectionScreenManager unitSelectionScrMgr = null;
	public BattleScreenManager battleScrMgr = null;

	public ShieldDeactivateConfirmPopup shieldDeactivateConfirmPopup = null;
	public OpponentShieldActiveInfoPopup opponentShieldActiveInfoPopup = null;

	//Lock Info
	public Text[] captainsLockInfoTxt;
	public Text[] unitsLockInfoTxt;
	public Text defenseLockInfoTxt;
	public Text mercLockInfoTxt;
	public Text playerBonusesLockTxt;
	public Text militaryDrillBonusesLockTxt;

	//Intel Info
	public IntelligenceUnlockDetailPopup intelligenceUnlockDetailPopup;

	/// <summary>
	/// Assigned from outside through the OpponentProfile property; OnEnable and the attack methods
	/// dereference it without a null check.
	/// </summary>
	private OpponentProfile m_opponentProfile = null;
	/// <summary>
	/// Either 1 - r or 1 + r, with r taken from the config percent range; it scales only the army,
	/// navy and airforce counts shown.
	/// </summary>
	private float m_estimatedMultiplier;

	/// <summary>
	/// Runs once per component instance, so the same multiplier applies to every opponent shown
	/// until the object is recreated.
	/// </summary>
	void Awake ()
	{
		base.Awake ();

		// Draws a percentage between the two config values and converts it to a fraction; for
		// example a draw of 15 becomes 0.15.
		float randVal = UnityEngine.Random.Range ((float)GameConfigDataManager.Instance.ConfigDataList ["estimated_error_min_val"], (float)GameConfigDataManager.Instance.ConfigDataList ["estimated_error_max_val"]);
		randVal /= 100f;
		// Coin flip on the direction of the error: with 0.15 the multiplier is 0.85 or 1.15, so
		// displayed counts can be under or over the real ones.
		if (UnityEngine.Random.value > 0.5f)
			m_estimatedMultiplier = 1 - randVal;
		else
			m_estimatedMultiplier = 1 + randVal;
	}

	// Use this for initialization
	void Start () {
		base.Start ();
	}
	
	// Update is called once per frame
	void Update () {
		base.Update ();		
	}

	/// <summary>
	/// Clearing comes first so thumbnails from the last opponent never mix with the new ones; the
	/// lists are emptied at once, though Unity's Destroy removes the objects only at the end of the
	/// frame.
	/// </summary>
	void OnEnable()
	{
		base.OnEnable ();

		RemoveCaptains ();
		RemoveUnits ();
		RemoveMercenaries ();
		RemoveDefenseBuildings ();

		//Update advanced
		m_opponentProfile.LoadAdvanceData (ConfigManager.propertiesData);

		//Update UpperBar
		opponentPlayerLevel.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_level_number"), m_opponentProfile.PlayerLevel);
		opponentName.text = m_opponentProfile.PlayerName;
		// When the avatar texture is missing, the thumbnail keeps whatever sprite it already had.
		Texture2D avatarImage = Resources.Load ("images/avatars/" + m_opponentProfile.AvatarImageName) as Texture2D;
		if (avatarImage != null)
			opponentThumbnail.sprite = Sprite.Create (avatarImage, new Rect (0, 0, avatarImage.width, avatarImage.height), new Vector2 (0.5f, 0.5f));
		// Bots get an empty power field; only real players show a formatted power value.
		if (m_opponentProfile.IsBot)
			opponentPower.text = string.Empty;
		else
			opponentPower.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_power_val"), Utility.FormatNumber (m_opponentProfile.Power, 2));
		// The button is hidden while an attack cooldown remains, which is why AttackOpponent does
		// not check the cooldown again.
		if (m_opponentProfile.TimeRemainingToAttack > 0)
			attackBtnObj.SetActive (false);
		else
			attackBtnObj.SetActive (true);

		// The currency tag "#CASH" is passed as the first format argument and the formatted
		// balance as the second.
		lootAvailableTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById ("cust_loot_available_txt"), "#CASH", Utility.FormatNumber (m_opponentProfile.CurrencyBalance.BalanceCash, 2));
		// This total is the exact selected count from the unit manager, not scaled by
		// m_estimatedMultiplier like the per-unit counts.
		totalUnitsValTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_total_units_txt"), Utility.FormatNumber (m_opponentProfile.UnitMgrObj.GetTotalSelectedUnits (), 2));

		//Update Captains
		AddCaptains ();

        //Update Units
        AddUnits();

        //Update Mercenaries
        AddMercenaries ();

		//Update Defense Buildings
		AddDefenseBuildings ();

		//Update Player Misc Bonuses
		if ((int)MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures >= (int)OpponentProfile.eIntelligenceFeatures.PlayerMiscBonuses) {
			playerBonusesLockTxt.gameObject.SetActive (false);
			playerBonusesPanelObj.SetActive (true);
			attackBonusValTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("cust_attack_bonus_txt"), m_opponentProfile.StatsObj.AttackBonus);
			defenseBonusValTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("cust_defense_bonus_txt"), m_opponentProfile.StatsObj.DefenseBonus);
			healthBonusValTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("cust_health_bonus_txt"), m_opponentProfile.StatsObj.HealthBonus);
		} else {
			// The number in the message is the enum's integer value, which is the same value the
			// unlock check compares against.
			playerBonusesLockTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_intel_level_required_txt"), (int)OpponentProfile.eIntelligenceFeatures.PlayerMiscBonuses);
		}

		//Update Military Drills
		if ((int)MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures >= (int)OpponentProfile.eIntelligenceFeatures.MilitaryDrillBonuses) {
			militaryDrillBonusesLockTxt.gameObject.SetActive (false);
			militaryDrillPanelObj.SetActive (true);
			// Indexes the drill list by type; every one of the four drill types must be present or
			// the lookup fails.
			armyDrillBonusValTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_army_bonus_txt"), m_opponentProfile.MilitaryDrillsMgrObj.MilitaryDrillList [eMilitaryDrillType.army].CurrentInfluencePercentage);
			navyDrillBonusValTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_navy_bonus_txt"), m_opponentProfile.MilitaryDrillsMgrObj.MilitaryDrillList [eMilitaryDrillType.navy].CurrentInfluencePercentage);
			airforceDrillBonusValTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_airforce_bonus_txt"), m_opponentProfile.MilitaryDrillsMgrObj.MilitaryDrillList [eMilitaryDrillType.airforce].CurrentInfluencePercentage);
			defensesDrillBonusValTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_defenses_bonus_txt"), m_opponentProfile.MilitaryDrillsMgrObj.MilitaryDrillList [eMilitaryDrillType.defense].CurrentInfluencePercentage);
		} else {
			militaryDrillBonusesLockTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_intel_level_required_txt"), (int)OpponentProfile.eIntelligenceFeatures.MilitaryDrillBonuses);
		}

		if (!FTUEConfigManager.Instance.IsFTUECompleted) {
			// Invoked by method name with a 0.2 second delay, so renaming ShowToolTipsInFTUE would
			// break this call without a compile error.
			Invoke ("ShowToolTipsInFTUE", 0.2f);
		}
	}

	private void ShowToolTipsInFTUE() {
		// Anchors the tooltip at the header's world position, top-left aligned.
		TopTipsManager.Show (eToolTipsAlignment.TopLeft, headerTxt.position, LangaugesTextManager.Instance.GetTextById ("upgrade_intel_tt_txt"));
	}

    /// <summary>
    /// Runs three passes over the opponent's captain list, one per command type, and keeps only
    /// captains with IsOwn set.
    /// </summary>
    void AddCaptains()
	{
		if ((int)MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures >= (int)OpponentProfile.eIntelligenceFeatures.Captains) {
			for (int i = 0; i < captainsLockInfoTxt.Length; i++)
				captainsLockInfoTxt [i].gameObject.SetActive (false);
			List<CaptainInfo> armyCaptainsList = m_opponentProfile.CaptainsMgrObj.CaptainsList.FindAll(
				delegate (CaptainInfo x) {
					// Captains that are not owned are skipped entirely, so an empty command type
					// simply leaves its list with no children.
					return x.CaptainCommandType == eUnitCommandType.Army && x.IsOwn == true;
				});
			foreach (CaptainInfo data in armyCaptainsList) {
				Transform captainThumbnailObj = Instantiate (captainThumbnailPrefab);
				// The object name is the captain ID, which makes each thumbnail identifiable in
				// the hierarchy.
				captainThumbnailObj.name = data.CaptainID;

				// The prefab must contain children named "captain_rank" and "captain_icon"; if one
				// is missing, Find returns null and the GetComponent call throws.
				captainThumbnailObj.Find ("captain_rank").GetComponent<Text> ().text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_rank_txt"), data.CurrentRank);

				Texture2D captainImg = Resources.Load ("images/captains/listing/" + data.CaptainImageName) as Texture2D;
				if (captainImg != null)
					captainThumbnailObj.Find ("captain_icon").GetComponent<Image> ().sprite = Sprite.Create (captainImg, new Rect (0, 0, captainImg.width, captainImg.height), new Vector2 (0.5f, 0.5f));

				//Add to parent
				captainThumbnailObj.SetParent (armyCommandingList, false);

				//Add to list
				m_captainsList.Add (captainThumbnailObj);
			}

			List<CaptainInfo> navyCaptainsList = m_opponentProfile.CaptainsMgrObj.CaptainsList.FindAll(
				delegate (CaptainInfo x) {
					return x.CaptainCommandType == eUnitCommandType.Navy && x.IsOwn == true;
				});
			foreach (CaptainInfo data in navyCaptainsList) {
				Transform captainThumbnailObj = Instantiate (captainThumbnailPrefab);
				captainThumbnailObj.name = data.CaptainID;

				captainThumbnailObj.Find ("captain_rank").GetComponent<Text> ().text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_rank_txt"), data.CurrentRank);

				Texture2D captainImg = Resources.Load ("images/captains/listing/" + data.CaptainImageName) as Texture2D;
				if (captainImg != null)
					captainThumbnailObj.Find ("captain_icon").GetComponent<Image> ().sprite = Sprite.Create (captainImg, new Rect (0, 0, captainImg.width, captainImg.height), new Vector2 (0.5f, 0.5f));

				//Add to parent
				captainThumbnailObj.SetParent (navyCommandingList, false);

				//Add to list
				m_captainsList.Add (captainThumbnailObj);
			}

			//Update Airforce Captains Info
			List<CaptainInfo> airForceCaptainsList = m_opponentProfile.CaptainsMgrObj.CaptainsList.FindAll(
				delegate (CaptainInfo x) {
					return x.CaptainCommandType == eUnitCommandType.Airforce && x.IsOwn == true;
				});
			foreach (CaptainInfo data in airForceCaptainsList) {
				Transform captainThumbnailObj = Instantiate (captainThumbnailPrefab);
				captainThumbnailObj.name = data.CaptainID;

				captainThumbnailObj.Find ("captain_rank").GetComponent<Text> ().text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_rank_txt"), data.CurrentRank);

				Texture2D captainImg = Resources.Load ("images/captains/listing/" + data.CaptainImageName) as Texture2D;
				if (captainImg != null)
					captainThumbnailObj.Find ("captain_icon").GetComponent<Image> ().sprite = Sprite.Create (captainImg, new Rect (0, 0, captainImg.width, captainImg.height), new Vector2 (0.5f, 0.5f));

				//Add to parent
				captainThumbnailObj.SetParent (airforecCommandingList, false);

				//Add to list
				m_captainsList.Add (captainThumbnailObj);
			}
		} else {
			// Locked state writes the required level into every lock label but creates no
			// thumbnails.
			for (int i = 0; i < captainsLockInfoTxt.Length; i++)
				captainsLockInfoTxt [i].text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_intel_level_required_txt"), (int)OpponentProfile.eIntelligenceFeatures.Captains);
		}

	}

	/// <summary>
	/// Drains the list from the front and destroys each GameObject; it ends with an empty list, so
	/// an extra call does nothing.
	/// </summary>
	void RemoveCaptains() {
		while (m_captainsList.Count > 0) {
			//Get First Element
			Transform thumbnail = m_captainsList[0];

			//Remove from list
			m_captainsList.RemoveAt (0);

			//Remove/destroy transform
			Destroy (thumbnail.gameObject);
		}	
	}

    /// <summary>
    /// Same three-pass layout as AddCaptains, but over units with OwnedQty above zero, and each
    /// grid toggles its own empty placeholder.
    /// </summary>
    void AddUnits()
    {
		if ((int)MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures >= (int)OpponentProfile.eIntelligenceFeatures.Units) {
			for (int i = 0; i < unitsLockInfoTxt.Length; i++)
				unitsLockInfoTxt [i].gameObject.SetActive (false);
			List<UnitInfo> armyUnitList = m_opponentProfile.UnitMgrObj.UnitList.FindAll (
				delegate(UnitInfo x) {
					return x.UnitCommandType == eUnitCommandType.Army && x.OwnedQty > 0;
				});
			foreach (UnitInfo data in armyUnitList) {
				Transform unitThumbnailObj = Instantiate (unitThumbnailPrefab);
				unitThumbnailObj.name = data.ID;

				Texture2D unitImg = Resources.Load ("images/units/listing/" + data.ImageName) as Texture2D;
				if (unitImg != null)
					unitThumbnailObj.Find ("unit_img").GetComponent<Image> ().sprite = Sprite.Create (unitImg, new Rect (0, 0, unitImg.width, unitImg.height), new Vector2 (0.5f, 0.5f));
				unitThumbnailObj.Find ("unit_level").GetComponent<Text> ().text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_level_number"), data.CurrentLevel);
				// Shown count is OwnedQty times the multiplier rounded to an int: 40 owned with a
				// 1.15 multiplier reads "~X 46", and with 0.85 reads "~X 34".
				unitThumbnailObj.Find ("owned_count").GetComponent<Text> ().text = string.Format ("~X {0}", Mathf.RoundToInt (data.OwnedQty*m_estimatedMultiplier));

				//Add to parent
				unitThumbnailObj.SetParent (armyUnitsGrid, false);

				//Add to list
				m_unitsList.Add (unitThumbnailObj);				
			}
			// The placeholder is shown only when the filtered list for this grid has no entries.
			if (armyUnitList.Count > 0)
				noArmyUnitsTxtObj.SetActive (false);
			else
				noArmyUnitsTxtObj.SetActive (true);

			List<UnitInfo> navyUnitList = m_opponentProfile.UnitMgrObj.UnitList.FindAll (
				delegate(UnitInfo x) {
					return x.UnitCommandType == eUnitCommandType.Navy && x.OwnedQty > 0;
				});
			foreach (UnitInfo data in navyUnitList) {
				Transform unitThumbnailObj = Instantiate (unitThumbnailPrefab);
				unitThumbnailObj.name = data.ID;

				Texture2D unitImg = Resources.Load ("images/units/listing/" + data.ImageName) as Texture2D;
				if (unitImg != null)
					unitThumbnailObj.Find ("unit_img").GetComponent<Image> ().sprite = Sprite.Create (unitImg, new Rect (0, 0, unitImg.width, unitImg.height), new Vector2 (0.5f, 0.5f));
				unitThumbnailObj.Find ("unit_level").GetComponent<Text> ().text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_level_number"), data.CurrentLevel);
				unitThumbnailObj.Find ("owned_count").GetComponent<Text> ().text = string.Format ("~X {0}", Mathf.RoundToInt (data.OwnedQty*m_estimatedMultiplier));

				//Add to parent
				unitThumbnailObj.SetParent (navyUnitsGrid, false);

				//Add to list
				m_unitsList.Add (unitThumbnailObj);				
			}
			if (navyUnitList.Count > 0)
				noNavyUnitsTxtObj.SetActive (false);
			else
				noNavyUnitsTxtObj.SetActive (true);

			List<UnitInfo> airforceUnitList = m_opponentProfile.UnitMgrObj.UnitList.FindAll (
				delegate(UnitInfo x) {
					return x.UnitCommandType == eUnitCommandType.Airforce && x.OwnedQty > 0;
				});
			foreach (UnitInfo data in airforceUnitList) {
				Transform unitThumbnailObj = Instantiate (unitThumbnailPrefab);
				unitThumbnailObj.name = data.ID;

				Texture2D unitImg = Resources.Load ("images/units/listing/" + data.ImageName) as Texture2D;
				if (unitImg != null)
					unitThumbnailObj.Find ("unit_img").GetComponent<Image> ().sprite = Sprite.Create (unitImg, new Rect (0, 0, unitImg.width, unitImg.height), new Vector2 (0.5f, 0.5f));
				unitThumbnailObj.Find ("unit_level").GetComponent<Text> ().text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_level_number"), data.CurrentLevel);
				unitThumbnailObj.Find ("owned_count").GetComponent<Text> ().text = string.Format ("~X {0}", Mathf.RoundToInt (data.OwnedQty*m_estimatedMultiplier));

				//Add to parent
				unitThumbnailObj.SetParent (airforecUnitsGrid, false);

				//Add to list
				m_unitsList.Add (unitThumbnailObj);				
			}
			if (airforceUnitList.Count > 0)
				noAirforceUnitsTxtObj.SetActive (false);
			else
				noAirforceUnitsTxtObj.SetActive (true);
		} else {
			for (int i = 0; i < unitsLockInfoTxt.Length; i++)
				unitsLockInfoTxt [i].text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_intel_level_required_txt"),(int)OpponentProfile.eIntelligenceFeatures.Units);
			// In the locked state all three empty placeholders are hidden so only the lock message
			// appears.
			noArmyUnitsTxtObj.SetActive (false);
			noNavyUnitsTxtObj.SetActive (false);
			noAirforceUnitsTxtObj.SetActive (false);
		}
    }

    /// <summary>
    /// Destroys every unit thumbnail in all three grids; defense thumbnails are not touched here.
    /// </summary>
    void RemoveUnits() {
        while (m_unitsList.Count > 0) {
            //Get First Element
            Transform thumbnail = m_unitsList[0];

            //Remove from list
            m_unitsList.RemoveAt (0);

            //Remove/destroy transform
            Destroy (thumbnail.gameObject);
        }
    }

    /// <summary>
    /// Lists only mercenaries whose IsHired is true, with an image and no level or count.
    /// </summary>
    void AddMercenaries()
    {
		if ((int)MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures >= (int)OpponentProfile.eIntelligenceFeatures.Mercenaries) {
			mercLockInfoTxt.gameObject.SetActive (false);
			List<MercenaryInfo> hiredMercList = m_opponentProfile.MercenariesMgrObj.MercenariesList.FindAll (
				delegate(MercenaryInfo x) {
					return x.IsHired;
				});
			foreach (MercenaryInfo data in hiredMercList) {
				Transform mercenaryThumbnailObj = Instantiate (mercenaryThumbnailPrefab);
				mercenaryThumbnailObj.name = data.MercenaryID;

				// Mercenary images come from a folder with no listing subfolder, unlike captains
				// and units.
				Texture2D mercImg = Resources.Load ("images/mercenaries/" + data.ImageName) as Texture2D;
				if (mercImg != null)
					mercenaryThumbnailObj.Find ("merc_img").GetComponent<Image> ().sprite = Sprite.Create (mercImg, new Rect (0, 0, mercImg.width, mercImg.height), new Vector2 (0.5f, 0.5f));

				//Add to parent
				mercenaryThumbnailObj.SetParent (mercenariesGrid, false);

				//Add to list
				m_mercList.Add (mercenaryThumbnailObj);
			}
			if (hiredMercList.Count > 0)
				noMercTxtObj.SetActive (false);
			else
				noMercTxtObj.SetActive (true);
		} else {
			mercLockInfoTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_intel_level_required_txt"),(int)OpponentProfile.eIntelligenceFeatures.Mercenaries);
			// Hides the empty placeholder in the locked state so it is not shown beside the lock
			// text.
			noMercTxtObj.SetActive (false);
		}
    }

    void RemoveMercenaries() {
        while (m_mercList.Count > 0) {
            //Get First Element
            Transform thumbnail = m_mercList[0];

            //Remove from list
            m_mercList.RemoveAt (0);

            //Remove/destroy transform
            Destroy (thumbnail.gameObject);
        }
    }

	/// <summary>
	/// Reuses the unit thumbnail prefab and the unit list, filtered to the Defense command type
	/// with at least one owned.
	/// </summary>
	void AddDefenseBuildings()
	{
		if ((int)MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures >= (int)OpponentProfile.eIntelligenceFeatures.Defence) {
			defenseLockInfoTxt.gameObject.SetActive (false);
			List<UnitInfo> defenseList = m_opponentProfile.UnitMgrObj.UnitList.FindAll (
				delegate(UnitInfo x) {
					return x.UnitCommandType == eUnitCommandType.Defense && x.OwnedQty > 0;
				});
			foreach (UnitInfo data in defenseList) {
				Transform defenseThumbnailObj = Instantiate (unitThumbnailPrefab);
				defenseThumbnailObj.name = data.ID;

				// Defense images are loaded from the property folder, not the units folder.
				Texture2D defenseImg = Resources.Load ("images/properties/defense/listing/" + data.ImageName) as Texture2D;
				if (defenseImg != null)
					defenseThumbnailObj.Find ("unit_img").GetComponent<Image> ().sprite = Sprite.Create (defenseImg, new Rect (0, 0, defenseImg.width, defenseImg.height), new Vector2 (0.5f, 0.5f));
				defenseThumbnailObj.Find ("unit_level").GetComponent<Text> ().text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_level_number"), data.CurrentLevel);
				// Defense counts are shown exactly as "X n", with no tilde and no estimation
				// multiplier.
				defenseThumbnailObj.Find ("owned_count").GetComponent<Text> ().text = string.Format ("X {0}", data.OwnedQty);

				//Add to parent
				defenseThumbnailObj.SetParent (defenseGrid, false);

				//Add to list
				m_defenseList.Add (defenseThumbnailObj);				
			}
			if (defenseList.Count > 0)
				noDefenseTxtObj.SetActive (false);
			else
				noDefenseTxtObj.SetActive (true);
		} else {
			defenseLockInfoTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_intel_level_required_txt"),(int)OpponentProfile.eIntelligenceFeatures.Defence);
			noDefenseTxtObj.SetActive (false);
		}
	}

	void RemoveDefenseBuildings() {
		while (m_defenseList.Count > 0) {
			//Get First Element
			Transform thumbnail = m_defenseList[0];

			//Remove from list
			m_defenseList.RemoveAt (0);

			//Remove/destroy transform
			Destroy (thumbnail.gameObject);
		}
	}

	/// <summary>
	/// Must be set before the GameObject is enabled, since OnEnable reads it immediately.
	/// </summary>
	public OpponentProfile OpponentProfile{
		get{ return m_opponentProfile; } 
		set{ m_opponentProfile = value; }
	}

	/// <summary>
	/// Reached either directly from AttackDelegate or as the listener passed to the shield
	/// deactivation popup.
	/// </summary>
	void AttackOpponent()
	{
		// An opponent under a shield cannot be attacked; the info popup is queued with the
		// opponent's ID and name and no battle setup happens.
		if (m_opponentProfile.IsShieldActive) {
			opponentShieldActiveInfoPopup.OpponentId = m_opponentProfile.PlayerId;
			opponentShieldActiveInfoPopup.OpponentName = m_opponentProfile.PlayerName;
			// Show alert to player that shield is ON
			BaseUI.m_menuManager.ShowPopupInQueue(opponentShieldActiveInfoPopup);
		} else {
			//Do not check for timeRemainingToAttack since it was already checked whether available for attack or not
			battleScrMgr.OpponentProfile = m_opponentProfile;
			BaseUI.m_menuManager.ShowScreen(unitSelectionScrMgr);

			// During the first-time flow, the tooltip shown from OnEnable is hidden and the
			// tutorial moves to its next step.
			if (!FTUEConfigManager.Instance.IsFTUECompleted) {
				TopTipsManager.Hide ();
				BaseUI.m_menuManager.ftueMgr.NextFTUEStep ();
			}
		}
	}

	/// <summary>
	/// Button handler: plays the click sound, then asks for confirmation before attacking a non-bot
	/// while the ShieldManager shield is active.
	/// </summary>
	public void AttackDelegate()
	{
		SoundController.Instance.PlayClip (eSoundType.Click);

		if (!m_opponentProfile.IsBot && ShieldManager.Instance.IsShieldActive) {
			// AttackOpponent is handed to the popup, so the attack runs only if the popup invokes
			// it; bots skip this confirmation.
			shieldDeactivateConfirmPopup.AddListner(AttackOpponent);
			BaseUI.m_menuManager.ShowPopupInQueue(shieldDeactivateConfirmPopup);
		}
		else {
			AttackOpponent();
		}
	}

	/// <summary>
	/// Button handler that plays the click sound and queues the popup describing intelligence
	/// unlocks.
	/// </summary>
	public void InfoBtnDelegate()
	{
		SoundController.Instance.PlayClip (eSoundType.Click);
		BaseUI.m_menuManager.ShowPopupInQueue(intelligenceUnlockDetailPopup);
	}
}
