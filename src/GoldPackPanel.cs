/*
 * Shows one gold pack offer in the store and buys it through the in-app purchase manager.
 * FillDetails stores the pack and fills in the name, image, quantity, store price and the optional
 * saving and value tags; UpdatePanel only refreshes the price. BuyBtnDelegate starts the purchase
 * with ProductPurchaseSuccess as the callback. That callback credits gold and logs analytics when
 * the returned string equals the pack's store id, and otherwise shows the string as a message.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class GoldPackPanel : BasePanel {

	#region PUBLIC_VARS

	public Text nameTxt;
	public Text goldQuantityTxt;
	public Text iapPriceTxt;
	public Image packImg;
	public GameObject savePercentagePanel;
	public Text savePercentageTxt;
	public GameObject valueTagPanel;
	public Text valueTagTxt;
	
	#endregion
	#region PRIVATE_VARS
	
	private GoldPackInfo m_goldPackInfo;
	
	#endregion
	
	#region UNITY_CALLBACKS
	
	private void Awake ()
	{
		base.Awake ();
	}
	
	private void Start ()
	{
		base.Start ();
	}
	
	private void Update ()
	{
		base.Update ();
	}
	
	#endregion
	
	#region PUBLIC_METHODS

	public override void UpdatePanel ()
	{
		// Only the price is refreshed here; the other fields are set once in FillDetails.
		iapPriceTxt.text = string.Format ("{0}", BaseUI.m_menuManager.iapMgr.GetPrice(m_goldPackInfo.StoreIAPID));
	}
	
	void OnEnable()
	{
	}
	
	public void FillDetails(GoldPackInfo goldPackInfo){
		
		m_goldPackInfo = goldPackInfo;

		nameTxt.text = m_goldPackInfo.Name;
		
		Texture2D texture = Resources.Load("images/gold_packs/" + m_goldPackInfo.ImageName) as Texture2D;
		if (texture != null) {
			packImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f,0.5f));
		}

        goldQuantityTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_get_quantity"), "#GOLD", m_goldPackInfo.Quantity);
		iapPriceTxt.text = string.Format ("{0}", BaseUI.m_menuManager.iapMgr.GetPrice(m_goldPackInfo.StoreIAPID));
		
		// A saving of zero or less hides the saving panel; a positive one fills its localized
		// text.
		if(m_goldPackInfo.SavingPercentage > 0f){
			savePercentageTxt.text = string.Format(LangaugesTextManager.Instance.GetTextById("cust_save_percentage_txt")
				, m_goldPackInfo.SavingPercentage);
		}else {
			savePercentagePanel.SetActive(false);
		}		
		
		// None hides the tag panel; the two named tags set localized text, and any other value
		// leaves the panel as it was.
		switch(m_goldPackInfo.ActiveValueTag){
		
		case eValueTag.None:
			valueTagPanel.SetActive(false);
			break;
		case eValueTag.BestSelling:
			valueTagTxt.text = LangaugesTextManager.Instance.GetTextById("best_selling_value_tag_txt");
			break;
		case eValueTag.BestValue:
			valueTagTxt.text = LangaugesTextManager.Instance.GetTextById("best_value_value_tag_txt");
			break;
		}
	}
	
	public void BuyBtnDelegate(){
		
		// Utility.GameReloadTime is set to 300 while the purchase is pending and back to 30 once
		// the callback has run.
		Utility.GameReloadTime = 300;
		BaseUI.m_menuManager.iapMgr.BuyProductID (m_goldPackInfo.StoreIAPID, ProductPurchaseSuccess);
	}

	private void ProductPurchaseSuccess(string result) {

		Debug.Log ("ProductPurchaseSuccess " + result);
		
		// The callback reports success by returning the purchased store id; any other string is
		// treated as a message and shown in an info popup titled "In App Purchase".
		if(result == m_goldPackInfo.StoreIAPID){
			MyProfile.Instance.CurrencyBalance.AddGold (m_goldPackInfo.Quantity);
			TopPanelManager.Instance.UpdateGoldPanel();
			
			Product iapProduct = BaseUI.m_menuManager.iapMgr.GetProduct(m_goldPackInfo.StoreIAPID);

			List<Parameter> goldParam = new List<Parameter> ();
			goldParam.Add (new Parameter ("PurchaseID", m_goldPackInfo.StoreIAPID));
			goldParam.Add (new Parameter ("PricePoint", (double)m_goldPackInfo.PricePoint));
			// Currency code and localized price come from store metadata and are logged only when
			// the product is found; the pack's own price point is always logged.
			if(iapProduct != null)
			{
				goldParam.Add (new Parameter ("CurrencyCode", iapProduct.metadata.isoCurrencyCode));
				goldParam.Add (new Parameter ("LocalizedPrice", (double)iapProduct.metadata.localizedPrice));
			}
			goldParam.Add (new Parameter ("GoldEarned", (long)m_goldPackInfo.Quantity));
			CustomAnalyticsEvent.LogEvent("GoldPurchased", goldParam);

			//Kochava code
			Kochava.Event kEvent = new Kochava.Event(Kochava.EventType.Purchase);
			// The same purchase is sent as a Kochava purchase event keyed by player id, with
			// currency and price only when the product is known.
			kEvent.userId = MyProfile.Instance.PlayerId;
			kEvent.name = m_goldPackInfo.StoreIAPID;
			kEvent.contentId = m_goldPackInfo.StoreIAPID;

			if(iapProduct != null)
			{
				kEvent.currency = iapProduct.metadata.isoCurrencyCode;
				kEvent.price = (double)iapProduct.metadata.localizedPrice;
			}			
			Kochava.Tracker.SendEvent(kEvent);

		}else{
			InfoPopup.Instance.Show("In App Purchase", result);
		}
		
		Utility.GameReloadTime = 30;
	}
	
	#endregion
}
