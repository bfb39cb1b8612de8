using System;
using GameSparks.Core;

/// <summary>
/// One gold pack of the shop ("ShopConfig" entry, list "gold_packs"): store_iap_id (the store's
/// product id), name, image_name, quantity (gold), price_point, saving_percentage and value_tag
/// (an eValueTag name).
/// </summary>
public class GoldPackInfo
{
	private string m_storeIAPID;
	private string m_name;
	private string m_imageName;
	private int m_quantity;
	private float m_pricePoint;
	private float m_savingPercentage;
	private eValueTag m_activeValueTag;

	public GoldPackInfo(GSData data)
	{
		m_storeIAPID = data.GetString("store_iap_id");
		m_name = data.GetString("name");
		m_imageName = data.GetString("image_name");
		m_quantity = (int)data.GetInt("quantity");
		m_pricePoint = (float)data.GetFloat("price_point");
		m_savingPercentage = (float)data.GetFloat("saving_percentage");
		m_activeValueTag = (eValueTag)Enum.Parse(typeof(eValueTag), data.GetString("value_tag"));
	}

	public string StoreIAPID {
		get {
			return m_storeIAPID;
		}
	}

	public string Name {
		get {
			return m_name;
		}
	}

	public string ImageName {
		get {
			return m_imageName;
		}
	}

	public int Quantity {
		get {
			return m_quantity;
		}
	}

	public float PricePoint {
		get {
			return m_pricePoint;
		}
	}

	public float SavingPercentage {
		get {
			return m_savingPercentage;
		}
	}

	public eValueTag ActiveValueTag {
		get {
			return m_activeValueTag;
		}
	}
}
