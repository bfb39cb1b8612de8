// Stand-in for the app store behind Unity IAP (UnityEngine.Purchasing.IStoreController, IExtensionProvider,
// IAppleExtensions): the billing stand-in. It answers every purchase unpaid (OnPurchaseFailed with PaymentDeclined).
// Only a test may make it answer one purchase paid, by calling AnswerNextPurchasePaid() itself: the next purchase
// then goes to ProcessPurchase with a receipt. Nothing in the game or the host calls it.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension
	{
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		static bool s_answerNextPaid;
		static int s_orderCount;
		static JsonSerializerOptions s_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Product ids whose paid purchase the game confirmed as delivered, in order.
		public static List<string> Confirmed = new List<string>();

		IStoreListener m_listener;

		public ProductCollection products { get; private set; }

		public StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
		{
			m_listener = listener;
			products = new ProductCollection(definitions);
		}

		// For tests only: the next purchase is answered paid.
		public static void AnswerNextPurchasePaid()
		{
			s_answerNextPaid = true;
		}

		public void InitiatePurchase(Product product)
		{
			if (!s_answerNextPaid)
			{
				Console.Error.WriteLine("[Purchasing] purchase of " + product.definition.id + " unpaid");
				m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			s_answerNextPaid = false;
			s_orderCount++;
			string orderId = "standin-order-" + s_orderCount;
			string json = JsonSerializer.Serialize(new Dictionary<string, object> { { "orderId", orderId }, { "productId", product.definition.id } }, s_json);
			string payload = JsonSerializer.Serialize(new Dictionary<string, object> { { "json", json }, { "signature", "standin-signature-" + orderId } }, s_json);
			product.receipt = JsonSerializer.Serialize(new Dictionary<string, object> { { "Store", "GooglePlay" }, { "TransactionID", orderId }, { "Payload", payload } }, s_json);
			Console.Error.WriteLine("[Purchasing] purchase of " + product.definition.id + " paid, " + orderId);
			m_listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public void ConfirmPendingPurchase(Product product)
		{
			Confirmed.Add(product.definition.id);
			Console.Error.WriteLine("[Purchasing] purchase of " + product.definition.id + " confirmed");
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return (T)(object)this;
		}

		// Consumables are not restored, and the stand-in sells nothing else.
		public void RestoreTransactions(Action<bool> callback)
		{
			Console.Error.WriteLine("[Purchasing] restore: nothing to restore");
			callback(true);
		}
	}
}
