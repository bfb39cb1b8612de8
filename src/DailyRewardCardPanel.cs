/*
 * Shows one day's reward in the daily reward strip and handles claiming it. DailyRewardsPanel sets
 * RewardPackObj and then calls UpdatePanel, which looks up the matching inventory item and chooses
 * the card's look by comparing its index with the collected-day count. Claiming records the
 * collection, adds the quantity to the inventory item and restores the card's starting material.
 * It then refreshes the parent panel, shows the feedback popup and logs an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Firebase.Analytics;

public class DailyRewardCardPanel : BaseUI
{
    [SerializeField]
    private Image cardBG;
    [SerializeField]
    private Image packBG;
    [SerializeField]
    private Image itemImg;
    [SerializeField]
    private Text itemNameTxt;
    [SerializeField]
    private Text itemQtyTxt;

    [SerializeField]
    private GameObject claimBtnObj;
    [SerializeField]
    private GameObject claimedObj;
    
    private RewardPack m_rewardPack;
    private InventoryItemInfo m_inventoryItemInfo;
    private DailyRewardsPanel m_dailyRewardsPanel;
    private Material m_greyMat;

    #region MonoBehaviour CALLBACKS
    void Awake()
    {
        base.Awake();
        claimBtnObj.SetActive(false);
        claimedObj.SetActive(false);
        // Keeps the material cardBG starts with, so ClaimBtnDelegate can put it back on all four
        // graphics after UpdatePanel has cleared it.
        m_greyMat = cardBG.material;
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
    #endregion


    #region CUSTOM_CALLBACKS
    private void OnEnable()
    {
    }

    public void UpdatePanel(DailyRewardsPanel basePanel, bool isAvailable, int collectedDay, int index)
    {
        m_dailyRewardsPanel = basePanel;
        // RewardPackObj must be set before this call, since the lookup reads its pack ID.
        m_inventoryItemInfo = InventorySystem.Instance.InventoryList.Find(x => x.PackId == m_rewardPack.RewardPackId);
        Texture2D tex = Resources.Load("images/inventory/" + m_inventoryItemInfo.PackImage) as Texture2D;
        if (tex != null)
            itemImg.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        itemNameTxt.text = string.Format("{0}", m_inventoryItemInfo.PackName);
        itemQtyTxt.text = string.Format("{0}", m_rewardPack.RewardQuantity);

        // With collectedDay 2, cards 0 and 1 keep their starting material and show the claimed
        // mark, while cards 2 and later have their materials cleared. Only card 2 gets the claim
        // button, and only when a reward is available.
        if (index >= collectedDay)
        {
            cardBG.material = null;
            packBG.material = null;
            itemImg.material = null;
            itemNameTxt.material = null;
        }
        else
        {
            claimedObj.SetActive(true);
        }
        if (isAvailable && collectedDay == index)
        {
            claimBtnObj.SetActive(true);
        }
    }

    public RewardPack RewardPackObj
    {
        set { m_rewardPack = value; }
        get { return m_rewardPack; }
    }

    public void ClaimBtnDelegate()
    {
        // Collection is recorded in DailyRewardSystem before the quantity is added and the card's
        // state changes.
        DailyRewardSystem.Instance.CollectDailyReward();
        m_inventoryItemInfo.AddQuantity(m_rewardPack.RewardQuantity);
        claimBtnObj.SetActive(false);
        claimedObj.SetActive(true);
        cardBG.material = m_greyMat;
        packBG.material = m_greyMat;
        itemImg.material = m_greyMat;
        itemNameTxt.material = m_greyMat;
        // The parent refresh comes after the collection, so it sees the updated availability when
        // it toggles its claimed-today text.
        m_dailyRewardsPanel.UpdatePanel();
        m_dailyRewardsPanel.rewardsScrMgr.rewardCollectFeedbackPanel.Show(m_inventoryItemInfo, m_rewardPack.RewardQuantity);
        //Log event
        List<Parameter> eventParameter = new List<Parameter>();
        // These values are read after CollectDailyReward, so the event reports the state once this
        // reward has been counted.
        eventParameter.Add(new Parameter("RewardIndex", DailyRewardSystem.Instance.RewardIndex));
        eventParameter.Add(new Parameter("Day", DailyRewardSystem.Instance.RewardCollectedDay));
        eventParameter.Add(new Parameter("RewardPackId", m_rewardPack.RewardPackId));
        eventParameter.Add(new Parameter("RewardQuantity", m_rewardPack.RewardQuantity));
        CustomAnalyticsEvent.LogEvent("DailyRewardCollected", eventParameter);
    }
    #endregion
}
