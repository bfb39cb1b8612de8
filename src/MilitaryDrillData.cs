/*
 * Read-only values for one military drill type, taken from the profile's militaryDrills list.
 * Profile keys them by MilitaryDrillType and passes them to MilitaryDrillsManager together with
 * the drill config.
 */
using UnityEngine;
using GameSparks.Core;

/// <summary>
/// This class is used to send drill level indivitual basis
/// </summary>
public class MilitaryDrillData {

    private string m_militaryDrillType;
    private float m_currentEngagementPercentage;
    private float m_currentInfluencePercentage;

    /// <summary>
    /// All three keys are read unconditionally, and both percentages are read as floats.
    /// </summary>
    public MilitaryDrillData(GSData data)
    {
        m_militaryDrillType = data.GetString("militaryDrillType");
        m_currentEngagementPercentage = (float)data.GetFloat("currentEngagementPercentage");
        m_currentInfluencePercentage = (float)data.GetFloat("currentInfluencePercentage");
    }

    public string MilitaryDrillType {
        get {
            return m_militaryDrillType;
        }
    }

    public float CurrentEngagementPercentage {
        get {
            return m_currentEngagementPercentage;
        }
    }

    public float CurrentInfluencePercentage {
        get {
            return m_currentInfluencePercentage;
        }
    }
}
