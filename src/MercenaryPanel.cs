/*
 * Renders one mercenary card in one of three states: locked below UnlockLevel, hireable, or hired
 * with a contract countdown and an extend option. The listing panel calls FillDetails once to
 * store the MercenaryInfo and its owner and to fill all the text. UpdatePanel later reapplies the
 * cost and state logic from that stored info. While the mercenary is hired, the CountDownTimer is
 * given ContractEnd as a listener, and OnApplicationPause resets the timer from TimeRemaining when
 * the app resumes. The hire and info buttons both open the listing panel's mercenary popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class MercenaryPanel : BasePanel
{
    [SerializeField]
    private Image panelImg = null;

    [SerializeField]
    private Image headerImg = null;

    [SerializeField]
    private Image mercBGImg = null;

    [SerializeField]
    private Image mercImg = null;

    [SerializeField]
    private Text mercNameTxt = null;

    [SerializeField]
    private Text influencingDetailTxt = null;

    [SerializeField]
    private Text costTxt = null;

    [SerializeField]
    private Text inflationRateTxt = null;

    [SerializeField]
    private Text contractTimeTxt = null;

    [SerializeField]
    private GameObject hirePanel = null;

    [SerializeField]
    private GameObject extendPanel = null;

    [SerializeField]
    private GameObject unlockPanel = null;

    [SerializeField]
    private CountDownTimer contractRemaining = null;

    [SerializeField]
    private Text unlockTxt = null;

    [SerializeField]
    private GameObject extendBtnObj = null;

    [SerializeField]
    private GameObject maxTimeObj = null;

    /// <summary>
    /// Read from config in Awake. Extension is offered only while the remaining time plus one more
    /// ContractTime stays within this value.
    /// </summary>
    private long maxContractTime;

    /// <summary>
    /// Null until FillDetails runs. UpdatePanel, OnApplicationPause and the button handlers all
    /// read it, so FillDetails must be called first.
    /// </summary>
    private MercenaryInfo m_mercenaryInfo = null;
    private MercenariesListingPanel m_mercenariesListingPanel = null;

    public MercenaryPanel()
    {

    }

    private void Awake()
    {
        base.Awake();
        this.maxContractTime = GameConfigDataManager.Instance.ConfigDataList["merc_max_contract_time"];
        
    }

    private void Start()
    {
        base.Start();
    }

    private void Update()
    {
        base.Update();
    }

    private void OnApplicationPause(bool pause)
    {
        // The timer is resynced only on resume (pause is false) and only while it is active. It is
        // reset from the info's TimeRemaining rather than from its own count.
        if (!pause && this.contractRemaining.IsActive)
        {
            long timeLeft = this.m_mercenaryInfo.TimeRemaining;
            if (timeLeft > 0)
            {
                this.contractRemaining.SetTime(timeLeft, LangaugesTextManager.Instance.GetTextById("cust_time_remaining"));
            }
            else
            {
                // If the contract ran out during the pause, the timer is stopped and ContractEnd
                // is deferred with a zero-delay Invoke.
                this.contractRemaining.IsActive = false;
                Invoke("ContractEnd", 0f);
            }
        }
    }

    public override void UpdatePanel()
    {
        // While the mercenary is still locked, nothing changes here and the locked layout from
        // FillDetails stays in place.
        if (this.m_mercenaryInfo.UnlockLevel <= PlayerLevelManager.Instance.CurrentPlayerLevel)
        {
            // The currency token in front of the formatted cost follows CostType: Gold gives
            // #GOLD, and anything else gives #CASH.
            if (this.m_mercenaryInfo.CostType == eCurrencyType.Gold)
            {
                this.costTxt.text = string.Format("#GOLD {0}", Utility.FormatNumber(this.m_mercenaryInfo.HireCost, 2));
            }
            else
            {
                this.costTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(this.m_mercenaryInfo.HireCost, 2));
            }
            // A null material makes each UI Image fall back to its default material.
            this.panelImg.material = null;
            this.headerImg.material = null;
            this.mercBGImg.material = null;
            this.mercImg.material = null;
            this.unlockPanel.SetActive(false);
            this.costTxt.gameObject.SetActive(true);
            this.inflationRateTxt.gameObject.SetActive(true);

            if (this.m_mercenaryInfo.IsHired)
            {
                this.hirePanel.SetActive(false);
                this.extendPanel.SetActive(true);
                // Registers ContractEnd for the moment the timer finishes, then starts the timer
                // from the info's current TimeRemaining.
                this.contractRemaining.AddListner(this.ContractEnd);
                this.contractRemaining.SetTime(this.m_mercenaryInfo.TimeRemaining, LangaugesTextManager.Instance.GetTextById("cust_time_remaining"));

                // With TimeRemaining 3600, ContractTime 7200 and a cap of 10000, the sum is 10800.
                // That is over the cap, so extension is hidden.
                long remainingAfterExtension = m_mercenaryInfo.TimeRemaining + m_mercenaryInfo.ContractTime;

                // The comparison is strict, so a sum exactly equal to the cap still allows
                // extension.
                if (remainingAfterExtension > maxContractTime)
                {
                    maxTimeObj.SetActive(true);
                    extendBtnObj.SetActive(false);
                    // These lines override the SetActive(true) calls above for the cost and
                    // inflation texts.
                    costTxt.gameObject.SetActive(false);
                    inflationRateTxt.gameObject.SetActive(false);
                }
                else
                {
                    this.maxTimeObj.SetActive(false);
                    this.extendBtnObj.SetActive(true);
                }
            }
            else
            {
                this.extendPanel.SetActive(false);
                this.hirePanel.SetActive(true);
            }
        }
    }

    public void FillDetails(MercenaryInfo mercInfo, MercenariesListingPanel listingPanel)
    {
        this.m_mercenaryInfo = mercInfo;
        this.m_mercenariesListingPanel = listingPanel;
        this.mercNameTxt.text = this.m_mercenaryInfo.MercenaryName;

        // If no texture loads from this Resources path, mercImg keeps the sprite it already has.
        Texture2D imageTexture = Resources.Load("images/mercenaries/listing/" + this.m_mercenaryInfo.ImageName) as Texture2D;
        if (imageTexture != null)
        {
            // The sprite covers the whole texture and has a centered pivot.
            this.mercImg.sprite = Sprite.Create(imageTexture, new Rect(0, 0, imageTexture.width, imageTexture.height), new Vector2(0.5f, 0.5f)); ;
        }

        // The template receives the percentage, the stat name and the unit type name as {0}, {1}
        // and {2}.
        this.influencingDetailTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_influencing_detail_txt"), this.m_mercenaryInfo.InfluencingPercentage, this.m_mercenaryInfo.InfluencingFactor.InflueningStat.ToString(), this.m_mercenaryInfo.InfluencingFactor.InfluencingUnitType.ToString());
        if (this.m_mercenaryInfo.CostType == eCurrencyType.Gold)
        {
            this.costTxt.text = string.Format("#GOLD {0}", Utility.FormatNumber(this.m_mercenaryInfo.HireCost, 2));
        }
        else
        {
            this.costTxt.text = string.Format("#CASH {0}", Utility.FormatNumber(this.m_mercenaryInfo.HireCost, 2));
        }

        // A percentage of 0 or below leaves the inflation text empty.
        if (this.m_mercenaryInfo.InflationPercentage > 0f)
        {
            this.inflationRateTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_inflation_rate_txt"), this.m_mercenaryInfo.InflationPercentage);
        }
        else
        {
            this.inflationRateTxt.text = string.Empty;
        }
        this.contractTimeTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_contract_time"), Utility.FormatTime(this.m_mercenaryInfo.ContractTime));

        // The locked state hides the hire panel, the extend panel, the cost and the inflation
        // text, and shows the level at which the mercenary unlocks.
        if (this.m_mercenaryInfo.UnlockLevel > PlayerLevelManager.Instance.CurrentPlayerLevel)
        {
            this.unlockPanel.SetActive(true);
            this.hirePanel.SetActive(false);
            this.extendPanel.SetActive(false);
            this.costTxt.gameObject.SetActive(false);
            this.inflationRateTxt.gameObject.SetActive(false);
            this.unlockTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("custom_unlock_at_player_level"), this.m_mercenaryInfo.UnlockLevel);
        }
        else
        {

            // This branch repeats the logic of UpdatePanel's unlocked branch, so a change to one
            // must be made to both.
            this.panelImg.material = null;
            this.headerImg.material = null;
            this.mercBGImg.material = null;
            this.mercImg.material = null;
            this.unlockPanel.SetActive(false);
            this.costTxt.gameObject.SetActive(true);
            this.inflationRateTxt.gameObject.SetActive(true);

            if (this.m_mercenaryInfo.IsHired)
            {
                this.hirePanel.SetActive(false);
                this.extendPanel.SetActive(true);
                this.contractRemaining.AddListner(this.ContractEnd);
                this.contractRemaining.SetTime(this.m_mercenaryInfo.TimeRemaining, LangaugesTextManager.Instance.GetTextById("cust_time_remaining"));

                long remainingAfterExtension = m_mercenaryInfo.TimeRemaining + m_mercenaryInfo.ContractTime;
                if (remainingAfterExtension > maxContractTime)
                {
                    maxTimeObj.SetActive(true);
                    extendBtnObj.SetActive(false);
                    costTxt.gameObject.SetActive(false);
                    inflationRateTxt.gameObject.SetActive(false);
                }
                else
                {
                    maxTimeObj.SetActive(false);
                    extendBtnObj.SetActive(true);
                }
            }
            else
            {
                this.extendPanel.SetActive(false);
                this.hirePanel.SetActive(true);
            }
        }
    }

    public void HireDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        // The popup belongs to the listing panel, so its mercenary and source panel are
        // overwritten before each queueing.
        this.m_mercenariesListingPanel.mercenaryPopup.MercenaryInfoObj = this.m_mercenaryInfo;
        this.m_mercenariesListingPanel.mercenaryPopup.BasePanelObj = this;
        BaseUI.m_menuManager.ShowPopupInQueue(this.m_mercenariesListingPanel.mercenaryPopup);
    }

    /// <summary>
    /// The info button opens the same popup as the hire button.
    /// </summary>
    public void InfoBtmDelegate()
    {
        this.HireDelegate();
    }

    public void GotoBtnDelegate()
    {
        SoundController.Instance.PlayClip(eSoundType.Click);

        // The current screen is recorded as the mission screen's backScreenObj before switching to
        // the mission screen.
        BaseUI.m_menuManager.missionScr.backScreenObj = BaseUI.m_menuManager.CurrentScreen;
        BaseUI.m_menuManager.ShowScreen(BaseUI.m_menuManager.missionScr);
    }

    private void ContractEnd()
    {
        // If the info still reports the mercenary as hired, the panels are left unchanged.
        if (!this.m_mercenaryInfo.IsHired)
        {
            this.hirePanel.SetActive(true);
            this.extendPanel.SetActive(false);
        }
    }
}
