/*
 * Read-only snapshot of one entry in the profile's honors list; Profile keys it by HonorId and
 * passes the map to HonorsManager together with the honors config.
 */
using GameSparks.Core;

public class HonorData
{
    private string m_honorId;
    private int m_achievedLevel;
    private long m_currentHonorValue;

    public HonorData(GSData data)
    {
        m_honorId = data.GetString("honorId");
        m_achievedLevel = (int)data.GetInt("achievedLevel");
        m_currentHonorValue = (long)data.GetLong("currentHonorValue");
    }

    public string HonorId {
        get {
            return m_honorId;
        }
    }

    public int AchievedLevel {
        get {
            return m_achievedLevel;
        }
    }

    public long CurrentHonorValue {
        get {
            return m_currentHonorValue;
        }
    }
}
