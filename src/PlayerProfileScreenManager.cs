using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's own profile: name, level, power and stats on top, and below them one section at a
/// time (assets, honors or rankings), chosen by its toggle or by PlayerProfileSectionObj before the
/// screen is shown.
/// </summary>
public class PlayerProfileScreenManager : BaseScreen
{
	public Text playerNameTxt;
	public Text playerLevelTxt;
	public Text playerPowerTxt;
	public Text pvpWinsValTxt;
	public Text pvpLostValTxt;
	public Text unitKilledValTxt;
	public Text unitLostValTxt;
	public Text unitHealedValTxt;
	public Text taskCompletedValTxt;
	public Text assignmentCompletedValTxt;

	public Toggle assetsToggle;
	public Toggle honorsToggle;
	public Toggle rankingsToggle;
	public AssetsPanel assetsPanel;
	public HonorsPanel honorPanel;
	public RankingPanel rankingPanel;

	public HonorCollectRewardPopup honorCollectRewardPopup;

	private ePlayerProfileSection m_profileSection = ePlayerProfileSection.Assets;

	void Awake()
	{
		base.Awake();
		// Turning a section's toggle on shows that section.
		assetsToggle.onValueChanged.AddListener((isOn) => { if (isOn) ShowSection(ePlayerProfileSection.Assets); });
		honorsToggle.onValueChanged.AddListener((isOn) => { if (isOn) ShowSection(ePlayerProfileSection.Honors); });
		rankingsToggle.onValueChanged.AddListener((isOn) => { if (isOn) ShowSection(ePlayerProfileSection.Rankings); });
	}

	void Start()
	{
		base.Start();
	}

	void Update()
	{
		base.Update();
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// Set before the assets section is shown, whose panel builds its lists from it.
		assetsPanel.ProfileObj = MyProfile.Instance;
		UpdateScreen();
		ShowSection(m_profileSection);
	}

	/// <summary>
	/// A section asked for by a caller applies to one showing; the next one starts on the assets.
	/// </summary>
	public override void OnDisable()
	{
		m_profileSection = ePlayerProfileSection.Assets;
	}

	/// <summary>
	/// Rewrites the player's details, e.g. after an honor's rewards are collected.
	/// </summary>
	public void UpdateScreen()
	{
		playerNameTxt.text = MyProfile.Instance.PlayerName;
		playerLevelTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_level_number"), PlayerLevelManager.Instance.CurrentPlayerLevel);
		playerPowerTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_power_val"), Utility.FormatNumber(MyProfile.Instance.Power, 2));

		pvpWinsValTxt.text = Utility.FormatNumber(MyProfile.Instance.StatsObj.PvPBattleWon, 2);
		pvpLostValTxt.text = Utility.FormatNumber(MyProfile.Instance.StatsObj.PvPBattleLost, 2);
		unitKilledValTxt.text = Utility.FormatNumber(MyProfile.Instance.StatsObj.UnitKilled, 2);
		unitLostValTxt.text = Utility.FormatNumber(MyProfile.Instance.StatsObj.UnitLost, 2);
		unitHealedValTxt.text = Utility.FormatNumber(MyProfile.Instance.StatsObj.UnitHealed, 2);
		taskCompletedValTxt.text = Utility.FormatNumber(MyProfile.Instance.StatsObj.TaskCompleted, 2);
		assignmentCompletedValTxt.text = Utility.FormatNumber(MyProfile.Instance.StatsObj.AssignmentCompleted, 2);
	}

	private void ShowSection(ePlayerProfileSection section)
	{
		m_profileSection = section;

		assetsToggle.isOn = section == ePlayerProfileSection.Assets;
		honorsToggle.isOn = section == ePlayerProfileSection.Honors;
		rankingsToggle.isOn = section == ePlayerProfileSection.Rankings;

		assetsPanel.gameObject.SetActive(section == ePlayerProfileSection.Assets);
		honorPanel.gameObject.SetActive(section == ePlayerProfileSection.Honors);
		rankingPanel.gameObject.SetActive(section == ePlayerProfileSection.Rankings);
	}

	/// <summary>
	/// The section the next showing opens on.
	/// </summary>
	public ePlayerProfileSection PlayerProfileSectionObj
	{
		get { return m_profileSection; }
		set { m_profileSection = value; }
	}

	public enum ePlayerProfileSection
	{
		Assets,
		Honors,
		Rankings
	}
}
