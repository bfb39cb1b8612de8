/*
 * Acts as a player-preferences store kept on the server: reads come from a cached GSData snapshot
 * that callers assign through ScriptData. Writes update that cache right away and are also queued
 * in a pending GSRequestData batch. The batch goes to the server as one UpdatePlayerJSONData event
 * once 20 writes have queued or when SyncPlayerJSONData is called. Deletes bypass the batch,
 * sending one RemovePlayerData event per key and pruning both the cache and the pending batch.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;

public class ServerPlayerPref
{
    private static GameSparks.Core.GSRequestData m_requestData = new GameSparks.Core.GSRequestData ();
    /// <summary>
    /// Counts queued write calls, not distinct keys, so writing one key twice counts twice toward
    /// MAX_QUEUE_SIZE.
    /// </summary>
    private static int m_dataQueueSize = 0;
    private static GSData m_scriptData;
    private const int MAX_QUEUE_SIZE = 20;

    public static GSData ScriptData
    {
        get
        {
            return m_scriptData;
        }
        set
        {
            m_scriptData = value;
        }
    }

    /// <summary>
    /// Returns false while no snapshot has been assigned, so HasKey-based flags such as the
    /// tutorial search flag read as unset until ScriptData is loaded.
    /// </summary>
    public static bool HasKey(string dataKey)
    {
        if (m_scriptData != null)
        {
            return m_scriptData.ContainsKey(dataKey);
        }
        return false;
    }

    public static string GetString(string dataKey, string defaultVal = "")
    {
        string ret = defaultVal;

        if (m_scriptData != null && m_scriptData.ContainsKey(dataKey))
        {
            ret = m_scriptData.GetString(dataKey);
        }

        return ret;
    }

    public static int GetInt(string dataKey, int defaultVal = 0)
    {

        int ret = defaultVal;

        if (m_scriptData != null && m_scriptData.ContainsKey(dataKey))
        {
            // Numbers are read as double, and Convert.ToInt32 rounds to the nearest even value:
            // 2.5 gives 2 and 3.5 gives 4.
            ret = Convert.ToInt32(m_scriptData.GetDouble(dataKey));
        }

        return ret;
    }

    public static long GetLong(string dataKey, long defaultVal = 0)
    {

        long ret = defaultVal;

        if (m_scriptData != null && m_scriptData.ContainsKey(dataKey))
        {
            ret = Convert.ToInt64(m_scriptData.GetDouble(dataKey));
        }

        return ret;
    }

    /// <summary>
    /// Floats are stored as strings by SetFloat and parsed back with Convert.ToSingle, which uses
    /// the current culture's number format.
    /// </summary>
    public static float GetFloat(string dataKey, float defaultVal = 0)
    {

        float ret = defaultVal;

        string dataValue = string.Empty;
        if (m_scriptData != null && m_scriptData.ContainsKey(dataKey))
        {
            dataValue = m_scriptData.GetString(dataKey);
        }
        if(!string.IsNullOrEmpty(dataValue))
        {
            ret = Convert.ToSingle(dataValue);
        }
        return ret;
    }

    public static void SetString(string dataKey, string dataValue)
    {
        // Writes that match the cached value are skipped. With no snapshot loaded, GetString
        // returns the empty default, so setting "" is skipped too.
        if (GetString(dataKey, string.Empty) == dataValue)
        {
            return;
        }

        m_requestData.AddString(dataKey, dataValue);
        m_dataQueueSize++;
        if (m_dataQueueSize >= MAX_QUEUE_SIZE)
        {
            // The sync happens before the cache update, but SyncPlayerJSONData only touches the
            // pending batch, so the cached value is still written.
            SyncPlayerJSONData();
        }

        if (m_scriptData != null)
        {
            m_scriptData.BaseData[dataKey] = dataValue;
        }
    }

    public static void SetInt(string dataKey, int dataValue)
    {
        if (GetInt(dataKey, 0) == dataValue)
        {
            return;
        }

        m_requestData.AddNumber(dataKey, dataValue);
        m_dataQueueSize++;
        if (m_dataQueueSize >= MAX_QUEUE_SIZE)
        {
            SyncPlayerJSONData();
        }

        if (m_scriptData != null)
        {
            // Stored as double to match what GetInt reads back with GetDouble.
            m_scriptData.BaseData[dataKey] = Convert.ToDouble(dataValue);
        }
    }

    public static void SetLong(string dataKey, long dataValue)
    {
        if (GetLong(dataKey, 0) == dataValue)
        {
            return;
        }

        m_requestData.AddNumber(dataKey, dataValue);
        m_dataQueueSize++;
        if (m_dataQueueSize >= MAX_QUEUE_SIZE)
        {
            SyncPlayerJSONData();
        }

        if (m_scriptData != null)
        {
            m_scriptData.BaseData[dataKey] = dataValue;
        }
    }

    public static void SetFloat(string dataKey, float dataValue)
    {
        if (GetFloat(dataKey, 0) == dataValue)
        {
            return;
        }

        m_requestData.AddString(dataKey, dataValue.ToString());
        m_dataQueueSize++;
        if (m_dataQueueSize >= MAX_QUEUE_SIZE)
        {
            SyncPlayerJSONData();
        }

        if (m_scriptData != null)
        {
            m_scriptData.BaseData[dataKey] = dataValue.ToString();
        }
    }

    public static void SyncPlayerJSONData()
    {
        Debug.Log("SyncPlayerJSONData " + m_dataQueueSize);
        if (m_dataQueueSize == 0)
        {
            return;
        }
        // The current batch object is handed to the request, and a fresh one is created
        // afterwards, so writes made after this call go into the next batch.
        new LogEventRequest().SetEventKey("UpdatePlayerJSONData").SetEventAttribute("jsonData", m_requestData).SetDurable(true).Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log("UpdatePlayerJSONData failed");
            }
        });
        m_requestData = new GSRequestData();
        m_dataQueueSize = 0;
    }

    public static void DeleteKey(string dataKey)
    {
        new LogEventRequest().SetEventKey("RemovePlayerData").SetEventAttribute("dataKey", dataKey)
            .SetDurable(true).Send((response) =>
            {
                if (response.HasErrors)
                {
                    Debug.Log("RemovePlayerData failed");
                }
            });
        if (m_scriptData != null)
        {
            m_scriptData.BaseData.Remove(dataKey);
        }
        // Removing the key from the pending batch keeps a later sync from writing it back.
        if (m_requestData.ContainsKey(dataKey))
        {
            m_requestData.BaseData.Remove(dataKey);
        }
    }

    public static void DeleteAllKeys()
    {
        if (m_scriptData == null)
        {
            return;
        }
        // One durable delete event is sent per cached key. Pending unsent writes are then dropped,
        // and the cache becomes an empty GSData rather than null, so later Set calls keep updating
        // it.
        foreach (string dataKey in m_scriptData.BaseData.Keys)
        {
            new LogEventRequest().SetEventKey("RemovePlayerData").SetEventAttribute("dataKey", dataKey)
                .SetDurable(true).Send((response) =>
                {
                    if (response.HasErrors)
                    {
                        Debug.Log("RemovePlayerData failed");
                    }
                });
        }
        m_scriptData = new GSData();
        m_requestData = new GSRequestData();
        m_dataQueueSize = 0;
    }
}
