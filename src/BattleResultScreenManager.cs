/*
 * Fills a battle result screen from two Profile objects and a battle log type, which callers
 * assign through the properties before the object is enabled. On enable it loads both avatars and
 * writes levels, names and unit tallies. It also shows missile losses and defense damage and shows
 * the healing panel when the own player has injured units. It then plays a victory or defeat sound
 * by comparing the status text. MoreInfoDelegate later hands unit, captain, mercenary and profile
 * data to five detail panels and shows them. OnDisable scrolls back to the top and, for the own
 * player, resets unit attributes on both profiles; the heal and continue buttons switch screens
 * and advance the first-time tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
/// <summary>
/// Battle result screen manager class.
/// </summary>
public class BattleResultScreenManager : BaseScreen {

	/// <summary>
	/// Set back to the top in OnDisable, so the screen opens at the top the next time it is shown.
	/// </summary>
	public ScrollRect scrollRect;
	public Transform scrollContents;

	public Text battleResultStatusTxt;
	public Text battleLogStatusTxt;
	public Text cashLootedTxt;
	public Text xpReawrdTxt;

	public GameObject bonusPanelObj;
	public Text pvpBonusPercTxt;
	public Text bonusValTxt;


	public Image playerImg;
	public Image opponentImg;

	public Text playerLevelTxt;
	public Text opponentLevelTxt;
	public Text playerNameTxt;
	public Text opponentNameTxt;
	public Text playerPowerTxt;
	public Text opponentPowerTxt;
	public Text playerMissileDefenseLossesTxt;
	public Text opponentMissileDefenseLossesTxt;

	public Text playerUnitKillsVal;
	public Text playerUnitLossesVal;
	public Text playerUnitInjuredVal;
	public Text playerUnitSurvivedVal;
	public Text playerMissileDefenseLossesVal;
	public Text opponentUnitKillsVal;
	public Text opponentUnitLossesVal;
	public Text opponentUnitInjuredVal;
	public Text opponentUnitSurvivedVal;
	public Text opponentMissileDefenseLossesVal;
	public Text playerPowerLostTxt;
	public Text opponentPowerLostTxt;

	public GameObject moreInfoObj;
	public GameObject statsObj;

	/// <summary>
	/// Detail panels: hidden on every enable and only filled and shown by MoreInfoDelegate.
	/// </summary>
	public BattleResultMissilesDefensesPanel missilesDefefsesPanalObj;
	public BattleResultCaptainsPanel captainsPanalObj;
	public BattleResultMercenariesPanel mercenariesPanalObj;
	public BattleResultBonusesPanel bonusesPanalObj;
	public BattleResultUnitsPanel unitsPanalObj;

	/// <summary>
	/// Screen opened by HealDelegate.
	/// </summary>
	[SerializeField]
	private HospitalScreenManager hospitalScrMgr;
	/// <summary>
	/// Shown only when the player profile is the own player and has at least one injured unit.
	/// </summary>
	[SerializeField]
	private GameObject healingPanel;


	/// <summary>
	/// Decides which side's missiles and which side's defenses are reported; Attacker means the
	/// player fired the missiles.
	/// </summary>
	private eBattleLogType m_battleLogType;
	private Profile m_playerProfile;
	private Profile m_opponentProfile;

	/// <summary>
	/// Interface via unity
	/// </summary>
	private void Awake()
	{

		// Awake

		base.Awake ();
	}


	/// <summary>
	/// Interface via unity
	/// </summary>
	private void Start () {
		// Start

		base.Start ();
	}
	
	/// <summary>
	/// Interface via unity
	/// </summary>
	private void Update () {
		// Update

		base.Update ();
	}

	/// <summary>
	/// Interface via unity
	/// </summary>
	private void OnEnable () {
		// enable

		base.OnEnable ();


		// Avatar is looked up by name under Resources; if nothing loads, the previous sprite stays
		// in place.
		Texture2D playerAvatarTexture = (Texture2D)Resources.Load ("images/avatars/"+m_playerProfile.AvatarImageName);
		if(playerAvatarTexture != null)
		{
			// The sprite covers the whole texture with a centred pivot.
			playerImg.sprite = Sprite.Create (playerAvatarTexture, new Rect (0, 0, playerAvatarTexture.width, playerAvatarTexture.height), new Vector2(0.5f,0.5f));
		}

		Texture2D opponentAvatarTexture = (Texture2D)Resources.Load ("images/avatars/"+m_opponentProfile.AvatarImageName);
		if(opponentAvatarTexture != null)
		{
			opponentImg.sprite = Sprite.Create (opponentAvatarTexture, new Rect (0, 0, opponentAvatarTexture.width, opponentAvatarTexture.height), new Vector2(0.5f,0.5f));
		}


		// The localized entry is a format string that receives the level number.
		playerLevelTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById ("custom_level_number"), m_playerProfile.PlayerLevel);
		opponentLevelTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById ("custom_level_number"), m_opponentProfile.PlayerLevel);

		playerNameTxt.text = m_playerProfile.PlayerName;
		opponentNameTxt.text = m_opponentProfile.PlayerName;

		// Example: 100 selected, 20 injured and 30 killed gives opponent kills 50, losses 30,
		// injured 20 and survived 50.
		long totalSelectUnit = m_playerProfile.UnitMgrObj.GetTotalSelectedUnits ();
		long injuredUnit = m_playerProfile.UnitMgrObj.GetTotalCurrentInjuredUnits ();
		long killedUnit = m_playerProfile.UnitMgrObj.GetTotalKilledUnits ();
		long totalInjuredAndKilled = injuredUnit + killedUnit;
		long lives = (totalSelectUnit-totalInjuredAndKilled);

		// The player's injured plus killed units are shown as the opponent's kills, and the
		// opponent's tallies below fill the player's kills the same way.
		opponentUnitKillsVal.text = string.Format ("{0}", (totalInjuredAndKilled));
		playerUnitLossesVal.text = string.Format ("{0}", (killedUnit));
		playerUnitInjuredVal.text = string.Format ("{0}", (injuredUnit));
		playerUnitSurvivedVal.text = string.Format ("{0}", (lives));

		// Healing is offered only for the own profile, since HealDelegate opens the local
		// hospital.
		if ((m_playerProfile.ProfileObjectType == eProfileObjectType.SELF) && (injuredUnit > 0)) {
			healingPanel.SetActive (true);
		} else {
			healingPanel.SetActive (false);
		}


		// The same tally variables are reused for the opponent's side.
		totalSelectUnit = m_opponentProfile.UnitMgrObj.GetTotalSelectedUnits ();
		injuredUnit = m_opponentProfile.UnitMgrObj.GetTotalCurrentInjuredUnits ();
		killedUnit = m_opponentProfile.UnitMgrObj.GetTotalKilledUnits ();

		totalInjuredAndKilled = injuredUnit + killedUnit;
		lives = (totalSelectUnit-totalInjuredAndKilled);

		playerUnitKillsVal.text = string.Format ("{0}", totalInjuredAndKilled);
		opponentUnitLossesVal.text = string.Format("{0}", killedUnit);
		opponentUnitInjuredVal.text = string.Format ("{0}", injuredUnit);
		opponentUnitSurvivedVal.text = string.Format ("{0}", lives);



		// In an attack the player's missiles and the opponent's defenses are reported; in the else
		// branch the two sides swap roles.
		if (m_battleLogType == eBattleLogType.Attacker) {
			playerMissileDefenseLossesTxt.text = LangaugesTextManager.Instance.GetTextById ("missiles_losses_txt");
			opponentMissileDefenseLossesTxt.text = LangaugesTextManager.Instance.GetTextById ("defense_damages_txt");


			int missilesLost = 0; 
			// Only units that took part in the battle (SelectedQty above zero) are counted, and
			// each one adds its KillQty.
			List<UnitInfo> missiles = m_playerProfile.UnitMgrObj.UnitList.FindAll (x =>x.SelectedQty>0 && x.UnitCommandType == eUnitCommandType.Missiles);
			for (int i = 0; i < missiles.Count; i++) {
				missilesLost += missiles[i].KillQty;
			}
			playerMissileDefenseLossesVal.text = string.Format ("{0}", missilesLost);


			// Defense damage is the health drop summed over participating defenses, taken as a
			// share of their summed level health stats.
			List<UnitInfo> defenses = m_opponentProfile.UnitMgrObj.UnitList.FindAll (x => x.SelectedQty > 0 && x.UnitCommandType == eUnitCommandType.Defense);
			float totalPrevHealth = 0;
			float totalHealth = 0;
			float totalHealthStat = 0;
			for (int i = 0; i < defenses.Count; i++) {
				totalPrevHealth += defenses [i].PreviousHealth;
				totalHealth += defenses [i].CurrentHealth;
				totalHealthStat += defenses [i].CurrentLevelObj.HealthStat;
				Debug.Log (defenses [i].Name + " " + totalPrevHealth + " " + totalHealth);
			}
			float defenseDamagePerc = 0;
			// Guards the division when no defenses took part. Example: previous 800, current 500
			// and stat 1000 give 30.0%.
			if (totalHealthStat > 0) {
				float defenseDamage = (totalPrevHealth - totalHealth);
				defenseDamagePerc = (defenseDamage/totalHealthStat) * 100;
			}
			// One decimal place followed by a percent sign.
			opponentMissileDefenseLossesVal.text = string.Format ("{0:0.0}%", (defenseDamagePerc));
		} else {
			// Defender view: the labels are swapped, so the player's row shows defense damage and
			// the opponent's row shows missile losses.
			playerMissileDefenseLossesTxt.text = LangaugesTextManager.Instance.GetTextById ("defense_damages_txt");
			opponentMissileDefenseLossesTxt.text = LangaugesTextManager.Instance.GetTextById ("missiles_losses_txt");
			
			
			int missilesLost = 0; 
			List<UnitInfo> missiles = m_opponentProfile.UnitMgrObj.UnitList.FindAll (x => x.SelectedQty > 0 && x.UnitCommandType == eUnitCommandType.Missiles);
			for (int i = 0; i < missiles.Count; i++) {
				missilesLost += missiles[i].KillQty;
			}
			opponentMissileDefenseLossesVal.text = string.Format ("{0}", missilesLost);
			
			// The player's defenses are the ones the opponent's missiles struck, and they use the
			// same percentage formula as above.
			List<UnitInfo> defenses = m_playerProfile.UnitMgrObj.UnitList.FindAll (x => x.SelectedQty > 0 && x.UnitCommandType == eUnitCommandType.Defense);
			float totalPrevHealth = 0;
			float totalHealth = 0;
			float totalHealthStat = 0;
			for (int i = 0; i < defenses.Count; i++) {
				totalPrevHealth += defenses [i].PreviousHealth;
				totalHealth += defenses [i].CurrentHealth;
				totalHealthStat += defenses [i].CurrentLevelObj.HealthStat;
				Debug.Log (defenses [i].Name + " " + totalPrevHealth + " " + totalHealth);
			}
			float defenseDamagePerc = 0;
			if (totalHealthStat > 0) {
				float defenseDamage = (totalPrevHealth - totalHealth);
				defenseDamagePerc = (defenseDamage/totalHealthStat) * 100;
			}
			playerMissileDefenseLossesVal.text = string.Format ("{0:0.0}%", (defenseDamagePerc));
		}

		// Every enable starts in summary mode, with the more-info button shown and the stats area
		// hidden.
		moreInfoObj.SetActive (true);
		statsObj.SetActive (false);


		missilesDefefsesPanalObj.gameObject.SetActive (false);
		captainsPanalObj.gameObject.SetActive (false);
		mercenariesPanalObj.gameObject.SetActive (false);
		bonusesPanalObj.gameObject.SetActive (false);
		unitsPanalObj.gameObject.SetActive (false);

        // Only the own player hears a result sound. A win is detected by matching the status text
        // against the localized win string, so that text must already be set before the object is
        // enabled.
        if (m_playerProfile.ProfileObjectType == eProfileObjectType.SELF)
        {
            if(battleResultStatusTxt.text == LangaugesTextManager.Instance.GetTextById("you_win_txt"))
            {
                SoundController.Instance.PlayClip(eSoundType.PvPVictory);
            }
            else
            {
                SoundController.Instance.PlayClip(eSoundType.PvPDefeat);
            }
        }
    }

    /// <summary>
    /// Interface via unity
    /// </summary>
    private void OnDisable () {
		// disble

		scrollRect.verticalNormalizedPosition = 1.0f;
		// Unit attributes of both profiles are reset when leaving the screen, but only for the own
		// player.
		if (m_playerProfile != null && m_playerProfile.ProfileObjectType == eProfileObjectType.SELF) {
			m_playerProfile.UnitMgrObj.ResetUnitsAttributes ();
			m_opponentProfile.UnitMgrObj.ResetUnitsAttributes ();
		}
	}

	/// <summary>
	/// Getter/Setter
	/// </summary>
	public eBattleLogType BattleLogType
	{
		get{ return m_battleLogType;	}
		set{ m_battleLogType = value;	}	
	}

	/// <summary>
	/// Getter/Setter
	/// </summary>
	public Profile PlayerProfileObj
	{
		get{	return m_playerProfile; }
		set{	m_playerProfile = value;	}
	}

	/// <summary>
	/// Getter/Setter
	/// </summary>
	public Profile OpponentProfileObj
	{
		get{	return m_opponentProfile; }
		set{	m_opponentProfile = value;	}
	}


	/// <summary>
	/// Delegate call for more info.
	/// </summary>
	public void MoreInfoDelegate()
	{
		SoundController.Instance.PlayClip (eSoundType.Click);

		moreInfoObj.SetActive (false);

		// The panel gets the log type and both lists, which are filtered the same way as in
		// OnEnable so the detail view matches the summary.
		missilesDefefsesPanalObj.BattleLogType = m_battleLogType;
		if (m_battleLogType == eBattleLogType.Attacker) {

			// Attacker: the missiles come from the player and the defenses from the opponent.
			missilesDefefsesPanalObj.MissilesList = m_playerProfile.UnitMgrObj.UnitList.FindAll (x =>x.SelectedQty>0 && x.UnitCommandType == eUnitCommandType.Missiles);
			missilesDefefsesPanalObj.DefensesList = m_opponentProfile.UnitMgrObj.UnitList.FindAll (x => x.SelectedQty > 0 && x.UnitCommandType == eUnitCommandType.Defense);

		} else {

			// Defender: the defenses come from the player and the missiles from the opponent.
			missilesDefefsesPanalObj.DefensesList = m_playerProfile.UnitMgrObj.UnitList.FindAll (x => x.SelectedQty > 0 && x.UnitCommandType == eUnitCommandType.Defense);
			missilesDefefsesPanalObj.MissilesList = m_opponentProfile.UnitMgrObj.UnitList.FindAll (x => x.SelectedQty > 0 && x.UnitCommandType == eUnitCommandType.Missiles);

		}

		// Captain, mercenary and unit panels receive both sides' full lists, not only units that
		// took part in the battle.
		captainsPanalObj.PlayerCaptainList = m_playerProfile.CaptainsMgrObj.CaptainsList;
		captainsPanalObj.OpponentCaptainList = m_opponentProfile.CaptainsMgrObj.CaptainsList;

		mercenariesPanalObj.PlayerMercList = m_playerProfile.MercenariesMgrObj.MercenariesList;
		mercenariesPanalObj.OpponentMercList = m_opponentProfile.MercenariesMgrObj.MercenariesList;

		// The bonuses panel gets whole profiles rather than lists.
		bonusesPanalObj.PlayerProfileObj = m_playerProfile;
		bonusesPanalObj.OpponentProfileObj = m_opponentProfile;

		unitsPanalObj.PlayerUnitList = m_playerProfile.UnitMgrObj.UnitList;
		unitsPanalObj.OpponentUnitList = m_opponentProfile.UnitMgrObj.UnitList;

		// Panels are activated only after all their data has been assigned.
		statsObj.SetActive (true);
		missilesDefefsesPanalObj.gameObject.SetActive (true);
		captainsPanalObj.gameObject.SetActive (true);
		mercenariesPanalObj.gameObject.SetActive (true);
		bonusesPanalObj.gameObject.SetActive (true);
		unitsPanalObj.gameObject.SetActive (true);

		// While the tutorial is unfinished, opening the details counts as its next step.
		if (!FTUEConfigManager.Instance.IsFTUECompleted) 
		{
			BaseUI.m_menuManager.ftueMgr.NextFTUEStep ();

		}

	}
    #region HealDelegate

    /// <summary>
    /// Opens the hospital screen so injured units can be healed.
    /// </summary>
    public void HealDelegate() {
        SoundController.Instance.PlayClip(eSoundType.Click);
        BaseUI.m_menuManager.ShowScreen(hospitalScrMgr);
        if (!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
            // Unlike MoreInfoDelegate, this also saves the primary tutorial step.
            FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
        }
    }
    #endregion
    #region ContinueBtnDelegate

    /// <summary>
    /// Returns to the screen stored in backScreenObj, and during the tutorial it advances and saves
    /// the step like HealDelegate.
    /// </summary>
    public void ContinueBtnDelegate() {
        SoundController.Instance.PlayClip(eSoundType.Click);
        BaseUI.m_menuManager.ShowScreen(backScreenObj);
        if(!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
            FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
        }

        
	}
	#endregion
}
