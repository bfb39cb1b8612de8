/*
 * Fills a battle-result panel with the attack, defense and health bonuses and the four military
 * drill percentages of the player and the opponent. Both profiles come in through the two
 * properties, and every text is written once in OnEnable, so the profiles have to be assigned
 * before the panel is enabled. The opponent's values appear only when the local player's
 * intelligence center has reached a feature level. That level is read from MyProfile, not from
 * either assigned profile. Below it, a lock message takes the place of those values.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResultBonusesPanel : BaseUI
{
    [SerializeField]
    private Text playerBonusesLockTxt;
    [SerializeField]
    private Text militaryDrillBonusesLockTxt;

    [SerializeField]
    private Text playerAttackBonusValTxt;
    [SerializeField]
    private Text playerDefenseBonusValTxt;
    [SerializeField]
    private Text playerHealthBonusValTxt;

    [SerializeField]
    private Text opponentAttackBonusValTxt;
    [SerializeField]
    private Text opponentDefenseBonusValTxt;
    [SerializeField]
    private Text opponentHealthBonusValTxt;

    [SerializeField]
    private Text playerArmyBonusValTxt;
    [SerializeField]
    private Text playerNavyBonusValTxt;
    [SerializeField]
    private Text playerAirforceBonusValTxt;
    [SerializeField]
    private Text playerDefensesBonusValTxt;

    [SerializeField]
    private Text opponentArmyBonusValTxt;
    [SerializeField]
    private Text opponentNavyBonusValTxt;
    [SerializeField]
    private Text opponentAirforceBonusValTxt;
    [SerializeField]
    private Text opponentDefensesBonusValTxt;

    /// <summary>
    /// OnEnable reads these profiles, which are assigned from outside through PlayerProfileObj and
    /// OpponentProfileObj.
    /// </summary>
    private Profile m_playerProfile;
    private Profile m_opponentProfile;

    void Awake()
    {
       
        base.Awake();
    }


    void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Every text is rebuilt from the assigned profiles each time the panel is enabled. If a
    /// profile changes while the panel is active, the texts do not update until the panel is
    /// disabled and enabled again.
    /// </summary>
    private void OnEnable()
    {
        // If either profile is unassigned, nothing is written and the texts keep whatever they
        // last showed.
        if(m_playerProfile == null || m_opponentProfile == null)
        {
            return;
        }

        // Each value is inserted into a localized format string looked up by id, so the language
        // table decides the wording and where the number appears.
        playerAttackBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_attack_bonus_txt"), m_playerProfile.StatsObj.AttackBonus);
        playerDefenseBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_defense_bonus_txt"), m_playerProfile.StatsObj.DefenseBonus);
        playerHealthBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_health_bonus_txt"), m_playerProfile.StatsObj.HealthBonus);

        // The opponent's stat bonuses need MaxUnlockFeatures of at least 7. For example, a value
        // of 6 takes the else branch, while 7 shows the values.
        if(MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures >= 7)
        {
            playerBonusesLockTxt.gameObject.SetActive(false);
            opponentAttackBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_attack_bonus_txt"), m_opponentProfile.StatsObj.AttackBonus);
            opponentDefenseBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_defense_bonus_txt"), m_opponentProfile.StatsObj.DefenseBonus);
            opponentHealthBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_health_bonus_txt"), m_opponentProfile.StatsObj.HealthBonus);
        }
        else
        {
            // The lock message receives 7 as the required level. The opponent texts are blanked so
            // that values from an earlier opponent do not stay visible.
            playerBonusesLockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_intel_level_required_txt"), 7);
            opponentAttackBonusValTxt.text = string.Empty;
            opponentDefenseBonusValTxt.text = string.Empty;
            opponentHealthBonusValTxt.text = string.Empty;
        }

        // The player's drill percentages are always written, and each entry is looked up in
        // MilitaryDrillList by its drill type.
        playerArmyBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_army_bonus_txt"), m_playerProfile.MilitaryDrillsMgrObj.MilitaryDrillList[eMilitaryDrillType.army].CurrentInfluencePercentage);
        playerNavyBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_navy_bonus_txt"), m_playerProfile.MilitaryDrillsMgrObj.MilitaryDrillList[eMilitaryDrillType.navy].CurrentInfluencePercentage);
        playerAirforceBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_airforce_bonus_txt"), m_playerProfile.MilitaryDrillsMgrObj.MilitaryDrillList[eMilitaryDrillType.airforce].CurrentInfluencePercentage);
        playerDefensesBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_defenses_bonus_txt"), m_playerProfile.MilitaryDrillsMgrObj.MilitaryDrillList[eMilitaryDrillType.defense].CurrentInfluencePercentage);

        // Drill bonuses unlock one level earlier than the stat bonuses, at 6. At level 6, the
        // opponent's drill values show while the opponent's stat values are still locked.
        if (MyProfile.Instance.PropertiesMgrObj.IntelligenceCenter.MaxUnlockFeatures >= 6)
        {
            militaryDrillBonusesLockTxt.gameObject.SetActive(false);

            opponentArmyBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_army_bonus_txt"), m_opponentProfile.MilitaryDrillsMgrObj.MilitaryDrillList[eMilitaryDrillType.army].CurrentInfluencePercentage);
            opponentNavyBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_navy_bonus_txt"), m_opponentProfile.MilitaryDrillsMgrObj.MilitaryDrillList[eMilitaryDrillType.navy].CurrentInfluencePercentage);
            opponentAirforceBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_airforce_bonus_txt"), m_opponentProfile.MilitaryDrillsMgrObj.MilitaryDrillList[eMilitaryDrillType.airforce].CurrentInfluencePercentage);
            opponentDefensesBonusValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_defenses_bonus_txt"), m_opponentProfile.MilitaryDrillsMgrObj.MilitaryDrillList[eMilitaryDrillType.defense].CurrentInfluencePercentage);
        }
        else
        {
            // Same lock handling as the stat bonuses, with 6 passed as the required level.
            militaryDrillBonusesLockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_intel_level_required_txt"), 6);
            opponentArmyBonusValTxt.text = string.Empty;
            opponentNavyBonusValTxt.text = string.Empty;
            opponentAirforceBonusValTxt.text = string.Empty;
            opponentDefensesBonusValTxt.text = string.Empty;
        }
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// This property only stores the profile; the texts are rebuilt from it on the next OnEnable.
    /// </summary>
    public Profile PlayerProfileObj
    {
        get
        {
            return m_playerProfile;
        }
        set
        {
            m_playerProfile = value;
        }
    }

    public Profile OpponentProfileObj
    {
        get
        {
            return m_opponentProfile;
        }
        set
        {
            m_opponentProfile = value;
        }
    }
}
