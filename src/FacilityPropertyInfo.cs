/*
 * Tracks one upgradeable facility: its level table from server config, the player's current level,
 * and a timed upgrade. For the player's own profile, the upgrade start time lives in
 * ServerPlayerPref under UpgradeStartedTimeTickOf plus the property id. StartUpgrade writes that
 * value, TimeRemainingToCompleteUpgrade and SkipTime measure against it, and Upgrade raises the
 * level, sends it to the server and clears it. Profiles of other players never read that key, so
 * they show no upgrade in progress.
 */
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;

public class FacilityPropertyInfo: BasePropertyInfo
{
    // Local reference of the object
    protected eProfileObjectType m_objectType;

    protected int m_currentLevel;
    private long m_upgradeStartedTimeTicks;
    private bool m_isUpgradeInProgress;
    private int m_indexOfList;

    /// <summary>
    /// Level n's entry sits at index n-1 by list order, not by its Level field, so the levels data
    /// is expected in ascending order.
    /// </summary>
    private List<PropertyUpgradeLevelInfo> m_upgradeLevels = new List<PropertyUpgradeLevelInfo>();

    public FacilityPropertyInfo(eProfileObjectType objType, GSData data, int currentLevel)
    {
        m_objectType = objType;

        PropertyID = data.GetString("property_id");
        PropertyName = data.GetString("property_name");
        PropertyImage = data.GetString("property_image");

        if (data.ContainsKey("levels"))
        {
            var listOfData = data.GetGSDataList("levels");
            foreach(var item in listOfData)
            {
                PropertyUpgradeLevelInfo levelInfo = new PropertyUpgradeLevelInfo(item);
                m_upgradeLevels.Add(levelInfo);
            }
        }

        m_currentLevel = currentLevel;

        // Only the own profile restores a running upgrade; the stored string defaults to "0",
        // which leaves the in-progress flag false.
        if (m_objectType == eProfileObjectType.SELF)
        {
            m_upgradeStartedTimeTicks = System.Convert.ToInt64(ServerPlayerPref.GetString(string.Format("UpgradeStartedTimeTickOf{0}", PropertyID), "0"));
            if (m_upgradeStartedTimeTicks > 0)
            {
                m_isUpgradeInProgress = true;
            }
        }
    }

    public int CurrentLevel {
        get {
            return m_currentLevel;
        }
    }

    public int MaxLevel {
        get {
            return m_upgradeLevels.Count;
        }
    }

    /// <summary>
    /// Null at level 0, when nothing is built yet; at level 3 it returns m_upgradeLevels[2].
    /// </summary>
    public PropertyUpgradeLevelInfo CurrentLevelInfo {
        get {
            if (m_currentLevel > 0)
                return (m_upgradeLevels[m_currentLevel - 1]);
            else
                return null;
        }
    }

    /// <summary>
    /// Entry for the level being built next; at MaxLevel it returns the last entry again. Example:
    /// with 5 levels, level 2 gives index 2 (level 3), and level 5 gives index 4.
    /// </summary>
    public PropertyUpgradeLevelInfo NextLevelInfo {
        get {
            if (m_currentLevel >= MaxLevel)
                return m_upgradeLevels[m_currentLevel - 1];
            else
                return m_upgradeLevels[m_currentLevel];
        }
    }

    public bool IsUpgradeInProgress {
        get {
            return m_isUpgradeInProgress;
        }
    }

    public int IndexOfList {
        get {
            return m_indexOfList;
        }
        set {
            m_indexOfList = value;
        }
    }

    /// <summary>
    /// The start is stored in ServerPlayerPref before the profile JSON sync, so the synced data
    /// already holds the new key.
    /// </summary>
    public void StartUpgrade()
    {
        m_upgradeStartedTimeTicks = System.DateTime.UtcNow.Ticks;
        ServerPlayerPref.SetString(string.Format("UpgradeStartedTimeTickOf{0}", PropertyID), m_upgradeStartedTimeTicks.ToString());
        ServerUpdates.SyncProfileJSONData();
        m_isUpgradeInProgress = true;
    }

    /// <summary>
    /// Moves the recorded start back by time seconds. Example: Time 600, started 100 s ago, skip
    /// 200 gives 300 s elapsed and 300 left, so the earlier start is stored; skip 600 gives 700 s
    /// elapsed, -100 left, and Upgrade runs at once.
    /// </summary>
    public void SkipTime(long time)
    {
        var newStartTime = (new System.DateTime(m_upgradeStartedTimeTicks)).AddSeconds(time * -1);
        var diff = System.DateTime.UtcNow.Subtract(newStartTime);
        long timeLeft = NextLevelInfo.Time - (long)diff.TotalSeconds;
        if (timeLeft > 0)
        {
            m_upgradeStartedTimeTicks = newStartTime.Ticks;
            ServerPlayerPref.SetString(string.Format("UpgradeStartedTimeTickOf{0}", PropertyID), m_upgradeStartedTimeTicks.ToString());
            ServerUpdates.SyncProfileJSONData();
        }
        else
        {
            Upgrade();
        }
    }

    /// <summary>
    /// Seconds left, as NextLevelInfo.Time minus elapsed seconds. The result is not clamped, so it
    /// turns negative once the time has passed, and it is 0 when no start is recorded.
    /// </summary>
    public long TimeRemainingToCompleteUpgrade{
        get {
            if (m_upgradeStartedTimeTicks > 0)
            {
                var diff = System.DateTime.UtcNow.Subtract(new System.DateTime(m_upgradeStartedTimeTicks));
                return NextLevelInfo.Time - (long)diff.TotalSeconds;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// The level is incremented before the server update so the new level is sent. The stored start
    /// key is removed so that a reload does not restore the finished upgrade.
    /// </summary>
    public void Upgrade()
    {
        m_currentLevel++;
        ServerUpdates.UpdateFacilityProperty(PropertyID, m_currentLevel);
        m_upgradeStartedTimeTicks = 0;
        if (ServerPlayerPref.HasKey(string.Format("UpgradeStartedTimeTickOf{0}", PropertyID)))
        {
            ServerPlayerPref.DeleteKey(string.Format("UpgradeStartedTimeTickOf{0}", PropertyID));
        }
        m_isUpgradeInProgress = false;
    }
}
