using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One engagement of a task, shown for a moment over the tasks screen: it spends the task's supply,
/// pays its XP and a cash reward within its range, raises its progress, and queues the reward popup,
/// then the task-completed and sector-completed popups when the engagement finished them (the
/// sector's first completed phase also unlocks the special operations that name it).
/// </summary>
public class TaskEngagementPanel : BasePanel
{
	public Text taskNameTxt;
	public Text engagePercentageTxt;
	public ProgressBarUpdate engageBar;

	private const float PERCENTAGE = 100.0f;

	private TaskInfo m_taskInfo;
	private TaskInfoPanel m_taskInfoPanel;
	private TasksScreenManager m_tasksScrMgr;

	void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		base.Start();
	}

	void Update()
	{
		base.Update();
	}

	/// <summary>
	/// The caller has checked the units and the supply, and shown this panel.
	/// </summary>
	public void FillDetail(TaskInfo taskInfo, TaskInfoPanel taskInfoPanel, TasksScreenManager scrMgr)
	{
		m_taskInfo = taskInfo;
		m_taskInfoPanel = taskInfoPanel;
		m_tasksScrMgr = scrMgr;

		SectorInfo sector = m_taskInfo.ParentSectorInfo;
		int unlockPhase = sector.UnlockPhase;

		taskNameTxt.text = m_taskInfo.Name;
		engageBar.SetDefaultSlider(m_taskInfo.AccompliedPercentage / PERCENTAGE);

		EnergyPanelManager.Instance.ConsumeSupply(m_taskInfo.SupplyRequired);

		// Both ends of the range can be paid.
		long cashReward = Random.Range((int)m_taskInfo.CurrencyMinReward, (int)m_taskInfo.CurrencyMaxReward + 1);
		MyProfile.Instance.CurrencyBalance.AddCash(cashReward);
		TopPanelManager.Instance.UpdateCashPanel();

		m_tasksScrMgr.taskEngageRewardPopup.cashRewardTxt.text = string.Format("{0}", Utility.FormatNumber(cashReward, 2));
		m_tasksScrMgr.taskEngageRewardPopup.xpRewardTxt.text = string.Format("{0}", m_taskInfo.XPReward);
		m_tasksScrMgr.taskEngageRewardPopup.supplyConsumedTxt.text = string.Format("{0}", m_taskInfo.SupplyRequired);
		BaseUI.m_menuManager.ShowPopupInQueue(m_tasksScrMgr.taskEngageRewardPopup);

		if (PlayerLevelManager.Instance.AddXP(m_taskInfo.XPReward))
		{
			LevelUpPopup.Instance.PlayerLevelDataObj = PlayerLevelManager.Instance.PlayerLevelDataObj;
			BaseUI.m_menuManager.ShowPopupInQueue(LevelUpPopup.Instance);
		}
		TopPanelManager.Instance.UpdateLevelPanel();

		m_taskInfo.AccompliedPercentage += m_taskInfo.EngagePercentage;

		// Finishing the last open task of a phase unlocks the next one (and sets the tasks back to
		// 0); in the last phase the tasks stay at 100.
		bool isPhaseCompleted = sector.UnlockPhase > unlockPhase
			|| (sector.CurrentPhase == sector.MAX_PHASE && sector.TasksList.TrueForAll(x => x.AccompliedPercentage == PERCENTAGE));
		bool isTaskCompleted = isPhaseCompleted || m_taskInfo.AccompliedPercentage == PERCENTAGE;

		engagePercentageTxt.text = string.Format("{0:0.0}%", isTaskCompleted ? PERCENTAGE : m_taskInfo.AccompliedPercentage);
		engageBar.SetNewSliderPos(isTaskCompleted ? 1f : m_taskInfo.AccompliedPercentage / PERCENTAGE);

		if (isTaskCompleted)
		{
			MyProfile.Instance.StatsObj.TaskCompleted++;
			m_tasksScrMgr.taskCompletedPopup.TaskInfoObj = m_taskInfo;
			BaseUI.m_menuManager.ShowPopupInQueue(m_tasksScrMgr.taskCompletedPopup);
		}

		if (isPhaseCompleted)
		{
			m_tasksScrMgr.sectorCompletedPopup.SectorInfoObj = sector;
			if (sector.CurrentPhase == 1)
			{
				foreach (SpOpsInfo spOpsInfo in SpOpsManager.Instance.SpOpsList.FindAll(x => x.UnlockSectorID == sector.ID))
				{
					NotificationSystem.Instance.AddNotification(spOpsInfo);
					m_tasksScrMgr.sectorCompletedPopup.SpOpsUnlock = true;
				}
			}
			BaseUI.m_menuManager.ShowPopupInQueue(m_tasksScrMgr.sectorCompletedPopup);
		}

		m_tasksScrMgr.UpdateScreenSubPanel(sector);
		// Refreshes the other panels and the screen's completed share.
		m_taskInfoPanel.UpdatePanel();

		StopAllCoroutines();
		StartCoroutine(HidePanel());
	}

	IEnumerator HidePanel()
	{
		yield return new WaitForSeconds(1);
		gameObject.SetActive(false);
	}
}
