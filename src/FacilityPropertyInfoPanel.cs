/*
 * Shows one facility property as a list card in one of three states: an upgrade in progress with a
 * timer and bar, a build or upgrade offer, or a locked offer. FillDetails must run first, because
 * it stores the property, the properties screen manager and the info popup that every later
 * refresh and button uses. ShowActivatePanel picks the state from the remaining upgrade time and
 * the next level's unlock rules. It runs again on enable, on UpdatePanel and when the timer ends.
 * When the build timer fires, TimeUpCallBack refreshes this card and then the screen manager's
 * info and listing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Firebase.Analytics;

public class FacilityPropertyInfoPanel : BasePanel {

	#region PUBLIC_VARS

	public Image panelImg;
	public Image headerImg;
	public Image skyImg;
	public Image propertyImg;

	public GameObject detailPanel;
	public GameObject lockPanel;
	public GameObject progressPanel;

	public Text nameTxt;
	public Text propertyLevelTxt;
	public Text propertyDescTxt;

	public Text costTxt;
	public Text timeTxt;
	public GameObject buildBtn;
	public GameObject upgradeLockBtn;
	public GameObject upgradeBtn;
    public Text unlockTxt;

	public CountDownTimer buildTimer;
	public Slider buildBar;

	#endregion
	#region PRIVATE_VARS

	private FacilityPropertyInfo m_propertyInfo;
	private PropertiesScreenManager m_propertiesScrMgr;
	private FacilityPropertyInfoPopup m_infoPopup;

	#endregion

	#region UNITY_CALLBACKS

	private void Awake () {
		base.Awake ();
	}

	private void Start () {
		base.Start ();
	}

	private void Update () {

		base.Update ();
	}

    /// <summary>
    /// On resume only, the running timer is set again from the stored remaining time. If the
    /// upgrade finished while paused, the timer is stopped and TimeUpCallBack runs 0.1 seconds
    /// later to move the card out of the progress state.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
		if (!pause) {
			if(buildTimer.IsActive){
				long timeRemaining = m_propertyInfo.TimeRemainingToCompleteUpgrade;
				if(timeRemaining > 0){
					buildTimer.SetTime(timeRemaining);
				}else{
					buildTimer.IsActive = false;
					Invoke("TimeUpCallBack", 0.1f);
				}
			}
		}
    }

	void OnEnable()
	{
		// Skips the refresh until FillDetails has stored a property, because ShowActivatePanel
		// reads it directly.
		if (m_propertyInfo != null) {
			ShowActivatePanel ();
		}
	}

	#endregion

	#region PUBLIC_METHODS

	public override void UpdatePanel ()
	{
		base.UpdatePanel ();

		ShowActivatePanel ();
	}

	public void FillDetails(FacilityPropertyInfo propertyInfo, PropertiesScreenManager scrMgr, FacilityPropertyInfoPopup infoPopup){

		m_propertyInfo = propertyInfo;
		m_propertiesScrMgr = scrMgr;
		m_infoPopup = infoPopup;
		
		nameTxt.text = m_propertyInfo.PropertyName;
        
		// The image name is appended to a fixed Resources path; when no texture loads, the sprite
		// already on propertyImg stays.
		Texture2D texture = Resources.Load("images/properties/facility/listing/" + m_propertyInfo.PropertyImage) as Texture2D;
		if (texture != null) {
			propertyImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f,0.5f));
		}
        
        // The description text id is built from the property id, so property "7" reads
        // "property_short_desc_7".
        propertyDescTxt.text = LangaugesTextManager.Instance.GetTextById(
            string.Format("property_short_desc_{0}", m_propertyInfo.PropertyID));

		ShowActivatePanel ();
	}

	void ShowActivatePanel ()
	{
		// A positive remaining time means an upgrade is running, and the progress state is chosen
		// before any unlock check.
		long timeRemaining = m_propertyInfo.TimeRemainingToCompleteUpgrade;
		propertyLevelTxt.text = string.Format(
			LangaugesTextManager.Instance.GetTextById("custom_level_number"), m_propertyInfo.CurrentLevel);

		if(timeRemaining > 0){
			//check to build or update
			progressPanel.SetActive(true);
			detailPanel.SetActive(false);
			lockPanel.SetActive(false);
			// Clears any material set on the four images.
			panelImg.material = null;
            headerImg.material = null;
			skyImg.material = null;
			propertyImg.material = null;

			buildTimer.AddListner(TimeUpCallBack);
			// The bar measures elapsed time: with a next-level time of 600 and 150 remaining, the
			// max is 600 and the value 450.
			buildBar.maxValue = m_propertyInfo.NextLevelInfo.Time;
			buildBar.value = m_propertyInfo.NextLevelInfo.Time - timeRemaining;
			
			// Unity cannot start a coroutine on an inactive object, so the countdown and bar loop
			// start only when the card is active; OnEnable reruns this method to start them later.
			if(gameObject.activeInHierarchy){
				buildTimer.SetTime(timeRemaining);
				StartCoroutine(UpdateBuildBar());
			}

		}else{

			bool isEligible = false;
			bool isUnlock = false;
			string lockString = string.Empty;

			// Two separate conditions must both hold: the player's level reaches the next level's
			// required level, and, if a required property id is set, that property has reached its
			// required level.
			if(PlayerLevelManager.Instance.CurrentPlayerLevel >= m_propertyInfo.NextLevelInfo.UnlockPlayerLevel){
				isEligible = true;
			}

			if(!string.IsNullOrEmpty(m_propertyInfo.NextLevelInfo.UnlockLevelOfPropertyID)){
				
				FacilityPropertyInfo facilityReqInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => 
					x.PropertyID == m_propertyInfo.NextLevelInfo.UnlockLevelOfPropertyID);
				// A required id that matches no property in the profile list only logs, leaving
				// isUnlock false and lockString empty, so the card shows as locked.
				if(facilityReqInfo == null){
					Debug.Log ("Unlock ID " + m_propertyInfo.NextLevelInfo.UnlockLevelOfPropertyID + " of " + 
						m_propertyInfo.PropertyName + " is not correct");
				}
				else if(facilityReqInfo.CurrentLevel >= m_propertyInfo.NextLevelInfo.UnlockPropertyLevel){
					isUnlock = true;
				}else{
					// For example, if the next level needs property X at level 3 and X is at level
					// 2, the message names X and level 3.
					lockString = string.Format(LangaugesTextManager.Instance.GetTextById("cust_property_construct_requirement_txt"), 
						facilityReqInfo.PropertyName, m_propertyInfo.NextLevelInfo.UnlockPropertyLevel);
				}
			}else{
				isUnlock = true;			
			}

			if(isEligible && isUnlock){
				//show Build and Upgrade panel
				ShowBuildAndUpdatePanel();

			}else{
				//show unlock panel
				ShowLockPanel(lockString);			
			}
		}

	}

	/// <summary>
	/// An unbuilt property (level 0) shows only the lock panel with the requirement text, which is
	/// empty unless a required property is below its level. A built one keeps its detail view with
	/// the next level's cost and time, but shows the locked upgrade button in place of build and
	/// upgrade.
	/// </summary>
	void ShowLockPanel(string lockString){

        if (m_propertyInfo.CurrentLevel == 0) {
            lockPanel.SetActive(true);
            detailPanel.SetActive(false);
            progressPanel.SetActive(false);
            this.unlockTxt.text = lockString;
        }
        else {
            detailPanel.SetActive(true);
            lockPanel.SetActive(false);
            progressPanel.SetActive(false);
            panelImg.material = null;
            headerImg.material = null;
            skyImg.material = null;
            propertyImg.material = null;
            //get cost and time of next level
            if (m_propertyInfo.NextLevelInfo.Cost > 0) {
                costTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(m_propertyInfo.NextLevelInfo.Cost));
            }
            else {
                costTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("free_txt"));
            }

            timeTxt.text = string.Format("{0}", Utility.FormatTime(m_propertyInfo.NextLevelInfo.Time));

            buildBtn.SetActive(false);
            upgradeBtn.SetActive(false);
            upgradeLockBtn.SetActive(true);
        }
	}

	/// <summary>
	/// Used when both unlock conditions hold; both action buttons are hidden first so that one or
	/// neither is shown afterwards.
	/// </summary>
	void ShowBuildAndUpdatePanel ()
	{
		detailPanel.SetActive(true);
		lockPanel.SetActive(false);
        upgradeLockBtn.SetActive(false);
		progressPanel.SetActive(false);

        panelImg.material = null;
        headerImg.material = null;
        skyImg.material = null;
        propertyImg.material = null;

        //get cost and time of next level
		if(m_propertyInfo.NextLevelInfo.Cost > 0){
            costTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(m_propertyInfo.NextLevelInfo.Cost));
		}else{
			costTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("free_txt"));
		}

		timeTxt.text = string.Format("{0}", Utility.FormatTime(m_propertyInfo.NextLevelInfo.Time));
		
		buildBtn.SetActive(false);
		upgradeBtn.SetActive(false);
		
		// Level 0 offers Build; a built property offers Upgrade only below MaxLevel, so at
		// MaxLevel neither button shows.
		if(m_propertyInfo.CurrentLevel == 0){
			buildBtn.SetActive(true);
		}else{
			upgradeBtn.SetActive(m_propertyInfo.CurrentLevel < m_propertyInfo.MaxLevel);
		}
	}

	/// <summary>
	/// Build and Upgrade both open the property's info popup rather than acting here, and advance
	/// the FTUE step while FTUE is not completed.
	/// </summary>
	public void BuildBtnDelegate(){

		SoundController.Instance.PlayClip(eSoundType.Click);
		
		InfoBtnDelegate();

        if(!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
        }
	}

	public void UpgradeBtnDelegate(){

		SoundController.Instance.PlayClip(eSoundType.Click);

		InfoBtnDelegate();

        if (!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
        }
	}

	/// <summary>
	/// With no required property the button opens the mission screen, set to return to this
	/// properties screen; otherwise it opens the shared info popup for the required property.
	/// </summary>
	public void GotoBtnDelegate(){
		
		SoundController.Instance.PlayClip(eSoundType.Click);

		if (string.IsNullOrEmpty(m_propertyInfo.NextLevelInfo.UnlockLevelOfPropertyID)){
			
			BaseUI.m_menuManager.missionScr.backScreenObj = m_propertiesScrMgr;
			BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.missionScr);
		
		}else{
			FacilityPropertyInfo facilityReqInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => 
				x.PropertyID == m_propertyInfo.NextLevelInfo.UnlockLevelOfPropertyID);

			if(facilityReqInfo != null){
				m_propertiesScrMgr.facilityPropertyInfoPopup.FacilityPropertyInfoObj = facilityReqInfo;
				m_propertiesScrMgr.facilityPropertyInfoPopup.PropertiesScrMgr = m_propertiesScrMgr;
				BaseUI.m_menuManager.ShowPopupInQueue(m_propertiesScrMgr.facilityPropertyInfoPopup);

				if(!FTUEConfigManager.Instance.IsFTUECompleted)
				{
					BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
				}
			}else{
				Debug.Log ("Unlock ID " + m_propertyInfo.NextLevelInfo.UnlockLevelOfPropertyID + " of " + 
					m_propertyInfo.PropertyName + " is not correct");
			}
		}
	}

	/// <summary>
	/// The popup gets this card's property and screen manager before it is queued, so it shows this
	/// property.
	/// </summary>
	public void InfoBtnDelegate(){
		
		SoundController.Instance.PlayClip(eSoundType.Click);
		
		m_infoPopup.FacilityPropertyInfoObj = m_propertyInfo;
		m_infoPopup.PropertiesScrMgr = m_propertiesScrMgr;
		BaseUI.m_menuManager.ShowPopupInQueue(m_infoPopup);
	}

	public void InstantBtnDelegate(){
		
		SoundController.Instance.PlayClip(eSoundType.Click);
		
		InfoBtnDelegate();
	}

	/// <summary>
	/// The card refreshes its own state first, then the screen manager updates its info and
	/// listing.
	/// </summary>
	public void TimeUpCallBack ()
	{
		UpdatePanel();
		UpdateScreenManager();
    }

    #endregion

    #region COROUTINES

    /// <summary>
    /// Rereads the remaining time on each pass, so the bar follows the stored time. It starts
    /// itself again one second later while time remains; the pass that reads zero or less is the
    /// last.
    /// </summary>
    IEnumerator UpdateBuildBar(){
		
		long timeRemaining = m_propertyInfo.TimeRemainingToCompleteUpgrade;
		buildBar.value = m_propertyInfo.NextLevelInfo.Time - timeRemaining;
		
		yield return new WaitForSeconds(1);
		
		if(timeRemaining > 0){
			StartCoroutine(UpdateBuildBar());
		}
	}

	#endregion
	#region EXTRA_METHODS
	
	public PropertiesScreenManager PropertiesScreenManagerObj{
		get{
			return m_propertiesScrMgr;
		}
	}

	/// <summary>
	/// Reached through TimeUpCallBack once an upgrade's timer completes.
	/// </summary>
	public void UpdateScreenManager ()
	{
		m_propertiesScrMgr.UpdateInfo ();
		m_propertiesScrMgr.UpdateListing ();
	}
	
	#endregion
}
