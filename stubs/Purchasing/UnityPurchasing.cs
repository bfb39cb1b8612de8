// Stand-in for Unity IAP's set-up (UnityEngine.Purchasing.UnityPurchasing, ConfigurationBuilder,
// StandardPurchasingModule, IStoreListener): initialising hands the listener the billing stand-in (StandInStore)
// holding the configured products.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		/// <summary>
		/// Initialising here always calls OnInitialized before Initialize returns, while Unity IAP
		/// answers later and may call OnInitializeFailed instead.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore(listener, builder.Products);
			Console.Error.WriteLine("[Purchasing] initialised with " + builder.Products.Count + " products");
			listener.OnInitialized(store, store);
		}
	}

	public class ConfigurationBuilder
	{
		public List<ProductDefinition> Products = new List<ProductDefinition>();

		/// <summary>
		/// The module argument is ignored in this stub.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			Products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public enum InitializationFailureReason
	{
	}

	public enum PurchaseProcessingResult
	{
		Pending
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;

		public PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}
}

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{
	}
}
