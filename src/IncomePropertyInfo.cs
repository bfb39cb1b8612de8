/*
 * Describes one buyable income property: pricing and limit values from server config, plus two
 * counts. OwnedQty is the current holding and is sent to the server with UpdateIncomeProperty.
 * TotalOwnedQty only grows; it is kept in ServerPlayerPref under TotalOwnedQtyOf plus the property
 * id and starts equal to OwnedQty when that key is absent. AddOwned raises both counts, while
 * SubtrackOwned lowers only OwnedQty.
 */
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

public class IncomePropertyInfo : BasePropertyInfo
{
    private long m_baseCost;
    private float m_inflationPercentage;
    private long m_sellingCost;

    private string m_unlockLevelOfPropertyID;
    private int m_unlockPropertyLevel;

    private int m_buyMaxLimit;
    private List<int> m_maxQtyLimits = new List<int>();

    private int m_ownedQty;
    private int m_totalOwnedQty;

    public IncomePropertyInfo(GSData data, int ownedQty)
    {
        PropertyID = data.GetString("property_id");
        PropertyName = data.GetString("property_name");
        PropertyImage = data.GetString("property_image");

        IncomePerHour = (long)data.GetLong("income_per_hour");

        m_baseCost = (long)data.GetLong("base_cost");
        m_inflationPercentage = (float)data.GetFloat("inflation_percentage");
        m_sellingCost = (long)data.GetLong("selling_cost");

        // Both unlock fields are read only when unlock_level_of_property_id is present; otherwise
        // they stay null and 0.
        if (data.ContainsKey("unlock_level_of_property_id"))
        {
            m_unlockLevelOfPropertyID = data.GetString("unlock_level_of_property_id");
            m_unlockPropertyLevel = (int)data.GetLong("unlock_property_level");
        }

        m_buyMaxLimit = (int)data.GetInt("buy_max_limit");

        // Each item contributes its max_limit value in list order; without the key the list stays
        // empty.
        if (data.ContainsKey("max_qty_limits"))
        {
            var listOfData = data.GetGSDataList("max_qty_limits");
            foreach (var item in listOfData)
            {
               m_maxQtyLimits.Add((int)item.GetInt("max_limit"));
            }
        }

        m_ownedQty = ownedQty;
        m_totalOwnedQty = ServerPlayerPref.GetInt(string.Format("TotalOwnedQtyOf{0}", PropertyID), m_ownedQty);
    }

    public long BaseCost {
        get {
            return m_baseCost;
        }
        set {
            m_baseCost = value;
        }
    }
    public float InflationPercentage {
        get {
            return m_inflationPercentage;
        }
        set {
            m_inflationPercentage = value;
        }
    }
    public long SellingCost {
        get {
            return m_sellingCost;
        }
        set {
            m_sellingCost = value;
        }
    }
    public string UnlockLevelOfPropertyID {
        get {
            return m_unlockLevelOfPropertyID;
        }
        set {
            m_unlockLevelOfPropertyID = value;
        }
    }
    public int UnlockPropertyLevel {
        get {
            return m_unlockPropertyLevel;
        }
        set {
            m_unlockPropertyLevel = value;
        }
    }
    public int BuyMaxLimit {
        get {
            return m_buyMaxLimit;
        }
    }
    /// <summary>
    /// Returns the internal list itself, so a caller that changes it changes this object.
    /// </summary>
    public List<int> MaxQtyLimits {
        get {
            return m_maxQtyLimits;
        }
    }
    public int OwnedQty {
        get {
            return m_ownedQty;
        }
    }
    public int TotalOwnedQty {
        get {
            return m_totalOwnedQty;
        }
    }

    /// <summary>
    /// Example: owned 3 and total 5; AddOwned(2) gives owned 5 and total 7, and returns 5. A
    /// following SubtrackOwned(1) gives 4, and the total stays 7.
    /// </summary>
    public long AddOwned(int qty)
    {
        m_ownedQty += qty;
        ServerUpdates.UpdateIncomeProperty(PropertyID, m_ownedQty);

        m_totalOwnedQty += qty;
        ServerPlayerPref.SetInt(string.Format("TotalOwnedQtyOf{0}", PropertyID), m_totalOwnedQty);
        ServerUpdates.SyncProfileJSONData();

        return m_ownedQty;
    }

    /// <summary>
    /// Subtracts only while the holding is above zero; at zero it returns 0 without a server call.
    /// </summary>
    public long SubtrackOwned(int val)
    {
        if (m_ownedQty > 0)
        {
            m_ownedQty -= val;
            ServerUpdates.UpdateIncomeProperty(PropertyID, m_ownedQty);
        }
        return m_ownedQty;
    }
}
