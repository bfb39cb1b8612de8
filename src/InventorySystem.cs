using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The packs the player can hold ("InventoryDailyRewardData" entry, list "inventory_packs"),
/// with the quantities the own profile keeps.
/// </summary>
public class InventorySystem
{
	private static InventorySystem m_instance;

	private List<InventoryItemInfo> m_inventoryList = new List<InventoryItemInfo>();

	public static InventorySystem Instance {
		get {
			if (m_instance == null)
				m_instance = new InventorySystem();
			return m_instance;
		}
	}

	public void LoadData(GSData data)
	{
		GSData profileData = PvPSystem.playerData.GetGSData("profile");

		m_inventoryList.Clear();
		foreach (GSData packData in data.GetGSDataList("inventory_packs"))
		{
			m_inventoryList.Add(new InventoryItemInfo(packData, profileData));
		}
	}

	public List<InventoryItemInfo> InventoryList {
		get {
			return m_inventoryList;
		}
	}
}
