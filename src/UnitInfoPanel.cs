/*
 * Shows one unit's card on the units screen and routes its buttons to popups. FillDetails stores
 * the unit and the screen manager and sets the name, image, population and cost text. It then
 * calls UpdateInfo, which redraws level, owned count and power and picks what is visible: the lock
 * panel, the locked upgrade button, the upgrade button, the progress bar or the maxed label. While
 * an upgrade runs, the UpdateUpgradeBar coroutine moves the bar each second and asks the manager
 * to rebuild its listing once no time remains. FillDetails must run before UpdatePanel and the
 * button handlers, because they read m_unitInfo and m_unitsScrMgr.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UnitInfoPanel : BasePanel
{
	public Image panelImg;
	public Image headerImg;

	/// <summary>
	/// UpdateInfo shows exactly one of detailPanel and lockPanel, chosen by comparing the player
	/// level with the unit's unlock level.
	/// </summary>
	public GameObject detailPanel;
	public GameObject lockPanel;

	public Image unitBG;
	public Image unitImg;
	public Text nameTxt;
	public Text unitLevelTxt;
	public Text quantityTxt;
	public Text powerVal;
	public Text unitSizeVal;
	public Text costTxt;
	public Text unlockTxt;

	/// <summary>
	/// For an unlocked unit, each branch of UpdateInfo that runs to its end leaves exactly one of
	/// upgradeLockBtn, upgradeBtn, upgradingPanel and maxedTxt active.
	/// </summary>
	public GameObject upgradeLockBtn;
	public GameObject upgradeBtn;
	public GameObject maxedTxt;

	public GameObject upgradingPanel;
	public Slider upgradingBar;

	/// <summary>
	/// Null until FillDetails runs; OnEnable uses this to skip the refresh on a panel that has not
	/// been filled yet.
	/// </summary>
	private UnitInfo m_unitInfo;
	private UnitsScreenManager m_unitsScrMgr;
	private void Awake()
	{
		base.Awake();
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

	void OnEnable()
	{
		// Re-enabling a filled panel redraws it. This also restarts the progress coroutine, since
		// Unity stops a coroutine when its object is disabled.
		if(m_unitInfo != null)
		{
			UpdateInfo();
		}
	}

	/// <summary>
	/// Refreshes this card first, then the screen manager's own info.
	/// </summary>
	public override void UpdatePanel()
	{
		UpdateInfo();
		m_unitsScrMgr.UpdateInfo();
	}

	public void FillDetails(UnitInfo unitInfo, UnitsScreenManager scrMgr)
	{
		m_unitInfo = unitInfo;
		m_unitsScrMgr = scrMgr;

		nameTxt.text = m_unitInfo.Name;

		// The image is looked up by ImageName under a Resources path. If no texture is found,
		// unitImg keeps the sprite it already had; otherwise the sprite covers the whole texture
		// with a centered pivot.
		Texture2D textureObj = Resources.Load("images/units/listing/" + m_unitInfo.ImageName) as Texture2D;
		if (textureObj != null)
		{
			unitImg.sprite = Sprite.Create (textureObj, new Rect(0f, 0f, textureObj.width, textureObj.height), new Vector2 (0.5f, 0.5f));
		}

		unitSizeVal.text = string.Format("#POPULATION {0}", m_unitInfo.UnitSize);

		// Only cash and gold costs write costTxt, so any other currency type leaves the previous
		// text. Cash goes through Utility.FormatNumber, while gold prints the raw number.
		if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Cash)
		{
			costTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(m_unitInfo.CurrentLevelObj.BuyCost, 0));
		}
		if (m_unitInfo.CurrentLevelObj.CostType == eCurrencyType.Gold)
		{
			costTxt.text = string.Format("#GOLD {0}", m_unitInfo.CurrentLevelObj.BuyCost);
		}

		UpdateInfo();
	}

	private void UpdateInfo()
	{
		unitLevelTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("custom_level_number"), m_unitInfo.CurrentLevel);
		quantityTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById ("cust_unit_owned_txt"), m_unitInfo.OwnedQty);
		powerVal.text = string.Format("{0}", m_unitInfo.CurrentPower);

		// A unit unlocks once the player level reaches UnlockLevel; for example, UnlockLevel 5 is
		// open at player level 5.
		if (PlayerLevelManager.Instance.CurrentPlayerLevel >= m_unitInfo.UnlockLevel)
		{
			detailPanel.SetActive(true);
			lockPanel.SetActive(false);
			// Clearing the materials makes these images draw with the default UI material.
			panelImg.material = null;
			headerImg.material = null;
			unitBG.material = null;
			unitImg.material = null;

			maxedTxt.SetActive(false);

			if (m_unitInfo.IsMaxLevel)
			{
				upgradeLockBtn.SetActive(false);
				upgradeBtn.SetActive(false);
				upgradingPanel.SetActive(false);
				maxedTxt.SetActive(true);
			}
			else
			{
				// The next upgrade also needs a facility property, found by the ID in the current
				// level's data, to be at UnlockPropertyLevel or higher. If no property matches the
				// ID, the method logs it and returns, and the upgrade controls keep their earlier
				// state.
				FacilityPropertyInfo propInfo = MyProfile.Instance.PropertiesMgrObj.FacilityPropertyInfoList.Find(x => x.PropertyID == m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID);
				if(propInfo == null)
				{
					Debug.Log(string.Format("Unlock ID {0} is not correct", m_unitInfo.CurrentLevelObj.UnlockLevelOfPropertyID));
					return;
				}

				if (propInfo.CurrentLevel >= m_unitInfo.CurrentLevelObj.UnlockPropertyLevel)
				{
					long tRemaining = m_unitInfo.TimeRemainingToCompleteUpgrade;
					if (tRemaining > 0)
					{
						upgradeLockBtn.SetActive(false);
						upgradeBtn.SetActive(false);
						upgradingPanel.SetActive(true);

						// The bar counts elapsed time: with UpgradeTime 600 and 150 remaining,
						// maxValue is 600 and value is 450.
						upgradingBar.maxValue = m_unitInfo.NextLevelObj.UpgradeTime;
						upgradingBar.value = m_unitInfo.NextLevelObj.UpgradeTime - tRemaining;

						// StartCoroutine cannot run on an inactive object, so the coroutine starts
						// only while the panel is active. OnEnable calls UpdateInfo again when the
						// panel becomes active.
						if(gameObject.activeInHierarchy)
							StartCoroutine(UpdateUpgradeBar());
					}
					else
					{
						upgradeLockBtn.SetActive(false);
						upgradeBtn.SetActive(true);
						upgradingPanel.SetActive(false);
					}
				}
				else
				{
					upgradeLockBtn.SetActive(true);
					upgradeBtn.SetActive(false);
					upgradingPanel.SetActive(false);
				}
			}
		}
		else
		{
			detailPanel.SetActive(false);
			lockPanel.SetActive(true);
			unlockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById ("custom_unlock_at_player_level"), m_unitInfo.UnlockLevel);
		}
	}

	public void DeployUnitDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		
		if (m_unitInfo.UnitCommandType == eUnitCommandType.Missiles)
		{
			m_unitsScrMgr.missileDeployPopup.popupType = MissileDeployPopup.eUnitPopupType.DEPLOY;
			m_unitsScrMgr.missileDeployPopup.UnitInfoObj = m_unitInfo;
			m_unitsScrMgr.missileDeployPopup.ParentPanelObj = this;
			m_unitsScrMgr.missileDeployPopup.AddListner(null);
			BaseUI.m_menuManager.ShowPopupInQueue(m_unitsScrMgr.missileDeployPopup);
		}
		else
		{
			m_unitsScrMgr.unitDeployPopup.popupType = UnitDeployPopup.eUnitPopupType.DEPLOY;
			m_unitsScrMgr.unitDeployPopup.UnitInfoObj = m_unitInfo;
			m_unitsScrMgr.unitDeployPopup.ParentPanelObj = this;
			// Until the first-time flow is completed, the unit count comes from the current step's
			// Parameter, converted to int.
			if(!FTUEConfigManager.Instance.IsFTUECompleted)
			{
				m_unitsScrMgr.unitDeployPopup.UnitCount = System.Convert.ToInt32(FTUEConfigManager.Instance.FTUEStepObj.Parameter);
			}
			m_unitsScrMgr.unitDeployPopup.AddListner(null);
			BaseUI.m_menuManager.ShowPopupInQueue(m_unitsScrMgr.unitDeployPopup);
		}

		// The tutorial step advances after the popup is queued, for both popup types.
		if(!FTUEConfigManager.Instance.IsFTUECompleted)
		{
			BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
		}
	}

	/// <summary>
	/// Opens the same popup as DeployUnitDelegate, but in upgrade mode, and also hands it the
	/// screen manager. This method does no tutorial handling.
	/// </summary>
	public void UpgradeUnitDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		
		if (m_unitInfo.UnitCommandType == eUnitCommandType.Missiles)
		{
			m_unitsScrMgr.missileDeployPopup.popupType = MissileDeployPopup.eUnitPopupType.UPGRADE;
			m_unitsScrMgr.missileDeployPopup.UnitInfoObj = m_unitInfo;
			m_unitsScrMgr.missileDeployPopup.UnitsScrMgrObj = m_unitsScrMgr;
			m_unitsScrMgr.missileDeployPopup.ParentPanelObj = this;
			BaseUI.m_menuManager.ShowPopupInQueue(m_unitsScrMgr.missileDeployPopup);
		}
		else
		{
			m_unitsScrMgr.unitDeployPopup.popupType = UnitDeployPopup.eUnitPopupType.UPGRADE;
			m_unitsScrMgr.unitDeployPopup.UnitInfoObj = m_unitInfo;
			m_unitsScrMgr.unitDeployPopup.UnitsScrMgrObj = m_unitsScrMgr;
			m_unitsScrMgr.unitDeployPopup.ParentPanelObj = this;
			BaseUI.m_menuManager.ShowPopupInQueue(m_unitsScrMgr.unitDeployPopup);
		}
	}

	public void GotoBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.missionScr);
	}

	/// <summary>
	/// Opens the deploy popup through DeployUnitDelegate, including that method's tutorial step
	/// advance.
	/// </summary>
	public void InfoDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		DeployUnitDelegate();
	}

	/// <summary>
	/// Reads the remaining time, moves the bar, waits one second, then restarts itself if the time
	/// read before the wait was above zero. The listing is therefore rebuilt one second after the
	/// first read that finds zero or less.
	/// </summary>
	IEnumerator UpdateUpgradeBar()
	{
		long timeRemaining = m_unitInfo.TimeRemainingToCompleteUpgrade;
		upgradingBar.value = m_unitInfo.NextLevelObj.UpgradeTime - timeRemaining;
		yield return new WaitForSeconds(1f);
		if(timeRemaining > 0)
			StartCoroutine(UpdateUpgradeBar());
		else
		{
			m_unitsScrMgr.UpdateListing();
		}
	}
}
