using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The signed-in player's level and XP, and the level table ("PlayerLevelData" entry, key
/// "levels"). CurrentXP counts from the start of the current level. Level and XP are kept in the
/// profile document ("playerLevel", "xp"); Init reads them from the profile PvPSystem loaded.
/// </summary>
public class PlayerLevelManager
{
	private static PlayerLevelManager m_instance;

	private int m_currentPlayerLevel;
	private int m_currentXP;
	private Dictionary<int, PlayerLevelData> m_levelDataList = new Dictionary<int, PlayerLevelData>();

	public static PlayerLevelManager Instance {
		get {
			if (m_instance == null)
				m_instance = new PlayerLevelManager();
			return m_instance;
		}
	}

	public void Init()
	{
		GSData profileData = PvPSystem.playerData.GetGSData("profile");

		m_currentPlayerLevel = 1;
		if (profileData.ContainsKey("playerLevel"))
			m_currentPlayerLevel = (int)profileData.GetInt("playerLevel");

		m_currentXP = 0;
		if (profileData.ContainsKey("xp"))
			m_currentXP = (int)profileData.GetInt("xp");
	}

	public void LoadLevelData(GSData data)
	{
		m_levelDataList.Clear();
		foreach (GSData levelData in data.GetGSDataList("levels"))
		{
			PlayerLevelData playerLevelData = new PlayerLevelData(levelData);
			m_levelDataList.Add(playerLevelData.Level, playerLevelData);
		}
	}

	/// <summary>
	/// Adds XP and moves up as many levels as it covers; true when the level went up. At the last
	/// level XP keeps adding up.
	/// </summary>
	public bool AddXP(int xp)
	{
		bool levelUp = false;
		m_currentXP += xp;
		while (m_levelDataList.ContainsKey(m_currentPlayerLevel + 1) && m_currentXP >= RequiredXP)
		{
			m_currentXP -= RequiredXP;
			m_currentPlayerLevel++;
			levelUp = true;
		}

		ServerUpdates.UpdateProfileData("xp", m_currentXP);
		if (levelUp)
		{
			ServerUpdates.UpdateProfileData("playerLevel", m_currentPlayerLevel);
		}
		return levelUp;
	}

	public float GetPossibleLootPercentage(int playerLevel)
	{
		return m_levelDataList[playerLevel].LootPercentage;
	}

	public int CurrentPlayerLevel {
		get {
			return m_currentPlayerLevel;
		}
	}

	public int CurrentXP {
		get {
			return m_currentXP;
		}
	}

	public int RequiredXP {
		get {
			return PlayerLevelDataObj.RequiredXP;
		}
	}

	public PlayerLevelData PlayerLevelDataObj {
		get {
			return m_levelDataList[m_currentPlayerLevel];
		}
	}
}
