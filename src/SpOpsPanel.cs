using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One card of the special-operations list: the operation, its rewards and progress, and either the
/// button that starts its attack or, once it reached 100, the completed mark.
/// </summary>
public class SpOpsPanel : BasePanel
{
	public Image spOpsImg;
	public Text spOpsNameTxt, timeToCompleteTxt, supplyRequiredVal, xpRewardVal, cashRewardVal, goldRewardVal, skillRewardVal, completionPercentageTxt;
	public GameObject engagePanel, completedPanel;

	private SpOpsInfo m_spOpsInfo;
	private SpOpsScreenManager m_spOpsScrMgr;

	void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	void Start()
	{
		base.Start();
	}

	// Update is called once per frame
	void Update()
	{
		base.Update();
	}

	public override void UpdatePanel()
	{
		completionPercentageTxt.text = string.Format("{0:0.0}%", m_spOpsInfo.AccompliedPercentage);
		// A completed operation can't be attacked again.
		bool isCompleted = m_spOpsInfo.AccompliedPercentage == 100;
		engagePanel.SetActive(!isCompleted);
		completedPanel.SetActive(isCompleted);
	}

	public void FillDetails(SpOpsInfo spOpsInfo, SpOpsScreenManager scrMgr)
	{
		m_spOpsInfo = spOpsInfo;
		m_spOpsScrMgr = scrMgr;
		spOpsNameTxt.text = m_spOpsInfo.SpOpsName;
		Texture2D tex = Resources.Load("images/missions/sp_ops_attack_bg/" + m_spOpsInfo.SpOpsImage) as Texture2D;
		if(tex != null)
		{
			spOpsImg.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		}
		timeToCompleteTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_time_limit_txt"), Utility.FormatTime(m_spOpsInfo.TimeRemaining));
		supplyRequiredVal.text = string.Format("x{0}", m_spOpsInfo.TotalSupplyRequired);
		xpRewardVal.text = string.Format("{0}", m_spOpsInfo.XPReward);
		cashRewardVal.text = string.Format("{0}", Utility.FormatNumber(m_spOpsInfo.CashReward, 2));
		goldRewardVal.text = string.Format("{0}", m_spOpsInfo.GoldReward);
		skillRewardVal.text = string.Format("{0}", m_spOpsInfo.SkillPointsReward);
		UpdatePanel();
	}

	/// <summary>
	/// Starts the attack: its time runs from now, and the attack panel replaces the list.
	/// </summary>
	public void EngageBtnDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		m_spOpsInfo.IsAttackActive = true;
		m_spOpsScrMgr.spOpsAttackPanel.gameObject.SetActive(true);
		m_spOpsScrMgr.spOpsAttackPanel.FillDetails(m_spOpsInfo, this, m_spOpsScrMgr);
		m_spOpsScrMgr.spOpsList.SetActive(false);
	}
}
