using System;
using GameSparks.Core;

/// <summary>
/// One inventory pack ("InventoryDailyRewardData" entry, list "inventory_packs"): pack_id,
/// pack_name, pack_image, item_type (an eInventoryItemType name) and content_quantity (what one
/// pack gives: cash, gold, XP, skill points, supplies or ammo; unused by shields, whose length
/// goes by type). The number of packs held is kept in the profile document under
/// "inventoryQtyOf" + pack id.
/// </summary>
public class InventoryItemInfo
{
	private string m_packId;
	private string m_packName;
	private string m_packImage;
	private eInventoryItemType m_itemType;
	private long m_contentQuantity;
	private int m_quantity;

	public InventoryItemInfo(GSData data, GSData profileData)
	{
		m_packId = data.GetString("pack_id");
		m_packName = data.GetString("pack_name");
		m_packImage = data.GetString("pack_image");
		m_itemType = (eInventoryItemType)Enum.Parse(typeof(eInventoryItemType), data.GetString("item_type"));
		m_contentQuantity = (long)data.GetLong("content_quantity");

		m_quantity = 0;
		if (profileData.ContainsKey(QuantityKey))
			m_quantity = (int)profileData.GetInt(QuantityKey);
	}

	public string PackId {
		get {
			return m_packId;
		}
	}

	public string PackName {
		get {
			return m_packName;
		}
	}

	public string PackImage {
		get {
			return m_packImage;
		}
	}

	public eInventoryItemType ItemType {
		get {
			return m_itemType;
		}
	}

	public long ContentQuantity {
		get {
			return m_contentQuantity;
		}
	}

	/// <summary>
	/// Packs held.
	/// </summary>
	public int Quantity {
		get {
			return m_quantity;
		}
	}

	public void AddQuantity(int qty)
	{
		m_quantity += qty;
		ServerUpdates.UpdateProfileData(QuantityKey, m_quantity);
	}

	public void ConsumeQuantity(int qty)
	{
		m_quantity -= qty;
		ServerUpdates.UpdateProfileData(QuantityKey, m_quantity);
	}

	private string QuantityKey {
		get {
			return "inventoryQtyOf" + m_packId;
		}
	}
}
