/*
 * Shows one captain's portrait, name, rank and stats, and offers recruiting or ranking up for gold
 * depending on unlock level, ownership and rank. CaptainInfoObj must be set before the popup is
 * enabled, and BasePanelObj before any purchase, because both are dereferenced without checks.
 * OnEnable loads the image and calls UpdateDetailInfo, which also reruns after each successful
 * purchase so the open popup shows the new rank. A purchase deducts gold, recomputes unit
 * influencing percentages from the profile's captains, mercenaries, stat bonuses and drills,
 * refreshes power and the parent panel, and logs analytics. A gold shortfall hands off to
 * NotEnoughResourcePopup instead.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using System.Collections.Generic;

public class PremiumCaptainPopup : BasePopup 
{
    #region Variables
    public Image captainImage;
    public Text captainNameTxt;
    public Text rankValTxt;
    public NumberChangeNotification influencingDetailTxt;
    public NumberChangeNotification commandCapacityStatsValTxt;
    public Text costTxt;
    public GameObject recruitBtn;
    public GameObject rankUpBtn;
    public GameObject unlockPanel;
    public GameObject rankUpUnlockPanel;
    public GameObject maxRankPanel;
    public Text reachedMaxRankTxt;
    public Text unlockTxt;
    public Text rankupUnlockTxt;

    private CaptainInfo m_captainInfo;
    private BasePanel m_basePanel;
    #endregion
    
    #region UnityMethods
    // Use this for initialization
    void Awake()
    {
        base.Awake();
    }

    void Start () {
        base.Start();
    }

	// Update is called once per frame
	void Update () {
        base.Update();
	}

    void OnEnable()
    {
        base.OnEnable();
        // If the texture is missing, the previous sprite stays in place instead of the popup
        // failing.
        Texture2D _captainTexture = Resources.Load("images/captains/popup/" + m_captainInfo.CaptainImageName) as Texture2D;
        if (_captainTexture != null)
        {
            captainImage.sprite = Sprite.Create(_captainTexture, new Rect(0f, 0f, _captainTexture.width, _captainTexture.height), new Vector2(0.5f, 0.5f));
        }

        captainNameTxt.text = m_captainInfo.CaptainName;
        UpdateDetailInfo();
    }

    void UpdateDetailInfo()
    {
        rankValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), m_captainInfo.CurrentRank);
        // "{0}" is passed as a format argument so the formatted template keeps a literal {0} slot
        // while the stat and command type names are filled in. The number itself is handed
        // separately to SetNumber.
        influencingDetailTxt.SetNumber(m_captainInfo.CurrentRankInfo.InfluencingPercentage, string.Format(LangaugesTextManager.Instance.GetTextById("cust_influencing_detail_txt"), "{0}", m_captainInfo.InfluencingFactor.InflueningStat.ToString(), m_captainInfo.InfluencingFactor.InfluencingCommandType.ToString()));
        commandCapacityStatsValTxt.SetNumber(m_captainInfo.CurrentRankInfo.CommmandCapacity, string.Format(LangaugesTextManager.Instance.GetTextById("custom_command_capacity_txt"), m_captainInfo.CaptainCommandType.ToString(), "#POPULATION", "{0}"));
        // Every state widget is hidden first so the branches below alone decide what is visible,
        // even when the popup is refreshed after a purchase.
        unlockPanel.SetActive(false);
        maxRankPanel.SetActive(false);
        recruitBtn.SetActive(false);
        rankUpBtn.SetActive(false);
        rankUpUnlockPanel.SetActive(false);
        costTxt.gameObject.SetActive(false);
        rankValTxt.gameObject.SetActive(false);
        // There are five outcomes: the captain is locked, owned at max rank, owned with the next
        // rank locked by player level, owned and upgradable, or unlocked but not owned. Example:
        // with unlock level 5, player level 7, owned, not at max rank, and a next rank that needs
        // level 9, only the rank-up unlock panel and the rank text appear, and the panel shows 9.
        if (m_captainInfo.UnlockPlayerLevel <= PlayerLevelManager.Instance.CurrentPlayerLevel)
        {
            // The cost text is filled for every unlocked captain but made visible only in the two
            // branches that offer a purchase.
            costTxt.text = string.Format("#GOLD {0}", Utility.FormatNumber(m_captainInfo.RecruitAndUpgradeCost, 2));
            if (m_captainInfo.IsOwn)
            {
                rankValTxt.gameObject.SetActive(true);
                if (m_captainInfo.IsMaxRank)
                {
                    maxRankPanel.SetActive(true);
                    reachedMaxRankTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_captain_reached_high_rank"), m_captainInfo.CaptainName);
                }
                else if(m_captainInfo.NextRankInfo.UnlockPlayerLevel > PlayerLevelManager.Instance.CurrentPlayerLevel)
                {
                    rankUpUnlockPanel.SetActive(true);
                    rankupUnlockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unlock_at_player_level"), m_captainInfo.NextRankInfo.UnlockPlayerLevel);
                }
                else
                {
                    costTxt.gameObject.SetActive(true);
                    rankUpBtn.SetActive(true);
                }
            }
            else
            {
                costTxt.gameObject.SetActive(true);
                recruitBtn.SetActive(true);
            }
        }
        else
        {
            unlockPanel.SetActive(true);
            unlockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unlock_at_player_level"), m_captainInfo.UnlockPlayerLevel);
        }
    }
    #endregion

    #region Properties
    public CaptainInfo CaptainInfoObj
    {
        get
        {
            return m_captainInfo;
        }
        set
        {
            m_captainInfo = value;
        }
    }

    public BasePanel BasePanelObj
    {
        get
        {
            return m_basePanel;
        }
        set
        {
            m_basePanel = value;
        }
    }
    #endregion

    public void RecruitDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        long _cost = m_captainInfo.RecruitAndUpgradeCost;
        if(MyProfile.Instance.CurrencyBalance.BalanceGold >= _cost)
        {
            // Unlike UpgradeDelegate, gold here is deducted before Recruit is called, and whatever
            // Recruit does, it is not checked.
            MyProfile.Instance.CurrencyBalance.SubtrackGold(_cost);
            TopPanelManager.Instance.UpdateGoldPanel();
            m_captainInfo.Recruit();
            // Influencing percentages depend on the owned captains, so they are recomputed after
            // recruiting and before the power display is refreshed.
            MyProfile.Instance.UnitMgrObj.SetupInfluencingPercetage(MyProfile.Instance.CaptainsMgrObj, MyProfile.Instance.MercenariesMgrObj, MyProfile.Instance.StatsObj.AttackBonus, MyProfile.Instance.StatsObj.DefenseBonus, MyProfile.Instance.StatsObj.HealthBonus, MyProfile.Instance.MilitaryDrillsMgrObj);
            TopPanelManager.Instance.UpdatePower();
            UpdateDetailInfo();
            m_basePanel.UpdatePanel();
            List<Parameter> _parameterList = new List<Parameter>();
            _parameterList.Add(new Parameter("CaptainID", m_captainInfo.CaptainID));
            _parameterList.Add(new Parameter("GoldSpent", _cost));
            CustomAnalyticsEvent.LogEvent("CaptainRecruit", _parameterList);
        }
        else
        {
            // Example shortfall: a cost of 1000 with 650 gold queues the gold popup asking for
            // 350, and then this popup closes.
            long _valueNeedToAdd = _cost - MyProfile.Instance.CurrencyBalance.BalanceGold;
            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
            NotEnoughResourcePopup.Instance.Quantity = _valueNeedToAdd;
            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
            base.CloseDelegate();
        }
    }

    public void UpgradeDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        long _cost = m_captainInfo.RecruitAndUpgradeCost;
        if (MyProfile.Instance.CurrencyBalance.BalanceGold >= _cost)
        {
            // Gold is spent only when Upgrade reports success; a false result leaves the balance
            // and the display unchanged.
            if (m_captainInfo.Upgrade())
            {
                MyProfile.Instance.UnitMgrObj.SetupInfluencingPercetage(MyProfile.Instance.CaptainsMgrObj, MyProfile.Instance.MercenariesMgrObj, MyProfile.Instance.StatsObj.AttackBonus, MyProfile.Instance.StatsObj.DefenseBonus, MyProfile.Instance.StatsObj.HealthBonus, MyProfile.Instance.MilitaryDrillsMgrObj);
                TopPanelManager.Instance.UpdatePower();
                MyProfile.Instance.CurrencyBalance.SubtrackGold(_cost);
                TopPanelManager.Instance.UpdateGoldPanel();
                UpdateDetailInfo();
                m_basePanel.UpdatePanel();
                List<Parameter> _parameterList = new List<Parameter>();
                _parameterList.Add(new Parameter("CaptainID", m_captainInfo.CaptainID));
                _parameterList.Add(new Parameter("GoldSpent", _cost));
                CustomAnalyticsEvent.LogEvent("CaptainUpgraded", _parameterList);
            }
        }
        else
        {
            long _valueNeedToAdd = _cost - MyProfile.Instance.CurrencyBalance.BalanceGold;
            NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Gold;
            NotEnoughResourcePopup.Instance.Quantity = _valueNeedToAdd;
            BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
            base.CloseDelegate();
        }
    }

    public void GotoDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        // Sets the mission screen's back target to the current screen before switching to it.
        BaseUI.m_menuManager.missionScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.missionScr);
    }

    public void CloseDelegate()
    {
        base.CloseDelegate();
        SoundController.Instance.PlayClip(eSoundType.BackOrClose);
    }
}
