/*
 * Shows the rewards of a captain's last completed assignment and grants them. CaptainInfoObj must
 * be set before the popup is enabled, because OnEnable reads it at once to fill the texts. Each
 * enable grants XP, gold, cash and skill points and logs an analytics event, so showing the popup
 * twice grants them twice. Continue reopens the captain popup for the same captain and, while the
 * first-time tutorial is unfinished, advances it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AssignmentRewardPopup : BasePopup {
	
	public Text captainNameTxt;
	public Text assignmentCompletedTxt;
	public Text nextAssignmentAvailableTimeTxt;
	public Text xpRewardTxt;
	public Text goldRewardTxt;
	public Text cashRewardTxt;
	public Text skillPointsTxt;

	public CaptainPopup captainPopup;

	CaptainInfo m_captainInfo;

	#region UNITY_CALLBACKS
	void Awake() {
		base.Awake();
	}

	void Start() {
		base.Start();
	}

	void Update() {
		base.Update();
	}
	
	void OnEnable() {
		base.OnEnable();

		// The counter already points past the finished assignment, so a current number of 4
		// reports assignment 3 as completed.
		int assignmentNumber = m_captainInfo.CurrentAssignmentNumber - 1;
		captainNameTxt.text = m_captainInfo.CaptainName;
		assignmentCompletedTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_assignment_completed_txt"), assignmentNumber);
		nextAssignmentAvailableTimeTxt.text = string.Format (LangaugesTextManager.Instance.GetTextById("custom_next_assignment_time_txt"), Utility.FormatTime(m_captainInfo.NextAssignmentWaitTime));
		xpRewardTxt.text = string.Format ("{0}", m_captainInfo.LastAssignmentInfo.XPReward);
		goldRewardTxt.text = string.Format ("{0}", m_captainInfo.LastAssignmentInfo.GoldReward);
		cashRewardTxt.text = string.Format ("{0}", Utility.FormatNumber(m_captainInfo.LastAssignmentInfo.CashReward, 2));
		skillPointsTxt.text = string.Format ("{0}", m_captainInfo.LastAssignmentInfo.SkillPointsReward);

		//Player Level up
		if(PlayerLevelManager.Instance.AddXP(m_captainInfo.LastAssignmentInfo.XPReward)){
			// AddXP returned true, so the level-up popup is queued with the new level data and
			// shows after this one.
			LevelUpPopup.Instance.PlayerLevelDataObj = PlayerLevelManager.Instance.PlayerLevelDataObj;
			BaseUI.m_menuManager.ShowPopupInQueue(LevelUpPopup.Instance);
		}
		TopPanelManager.Instance.UpdateLevelPanel();

		//Gold Reward
		MyProfile.Instance.CurrencyBalance.AddGold(m_captainInfo.LastAssignmentInfo.GoldReward);
		TopPanelManager.Instance.UpdateGoldPanel();

		//Cash Reward
		MyProfile.Instance.CurrencyBalance.AddCash(m_captainInfo.LastAssignmentInfo.CashReward);
		TopPanelManager.Instance.UpdateCashPanel();

		//Skill Points
		MyProfile.Instance.AddSkillPoints(m_captainInfo.LastAssignmentInfo.SkillPointsReward);

		//Firebase event
		List<Firebase.Analytics.Parameter> parameter = new List<Firebase.Analytics.Parameter>();
		// Joins captain ID and assignment number, e.g. captain 7 and assignment 3 give
		// "7Assignment3".
		parameter.Add(new Firebase.Analytics.Parameter("CaptainAssignmentID", string.Format("{0}Assignment{1}", m_captainInfo.CaptainID, assignmentNumber)));
		parameter.Add(new Firebase.Analytics.Parameter("XPReward", m_captainInfo.LastAssignmentInfo.XPReward));
		parameter.Add(new Firebase.Analytics.Parameter("GoldReward", m_captainInfo.LastAssignmentInfo.GoldReward));
		parameter.Add(new Firebase.Analytics.Parameter("CashReward", m_captainInfo.LastAssignmentInfo.CashReward));
		parameter.Add(new Firebase.Analytics.Parameter("SkillPointsReward", m_captainInfo.LastAssignmentInfo.SkillPointsReward));
		parameter.Add(new Firebase.Analytics.Parameter("AmmoRequired", m_captainInfo.LastAssignmentInfo.TotalAmmoRequired));
		CustomAnalyticsEvent.LogEvent("CaptainAssignmentCompleted", parameter);
	}
	#endregion

	#region PROPERTIES
	public CaptainInfo CaptainInfoObj {
		get{return m_captainInfo;}
		set{m_captainInfo = value;}
	}
	#endregion

	#region UI_CALLBACKS
	public void ContinueDelegate() {
		SoundController.Instance.PlayClip(eSoundType.Click);

		captainPopup.CaptainInfoObj = m_captainInfo;
		// The captain popup is queued with the same captain and no listing panel.
		captainPopup.CaptainsListingPanelObj = null;
		BaseUI.m_menuManager.ShowPopupInQueue(captainPopup);
		base.CloseDelegate();
		//On AssignmentComplete
		if(!FTUEConfigManager.Instance.IsFTUECompleted) {
			BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
			FTUEConfigManager.Instance.SaveFTUENextPrimaryStep();
		}
	}
	
	public void CloseDelegate() {
		base.CloseDelegate();
		SoundController.Instance.PlayClip(eSoundType.BackOrClose);
	}
	#endregion
}
