using System;

/// <summary>
/// Another player's profile as an opponent: its place in the attack series (phases 1 to
/// MaxAttackPhase; 0 for a revenge, which stands outside the series) and the wait after each
/// attack (config "pvp_attack_wait_time", seconds).
/// </summary>
public class OpponentProfile : Profile
{
	/// <summary>
	/// The intelligence-centre level each part of an opponent's profile needs to be seen.
	/// </summary>
	public enum eIntelligenceFeatures
	{
		Units = 2,
		Captains = 3,
		Defence = 4,
		Mercenaries = 5,
		MilitaryDrillBonuses = 6,
		PlayerMiscBonuses = 7
	}

	private int m_currentPhase = 1;
	private int m_maxAttackPhase = 3;
	private long m_lastAttackTimeTick;
	private string m_battleLogID;

	public OpponentProfile() : base(eProfileObjectType.OpponentProfile)
	{
	}

	public int CurrentPhase {
		get {
			return m_currentPhase;
		}
		set {
			m_currentPhase = value;
		}
	}

	public int MaxAttackPhase {
		get {
			return m_maxAttackPhase;
		}
		set {
			m_maxAttackPhase = value;
		}
	}

	/// <summary>
	/// UTC ticks of the last attack; 0 when the opponent can be attacked now.
	/// </summary>
	public long LastAttackTimeTick {
		get {
			return m_lastAttackTimeTick;
		}
		set {
			m_lastAttackTimeTick = value;
		}
	}

	/// <summary>
	/// Seconds until the opponent can be attacked again.
	/// </summary>
	public long TimeRemainingToAttack {
		get {
			if (m_lastAttackTimeTick == 0)
				return 0;
			long elapsed = (DateTime.UtcNow.Ticks - m_lastAttackTimeTick) / TimeSpan.TicksPerSecond;
			return Math.Max(0, GameConfigDataManager.Instance.ConfigDataList["pvp_attack_wait_time"] - elapsed);
		}
	}

	/// <summary>
	/// The battle log this opponent is fought back from: a revenge, so the phase is 0.
	/// </summary>
	public string BattleLogID {
		get {
			return m_battleLogID;
		}
		set {
			m_battleLogID = value;
			m_currentPhase = 0;
		}
	}
}
