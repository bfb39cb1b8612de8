using UnityEngine;

/// <summary>
/// The daily rewards screen: the week's cards of the DailyRewardsPanel and the feedback shown when
/// one is claimed.
/// </summary>
public class RewardsScreenManager : BaseScreen
{
	public DailyRewardsPanel dailyRewardsPanel;
	public RewardCollectFeedbackPanel rewardCollectFeedbackPanel;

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

	/// <summary>
	/// The cards are filled on every showing, since the day to claim changes with the date. Invoke
	/// defers it past the cards' own Awake (which hides their claim button on the first showing).
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		Invoke("FillDailyRewards", 0);
	}

	private void FillDailyRewards()
	{
		dailyRewardsPanel.FillDetails();
	}

	public override void OnDisable()
	{
		rewardCollectFeedbackPanel.gameObject.SetActive(false);
	}
}
