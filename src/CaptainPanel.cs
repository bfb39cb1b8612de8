/*
 * Shows one captain entry of the captains listing: name, image, rank, influence and command
 * capacity texts, and either a lock message, a recruit panel or a rank-up panel. FillDetails
 * stores the captain and its listing and sets everything up. UpdatePanel later refreshes the texts
 * and panels for the stored captain. The recruit, rank-up and info buttons all open the listing's
 * shared captain popup, pointed at this captain.
 */
using UnityEngine;
using UnityEngine.UI;
public class CaptainPanel : BasePanel 
{
	public Image panelImg, headerImg, captainImg;
	public Text captainNameTxt, influencingDetailTxt, commandCapacityTxt;
	public GameObject detailPanel, recruitPanel, rankupPanel;
	public Text rankUpTxt,costTxt;
	public GameObject rankUpBtn, maxedTxt;
	public GameObject lockPanel;
	public Text unlockTxt;

	/// <summary>
	/// Set only by FillDetails and read by every other member.
	/// </summary>
	private CaptainInfo m_captainInfo;
	private CaptainsListingPanel m_captainsListingPanel;

	void Awake () 
	{
		base.Awake ();
	}

	// Use this for initialization
	void Start () 
	{
		base.Start ();
	}

	// Update is called once per frame
	void Update () 
	{
		base.Update ();
	}

	/// <summary>
	/// Has no branch for a captain that is still locked, and it updates neither costTxt nor
	/// unlockTxt. A captain that is still locked therefore keeps the lock panel that FillDetails
	/// set.
	/// </summary>
	public override void UpdatePanel()
	{
		rankUpTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), m_captainInfo.CurrentRank);
		influencingDetailTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_influencing_detail_txt"), m_captainInfo.CurrentRankInfo.InfluencingPercentage, m_captainInfo.InfluencingFactor.InflueningStat.ToString(), m_captainInfo.InfluencingFactor.InfluencingCommandType.ToString());
		commandCapacityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_command_capacity_txt"), m_captainInfo.CaptainCommandType.ToString(), "#POPULATION", Utility.FormatNumber(m_captainInfo.CurrentRankInfo.CommmandCapacity, 2));

		// The captain is unlocked once the player's level reaches UnlockPlayerLevel. For example,
		// with unlock level 5, a player at level 5 sees the details and a player at level 4 sees
		// the lock panel.
		if(m_captainInfo.UnlockPlayerLevel <= PlayerLevelManager.Instance.CurrentPlayerLevel)
		{
			detailPanel.SetActive (true);
			lockPanel.SetActive (false);
			// With no material assigned, these Images draw with Unity's default UI material rather
			// than the one set on the prefab.
			panelImg.material = null;
			headerImg.material = null;
			captainImg.material = null;
			if(m_captainInfo.IsOwn)
			{
				rankupPanel.SetActive (true);
				recruitPanel.SetActive (false);
				// The cost is hidden for a captain the player owns. For one not owned, the cost
				// text keeps its current active state.
				costTxt.gameObject.SetActive (false);
				if(m_captainInfo.IsMaxRank)
				{
					rankUpBtn.SetActive(false);
					maxedTxt.SetActive(true);
				}
				else
				{
					rankUpBtn.SetActive(true);
					maxedTxt.SetActive(false);
				}
			}
			else
			{
				rankupPanel.SetActive (false);
				recruitPanel.SetActive (true);
			}
		}
	}
	public void FillDetails(CaptainInfo capInfo, CaptainsListingPanel listingPanel)
	{
		m_captainInfo = capInfo;
		m_captainsListingPanel = listingPanel;
		captainNameTxt.text = m_captainInfo.CaptainName;
		Texture2D img = Resources.Load("images/captains/listing/" + m_captainInfo.CaptainImageName) as Texture2D;
		if(img != null)
		{
			captainImg.sprite = Sprite.Create(img, new Rect(0,0,img.width,img.height), new Vector2(0.5f,0.5f));
		}
		rankUpTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), m_captainInfo.CurrentRank);
		influencingDetailTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_influencing_detail_txt"), m_captainInfo.CurrentRankInfo.InfluencingPercentage, m_captainInfo.InfluencingFactor.InflueningStat.ToString(), m_captainInfo.InfluencingFactor.InfluencingCommandType.ToString());
		commandCapacityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_command_capacity_txt"), m_captainInfo.CaptainCommandType.ToString(), "#POPULATION", Utility.FormatNumber(m_captainInfo.CurrentRankInfo.CommmandCapacity, 2));
		// The cost text is set only here, so UpdatePanel never refreshes it.
		costTxt.text = string.Format("#CASH {0}",Utility.FormatNumber(m_captainInfo.RecruitAndUpgradeCost, 2));

		if(m_captainInfo.UnlockPlayerLevel <= PlayerLevelManager.Instance.CurrentPlayerLevel)
		{
			detailPanel.SetActive (true);
			lockPanel.SetActive (false);
			panelImg.material = null;
			headerImg.material = null;
			captainImg.material = null;
			
			if(m_captainInfo.IsOwn)
			{
				rankupPanel.SetActive (true);
				recruitPanel.SetActive (false);
				costTxt.gameObject.SetActive (false);
				if(m_captainInfo.IsMaxRank)
				{
					rankUpBtn.SetActive(false);
					maxedTxt.SetActive(true);
				}
				else
				{
					rankUpBtn.SetActive(true);
					maxedTxt.SetActive(false);
				}
			}
			else
			{
				rankupPanel.SetActive (false);
				recruitPanel.SetActive (true);
			}
		}
		else
		{
			detailPanel.SetActive (false);
			lockPanel.SetActive (true);
			unlockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unlock_at_player_level"),m_captainInfo.UnlockPlayerLevel);
		}
	}

	/// <summary>
	/// Opens the same popup as the info button and, while the tutorial is unfinished, moves it one
	/// step forward.
	/// </summary>
	public void RecruitDelegate()
	{
		InfoBtnDelegate();
		if(FTUEConfigManager.Instance.IsFTUECompleted == false)
			BaseUI.m_menuManager.ftueMgr.NextFTUEStep();
	}
	
	public void RankUpDelegate()
	{
		InfoBtnDelegate();
	}
	
	/// <summary>
	/// Opens the mission screen with the current screen as its back target.
	/// </summary>
	public void GotoBtnDelegate()
	{
		BaseUI.m_menuManager.missionScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
		BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.missionScr);
	}
	
	/// <summary>
	/// The popup is shared by all entries of the listing, so its target fields are overwritten on
	/// each call before it is queued.
	/// </summary>
	public void InfoBtnDelegate()
	{
		m_captainsListingPanel.captainPopup.CaptainInfoObj = m_captainInfo;
		m_captainsListingPanel.captainPopup.BasePanelObj = this;
		m_captainsListingPanel.captainPopup.CaptainsListingPanelObj = m_captainsListingPanel;
		BaseUI.m_menuManager.ShowPopupInQueue(m_captainsListingPanel.captainPopup);
	}
}
