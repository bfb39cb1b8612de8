using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using System.Collections.Generic;

/// <summary>
/// A regular (freemium) captain's rank and stats, with recruit or rank-up for cash. CaptainInfoObj
/// must be set before showing. From the captains listing, BasePanelObj is the captain's card and
/// CaptainsListingPanelObj the listing; from the assignment reward, CaptainsListingPanelObj is null
/// and there is no card to refresh (BasePanelObj then still holds an earlier card).
/// </summary>
public class CaptainPopup : BasePopup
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
	private CaptainsListingPanel m_captainsListingPanel;
	#endregion

	#region UnityMethods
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

	void OnEnable()
	{
		base.OnEnable();
		Texture2D _captainTexture = Resources.Load("images/captains/popup/" + m_captainInfo.CaptainImageName) as Texture2D;
		if (_captainTexture != null)
		{
			captainImage.sprite = Sprite.Create(_captainTexture, new Rect(0f, 0f, _captainTexture.width, _captainTexture.height), new Vector2(0.5f, 0.5f));
		}

		captainNameTxt.text = m_captainInfo.CaptainName;
		UpdateDetailInfo();
	}

	/// <summary>
	/// Shows one state: locked, max rank, next rank locked, rank-up or recruit.
	/// </summary>
	void UpdateDetailInfo()
	{
		rankValTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), m_captainInfo.CurrentRank);
		influencingDetailTxt.SetNumber(m_captainInfo.CurrentRankInfo.InfluencingPercentage, string.Format(LangaugesTextManager.Instance.GetTextById("cust_influencing_detail_txt"), "{0}", m_captainInfo.InfluencingFactor.InflueningStat.ToString(), m_captainInfo.InfluencingFactor.InfluencingCommandType.ToString()));
		commandCapacityStatsValTxt.SetNumber(m_captainInfo.CurrentRankInfo.CommmandCapacity, string.Format(LangaugesTextManager.Instance.GetTextById("custom_command_capacity_txt"), m_captainInfo.CaptainCommandType.ToString(), "#POPULATION", "{0}"));
		unlockPanel.SetActive(false);
		maxRankPanel.SetActive(false);
		recruitBtn.SetActive(false);
		rankUpBtn.SetActive(false);
		rankUpUnlockPanel.SetActive(false);
		costTxt.gameObject.SetActive(false);
		rankValTxt.gameObject.SetActive(false);
		if (m_captainInfo.UnlockPlayerLevel <= PlayerLevelManager.Instance.CurrentPlayerLevel)
		{
			costTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(m_captainInfo.RecruitAndUpgradeCost, 2));
			if (m_captainInfo.IsOwn)
			{
				rankValTxt.gameObject.SetActive(true);
				if (m_captainInfo.IsMaxRank)
				{
					maxRankPanel.SetActive(true);
					reachedMaxRankTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_captain_reached_high_rank"), m_captainInfo.CaptainName);
				}
				else if (m_captainInfo.NextRankInfo.UnlockPlayerLevel > PlayerLevelManager.Instance.CurrentPlayerLevel)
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
		get { return m_captainInfo; }
		set { m_captainInfo = value; }
	}

	public BasePanel BasePanelObj
	{
		get { return m_basePanel; }
		set { m_basePanel = value; }
	}

	public CaptainsListingPanel CaptainsListingPanelObj
	{
		get { return m_captainsListingPanel; }
		set { m_captainsListingPanel = value; }
	}
	#endregion

	/// <summary>
	/// The captain's influence, capacity and power changed: units, power, this popup and the card.
	/// </summary>
	void UpdateAfterChange()
	{
		MyProfile.Instance.UnitMgrObj.SetupInfluencingPercetage(MyProfile.Instance.CaptainsMgrObj, MyProfile.Instance.MercenariesMgrObj, MyProfile.Instance.StatsObj.AttackBonus, MyProfile.Instance.StatsObj.DefenseBonus, MyProfile.Instance.StatsObj.HealthBonus, MyProfile.Instance.MilitaryDrillsMgrObj);
		TopPanelManager.Instance.UpdatePower();
		UpdateDetailInfo();
		if (m_captainsListingPanel != null)
		{
			m_basePanel.UpdatePanel();
		}
	}

	/// <summary>
	/// Does not check the balance: the delegate checks it, or it runs as the not-enough popup's
	/// listener once the shortfall is bought.
	/// </summary>
	void RecruitUsingCash()
	{
		long _cost = m_captainInfo.RecruitAndUpgradeCost;
		MyProfile.Instance.CurrencyBalance.SubtrackCash(_cost);
		TopPanelManager.Instance.UpdateCashPanel();
		m_captainInfo.Recruit();
		UpdateAfterChange();
		List<Parameter> _parameterList = new List<Parameter>();
		_parameterList.Add(new Parameter("CaptainID", m_captainInfo.CaptainID));
		_parameterList.Add(new Parameter("CashSpent", _cost));
		CustomAnalyticsEvent.LogEvent("CaptainRecruit", _parameterList);
	}

	/// <summary>
	/// Cash is charged only when Upgrade succeeds. The cost is read first, since it becomes the
	/// following rank's afterwards.
	/// </summary>
	void RankUpUsingCash()
	{
		long _cost = m_captainInfo.RecruitAndUpgradeCost;
		if (m_captainInfo.Upgrade())
		{
			MyProfile.Instance.CurrencyBalance.SubtrackCash(_cost);
			TopPanelManager.Instance.UpdateCashPanel();
			UpdateAfterChange();
			List<Parameter> _parameterList = new List<Parameter>();
			_parameterList.Add(new Parameter("CaptainID", m_captainInfo.CaptainID));
			_parameterList.Add(new Parameter("CashSpent", _cost));
			CustomAnalyticsEvent.LogEvent("CaptainUpgraded", _parameterList);
		}
	}

	/// <summary>
	/// Short cash asks for the shortfall (bought with gold); the action then completes as its
	/// listener. This popup closes while that one is queued.
	/// </summary>
	void PayWithCash(System.Action action)
	{
		long _cost = m_captainInfo.RecruitAndUpgradeCost;
		if (MyProfile.Instance.CurrencyBalance.BalanceCash >= _cost)
		{
			action();
		}
		else
		{
			NotEnoughResourcePopup.Instance.ResourceType = NotEnoughResourcePopup.eResourceType.Cash;
			NotEnoughResourcePopup.Instance.Quantity = _cost - MyProfile.Instance.CurrencyBalance.BalanceCash;
			NotEnoughResourcePopup.Instance.AddListner(action);
			BaseUI.m_menuManager.ShowPopupInQueue(NotEnoughResourcePopup.Instance);
			base.CloseDelegate();
		}
	}

	public void RecruitDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		PayWithCash(RecruitUsingCash);
	}

	public void RankUpDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		PayWithCash(RankUpUsingCash);
	}

	public void GotoDelegate()
	{
		SoundController.Instance.PlayClip(eSoundType.Click);
		BaseUI.m_menuManager.missionScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
		BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.missionScr);
	}

	public void CloseDelegate()
	{
		base.CloseDelegate();
		SoundController.Instance.PlayClip(eSoundType.BackOrClose);
	}
}
