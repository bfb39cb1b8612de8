/// <summary>
/// A player's cash and gold. Changes to the signed-in player's balances are stored in the profile
/// document ("balanceCash", "balanceGold"); another player's balance (an opponent's lootable cash)
/// changes only locally.
/// </summary>
public class Currency
{
	private string m_playerId;
	private long m_balanceCash;
	private long m_balanceGold;

	public void LoadData(string playerId, long cash, long gold)
	{
		m_playerId = playerId;
		m_balanceCash = cash;
		m_balanceGold = gold;
	}

	public long BalanceCash {
		get {
			return m_balanceCash;
		}
	}

	public long BalanceGold {
		get {
			return m_balanceGold;
		}
	}

	public void AddCash(long amount)
	{
		m_balanceCash += amount;
		SaveBalance("balanceCash", m_balanceCash);
	}

	public void SubtrackCash(long amount)
	{
		m_balanceCash -= amount;
		SaveBalance("balanceCash", m_balanceCash);
	}

	public void AddGold(long amount)
	{
		m_balanceGold += amount;
		SaveBalance("balanceGold", m_balanceGold);
	}

	public void SubtrackGold(long amount)
	{
		m_balanceGold -= amount;
		SaveBalance("balanceGold", m_balanceGold);
	}

	/// <summary>
	/// Takes the balance the server holds (GetProfileUpdate), so nothing is sent back.
	/// </summary>
	public void UpdateCash(long cash)
	{
		m_balanceCash = cash;
	}

	private void SaveBalance(string key, long value)
	{
		if (m_playerId == MyProfile.Instance.PlayerId)
		{
			ServerUpdates.UpdateProfileData(key, value);
		}
	}
}
