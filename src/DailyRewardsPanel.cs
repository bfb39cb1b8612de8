/*
 * Fills the daily reward cards from the reward set for the player's current level and toggles the
 * claimed-today text. Each card gets the pack at its own index plus the shared availability and
 * collected-day values, and each card then decides its own look.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardsPanel : BasePanel
{
    public RewardsScreenManager rewardsScrMgr;
    [SerializeField]
    private DailyRewardCardPanel[] rewardCardList;
    [SerializeField]
    private GameObject todayRewardClaimedTxtObj;

    #region MonoBehaviour CALLBACKS
    void Awake()
    {
        base.Awake();
        todayRewardClaimedTxtObj.SetActive(false);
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

    public void FillDetails()
    {
        DailyRewardInfo rewardInfo = DailyRewardSystem.Instance.GetCurrentDailyRewardInfo(PlayerLevelManager.Instance.CurrentPlayerLevel);
        for (int i = 0; i < rewardCardList.Length; i++)
        {
            // The pack is assigned before the card's UpdatePanel, which reads it. RewardList needs
            // at least as many entries as rewardCardList.
            rewardCardList[i].RewardPackObj = rewardInfo.RewardList[i];
            rewardCardList[i].UpdatePanel(this, DailyRewardSystem.Instance.IsRewardAvaibleToCollect, DailyRewardSystem.Instance.RewardCollectedDay, i);
        }
        UpdatePanel();
    }

    public override void UpdatePanel()
    {
        // Shown once today's reward is claimed, hidden while a reward waits to be collected.
        if(!DailyRewardSystem.Instance.IsRewardAvaibleToCollect)
        {
            todayRewardClaimedTxtObj.SetActive(true);
        }
        else
        {
            todayRewardClaimedTxtObj.SetActive(false);
        }
    }

    private void OnDisable()
    {

    }
    #endregion
}
