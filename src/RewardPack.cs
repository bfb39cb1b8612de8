using GameSparks.Core;

/// <summary>
/// One day's reward: RewardQuantity packs of the inventory pack RewardPackId ("pack_id",
/// "quantity").
/// </summary>
public class RewardPack
{
	private string m_rewardPackId;
	private int m_rewardQuantity;

	public RewardPack(GSData data)
	{
		m_rewardPackId = data.GetString("pack_id");
		m_rewardQuantity = (int)data.GetInt("quantity");
	}

	public string RewardPackId {
		get {
			return m_rewardPackId;
		}
	}

	public int RewardQuantity {
		get {
			return m_rewardQuantity;
		}
	}
}
