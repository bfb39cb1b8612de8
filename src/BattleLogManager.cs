using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The player's battles, as attacker and as defender, oldest first. Each GetBattleLog reply brings
/// the entries newer than LastRetrieveDT; they are merged by id.
/// </summary>
public class BattleLogManager
{
	private static BattleLogManager m_instance;

	private List<BattleLogInfo> m_battleLogList = new List<BattleLogInfo>();
	private long m_lastRetrieveDT;

	public static BattleLogManager Instance
	{
		get
		{
			if(m_instance == null)
			{
				m_instance = new BattleLogManager();
			}
			return m_instance;
		}
	}

	public void Init()
	{
		m_battleLogList.Clear();
		m_lastRetrieveDT = 0;
	}

	/// <summary>
	/// Reads the GetBattleLog reply: "battleLogs" (entries) and "lastRetrieveDT" (UTC ticks).
	/// </summary>
	public void LoadData(GSData data)
	{
		foreach(GSData logData in data.GetGSDataList("battleLogs"))
		{
			BattleLogInfo battleLogInfo = new BattleLogInfo(logData);
			int index = m_battleLogList.FindIndex(x => x.ID == battleLogInfo.ID);
			if(index >= 0)
			{
				m_battleLogList[index] = battleLogInfo;
			}
			else
			{
				m_battleLogList.Add(battleLogInfo);
			}
		}
		m_battleLogList.Sort((x, y) => x.BattleTimeTick.CompareTo(y.BattleTimeTick));
		m_lastRetrieveDT = (long)data.GetLong("lastRetrieveDT");
	}

	public List<BattleLogInfo> BattleLogList
	{
		get { return m_battleLogList; }
	}

	public long LastRetrieveDT
	{
		get { return m_lastRetrieveDT; }
	}
}
