using System;
using System.Collections.Generic;

/// <summary>
/// The opponents offered by the last FindOpponent reply, keyed by player id, and the time when the
/// list may be refreshed for free.
/// </summary>
public class PvPOpponentsManager
{
	private static PvPOpponentsManager m_instance;

	private Dictionary<string, OpponentProfile> m_opponentProfileList = new Dictionary<string, OpponentProfile>();
	private long m_refreshTimeTicks;

	public static PvPOpponentsManager Instance
	{
		get
		{
			if(m_instance == null)
			{
				m_instance = new PvPOpponentsManager();
			}
			return m_instance;
		}
	}

	public Dictionary<string, OpponentProfile> OpponentProfileList
	{
		get { return m_opponentProfileList; }
		set { m_opponentProfileList = value; }
	}

	/// <summary>
	/// UTC ticks of the end of the refresh cooldown.
	/// </summary>
	public long RefreshTimeTicks
	{
		get { return m_refreshTimeTicks; }
		set { m_refreshTimeTicks = value; }
	}

	/// <summary>
	/// Seconds left until RefreshTimeTicks, never negative.
	/// </summary>
	public long TimeRemaining
	{
		get
		{
			long timeRemaining = (m_refreshTimeTicks - DateTime.UtcNow.Ticks) / TimeSpan.TicksPerSecond;
			if(timeRemaining < 0)
			{
				timeRemaining = 0;
			}
			return timeRemaining;
		}
	}
}
