/*
 * Read-only snapshot of one entry in the player profile's captains list; Profile stores each one
 * under CaptainID and hands that map to CaptainsManager.
 */
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Messages;

public class CaptainData
{
    private string m_captainID;
    private bool m_isOwn;
    private int m_currentRank; // equivalent to Qty

    /// <summary>
    /// All three keys are read unconditionally, with none of the defaults UnitData applies.
    /// </summary>
    public CaptainData(GSData data)
    {
        m_captainID = data.GetString("captainId");
        m_isOwn = (bool)data.GetBoolean("isOwn");
        m_currentRank = (int)data.GetInt("rank");
    }

    public string CaptainID {
        get {
            return m_captainID;
        }
    }

    public bool IsOwn {
        get {
            return m_isOwn;
        }
    }

    public int CurrentRank {
        get {
            return m_currentRank;
        }
    }
}
