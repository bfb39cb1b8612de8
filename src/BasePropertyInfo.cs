/*
 * Holds the identity and display fields shared by the property types. FacilityPropertyInfo and
 * IncomePropertyInfo fill PropertyID, PropertyName and PropertyImage from server data in their
 * constructors, and only IncomePropertyInfo sets IncomePerHour, so it stays 0 for facilities.
 */
using UnityEngine;
using GameSparks.Core;

public class BasePropertyInfo {

    private string m_propertyID;
    private string m_propertyName;
    private string m_propertyImage;
    /// <summary>
    /// Income per hour, filled from the income_per_hour key by IncomePropertyInfo.
    /// </summary>
    private long   m_incomePerHr;

    public BasePropertyInfo()
    {
    }

    public string PropertyID {
        get {
            return m_propertyID;
        }
        set {
            m_propertyID = value;
        }
    }
    public string PropertyName {
        get {
            return m_propertyName;
        }
        set {
            m_propertyName = value;
        }
    }
    public string PropertyImage {
        get {
            return m_propertyImage;
        }
        set {
            m_propertyImage = value;
        }
    }
    public long IncomePerHour {
        get {
            return m_incomePerHr;
        }
        set {
            m_incomePerHr = value;
        }
    }
    
}
