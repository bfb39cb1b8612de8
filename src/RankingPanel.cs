/*
 * Shows two leaderboards, power and PvP wins, each with its own toggle, row container and
 * self-rank row. On enable both delegates run, but each fetches only while its toggle is on. The
 * board name is a prefix plus the player's StateId. Each response clears the old rows, fills the
 * self row from "selfRank", then adds one prefab row per "rankings" entry. A row shows a medal
 * when a rank{n}_badge child exists, and the player's own row is coloured. The connecting status
 * is shown before the request and hidden at the end of the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameSparks.Core;


public class RankingPanel : BasePanel
{
    /// <summary>
    /// Serialized private references, assigned in the inspector.
    /// </summary>
    [SerializeField]
    Toggle powerRankingToggle;
    [SerializeField]
    Toggle pvpWinsRankingToggle;
    [SerializeField]
    Transform powerRankingTransform;
	[SerializeField]
    Transform powerSelfRankingItem;
    [SerializeField]
    Transform pvpWinsRankingTransform;
    [SerializeField]
    Transform pvpWinsSelfRankingItem;
    [SerializeField]
    Transform rankingItemPanelPrefab;

    void Awake()
    {
        base.Awake();
    }
    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Runs every time the panel becomes active, so the enabled board is fetched again on each
    /// show.
    /// </summary>
    void OnEnable()
    {
        PowerRankingToggleDelegate();
        PvPWinsRankingToggleDelegate();
    }
    
    /// <summary>
    /// Left empty; the rows come only from the toggle delegates and OnEnable.
    /// </summary>
    public override void UpdatePanel()
    {
        
    }

    public void PowerRankingToggleDelegate()
    {
        // When the toggle is off, nothing is fetched and the rows already built stay.
        if (powerRankingToggle.isOn)
        {
            BaseUI.m_menuManager.ShowConnectingStatus();
            // Example: StateId 7 requests "PowerRanking.stateId.7".
            ServerUpdates.GetLeaderboard("PowerRanking.stateId."+ MyProfile.Instance.StateId, (GSData leaderboardData) => {
                // The old rows are destroyed when a response arrives, so the new rows never sit
                // next to stale ones, nor next to those of an earlier request still in flight.
                foreach (Transform child in powerRankingTransform)
                {
                    Destroy(child.gameObject);
                }

				// With null data the list stays empty after the clearing above, and the status is
				// still hidden.
				if (leaderboardData != null)
				{
					if (leaderboardData.ContainsKey("selfRank"))
					{
						GSData selfRankData = leaderboardData.GetGSData("selfRank");
						if (selfRankData != null)
						{
							// The self row is written only when "rank" is present, and the level
							// only when "playerLevel" is; otherwise its earlier values remain.
							if (selfRankData.ContainsKey("rank"))
							{
								powerSelfRankingItem.Find("rank_val").GetComponent<Text>().text = string.Format("{0}", selfRankData.GetInt("rank").Value);
								if (selfRankData.ContainsKey("playerLevel"))
								{
									powerSelfRankingItem.Find("player_level_val").GetComponent<Text>().text = string.Format("{0}", selfRankData.GetInt("playerLevel").Value);
								}
								powerSelfRankingItem.Find("player_name").GetComponent<Text>().text = string.Format("{0}", selfRankData.GetString("userName"));
								powerSelfRankingItem.Find("val").GetComponent<Text>().text = string.Format("{0}", Utility.FormatNumber(selfRankData.GetInt("power").Value,1));
							}
						}
					}
					
					if (leaderboardData.ContainsKey("rankings"))
					{
						List<GSData> rankings = leaderboardData.GetGSDataList("rankings");
						if (rankings != null)
						{
							foreach (var item in rankings)
							{
                                // Read first so it can choose the medal badge below.
                                int rank = item.GetInt("rank").Value;
                                var rankingItem = Instantiate(rankingItemPanelPrefab);
                                string userId = item.GetString("userId");
                                // Each row object is named after the entry's userId.
                                rankingItem.name = userId;
                                Text playerLevelTxt = rankingItem.Find("player_level_val").GetComponent<Text>();
                                Text playerNameTxt = rankingItem.Find("player_name").GetComponent<Text>();
                                Text valTxt = rankingItem.Find("val").GetComponent<Text>();
								
                                valTxt.text = string.Format("{0}", Utility.FormatNumber(item.GetInt("power").Value,1));

                                
                                // Formats the nullable without .Value, so a missing level gives
                                // empty text instead of an exception.
                                playerLevelTxt.text = string.Format("{0}", item.GetInt("playerLevel"));
                                playerNameTxt.text = string.Format("{0}", item.GetString("userName"));
                                // Passing false keeps the prefab's local layout instead of its
                                // world position.
                                rankingItem.SetParent(powerRankingTransform, false);
								// Example: rank 2 looks for "rank2_badge"; ranks with no such
								// child show no medal.
								Transform medalTransform = rankingItem.Find(string.Format("rank{0}_badge", rank));
                                if (medalTransform != null)
                                {
                                    medalTransform.gameObject.SetActive(true);
                                }
                                Text rankTxt = rankingItem.Find("rank_val").GetComponent<Text>();
								rankTxt.text = string.Format("{0}", item.GetInt("rank").Value);
                                // The player's own entry is found by comparing userId with
                                // MyProfile's PlayerId, and all four texts are coloured.
                                if (userId == MyProfile.Instance.PlayerId)
                                {
                                    playerLevelTxt.color = Utility.POSITIVE_COLOR;
                                    playerNameTxt.color = Utility.POSITIVE_COLOR;
                                    valTxt.color = Utility.POSITIVE_COLOR;
                                    rankTxt.color = Utility.POSITIVE_COLOR;
                                }
                            }
						}
					}
                }
                // Hidden once the rows are built, including when the data was null.
                BaseUI.m_menuManager.HideConnectingStatus();
                
            });
        }
    }

    /// <summary>
    /// Same flow as the power board, but it reads the "pvpWins" stat and fills the PvP containers.
    /// </summary>
    public void PvPWinsRankingToggleDelegate()
    {
        if (pvpWinsRankingToggle.isOn)
        {
            BaseUI.m_menuManager.ShowConnectingStatus();
            // Example: StateId 7 requests "PvPWinsRanking.stateId.7".
            ServerUpdates.GetLeaderboard("PvPWinsRanking.stateId."+ MyProfile.Instance.StateId, (GSData leaderboardData) => {
                foreach (Transform child in pvpWinsRankingTransform)
                {
                    Destroy(child.gameObject);
                }

				if (leaderboardData != null)
				{
					if (leaderboardData.ContainsKey("selfRank"))
					{
						GSData selfRankData = leaderboardData.GetGSData("selfRank");
						if (selfRankData != null)
						{
							if (selfRankData.ContainsKey("rank"))
							{
								pvpWinsSelfRankingItem.Find("rank_val").GetComponent<Text>().text = string.Format("{0}", selfRankData.GetInt("rank").Value);
								if (selfRankData.ContainsKey("playerLevel"))
								{
									pvpWinsSelfRankingItem.Find("player_level_val").GetComponent<Text>().text = string.Format("{0}", selfRankData.GetInt("playerLevel").Value);
								}
								pvpWinsSelfRankingItem.Find("player_name").GetComponent<Text>().text = string.Format("{0}", selfRankData.GetString("userName"));
								// The self value comes from "pvpWins", where the power board reads
								// "power".
								pvpWinsSelfRankingItem.Find("val").GetComponent<Text>().text = string.Format("{0}", Utility.FormatNumber(selfRankData.GetInt("pvpWins").Value,1));
							}
						}
					}
					
					if (leaderboardData.ContainsKey("rankings"))
					{
						List<GSData> rankings = leaderboardData.GetGSDataList("rankings");
						if (rankings != null)
						{
							foreach (var item in rankings)
							{
                                int rank = item.GetInt("rank").Value;
                                var rankingItem = Instantiate(rankingItemPanelPrefab);
                                string userId = item.GetString("userId");
                                rankingItem.name = userId;
                                Text playerLevelTxt = rankingItem.Find("player_level_val").GetComponent<Text>();
                                Text playerNameTxt = rankingItem.Find("player_name").GetComponent<Text>();
                                Text valTxt = rankingItem.Find("val").GetComponent<Text>();
                                // A missing level gives empty text here as well, because the
                                // nullable is formatted directly.
                                playerLevelTxt.text = string.Format("{0}", item.GetInt("playerLevel"));
                                playerNameTxt.text = string.Format("{0}", item.GetString("userName"));
                                valTxt.text = string.Format("{0}", Utility.FormatNumber(item.GetInt("pvpWins").Value,1));
                                rankingItem.SetParent(pvpWinsRankingTransform, false);
                                Transform medalTransform = rankingItem.Find(string.Format("rank{0}_badge", rank));
                                if (medalTransform != null)
                                {
                                    medalTransform.gameObject.SetActive(true);
                                }
                                Text rankTxt = rankingItem.Find("rank_val").GetComponent<Text>();
								rankTxt.text = string.Format("{0}", item.GetInt("rank").Value);
                                if (userId == MyProfile.Instance.PlayerId)
                                {
                                    playerLevelTxt.color = Utility.POSITIVE_COLOR;
                                    playerNameTxt.color = Utility.POSITIVE_COLOR;
                                    valTxt.color = Utility.POSITIVE_COLOR;
                                    rankTxt.color = Utility.POSITIVE_COLOR;
                                }
                            }
						}
					}
                }
                BaseUI.m_menuManager.HideConnectingStatus();
                
            });
        }
    }

    
}
