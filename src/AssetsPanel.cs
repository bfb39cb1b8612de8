/*
 * Shows a read-only summary of what the player's Profile holds: seven count labels plus thumbnail
 * grids for army, navy, airforce and missile units, defense units, built facilities, owned income
 * properties, owned captains and hired mercenaries. Nothing is drawn until ProfileObj is set. Each
 * time the panel is enabled, UpdateUI runs once: it rewrites the counts, destroys every thumbnail
 * recorded in the four tracking lists, then rebuilds them from the profile's managers. Each
 * thumbnail is a prefab copy named after its item's ID, given a Resources sprite when one exists,
 * and parented to its grid. Within this class UpdateUI starts only from OnEnable, so profile
 * changes appear after the panel is disabled and enabled again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AssetsPanel : BaseUI 
{
	//---------------------------------------------------------------------
	// Properties
	//---------------------------------------------------------------------

	[SerializeField] 	private Text totalUnitsValTxt;	
	/// <summary>
	/// Count labels filled by UpdateUI; totalUnitsValTxt, declared above, gets the unfiltered unit
	/// total, each of the others one command type, and the properties label gets PropertiesMgrObj's
	/// total.
	/// </summary>
	[SerializeField] 	private Text totalMissilesValTxt;	
	[SerializeField] 	private Text totalArmyUnitsValTxt;	
	[SerializeField] 	private Text totaldefensesValTxt;		
	[SerializeField] 	private Text totalNavyUnitsValTxt;	
	[SerializeField] 	private Text totalPropetiesValTxt;	
	[SerializeField] 	private Text totalAirforceUnitsValTxt;		

	/// <summary>
	/// Prefabs copied once per thumbnail; unitThumbnailPrefab serves the four unit grids and
	/// defenseGrid, so it must contain children named unit_img, unit_level and owned_count.
	/// </summary>
	public Transform unitThumbnailPrefab; 
	/// <summary>
	/// Child names looked up on the remaining prefabs: facility_img and level_val, property_img and
	/// owned_qty_val, captain_rank and captain_icon, and merc_img.
	/// </summary>
	public Transform facilityThumbnailPrefab; 
	public Transform propertyThumbnailPrefab; 
	public Transform captainThumbnailPrefab; 
	public Transform mercenaryThumbnailPrefab; 

	/// <summary>
	/// Parents for the thumbnails; SetParent is called with false, so each copy keeps its prefab's
	/// local layout instead of its world position.
	/// </summary>
	public Transform armyUnitsGrid; 
	public Transform navyUnitsGrid; 
	public Transform airforecUnitsGrid; 
	public Transform missilesGrid; 
	public Transform facilitiesGrid; 
	public Transform propertiesGrid; 
	public Transform defenseGrid; 
	public Transform captainsGrid; 
	public Transform mercenariesGrid; 

	/// <summary>
	/// Assigned through ProfileObj; while it is null UpdateUI returns at once and labels and grids
	/// keep whatever they showed before.
	/// </summary>
	private Profile  m_profile;

	/// <summary>
	/// Hold every thumbnail this panel creates so the next refresh destroys exactly those and no
	/// other grid children; m_unitsList covers the four unit grids, m_baseList the facility,
	/// property and defense grids.
	/// </summary>
	List<Transform> m_unitsList		= new List<Transform>();
	List<Transform> m_baseList		= new List<Transform>();
	List<Transform> m_captainsList	= new List<Transform>();
	List<Transform> m_mercList		= new List<Transform>();	

	//---------------------------------------------------------------------
	// Functions
	//---------------------------------------------------------------------
	void Awake()
	{
		// Unity calls this class's own Awake, Start and Update, so each forwards to BaseUI
		// explicitly.
		base.Awake ();
		
	}

	void Start ()
	{
		base.Start ();
	}
	
	void Update ()
	{
		base.Update ();
	}
		

	void OnEnable()
	{
		// Deferred through Invoke instead of a direct call, so a caller that enables the panel and
		// then assigns ProfileObj in the same step still gets a filled panel.
		Invoke("UpdateUI", 0f);
	}

	private void UpdateUI()
	{
		if( m_profile == null)
			return;		

		totalUnitsValTxt.text = Utility.FormatNumber(m_profile.UnitMgrObj.GetTotalUnits(),2);
		totalMissilesValTxt.text = Utility.FormatNumber( m_profile.UnitMgrObj.GetTotalUnits(eUnitCommandType.Missiles),2);
		totalArmyUnitsValTxt.text = Utility.FormatNumber( m_profile.UnitMgrObj.GetTotalUnits(eUnitCommandType.Army),2);
		totaldefensesValTxt.text = Utility.FormatNumber( m_profile.UnitMgrObj.GetTotalUnits(eUnitCommandType.Defense),2);
		totalNavyUnitsValTxt.text = Utility.FormatNumber( m_profile.UnitMgrObj.GetTotalUnits(eUnitCommandType.Navy),2);
		totalPropetiesValTxt.text = Utility.FormatNumber( m_profile.PropertiesMgrObj.GetTotalProperties(),2);
		totalAirforceUnitsValTxt.text = Utility.FormatNumber( m_profile.UnitMgrObj.GetTotalUnits(eUnitCommandType.Airforce),2);

		// Clearing comes before adding; without it each re-enable would stack another copy of
		// every thumbnail.
		RemoveUnits();
		RemoveBase();
		RemoveCaptains();
		RemoveMercenaries();

		AddUnits();
		AddBase();
		AddCaptains();
		AddMercenaries();
	}
	
	void AddUnits()
	{
		// Only Army units with OwnedQty above zero get a thumbnail; one owning 3 shows "X 3", one
		// owning 0 is skipped. The Navy, Airforce and Missiles blocks below repeat this, differing
		// only in filter and target grid, and all add to m_unitsList.
		List<UnitInfo> ownedUnitList = m_profile.UnitMgrObj.UnitList.FindAll(x=> x.UnitCommandType == eUnitCommandType.Army && x.OwnedQty > 0);
		foreach (UnitInfo unitInfo in ownedUnitList)
		{
			// thumbnail.Find returns null if the prefab lacks a child with this exact name, and the
			// GetComponent call then throws.
			Transform thumbnail = Instantiate(unitThumbnailPrefab);
			// The copy's object name carries the item's ID, so a thumbnail in the hierarchy can be
			// matched to its entry.
			thumbnail.name = unitInfo.ID;
		
			// A missing asset, or one that is not a Texture2D, yields null and the thumbnail keeps
			// the prefab's image; otherwise the sprite covers the whole texture with a centred
			// pivot.
			var thumbnailTexture = Resources.Load( "images/units/listing/"+unitInfo.ImageName ) as Texture2D;
			if (thumbnailTexture != null)
		    	thumbnail.Find("unit_img").GetComponent<Image>().sprite = Sprite.Create(thumbnailTexture, new Rect(0, 0, thumbnailTexture.width, thumbnailTexture.height), new Vector2(.5f, .5f));
		    
		    // The localized format string's {0} placeholder receives CurrentLevel, so a level 4
		    // unit fills it with 4.
		    thumbnail.Find("unit_level").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), unitInfo.CurrentLevel);
			thumbnail.Find("owned_count").GetComponent<Text>().text = string.Format("X {0}", unitInfo.OwnedQty);

			thumbnail.SetParent(armyUnitsGrid, false);
			m_unitsList.Add(thumbnail);
		}

		// Navy pass, identical apart from filter and grid.
		ownedUnitList = m_profile.UnitMgrObj.UnitList.FindAll(x=> x.UnitCommandType == eUnitCommandType.Navy && x.OwnedQty > 0);
		foreach (UnitInfo unitInfo in ownedUnitList)
		{
			Transform thumbnail = Instantiate(unitThumbnailPrefab);
			thumbnail.name = unitInfo.ID;
		
			var thumbnailTexture = Resources.Load( "images/units/listing/"+unitInfo.ImageName ) as Texture2D;
			if (thumbnailTexture != null)
		    	thumbnail.Find("unit_img").GetComponent<Image>().sprite = Sprite.Create(thumbnailTexture, new Rect(0, 0, thumbnailTexture.width, thumbnailTexture.height), new Vector2(.5f, .5f));
		    
		    thumbnail.Find("unit_level").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), unitInfo.CurrentLevel);
			thumbnail.Find("owned_count").GetComponent<Text>().text = string.Format("X {0}", unitInfo.OwnedQty);

			thumbnail.SetParent(navyUnitsGrid, false);
			m_unitsList.Add(thumbnail);
		}

		// Airforce pass; its thumbnails go to airforecUnitsGrid.
		ownedUnitList = m_profile.UnitMgrObj.UnitList.FindAll(x=> x.UnitCommandType == eUnitCommandType.Airforce && x.OwnedQty > 0);
		foreach (UnitInfo unitInfo in ownedUnitList)
		{
			Transform thumbnail = Instantiate(unitThumbnailPrefab);
			thumbnail.name = unitInfo.ID;
		
			var thumbnailTexture = Resources.Load( "images/units/listing/"+unitInfo.ImageName ) as Texture2D;
			if (thumbnailTexture != null)
		    	thumbnail.Find("unit_img").GetComponent<Image>().sprite = Sprite.Create(thumbnailTexture, new Rect(0, 0, thumbnailTexture.width, thumbnailTexture.height), new Vector2(.5f, .5f));
		    
		    thumbnail.Find("unit_level").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), unitInfo.CurrentLevel);
			thumbnail.Find("owned_count").GetComponent<Text>().text = string.Format("X {0}", unitInfo.OwnedQty);

			thumbnail.SetParent(airforecUnitsGrid, false);
			m_unitsList.Add(thumbnail);
		}

		// Missiles pass, the last group added to m_unitsList.
		ownedUnitList = m_profile.UnitMgrObj.UnitList.FindAll(x=> x.UnitCommandType == eUnitCommandType.Missiles && x.OwnedQty > 0);
		foreach (UnitInfo unitInfo in ownedUnitList)
		{
			Transform thumbnail = Instantiate(unitThumbnailPrefab);
			thumbnail.name = unitInfo.ID;

			var thumbnailTexture = Resources.Load( "images/units/listing/"+unitInfo.ImageName ) as Texture2D;
			if (thumbnailTexture != null)
		    	thumbnail.Find("unit_img").GetComponent<Image>().sprite = Sprite.Create(thumbnailTexture, new Rect(0, 0, thumbnailTexture.width, thumbnailTexture.height), new Vector2(.5f, .5f));
		    
		    thumbnail.Find("unit_level").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), unitInfo.CurrentLevel);
			thumbnail.Find("owned_count").GetComponent<Text>().text = string.Format("X {0}", unitInfo.OwnedQty);
			
			thumbnail.SetParent(missilesGrid, false);
			m_unitsList.Add(thumbnail);
		}
	}

	void RemoveUnits()
	{
		// Takes entries from the front until the list is empty; Destroy acts at the end of the
		// frame, so old and new thumbnails share the grid until then.
		while (m_unitsList.Count > 0) {
			Transform unitToRemove = m_unitsList[0];
			m_unitsList.RemoveAt(0);
			Destroy(unitToRemove.gameObject);
		}
	}

	void AddBase()
	{
		// Facilities count as built once CurrentLevel is above 0 and display their level, not a
		// quantity.
		List<FacilityPropertyInfo> builtFacilityList	= m_profile.PropertiesMgrObj.FacilityPropertyInfoList.FindAll(x=> x.CurrentLevel > 0);
		foreach (FacilityPropertyInfo prop in builtFacilityList)
		{
			Transform thumbnail = Instantiate(facilityThumbnailPrefab);
			thumbnail.name = prop.PropertyID;

			var thumbnailTexture = Resources.Load( "images/properties/facility/listing/"+prop.PropertyImage ) as Texture2D;
			if (thumbnailTexture != null)
				thumbnail.Find("facility_img").GetComponent<Image>().sprite = Sprite.Create(thumbnailTexture, new Rect(0, 0, thumbnailTexture.width, thumbnailTexture.height), new Vector2(.5f, .5f));

			thumbnail.Find("level_val").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), prop.CurrentLevel);
			thumbnail.SetParent(facilitiesGrid, false);
			m_baseList.Add(thumbnail);
		}
		
		// Income properties show the bare quantity, so OwnedQty 2 reads "2" with no "X" prefix.
		List<IncomePropertyInfo> ownedPropertyList = m_profile.PropertiesMgrObj.IncomePropertyInfoList.FindAll(x=> x.OwnedQty > 0);
		foreach (IncomePropertyInfo prop in ownedPropertyList)
		{
			Transform thumbnail = Instantiate(propertyThumbnailPrefab);
			thumbnail.name = prop.PropertyID;

			var thumbnailTexture = Resources.Load( "images/properties/income/listing/"+prop.PropertyImage ) as Texture2D;
			if (thumbnailTexture != null)
				thumbnail.Find("property_img").GetComponent<Image>().sprite = Sprite.Create(thumbnailTexture, new Rect(0, 0, thumbnailTexture.width, thumbnailTexture.height), new Vector2(.5f, .5f));
			
			thumbnail.Find("owned_qty_val").GetComponent<Text>().text = string.Format("{0}", prop.OwnedQty);
			thumbnail.SetParent(propertiesGrid, false);
			m_baseList.Add(thumbnail);
		}

		// Defense entries come from the unit list and use the unit prefab, but their images load
		// from the properties/defense path and their thumbnails go to defenseGrid and m_baseList.
		List<UnitInfo> ownedDefenseList	= m_profile.UnitMgrObj.UnitList.FindAll(x=> x.UnitCommandType == eUnitCommandType.Defense && x.OwnedQty > 0);
		foreach (UnitInfo unitInfo in ownedDefenseList)
		{
			Transform thumbnail = Instantiate(unitThumbnailPrefab);
			thumbnail.name = unitInfo.ID;
		
			var thumbnailTexture = Resources.Load( "images/properties/defense/listing/"+unitInfo.ImageName ) as Texture2D;
			if (thumbnailTexture != null)
		    	thumbnail.Find("unit_img").GetComponent<Image>().sprite = Sprite.Create(thumbnailTexture, new Rect(0, 0, thumbnailTexture.width, thumbnailTexture.height), new Vector2(.5f, .5f));
		    
		    thumbnail.Find("unit_level").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), unitInfo.CurrentLevel);
			thumbnail.Find("owned_count").GetComponent<Text>().text = string.Format("X {0}", unitInfo.OwnedQty);

			thumbnail.SetParent(defenseGrid, false);
			m_baseList.Add(thumbnail);
		}
	}

	void RemoveBase()
	{
		// Same drain as RemoveUnits, covering all three base grids at once.
		while (m_baseList.Count > 0) {
			Transform toRemove = m_baseList[0];
			m_baseList.RemoveAt(0);
			Destroy(toRemove.gameObject);
		}
	}

	void AddCaptains()
	{
		//---------------------------------------------------------------------
		// Captains
		//---------------------------------------------------------------------	
		List<CaptainInfo> ownCaptainList = m_profile.CaptainsMgrObj.CaptainsList.FindAll(x=> x.IsOwn == true);
		// Only captains whose IsOwn is true; the rank label is filled before the image.
		foreach (CaptainInfo captain in ownCaptainList)
		{
			Transform thumbnail = Instantiate(captainThumbnailPrefab);
			thumbnail.name = captain.CaptainID;
			
			// The custom_rank_txt format string receives CurrentRank in its {0} placeholder.
			thumbnail.Find("captain_rank").GetComponent<Text>().text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), captain.CurrentRank);
			
			var thumbnailTexture = Resources.Load( "images/captains/listing/"+captain.CaptainImageName ) as Texture2D;
			if (thumbnailTexture != null)
				thumbnail.Find("captain_icon").GetComponent<Image>().sprite = Sprite.Create(thumbnailTexture, new Rect(0, 0, thumbnailTexture.width, thumbnailTexture.height), new Vector2(.5f, .5f));
			thumbnail.SetParent(captainsGrid, false);
			m_captainsList.Add(thumbnail);
		}
	}

	void RemoveCaptains()
	{
		// Empties m_captainsList the same way, destroying each thumbnail.
		while (m_captainsList.Count > 0) {
			Transform toRemove = m_captainsList[0];
			m_captainsList.RemoveAt(0);
			Destroy(toRemove.gameObject);
		}
	}

	void AddMercenaries()
	{
		//---------------------------------------------------------------------
		// Mercenaries
		//---------------------------------------------------------------------	
		List<MercenaryInfo> hiredMercList = m_profile.MercenariesMgrObj.MercenariesList.FindAll(x=> x.IsHired == true);
		// Only hired mercenaries appear, and their thumbnails get an image but no text.
		foreach (MercenaryInfo merc in hiredMercList)
		{
			Transform thumbnail = Instantiate(mercenaryThumbnailPrefab);
			thumbnail.name = merc.MercenaryID;
			
			var thumbnailTexture = Resources.Load( "images/mercenaries/listing/"+merc.ImageName ) as Texture2D;
			if (thumbnailTexture != null)
				thumbnail.Find("merc_img").GetComponent<Image>().sprite = Sprite.Create(thumbnailTexture, new Rect(0, 0, thumbnailTexture.width, thumbnailTexture.height), new Vector2(.5f, .5f));
			thumbnail.SetParent(mercenariesGrid, false);
			m_mercList.Add(thumbnail);
		}
	}	

	void RemoveMercenaries()
	{
		// Empties m_mercList the same way, destroying each thumbnail.
		while (m_mercList.Count > 0) {
			Transform toRemove = m_mercList[0];
			m_mercList.RemoveAt(0);
			Destroy(toRemove.gameObject);
		}
	}
	
	
	//---------------------------------------------------------------------
	// Get/Set
	//---------------------------------------------------------------------
	
	public Profile ProfileObj
	{
		// Setting the profile does not redraw; the value is read at the next UpdateUI, including
		// one already pending from OnEnable.
		get{return m_profile;}
		set{ m_profile = value;}
	}
}
