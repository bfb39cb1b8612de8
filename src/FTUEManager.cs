using UnityEngine;

/// <summary>
/// Runs the tutorial (FTUE) over FTUEConfigManager's steps: each step shows the popup its config
/// names (the sergeant's greeting, an NPC text, the scripted battle or the facility to build), and
/// the step moves on when that popup's continue, or the game action the step waits for, calls
/// NextFTUEStep. TriggerFTUE(step) shows the step's popup when the tutorial is at that step (the
/// place the step belongs to has opened). While paused (the quit prompt is up) no step popup is
/// shown. The top, bottom and notification bars take no touches until the tutorial is over.
/// </summary>
public class FTUEManager : BaseUI
{
	public enum eFTUETriggers
	{
		ON_SKILLS_TAB_ENABLE_TRIGGER = 231
	}

	/// <summary>
	/// Blocks input while a scripted sequence plays.
	/// </summary>
	public GameObject betweenInputControlPanel;

	public SergeantReportingPopup sergeantReportingPopup;
	public NPCOneTextPopup npcOneTextPopup;
	public FTUEBattlePopup ftueBattlePopup;

	private bool m_isPaused;

	void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Resumes the tutorial at the saved step.
	/// </summary>
	public void StartFTUEStep()
	{
		TopPanelManager.Instance.SaveRaycastTarget();
		m_menuManager.bottomPanelMgr.SaveRaycastTarget();
		m_menuManager.notificationPanelMgr.SaveRaycastTarget();

		m_isPaused = false;
		ShowStepPopup();
	}

	public void NextFTUEStep()
	{
		FTUEConfigManager.Instance.CurrentStep++;
		if (FTUEConfigManager.Instance.IsFTUECompleted)
		{
			TopPanelManager.Instance.ResetRaycastTarget();
			m_menuManager.bottomPanelMgr.ResetRaycastTarget();
			m_menuManager.notificationPanelMgr.ResetRaycastTarget();
		}
		ShowStepPopup();
	}

	public void PauseFTUE()
	{
		m_isPaused = true;
	}

	/// <summary>
	/// Shows the current step's popup again (the back key closed it before pausing).
	/// </summary>
	public void ResumeFTUE()
	{
		m_isPaused = false;
		ShowStepPopup();
	}

	public void TriggerFTUE(int step)
	{
		if (FTUEConfigManager.Instance.IsFTUECompleted == false && FTUEConfigManager.Instance.CurrentStep == step)
		{
			ShowStepPopup();
		}
	}

	public void TriggerFTUE(eFTUETriggers trigger)
	{
		TriggerFTUE((int)trigger);
	}

	private void ShowStepPopup()
	{
		if (m_isPaused || FTUEConfigManager.Instance.IsFTUECompleted)
			return;

		BasePopup popup = GetStepPopup(FTUEConfigManager.Instance.FTUEStepObj.Popup);
		if (popup != null && m_menuManager.CurrentPopup != popup)
		{
			m_menuManager.ShowPopupInQueue(popup);
		}
	}

	private BasePopup GetStepPopup(string popupName)
	{
		BasePopup[] popups = { sergeantReportingPopup, npcOneTextPopup, ftueBattlePopup, m_menuManager.facilityPopup };
		foreach (BasePopup popup in popups)
		{
			if (popup.GetType().Name == popupName)
				return popup;
		}
		return null;
	}
}
