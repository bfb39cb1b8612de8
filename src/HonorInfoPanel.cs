/*
 * Fills one honor row in the player profile's honor list and pays out its reward. FillDetails
 * stores the honor and the profile screen manager, sets the localized name and description, and
 * calls UpdatePanel. UpdatePanel draws progress toward the current target, the star count and the
 * rewards, and picks between the collect button and the completed view. CollectBtnDelegate fills
 * and queues the shared reward popup, credits cash, gold, XP and skill points, and logs analytics.
 * It then raises the honor's level and refreshes this row and the profile screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Firebase.Analytics;

/// <summary>
/// Honor info panel.
/// Script is attached to prefab HonorInfoPanel, 
/// which is used to show individual item in honor list in honor panel.
/// </summary>
public class HonorInfoPanel : BasePanel {

	#region PUBLIC_VARS

	public GameObject honorDetail;
	public GameObject honorCompletedPanel;
	public Text honorNameTxt;
	public Text honorDescTxt1;
	public Text honorDescTxt2;
	public RectTransform starTrans; // set in inspector
	public RectTransform starMaskTrans;
	public Slider honorProgressSlider;
	public Text honorProgressVal;
	public Text cashRewardTxt;
	public Text goldRewardTxt;
	public Text xpRewardTxt;
	public Text skillPointRewardTxt;
	public GameObject collectBtnObj;

	#endregion

	#region PRIVATE_VARS

	private PlayerProfileScreenManager m_playerProfileScrMgr;
	private HonorInfo m_honorInfo;

	#endregion

	#region UNITY_CALLBACKS

	private void Awake ()
	{
		base.Awake ();
	}

	private void Start ()
	{
		base.Start ();
	}

	private void Update ()
	{
		base.Update ();
	}

	void OnEnable ()
	{
	}

	#endregion

	#region PUBLIC_METHODS

	public override void UpdatePanel ()
	{
		// Progress above the target is clamped for display: with 1500 earned and a target of 1000,
		// the slider is full and the text reads 1,000 / 1,000, since n0 adds group separators.
		long currentValue = m_honorInfo.CurrentHonorValue;
		if (currentValue > m_honorInfo.HonorLevelToAchieved.HonorTarget) {
			currentValue = m_honorInfo.HonorLevelToAchieved.HonorTarget;
		}
		honorProgressSlider.maxValue = m_honorInfo.HonorLevelToAchieved.HonorTarget;
		honorProgressSlider.value = currentValue;
		// The mask width is one fifth of the full star strip per level achieved, so a 200-wide
		// strip with 2 levels gives a mask 80 wide.
		starMaskTrans.sizeDelta = 
			new Vector2 ((starTrans.sizeDelta.x / 5) * m_honorInfo.LevelAchieved, starTrans.sizeDelta.y);

		honorProgressVal.text = string.Format ("{0:n0} / {1:n0}", 
			currentValue, m_honorInfo.HonorLevelToAchieved.HonorTarget);

		// A cash reward of zero or less leaves the text empty; the gold, XP and skill rewards are
		// always shown.
		if (m_honorInfo.HonorLevelToAchieved.CashReward <= 0)
			cashRewardTxt.text = string.Empty;
        else {
            cashRewardTxt.text = string.Format("#CASH {0}", 
			    Utility.FormatNumber(m_honorInfo.HonorLevelToAchieved.CashReward));
        }
        goldRewardTxt.text = string.Format("#GOLD {0}",
			m_honorInfo.HonorLevelToAchieved.GoldReward);
		xpRewardTxt.text = string.Format("#XP {0}",
			m_honorInfo.HonorLevelToAchieved.XPReward);
		skillPointRewardTxt.text = string.Format("#SKILL {0}",
			m_honorInfo.HonorLevelToAchieved.SkillPointReward);

		// Five or more achieved levels switch to the completed view; below that, the collect
		// button shows only when the unclamped value reaches the current target.
		if(m_honorInfo.LevelAchieved >= 5) {
			honorDetail.SetActive (false);
			honorCompletedPanel.SetActive (true);
		}
		else {
			if(m_honorInfo.CurrentHonorValue >= m_honorInfo.HonorLevelToAchieved.HonorTarget){
				collectBtnObj.SetActive (true);
			}else{
				collectBtnObj.SetActive (false);
			}
		}
	}

	public void FillDetails (HonorInfo honorInfo, PlayerProfileScreenManager scrMgr)
	{

		m_honorInfo = honorInfo;
		m_playerProfileScrMgr = scrMgr;

		honorNameTxt.text = LangaugesTextManager.Instance.GetTextById (m_honorInfo.HonorNameId);
		honorDescTxt1.text = LangaugesTextManager.Instance.GetTextById (m_honorInfo.HonorDescId);
		// Both description texts get the same localized string.
		honorDescTxt2.text = LangaugesTextManager.Instance.GetTextById (m_honorInfo.HonorDescId);

		UpdatePanel ();
	}

	//called on atached button
	public void CollectBtnDelegate(){
		
		SoundController.Instance.PlayClip (eSoundType.Click);
		
		if (m_honorInfo.HonorLevelToAchieved.CashReward <= 0)
			m_playerProfileScrMgr.honorCollectRewardPopup.cashRewardTxt.text = string.Empty;
        else {
            m_playerProfileScrMgr.honorCollectRewardPopup.cashRewardTxt.text = "+" + 
				Utility.FormatNumber (m_honorInfo.HonorLevelToAchieved.CashReward);
        }
		m_playerProfileScrMgr.honorCollectRewardPopup.goldRewardTxt.text = "+" + 
			m_honorInfo.HonorLevelToAchieved.GoldReward;
		m_playerProfileScrMgr.honorCollectRewardPopup.xpRewardTxt.text = "+" + 
			m_honorInfo.HonorLevelToAchieved.XPReward;
		m_playerProfileScrMgr.honorCollectRewardPopup.skillsRewardTxt.text = "+" + 
			Utility.FormatNumber (m_honorInfo.HonorLevelToAchieved.SkillPointReward);

		// The popup texts are set above before it is placed 50 units below this row and queued.
		m_playerProfileScrMgr.honorCollectRewardPopup.transform.position 
			= transform.position - new Vector3(0,50,0);

		BaseUI.m_menuManager.ShowPopupInQueue(m_playerProfileScrMgr.honorCollectRewardPopup);

		MyProfile.Instance.CurrencyBalance.AddCash (m_honorInfo.HonorLevelToAchieved.CashReward);
		TopPanelManager.Instance.UpdateCashPanel();

		MyProfile.Instance.CurrencyBalance.AddGold (m_honorInfo.HonorLevelToAchieved.GoldReward);
		TopPanelManager.Instance.UpdateGoldPanel();

		// A true result from AddXP queues the level up popup with the new level data; the level
		// panel is refreshed either way.
		if(PlayerLevelManager.Instance.AddXP (m_honorInfo.HonorLevelToAchieved.XPReward)){
			LevelUpPopup.Instance.PlayerLevelDataObj = PlayerLevelManager.Instance.PlayerLevelDataObj;
			BaseUI.m_menuManager.ShowPopupInQueue(LevelUpPopup.Instance);
		}
		TopPanelManager.Instance.UpdateLevelPanel();

		MyProfile.Instance.AddSkillPoints(m_honorInfo.HonorLevelToAchieved.SkillPointReward);

		List<Parameter> honorParam = new List<Parameter>();
		honorParam.Add(new Parameter("HonorID", m_honorInfo.HonorId));
		// Logged before IncreaseLevelAchieved, so LevelAchieved + 1 is the level being collected:
		// collecting with 2 levels achieved logs 3.
		honorParam.Add(new Parameter("HonorLevel", m_honorInfo.LevelAchieved + 1));
		honorParam.Add(new Parameter("CashReward", m_honorInfo.HonorLevelToAchieved.CashReward));
		honorParam.Add(new Parameter("XPReward", m_honorInfo.HonorLevelToAchieved.XPReward));
		honorParam.Add(new Parameter("GoldReward", m_honorInfo.HonorLevelToAchieved.GoldReward));
		honorParam.Add(new Parameter("SkillPointsReward", m_honorInfo.HonorLevelToAchieved.SkillPointReward));
		CustomAnalyticsEvent.LogEvent("HonorCollected", honorParam);

		//increase level.
		m_honorInfo.IncreaseLevelAchieved ();
		// Refreshing after the level increase makes the row show the next target, stars and
		// rewards, or the completed view.
		UpdatePanel ();
		m_playerProfileScrMgr.UpdateScreen ();
	}

	#endregion
}
