/*
 * Keeps one lazily created shared list of the gold packs read from the loaded data's "gold_packs"
 * entry, in their given order.
 */
using System.Collections.Generic;
using GameSparks.Core;

/// <summary>
/// The gold packs sold in the shop ("ShopConfig" entry).
/// </summary>
public class ShopManager
{
	private static ShopManager m_instance;

	private List<GoldPackInfo> m_goldPacksList = new List<GoldPackInfo>();

	public static ShopManager Instance {
		get {
			if (m_instance == null)
				m_instance = new ShopManager();
			return m_instance;
		}
	}

	public void LoadData(GSData data)
	{
		// Clearing first makes a reload replace the packs instead of appending to them.
		m_goldPacksList.Clear();
		foreach (GSData packData in data.GetGSDataList("gold_packs"))
		{
			m_goldPacksList.Add(new GoldPackInfo(packData));
		}
	}

	public List<GoldPackInfo> GoldPacksList {
		get {
			return m_goldPacksList;
		}
	}
}
