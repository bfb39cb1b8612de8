using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop: one GoldPackPanel per gold pack of ShopManager, bought through the IAPManager.
/// </summary>
public class ShopScreenManager : BaseScreen
{
	[SerializeField] private Transform goldPacksList;
	[SerializeField] private Transform goldPackPanelPrefab;

	private List<GoldPackPanel> m_goldPackPanelList = new List<GoldPackPanel>();

	void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		base.Start();
	}

	void Update()
	{
		base.Update();
	}

	/// <summary>
	/// The panels are built on the first showing; later showings only refresh the store's prices.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();

		if (m_goldPackPanelList.Count > 0)
		{
			foreach (GoldPackPanel panel in m_goldPackPanelList)
			{
				panel.UpdatePanel();
			}
			return;
		}

		foreach (GoldPackInfo goldPack in ShopManager.Instance.GoldPacksList)
		{
			Transform panelTransform = Instantiate(goldPackPanelPrefab);
			panelTransform.name = goldPack.StoreIAPID;
			panelTransform.SetParent(goldPacksList, false);
			GoldPackPanel panel = panelTransform.GetComponent<GoldPackPanel>();
			panel.FillDetails(goldPack);
			m_goldPackPanelList.Add(panel);
		}
	}
}
