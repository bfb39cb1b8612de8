/*
 * Shows one captain card (name, image, influence, command capacity, rank, cost) and picks among
 * four states: locked, recruit, rank-up, or maxed. The choice depends on the player's level
 * against the captain's unlock level, on ownership, and on the next rank's unlock level.
 * FillDetails must run first; UpdatePanel refreshes the texts and the unlocked-state panels
 * afterwards. The recruit, upgrade and info buttons all open the same premium-captain popup for
 * this captain, while the goto button opens the mission screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class PremiumCaptainPanel : BasePanel
{

    public Image panelImg;
    public Image headerImg;
    public Image captainBgImg;
    
    public Text captainNameTxt;
    public Image captainImg;
    public Text influencingDetailTxt;
    public Text commandCapacityTxt;
    public GameObject detailPanel;
    public GameObject recruitPanel;
    public GameObject rankupPanel;
    public Text rankUpTxt;
    public Text costTxt;
    public GameObject lockPanel;
    public Text unlockTxt;
    public GameObject rankupBtn;
    public GameObject lockRankupBtn;
    public GameObject maxedTxt;

    /// <summary>
    /// Set by FillDetails and read by every method.
    /// </summary>
    CaptainInfo m_captainInfo;
    CaptainsListingPanel m_captainsListingPanel;

    void Awake()
    {
        base.Awake();
    }
    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    void Update()
    {
        base.Update();
    }
    
    /// <summary>
    /// Refreshes the same texts and unlocked-state panels as FillDetails. When the captain is still
    /// locked it changes no panels, so the lock view that FillDetails set stays in place.
    /// </summary>
    public override void UpdatePanel()
    {
        rankUpTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), m_captainInfo.CurrentRank);
        influencingDetailTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_influencing_detail_txt"), m_captainInfo.CurrentRankInfo.InfluencingPercentage, m_captainInfo.InfluencingFactor.InflueningStat.ToString(), m_captainInfo.InfluencingFactor.InfluencingCommandType.ToString());
        commandCapacityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_command_capacity_txt"), m_captainInfo.CaptainCommandType.ToString(), "#POPULATION", Utility.FormatNumber(m_captainInfo.CurrentRankInfo.CommmandCapacity, 2));
        costTxt.text = string.Format("#GOLD {0}", Utility.FormatNumber(m_captainInfo.RecruitAndUpgradeCost, 2));
        // The test is inclusive: unlock level 5 with player level 5 counts as unlocked.
        if (m_captainInfo.UnlockPlayerLevel <= PlayerLevelManager.Instance.CurrentPlayerLevel)
        {
            detailPanel.SetActive(true);
            lockPanel.SetActive(false);
            // Setting these materials to null returns the images to Unity's default UI material,
            // dropping any material assigned in the editor.
            panelImg.material = null;
            headerImg.material = null;
            captainBgImg.material = null;
            captainImg.material = null;
            if (m_captainInfo.IsOwn)
            {
                rankupPanel.SetActive(true);
                recruitPanel.SetActive(false);
                // At max rank the cost text and both rank-up buttons are hidden and only the maxed
                // label shows.
                if (m_captainInfo.IsMaxRank)
                {
                    costTxt.gameObject.SetActive(false);
                    lockRankupBtn.SetActive(false);
                    rankupBtn.SetActive(false);
                    maxedTxt.SetActive(true);
                }
                else
                {
                    maxedTxt.SetActive(false);
                    // Example: next rank needs level 10 and the player is 9, so the locked button
                    // shows; at 10 the active button shows instead.
                    if (m_captainInfo.NextRankInfo.UnlockPlayerLevel > PlayerLevelManager.Instance.CurrentPlayerLevel)
                    {
                        lockRankupBtn.SetActive(true);
                        rankupBtn.SetActive(false);
                    }
                    else
                    {
                        lockRankupBtn.SetActive(false);
                        rankupBtn.SetActive(true);
                    }
                }
            }
            else
            {
                rankupPanel.SetActive(false);
                recruitPanel.SetActive(true);
            }
        }
    }

    public void FillDetails(CaptainInfo capInfo , CaptainsListingPanel listingPanel)
    {
        m_captainInfo = capInfo;
        m_captainsListingPanel = listingPanel;
        captainNameTxt.text = m_captainInfo.CaptainName;
        // Loaded from Resources at images/captains/listing/<CaptainImageName>; if that texture is
        // missing, the previous sprite stays.
        Texture2D captainImgData = Resources.Load("images/captains/listing/" + m_captainInfo.CaptainImageName) as Texture2D;
        if (captainImgData != null)
        {
			captainImg.sprite = Sprite.Create(captainImgData, new Rect(0, 0, captainImgData.width, captainImgData.height), new Vector2(0.5f, 0.5f));
        }
        
        influencingDetailTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_influencing_detail_txt"), m_captainInfo.CurrentRankInfo.InfluencingPercentage, m_captainInfo.InfluencingFactor.InflueningStat.ToString(), m_captainInfo.InfluencingFactor.InfluencingCommandType.ToString());
        commandCapacityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_command_capacity_txt"), m_captainInfo.CaptainCommandType.ToString(), "#POPULATION", Utility.FormatNumber(m_captainInfo.CurrentRankInfo.CommmandCapacity, 2));
        rankUpTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_rank_txt"), m_captainInfo.CurrentRank);
        costTxt.text = string.Format("#GOLD {0}", Utility.FormatNumber(m_captainInfo.RecruitAndUpgradeCost, 2));
        if (m_captainInfo.UnlockPlayerLevel <= PlayerLevelManager.Instance.CurrentPlayerLevel)
        {
            detailPanel.SetActive(true);
            lockPanel.SetActive(false);
            panelImg.material = null;
            headerImg.material = null;
            captainBgImg.material = null;
            captainImg.material = null;
            if (m_captainInfo.IsOwn)
            {
                rankupPanel.SetActive(true);
                recruitPanel.SetActive(false);
                if (m_captainInfo.IsMaxRank)
                {
                    costTxt.gameObject.SetActive(false);
                    lockRankupBtn.SetActive(false);
                    rankupBtn.SetActive(false);
                    maxedTxt.SetActive(true);
                }
                else
                {
                    maxedTxt.SetActive(false);
                    if (m_captainInfo.NextRankInfo.UnlockPlayerLevel > PlayerLevelManager.Instance.CurrentPlayerLevel)
                    {
                        lockRankupBtn.SetActive(true);
                        rankupBtn.SetActive(false);
                    }
                    else
                    {
                        lockRankupBtn.SetActive(false);
                        rankupBtn.SetActive(true);
                    }
                }
            }
            else
            {
                rankupPanel.SetActive(false);
                recruitPanel.SetActive(true);
            }
        }
        else
        {
            // Locked captains show only the lock panel, with the unlock level filled into the
            // localized text.
            detailPanel.SetActive(false);
            lockPanel.SetActive(true);
            unlockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unlock_at_player_level"), m_captainInfo.UnlockPlayerLevel);
        }
    }
    
    public void RecruitDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        // The popup receives the captain and this panel, so it has a reference back to the card
        // that opened it.
        m_captainsListingPanel.premiumCaptainPopup.CaptainInfoObj = m_captainInfo;
        m_captainsListingPanel.premiumCaptainPopup.BasePanelObj = this;
        BaseUI.m_menuManager.ShowPopupInQueue(m_captainsListingPanel.premiumCaptainPopup);
    }

    public void UpgradeDelegate()
    {
        // Upgrade and Info both reuse RecruitDelegate, so all three buttons open the same popup
        // and play the click sound.
        RecruitDelegate();
    }

    public void GotoBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);
        // The back target is the screen current at the time of the click, so leaving the mission
        // screen returns there.
        BaseUI.m_menuManager.missionScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.missionScr);
    }
    
    public void InfoBtnDelegate()
    {
        RecruitDelegate();
    }
    
}
