/*
 * Shows and applies the rewards of a player level-up, kept as a single instance reachable through
 * Instance. Every time the popup is enabled it displays the level data, credits cash, gold and
 * skill points, refills supplies and ammo, refreshes PvP ranks, queues notifications for anything
 * unlocked at the new level and logs analytics events. The top and energy panels are refreshed
 * only when it is closed. During the first-time user experience it also saves and advances
 * tutorial steps, and SpOpsCompleted makes OnDisable trigger one tutorial congratulation step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Firebase.Analytics;

public class LevelUpPopup : BasePopup
{
    [SerializeField] private Text prevLevelNumberTxt;
    [SerializeField] private Text currentLevelNumberTxt;
    [SerializeField] private Text reward1Txt;
    [SerializeField] private Text reward2Txt;
    [SerializeField] private Text reward3Txt;
    [SerializeField] private Text reward4Txt;
    [SerializeField] private Text reward5Txt;
    
    private static LevelUpPopup m_instance = null;

    private PlayerLevelData m_playerLevelData;

    /// <summary>
    /// Set from outside through SpOpsCompleted; read and cleared by OnDisable.
    /// </summary>
    private bool m_spOpsCompleted;
    #region Methods in Monobehaviour
    new void Awake()
    {
        base.Awake();

        // The first instance to wake becomes the shared one; any later copy destroys its whole
        // GameObject at once and returns before further setup.
        if (m_instance == null)
        {
            m_instance = this;
        }
        else
        {
            Object.DestroyImmediate(this.gameObject);
            return;
        }
    }

    // Use this for initialization
    new void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    new void Update()
    {
        base.Update();
    }

    new void OnEnable()
    {
        base.OnEnable();

        SoundController.Instance.PlayClip(eSoundType.LevelUp);

        // Outside the first-time flow, m_playerLevelData must already be set through
        // PlayerLevelDataObj, since the lines below read it unconditionally.
        if (!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            // PlayerLevelManager's data is used only when none was assigned beforehand.
            if (m_playerLevelData == null)
            {
                m_playerLevelData = PlayerLevelManager.Instance.PlayerLevelDataObj;
            }

            FTUEConfigManager.Instance.SaveFTUENextPrimaryStep();
        }

        // Previous and new level come from the same data, e.g. Level 5 displays 4 and 5.
        prevLevelNumberTxt.text = string.Format("{0}", m_playerLevelData.Level - 1);
        currentLevelNumberTxt.text = string.Format("{0}", m_playerLevelData.Level);

        // The ammo and supply rewards show the maximum energy counts, matching the full recharge
        // done below.
        reward1Txt.text = string.Format("{0}", EnergyManager.Instance.AmmoObj.MaxEnergyCount);
        reward2Txt.text = string.Format("{0}", m_playerLevelData.GoldReward);
        reward3Txt.text = string.Format("{0}", m_playerLevelData.SkillPoints);
        reward4Txt.text = string.Format("{0}", Utility.FormatNumber(m_playerLevelData.CashReward));
        reward5Txt.text = string.Format("{0}", EnergyManager.Instance.SupplyObj.MaxEnergyCount);


        // Balances change on each enable, so enabling the popup twice for one level grants the
        // rewards twice.
        MyProfile.Instance.CurrencyBalance.AddCash(m_playerLevelData.CashReward);
        MyProfile.Instance.CurrencyBalance.AddGold(m_playerLevelData.GoldReward);
        MyProfile.Instance.AddSkillPoints(m_playerLevelData.SkillPoints);
        // The level-based lookups below use PlayerLevelManager's CurrentPlayerLevel rather than
        // m_playerLevelData.Level.
        MyProfile.Instance.PlayerLevel = PlayerLevelManager.Instance.CurrentPlayerLevel;

        // Measured before FullRechargeEnergy so the analytics report the amount actually refilled,
        // e.g. max 50 and current 20 logs 30 supplies earned.
        int suppliesEarned = EnergyManager.Instance.SupplyObj.MaxEnergyCount - EnergyManager.Instance.SupplyObj.CurrentEnergyCount;
        int ammoEarned = EnergyManager.Instance.AmmoObj.MaxEnergyCount - EnergyManager.Instance.AmmoObj.CurrentEnergyCount;

        EnergyManager.Instance.SupplyObj.FullRechargeEnergy();
        EnergyManager.Instance.AmmoObj.FullRechargeEnergy();

        PvPSystem.UpdatePowerAndRank(MyProfile.Instance.PlayerId, MyProfile.Instance.Power);
        PvPSystem.UpdatePvPWinsRank(MyProfile.Instance.StatsObj.PvPBattleWon, PlayerLevelManager.Instance.CurrentPlayerLevel);

        // Each unlock lookup result is handed to NotificationSystem as returned; the indicator is
        // refreshed once after all five additions.
        List<UnitInfo> unlockUnitInfoList = MyProfile.Instance.UnitMgrObj.GetUnlockUnitsOnThisLevel(PlayerLevelManager.Instance.CurrentPlayerLevel);
        NotificationSystem.Instance.AddNotification(unlockUnitInfoList);

        MissionInfo missionInfo = MissionSystemManager.Instance.GetUnlockMissionOnThisLevel(PlayerLevelManager.Instance.CurrentPlayerLevel);
        NotificationSystem.Instance.AddNotification(missionInfo);

        SubMissionInfo subMissionInfo = MissionSystemManager.Instance.GetUnlockSubMissionOnThisLevel(PlayerLevelManager.Instance.CurrentPlayerLevel);
        NotificationSystem.Instance.AddNotification(subMissionInfo);

        List<MercenaryInfo> unlockMercenaryInfoList = MyProfile.Instance.MercenariesMgrObj.GetUnlockMercenariesOnThisLevel(PlayerLevelManager.Instance.CurrentPlayerLevel);
        NotificationSystem.Instance.AddNotification(unlockMercenaryInfoList);

        CaptainInfo captainInfo = MyProfile.Instance.CaptainsMgrObj.GetCaptainUnlockOnThisLevel(PlayerLevelManager.Instance.CurrentPlayerLevel);
        NotificationSystem.Instance.AddNotification(captainInfo);

        BaseUI.m_menuManager.bottomPanelMgr.UpdateNotificationsIndicator();


        List<Parameter> analyticsParameters = new List<Parameter>();
        analyticsParameters.Add(new Parameter("Level", m_playerLevelData.Level));
        analyticsParameters.Add(new Parameter("GoldReward", m_playerLevelData.GoldReward));
        analyticsParameters.Add(new Parameter("CashReward", m_playerLevelData.CashReward));
        analyticsParameters.Add(new Parameter("SkillPointsReward", m_playerLevelData.SkillPoints));
        CustomAnalyticsEvent.LogEvent("LevelUp", analyticsParameters);


        List<Parameter> refillSuppliesParameters = new List<Parameter>();
        refillSuppliesParameters.Add(new Parameter("Source", "LevelUp"));
        // Level-up refills are free, so both refill events log zero gold spent with Source
        // LevelUp.
        refillSuppliesParameters.Add(new Parameter("GoldSpent", 0));
        refillSuppliesParameters.Add(new Parameter("SuppliesEarned", suppliesEarned));
        CustomAnalyticsEvent.LogEvent("RefillSupplies", refillSuppliesParameters);


        List<Parameter> refillAmmoParameters = new List<Parameter>();
        refillAmmoParameters.Add(new Parameter("Source", "LevelUp"));
        refillAmmoParameters.Add(new Parameter("GoldSpent", 0));
        refillAmmoParameters.Add(new Parameter("AmmoEarned", ammoEarned));
        CustomAnalyticsEvent.LogEvent("RefillAmmo", refillAmmoParameters);
    }

    void OnDisable()
    {
        // The flag is cleared after triggering so the congratulation step fires once per setting
        // of SpOpsCompleted.
        if (m_spOpsCompleted)
        {
            BaseUI.m_menuManager.ftueMgr.TriggerFTUE(FTUEStep.FTUE_PRIMARY_SP_OPS_CONGRATULATION_SIX);
            m_spOpsCompleted = false;
        }
    }
    #endregion
    #region Public properties
    public static LevelUpPopup Instance
    {
        get { return m_instance; }
    }

    public bool SpOpsCompleted
    {
        get { return m_spOpsCompleted; }
        set { m_spOpsCompleted = value; }
    }

    public PlayerLevelData PlayerLevelDataObj
    {
        get { return m_playerLevelData; }
        set { m_playerLevelData = value; }
    }
    #endregion
    #region Delegate methods
    /// <summary>
    /// OnEnable changed balances and energy without touching the HUD, so the top and energy panels
    /// are refreshed here before closing.
    /// </summary>
    public void ContinueBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        TopPanelManager.Instance.UpdateCashPanel();
        TopPanelManager.Instance.UpdateGoldPanel();
        EnergyPanelManager.Instance.UpdateSuppyPanel();
        EnergyPanelManager.Instance.UpdateAmmoPanel();

        base.CloseDelegate();
        // During the first-time flow the tutorial moves to its next step and the primary step is
        // saved, both after the popup has been closed.
        if (!FTUEConfigManager.Instance.IsFTUECompleted)
        {
            BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
            FTUEConfigManager.Instance.SaveFTUEPrimaryStep();
        }
    }

    /// <summary>
    /// Refreshes the same panels as ContinueBtnDelegate but never advances or saves the tutorial
    /// step.
    /// </summary>
    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);

        TopPanelManager.Instance.UpdateCashPanel();
        TopPanelManager.Instance.UpdateGoldPanel();
        EnergyPanelManager.Instance.UpdateSuppyPanel();
        EnergyPanelManager.Instance.UpdateAmmoPanel();
    }
    #endregion
}
